/*
 * Lists clans, either as a crown leaderboard or, when opened with the context "join", as joinable
 * clans, and lets the player search by name. A valid cached list is shown directly. Otherwise the
 * clan service is asked for a table of owners, and each owner's clan settings are then requested
 * one by one and added to the display as they arrive. Crowns and member counts from the owner
 * table override those in each settings reply, matched by owner ID. A search replaces the shown
 * rows with its results.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
    /// <summary>
    /// Per-owner stats read from the "Stats" JSON of the owner table; crowns and ownerID are filled
    /// in afterwards from the enclosing object and its key.
    /// </summary>
    public class BaseClanState
    {
        public int crownsLimit;
        public int numMembers;
        public int maxMembers;
        public int clanType;
        public int crowns;

        public string ownerID;
    }

    public class ClanLeaderboardWindowController : WindowControllerExtended
    {
        [Space(10)]
        public ClanLeaderboardDisplayController ClansDisplayController;
        public GameObject LoadingPopup;
        public Button ButtonClose;
        public TMP_InputField ClanSearchText;
        public Button Search;

        /// <summary>
        /// Owners from the latest LoadedClans response; GetClanInfo uses them to send requests and
        /// LoadedClan uses them to look up crowns and member counts.
        /// </summary>
        private List<BaseClanState> _clanOwners = new List<BaseClanState>();
        private List<ClanSimpleData> _clans = new List<ClanSimpleData>();

        protected internal override void PrepareToOpenWindow(object context)
        {
            // Pools the old rows first so reopening starts from an empty list.
            ClansDisplayController.HideEntries();

            if (context is string && (string)context == "join")
            {
                // Set before any AddClan call, because the display reads the mode for each row.
                ClansDisplayController.IsLeaderboard = false;
                if (GlobalData.ClanDefinition.clanLeaderBoard.IsValid())
                {
                    _clans = GlobalData.ClanDefinition.clanLeaderBoard.Clans;
                    // Sorts by ascending crowns, lowest first; in this mode rows keep the order in
                    // which they are added.
                    _clans.Sort((ClanSimpleData a, ClanSimpleData b) =>
                    {
                        return a.Crowns.CompareTo(b.Crowns);
                    });
                    for (int i = 0; i < _clans.Count; i++)
                    {
                        ClansDisplayController.AddClan(_clans[i]);
                    }
                }
                else
                {
                    ShowLoadingPopup();
                    ClanPlayFab.Instance.GetJoinableClans(LoadedClans);
                }
            }
            else
            {
                ClansDisplayController.IsLeaderboard = true;
                if (GlobalData.ClanDefinition.clanLeaderBoard.IsValid())
                {
                    _clans = GlobalData.ClanDefinition.clanLeaderBoard.Clans;
                    // In leaderboard mode the display places each row by crowns itself, so the
                    // cached order does not matter.
                    for (int i = 0; i < _clans.Count; i++)
                    {
                        ClansDisplayController.AddClan(_clans[i]);
                    }
                }
                else
                {
                    ShowLoadingPopup();
                    ClanPlayFab.Instance.GetClansLeaderboard(LoadedClans, 0);
                }
            }
            // Disables the search button until text is typed.
            OnSreachTextChange(string.Empty);
        }

        protected internal override void ShowWindow()
        {
            base.ShowWindow();
            // Listeners added here are removed in HideWindow, so repeated show and hide calls do
            // not stack handlers.
            if (ButtonClose)
                ButtonClose.onClick.AddListener(OnCloseButtonClicked);
            if (Search)
                Search.onClick.AddListener(OnSreachClicked);
            if (ClanSearchText)
                ClanSearchText.onValueChanged.AddListener(OnSreachTextChange);
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();
            if (ButtonClose)
                ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);
            if (Search)
                Search.onClick.RemoveListener(OnSreachClicked);
            if (ClanSearchText)
                ClanSearchText.onValueChanged.RemoveListener(OnSreachTextChange);
        }

        void ShowLoadingPopup()
        {
            if (LoadingPopup)
            {
                LoadingPopup.SetActive(true);
            }
        }

        void HideLoadingPopup()
        {
            if (LoadingPopup)
            {
                LoadingPopup.SetActive(false);
            }
        }

        void LoadedClans(ExecuteCloudScriptResult result)
        {
            _clanOwners.Clear();
            _clans = new List<ClanSimpleData>();
            JsonObject jsonResult = result.FunctionResult as JsonObject;
            // Each key is an owner ID; entries whose stats fail to deserialize are skipped.
            foreach (var pair in jsonResult)
            {
                JsonObject userObject = pair.Value as JsonObject;
                string clanStats = userObject["Stats"].ToString();
                BaseClanState bcs = JsonWrapper.DeserializeObject<BaseClanState>(clanStats);
                if (bcs != null)
                {
                    bcs.crowns = System.Convert.ToInt32(userObject["Crowns"]);
                    bcs.ownerID = pair.Key;
                    _clanOwners.Add(bcs);
                }
            }
            GlobalData.ClanDefinition.clanLeaderBoard.SetCatchData(_clans, ClansDisplayController.IsLeaderboard);
            // With no owners, no LoadedClan callback will hide the popup, so it is hidden here.
            if (_clanOwners.Count == 0)
                HideLoadingPopup();
            StartCoroutine(GetClanInfo());
        }

        void OnCloseButtonClicked()
        {
            CloseWindow();
        }

        void OnSreachClicked()
        {
            ShowLoadingPopup();
            // OnSreachReturn hides the popup again.
            ClanPlayFab.Instance.SreachForClan(ClanSearchText.text, OnSreachReturn);
        }

        void OnSreachReturn(ExecuteCloudScriptResult result)
        {
            HideLoadingPopup();
            ClanErrorResponds clanError = ClanErrorResponds.ParseResponds(result);
            // On an error the current rows stay as they are.
            if (clanError.Code != ClanErrorCode.OK)
                return;
            List<ClanSimpleData> clans = ClanSimpleData.ParseJSONClansTable((JsonObject)result.FunctionResult);
            // Rows come in the returned order, but in leaderboard mode AddClan still ranks them by
            // crowns.
            ClansDisplayController.HideEntries();
            ClansDisplayController.DisplayClans(clans);
        }

        void OnSreachTextChange(string newValue)
        {
            if (Search)
                Search.interactable = !(newValue == null || newValue == string.Empty);
        }

        void LoadedClan(ExecuteCloudScriptResult result)
        {
            HideLoadingPopup();
            // Every reply hides the popup, so it goes away once the first clan arrives.
            if (result.FunctionResult == null)
                return;
            ClanSimpleData data = JsonWrapper.DeserializeObject<ClanSimpleData>(result.FunctionResult.ToString());
            if (data == null)
                return;
            // When the owner is found, the crowns and member count from the owner table replace
            // those in the settings reply.
            int index = _clanOwners.FindIndex(x => x.ownerID == data.Owner);
            if (index != -1)
            {
                data.Crowns = _clanOwners[index].crowns;
                data.Members = _clanOwners[index].numMembers;
            }
            _clans.Add(data);
            ClansDisplayController.AddClan(data);
        }

        IEnumerator GetClanInfo()
        {
            // Requests are spaced 0.1 seconds apart, so with 20 owners the last request goes out
            // about 1.9 seconds after the first. Replies arrive in LoadedClan.
            for (int i = 0; i < _clanOwners.Count; i++)
            {
                ClanPlayFab.Instance.GetClanSettingsByOwner(_clanOwners[i].ownerID, LoadedClan);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
