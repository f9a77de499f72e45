/*
 * Drives the clan screen by switching between three states: a locked panel below the unlock level,
 * a join or create panel, and the YourClanController view when the player belongs to a clan.
 * PrepareScreen draws from cached clan data at once, then asks ClanPlayFab to reload and redraws
 * when membership arrives, and for members only after the member list arrives too, each step
 * through a listener that removes itself after one call. Windows opened from the join and create
 * buttons, and successful clan setting changes, all end in UpdateVisual. While in a clan,
 * UpdateVisual also claims any pending donation, and the server reply adds the cards and opens a
 * window showing them.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens;
using Assets.Scripts.Windows.Clan;
using I2.Loc;
using DorlaVia;
using DorlaVia.Server;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects;
using strange.extensions.signal.impl;
using PlayFab;
using PlayFab.Json;
using UnityEngine.Analytics;
using UnityEngine.Events;
using DG.Tweening;
using Facebook.Unity;

public class ClanScreenController : PuppetBaseScreenController
{
    /// <summary>
    /// Locked and Join are switched by UpdateVisual so that exactly one of Locked, Join and Clan is
    /// active after it runs, provided Clan is assigned.
    /// </summary>
    [Header ("Clan Settings")]
    public GameObject Locked;
    public GameObject Join;

    public YourClanController Clan;

    public Button JoinBtn;
    public Button CreateBtn;
    public TextMeshProUGUI ClanUnlockLevel;

    /// <summary>
    /// Listeners added here are removed in OnDisable, so a disabled screen neither reacts to clicks
    /// nor redraws on settings changes.
    /// </summary>
    private void OnEnable()
    {
        if (CreateBtn)
        {
            CreateBtn.onClick.AddListener (CreateClan);
        }

        ClanPlayFab.Instance.OnClanSettingChange.AddListener (ClanSettingsChangeResponse);

        if (JoinBtn)
        {
            JoinBtn.onClick.AddListener (JoinClan);
            JoinBtn.interactable = true;
        }
    }

    [ContextMenu ("Load test clan data")]
    private void TestLoadOtherClan()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.OtherClan, "ClanInfo_TestBlaBla");
    }

    [ContextMenu ("Open Joinable Clan Leaderboards")]
    private void OpenJoinableClanLeaderboards()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanLeaderboard);
    }

    private void OnDisable()
    {
        if (CreateBtn)
        {
            CreateBtn.onClick.RemoveListener (CreateClan);
        }

        if (JoinBtn)
        {
            JoinBtn.onClick.RemoveListener (JoinClan);
        }

        ClanPlayFab.Instance.OnClanSettingChange.RemoveListener (ClanSettingsChangeResponse);
    }

    /// <summary>
    /// The close callback redraws the screen so a newly made clan shows at once; the first clan
    /// tutorial is marked done if it was not already.
    /// </summary>
    private void CreateClan()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.CreateClan, null, ReturnCreateClan);

        if (!GlobalData.HintsData.ClanTutoria1Played)
        {
            GlobalData.HintsData.TutorialCompleted (new System.Collections.Generic.List<string>() { "ClanTutoria1Played" });
        }
    }

    /// <summary>
    /// Btn Join event
    /// </summary>
    private void JoinClan()
    {
        // The join button stays non-interactable until ReloadJoinBtn turns it back on 15 seconds
        // later, so repeated taps in that span open nothing more.
        if (JoinBtn)
        {
            JoinBtn.interactable = false;
            StartCoroutine (ReloadJoinBtn());
        }

        // "join" is passed as the window context, and the same ReturnCreateClan callback redraws
        // after the window closes, which covers a clan joined from the list.
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanLeaderboard, "join", ReturnCreateClan, null);

        if (!GlobalData.HintsData.ClanTutoria1Played)
        {
            GlobalData.HintsData.TutorialCompleted (new System.Collections.Generic.List<string>() { "ClanTutoria1Played" });
        }
    }

    private IEnumerator ReloadJoinBtn()
    {
        float t = Time.time;
        // Polls once per frame against Time.time, which follows the scaled game clock, so the 15
        // seconds stretch if time is slowed.
        while (Time.time - t < 15)
        {
            yield return null;
        }

        JoinBtn.interactable = true;
    }

    private void ClanSettingsChangeResponse(int errorId)
    {
        // Any nonzero errorId leaves open windows and the screen unchanged.
        if (errorId == 0)
        {
            // Close window and return, because incorrect window context(clan name)
            foreach (var window in Singleton<WindowManager>.Instance.OpenedWindows.ToArray())
            {
                if (window.WindowDefinition.ID == WindowID.ClanInfo || window.WindowDefinition.ID == WindowID.CreateClan)
                {
                    window.WindowController.CloseWindow();
                }
            }

            UpdateVisual();
        }
    }

    private void ReturnCreateClan(WindowReturnData windowReturnData)
    {
        UpdateVisual();
    }

    /// <summary>
    /// Scree PrepareScreen method
    /// </summary>
    /// <param name="list"></param>
    public override void PrepareScreen(object[] list)
    {
        // Cached data is drawn first so the screen is filled while the reload runs; the listener
        // is added before ReloadClanData so a callback that arrives immediately is still caught.
        base.PrepareScreen (list);

        UpdateVisual();

        ClanPlayFab.Instance.OnClanMemebershipLoaded.AddListener (ReloadedMembershipClan);
        ClanPlayFab.Instance.ReloadClanData();
    }

    private void ReloadedMembershipClan()
    {
        // Removing itself means each PrepareScreen call produces one reload-driven redraw, since
        // PrepareScreen adds the listener again every time.
        ClanPlayFab.Instance.OnClanMemebershipLoaded.RemoveListener (ReloadedMembershipClan);

        // A member's redraw waits for the member list, which YourClanController uses for the
        // member count; a player outside a clan needs only the lock or join state, which can be
        // drawn now.
        if (ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.IsInClan)
        {
            // to Wait for clan members refresh
            ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener (ReloadedClan);
        }
        else
        {
            UpdateVisual();
        }
    }

    private void ReloadedClan()
    {
        ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener (ReloadedClan);
        UpdateVisual();
    }

    /// <summary>
    /// Update visual after get or join clan or download informations about saved clan
    /// </summary>
    public void UpdateVisual()
    {
        // Without the Clan view there is nothing to toggle, so the whole method is skipped,
        // including the donation claim.
        if (Clan == null)
        {
            return;
        }

        if (ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.IsInClan)
        {
            Clan.gameObject.SetActive (true);
            Clan.UpdateVisual();

            // hide lock and join clan infomation
            Locked.SetActive (false);
            Join.SetActive (false);

            if (!GlobalData.HintsData.ClanTutoria1Played)
            {
                GlobalData.HintsData.TutorialCompleted (new System.Collections.Generic.List<string>() { "ClanTutoria1Played" });
            }

            // kontroluji neprevzetou donaci
            if (ClanPlayFab.Instance.Clan.LocalDonation != null && ClanPlayFab.Instance.Clan.LocalDonation.Donated > ClanPlayFab.Instance.Clan.LocalDonation.Claimed)
            {
                // Claimed is raised to Donated before the server call, so later redraws, such as
                // the one from ReloadedClan after PrepareScreen, send no second claim while the
                // first is pending. Example: Donated 5 and Claimed 3 make Claimed 5 and send one
                // ClaimDonation call.
                ClanPlayFab.Instance.Clan.LocalDonation.Claimed = ClanPlayFab.Instance.Clan.LocalDonation.Donated;
                ClanPlayFab.Instance.ClaimDonation (ClaimDonationResult);
            }
        }
        else
        {
            Clan.gameObject.SetActive (false);

            // Example: with ClanUnlockLevel 5, a level 5 player sees Join, and a level 4 player
            // sees Locked with "5" in ClanUnlockLevel.
            if (Singleton<PlayfabManager>.Instance.Player.Level >= GlobalData.ClanDefinition.ClanUnlockLevel)
            {
                // show join clan list
                Locked.SetActive (false);
                Join.SetActive (true);
            }
            else
            {
                // show lock
                Locked.SetActive (true);

                if (ClanUnlockLevel != null)
                {
                    ClanUnlockLevel.SetText (GlobalData.ClanDefinition.ClanUnlockLevel.ToString());
                }

                Join.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Reads the cloud script result as nested JsonObjects, checking every key first, so a reply
    /// missing ClaimedCard, ID or Num adds no cards and opens no window.
    /// </summary>
    private void ClaimDonationResult(ExecuteCloudScriptResult obj)
    {
        if (obj.FunctionResult is JsonObject)
        {
            JsonObject jsonObject = (JsonObject) obj.FunctionResult;

            if (jsonObject.ContainsKey ("ClaimedCard"))
            {
                if (jsonObject["ClaimedCard"] is JsonObject)
                {
                    var cardCollectedJson = (JsonObject) (jsonObject["ClaimedCard"]);

                    if (cardCollectedJson.ContainsKey ("ID") && cardCollectedJson.ContainsKey ("Num"))
                    {
                        var cardId = CardIDUtils.ToEnum (cardCollectedJson["ID"].ToString());
                        // Num must fit in a 16-bit integer for Convert.ToInt16.
                        int numberCardToAdd = Convert.ToInt16 (cardCollectedJson["Num"]);

                        // Cards are added locally, and the claim window is given the same id and
                        // count.
                        CharacterCard.AddCards (cardId, numberCardToAdd, true);
                        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanClaimDonatedCards, new ClaimDonatedCardsWindowController.ClaimDonatedCardsContext (cardId, numberCardToAdd));
                    }
                }
            }

            // An Expired value of true drops the local donation record, so later redraws stop
            // checking it; the value is cast straight to bool.
            if (jsonObject.ContainsKey ("Expired") && (bool) jsonObject["Expired"])
            {
                ClanPlayFab.Instance.Clan.LocalDonation = null;
            }
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
