/*
 * Fills the player's own clan panel from ClanPlayFab's cached clan: badge, name, member count,
 * crowns, lighting and chat button. Each button opens a window on the root. Closing the info,
 * request, donation or chat window runs ReturnFromWindow, which reloads the clan from the server
 * when it is marked dirty and redraws once the member list arrives. Callers must make sure
 * ClanPlayFab.Instance.Clan exists before calling UpdateVisual.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Clan;
using I2.Loc;
using DorlaVia;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class YourClanController : MonoBehaviour
{
    public BadgeShow Badge;

    public TextMeshProUGUI TextClanName;
    public DaytimeLightingChange LightingChange;

    public TextMeshProUGUI TextMemberNumbers;

    public Button ButtonInfo;
    public Button ButtonInviteRequests;
    public Button ButtonLeaderboard;
    public Button ButtonDonations;
    public Button ButtonChat;

    public GameObject GOMessageAlert;

    public TextMeshProUGUI TextApplicationsCount;
    public GameObject GOApplicationsCount;

    public TextMeshProUGUI TextClanCrowns;


    /// <summary>
    /// Every UI reference is checked before use, so the same component works in layouts that lack
    /// some of them.
    /// </summary>
    public void UpdateVisual()
    {
        var localClanData = ClanPlayFab.Instance.Clan;

        if (Badge)
        {
            Badge.SetupFlagFromHash (localClanData.FlagData);
        }

        if (TextClanName)
        {
            TextClanName.text = localClanData.ClanName;
        }
        if (LightingChange)
        {
            LightingChange.UpdateColors();
        }

        if (TextMemberNumbers)
        {
            // Shown as count over limit; for example, 12 members in a clan of 30 reads "12/30".
            TextMemberNumbers.text = localClanData.Members.Count + "/" + localClanData.MaxMembers;
        }

        // Only the clan owner, matched by PlayFab id, gets the invite request button and the
        // application badge.
        if (localClanData.Owner == Singleton<PlayfabManager>.Instance.PlayfabId)
        {
            if (ButtonInviteRequests)
            {
                ButtonInviteRequests.gameObject.SetActive (true);
            }

            // A null application list and an empty one both hide the badge; the count text is
            // written only when there is at least one application.
            bool isAnyApplication = ClanPlayFab.Instance.Clan.Applications != null && ClanPlayFab.Instance.Clan.Applications.Count > 0;

            if (GOApplicationsCount != null)
            {
                GOApplicationsCount.SetActive (isAnyApplication);
            }

            if (isAnyApplication && TextApplicationsCount)
            {
                TextApplicationsCount.text = ClanPlayFab.Instance.Clan.Applications.Count.ToString();
            }
        }
        else
        {
            if (ButtonInviteRequests)
            {
                ButtonInviteRequests.gameObject.SetActive (false);
            }
        }

        if (TextClanCrowns)
        {
            TextClanCrowns.text = localClanData.ClanCrowns.ToString();
        }

        if (ButtonChat)
        {
            // The message alert is updated only when a chat button exists, and it follows whether
            // ClanPlayFab reports a new clan message.
            ButtonChat.gameObject.SetActive (ClanPlayFab.Instance.IsAviableChat);

            if (GOMessageAlert)
            {
                GOMessageAlert.gameObject.SetActive (ClanPlayFab.Instance.NewClanMessage);
            }
        }
    }

    /// <summary>
    /// Paired with OnDisable, so re-enabling the panel does not give any button a second handler.
    /// </summary>
    private void OnEnable()
    {
        if (ButtonInfo)
        {
            ButtonInfo.onClick.AddListener (OnInfoButtonClicked);
        }

        if (ButtonInviteRequests)
        {
            ButtonInviteRequests.onClick.AddListener (OnInviteRequests);
        }

        if (ButtonLeaderboard)
        {
            ButtonLeaderboard.onClick.AddListener (OnLeaderboardClicked);
        }

        if (ButtonDonations)
        {
            ButtonDonations.onClick.AddListener (OnDonationClicked);
        }

        if (ButtonChat)
        {
            ButtonChat.onClick.AddListener (OnChatClick);
        }
    }

    private void OnDisable()
    {
        if (ButtonInfo)
        {
            ButtonInfo.onClick.RemoveListener (OnInfoButtonClicked);
        }

        if (ButtonInviteRequests)
        {
            ButtonInviteRequests.onClick.RemoveListener (OnInviteRequests);
        }

        if (ButtonLeaderboard)
        {
            ButtonLeaderboard.onClick.RemoveListener (OnLeaderboardClicked);
        }

        if (ButtonDonations)
        {
            ButtonDonations.onClick.RemoveListener (OnDonationClicked);
        }

        if (ButtonChat)
        {
            ButtonChat.onClick.RemoveListener (OnChatClick);
        }
    }

    #region Button events

    private void OnInfoButtonClicked()
    {
        // The cached clan object is passed as window context, so the window receives the same
        // instance whose Dirty flag ReturnFromWindow reads.
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanInfo, ClanPlayFab.Instance.Clan, ReturnFromWindow);
    }

    private void OnInviteRequests()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanMemberRequest, ClanPlayFab.Instance.Clan, ReturnFromWindow);
    }

    private void OnDonationClicked()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanCardDonations, null, ReturnFromWindow);
    }

    private void ReturnFromWindow(WindowReturnData windowReturnData)
    {
        // A dirty clan is fetched again by its ClanID, and the redraw waits for
        // SignalGottenMembers; a clean one is redrawn from the cache at once.
        if (ClanPlayFab.Instance.Clan.Dirty)
        {
            ClanPlayFab.Instance.GetClan (ClanPlayFab.Instance.Clan.ClanID, null);
            ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener (ReloadedClan);
        }
        else
        {
            UpdateVisual();
        }
    }

    private void ReloadedClan()
    {
        // The listener removes itself so each reload redraws once, since ReturnFromWindow adds it
        // anew on every dirty return.
        ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener (ReloadedClan);
        UpdateVisual();
    }

    private void OnLeaderboardClicked()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanLeaderboard);
    }

    private void OnChatClick()
    {
        Singleton<WindowManager>.Instance.OpenWindowOnRoot (WindowID.ClanChat, null, ReturnFromWindow);
    }

    #endregion Button events

    /// <summary>
    /// Turns the leaderboard button back on after 15 seconds of scaled time.
    /// </summary>
    private IEnumerator ReloadLeaderboardbutton()
    {
        yield return new WaitForSeconds (15);
        ButtonLeaderboard.interactable = true;
    }
}
