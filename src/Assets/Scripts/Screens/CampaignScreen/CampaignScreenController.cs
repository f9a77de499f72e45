/*
 * Drives the campaign map screen. When prepared it scrolls to one season, preferring a season with
 * a claimable reward, then a season ID passed as the first list item, then the last unlocked
 * season. While the component is enabled it listens for match selections from the campaign manager
 * and opens the before-match window with that level's settings. The leaderboard button listener
 * follows screen focus, and a special offer event moves to the screen named in its parameter.
 * Tutorial callbacks either switch screens or open the pre-level window for the manager's current
 * match.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorlaVia.View.Window;
using System;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Data;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using TMPro;

namespace Assets.Scripts.Screens.CampaignScreen
{
#pragma warning disable 0649
    public class CampaignScreenController : PuppetBaseScreenController
    {
        #region Campaign
        [Space(10f)]
        public CampaignScrollController CampaignScrollController;
        public UnityEngine.UI.Button LeaderBoard;
        public UnityEngine.UI.Button ChallengeModeButton;
        #endregion

        #region Tutorial steps
        [Space(5f)]
        [Header("Tutorial refs")]
        public TutorialTask Tutorial1;
        public TutorialTask Tutorial2;
        public TutorialTask Tutorial3;
        public TutorialTask Tutorial3_1;
        public TutorialTask Tutorial4;
        public TutorialTask Tutorial5;
        public TutorialTask Tutorial11;
        public LastLevelPointerController LastLevelPointer;
        #endregion

        #region Before match popup
        [Space(10f)]
        public BeforeCampaignWindow BeforeCampaignWindow;
        #endregion

        /// <summary>
        /// A null or empty list, or an empty first item, falls back to the last unlocked season; if
        /// that is also null or empty, or no scroll controller is assigned, the screen keeps its
        /// current scroll position.
        /// </summary>
        public override void PrepareScreen(object[] list)
        {
            string seasonID = null;
            // A season with a claimable reward overrides any season passed in the list.
            seasonID = SoccerCampaignsManager.Instance.GetSeasonIDWithClaimableReward();

            if (seasonID == null)
            {
                // list[0] is cast to string, so any other non-null type there throws
                // InvalidCastException.
                if (list != null && list.Length > 0 && !string.IsNullOrEmpty((string)list[0]))
                {
                    seasonID = (string)list[0];
                }
                else
                {
                    seasonID = SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID();
                }
            }

            if (!string.IsNullOrEmpty(seasonID)
                && this.CampaignScrollController != null)
            {
                this.CampaignScrollController.JumpToCampaign(seasonID);
            }
        }

        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // Every event is marked as handled here, whether or not it is the special offer event.
            stopPropagation = true;
            if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {
                // The parameter is cast to string, so a non-string param throws
                // InvalidCastException before any screen lookup.
                string call = (string)param;
                ScreenID callScreen = ScreenUtils.ScreenIDToEnum(call);
                // Ignores unknown screens and this campaign screen itself, so it never reloads.
                if (callScreen != ScreenID.Undefined && callScreen != ScreenID.Campaign)
                {
                    // The enum is turned back into a string ID because ChangeScreen takes the
                    // string form.
                    ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(callScreen));
                }
            }
        }

        /// <summary>
        /// The leaderboard listener is bound only while focused, so taps are ignored behind other
        /// windows.
        /// </summary>
        public override void OnScreenFocusChange(bool hasFocus)
        {
            if (hasFocus)
            {
                LeaderBoard.onClick.AddListener(OpenLeaderboard);
            }
            else
            {
                LeaderBoard.onClick.RemoveListener(OpenLeaderboard);
            }
            base.OnScreenFocusChange(hasFocus);
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        private bool CampaignTutorial()
        {
            bool Tutorial = false;
            return Tutorial;
        }

        #region Campaign
        private void OnEnable()
        {
            // Accessed without a null check, unlike OnDisable, so the manager must exist before
            // this screen is enabled.
            SoccerCampaignsManager.Instance.SignalOnMatchSelected.AddListener(OnMatchClicked);
        }

        /// <summary>
        /// The null check lets the component disable when no manager instance exists; no listener
        /// is removed in that case.
        /// </summary>
        private void OnDisable()
        {
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.SignalOnMatchSelected.RemoveListener(OnMatchClicked);
            }
        }

        /// <summary>
        /// Both IDs come straight from the manager's signal and are passed back to it unchanged to
        /// look up the level settings.
        /// </summary>
        private void OnMatchClicked(string campaignID, string matchID)
        {
            // The cast yields null for other settings types, and OpenForLevel then throws when
            // reading SeasonID.
            var lvlSettings = SoccerCampaignsManager.Instance.GetCampaignLevelSettings(campaignID, matchID)
                as CampaignLevelSettings;

            BeforeCampaignWindow.OpenForLevel(lvlSettings);
        }

        #endregion

        #region Tutorial

		/// <summary>
		/// Ignores both arguments; reads the current season and match from the manager through out
		/// parameters and passes the settings object to the pre-level window without casting it.
		/// </summary>
		private void OnSelectPlayerTutorialCallback(WindowDetail wd, System.Object context)
        {
            string seasonID, matchID;
            SoccerCampaignsManager.Instance.GetCurrentMatch(out seasonID, out matchID);
            Core.Game.WindowMgr.OpenWindowOnRoot(WindowID.PreLevelWindow, SoccerCampaignsManager.Instance.GetCampaignLevelSettings(seasonID, matchID), null, null);
        }

        private void TutorialOpenAlbumCallback(WindowDetail wd, System.Object context)
        {
            // Uses the enum's ToString as the screen ID, while HandleGameEvent uses
            // ScreenUtils.ToStringID.
            ScreenMgr.ChangeScreen(Core.View.Screen.ScreenID.Album.ToString());
        }

        private void TutorialOpenStadiumCallback(WindowDetail wd, System.Object context)
        {
            ScreenMgr.ChangeScreen(Core.View.Screen.ScreenID.Stadium.ToString());
        }
        #endregion

        #region Leaderboard
        private void OpenLeaderboard()
        {
            // Opens the campaign leaderboard on the root with no data, because the window needs no
            // level or season context.
            Core.Game.WindowMgr.OpenWindowOnRoot(WindowID.LeaderboardCampaign, null, null, null);
        }
        #endregion

        #region Buy Shop
        private void TutorialOpenShopCallback(WindowDetail wd, System.Object context)
        {
        }
        #endregion
    }
#pragma warning restore 0649
}
