/*
 * Runs the tournament lobby screen. PrepareScreen wires the buttons and requests an opponent, and
 * OnScreenClosing unwires the buttons. Pending tournament results are shown one per focus gain,
 * and the stored reward is deleted once the queue empties. A start click first checks coins
 * against the bet picker's fee, then starts immediately or waits for the opponent-loaded signal
 * before calling StartMatch. A successful start logs analytics, charges the fee locally and
 * reports it to Playfab by the picker index.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Timer;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.CardFlip;
using Assets.Scripts.Graphic.Effects;
using Assets.Scripts.Graphic.Menus;
using Assets.Scripts.Graphic.Ribbon;
using Assets.Scripts.Graphic.Stadium;
using Assets.Scripts.Graphic.Tutorial;
using Assets.Scripts.Graphic.Trophy;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Piggy;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Utils.EnumEx;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Leaderboard;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.TournamentScreen
{
    public class TournamentScreenController : PuppetBaseScreenController
    {
        /// <summary>
        /// Recomputed on every read from the picker's current bet. The coin check, the analytics
        /// and the charge therefore each use whatever bet is selected at that moment.
        /// </summary>
        public int EntryFee
        {
            get { return BetPicker.CurrentBet.Value; }
        }

        //Start Match
        public Button RewardsButton;
        public Button StartMatchButton;
        public Button PlayerProfileButton;

        public LeaderboardDisplayController LeaderboardDisplay;

        /// <summary>
        /// Set when a result window is shown. On a later focus gain with no results left, it
        /// triggers one DeleteTournamentReward call and is cleared.
        /// </summary>
        bool _wasAwarded = false;

        /// <summary>
        /// True while StartMatch is subscribed to OnOpponentTeamLoadedSignal and the loading popup
        /// is visible.
        /// </summary>
        private bool _bStartMatchOnOpponentLoaded = false;

        [SerializeField]
        private GameObject _loadingPopup;

        [Header("Entry Fee (Start Button)")]
        public TournamentBetPicker BetPicker;


        // ------ IMPLEMENTATIONS 

        public override void PrepareScreen(params object[] list)
        {
            // The listeners added here are removed in OnScreenClosing. The two must stay balanced,
            // or a click would run its handler twice.
            PlayfabManager.Instance.GetTournamentOpponent();
            StartMatchButton.onClick.AddListener(OnStartMatchClicked);
            PlayerProfileButton.onClick.AddListener(OpenPlayerProfileWindow);
            RewardsButton.onClick.AddListener(OnRewardsButtonClicked);
            LeaderboardDisplay.UpdateShownLeaderBoard();  
        }
        public override void OnScreenFocusChange(bool hasFocus)
        {
            base.OnScreenFocusChange(hasFocus);

            // Results are shown one per focus gain. With histories [A, B], the first gain opens A
            // and leaves [B], the next opens B and leaves [], and the one after that calls
            // DeleteTournamentReward.
            if (hasFocus)
            {
                if (GlobalData.StatsData.TournamentHistories != null
                    && GlobalData.StatsData.TournamentHistories.Histories != null
                    && GlobalData.StatsData.TournamentHistories.Histories.Length > 0)
                {
                    _wasAwarded = true;

                    Game.WindowMgr.OpenWindow(WindowID.TournamentResultWindow, null, 
                        GlobalData.StatsData.TournamentHistories.Histories[0]);

                    // Drops the shown entry so the same result is not opened again.
                    GlobalData.StatsData.TournamentHistories.Histories = GlobalData.StatsData.TournamentHistories.Histories.Skip(1).ToArray();
                }
                else if (_wasAwarded)
                {
                    Singleton<PlayfabManager>.Instance.DeleteTournamentReward();
                    _wasAwarded = false;
                }
            }
        }

        public override void OnScreenClosing()
        {
            base.OnScreenClosing();
            StartMatchButton.onClick.RemoveListener(OnStartMatchClicked);
            PlayerProfileButton.onClick.RemoveListener(OpenPlayerProfileWindow);
            RewardsButton.onClick.RemoveListener(OnRewardsButtonClicked);

            // On close, the next opponent is requested through GetOpponentTeam instead of
            // GetTournamentOpponent.
            Singleton<PlayfabManager>.Instance.GetOpponentTeam();
        }

        public void OnRewardsButtonClicked()
        {
            Game.WindowMgr.OpenWindow(WindowID.TournamentRewardsWindow);
        }

        public void OnStartMatchClicked()
        {
            // With too few coins, the shop opens on its Coins tab and the method stops before any
            // sound or matchmaking.
            if (Currency.Instance.Coins < EntryFee)
            {
                Game.WindowExt.ShowShop(WindowManager.GetParentWindowDetail(gameObject), NewShopWindowController.Tab.Coins);
                return;
            }

            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Starts at once only when the loaded opponent has cards, no fetch is running and
            // tournament mode is set.
            if (MultiplayerData.NextOpponent != null
                && MultiplayerData.NextOpponent.Cards.Count > 0
                && !MultiplayerData.IsCurrentlyGettingOpponent
                && MultiplayerData.IsTournament)
            {
                StartMatch();
                return;
            }

            // A new fetch is requested only when none is running and the player is logged in. In
            // every case the screen then shows the popup and waits for OnOpponentTeamLoadedSignal.
            if (!MultiplayerData.IsCurrentlyGettingOpponent && Singleton<PlayfabManager>.Instance.IsLoggedIn)
            {
                Singleton<PlayfabManager>.Instance.GetTournamentOpponent();
            }
            
            _bStartMatchOnOpponentLoaded = true;
            _loadingPopup.SetActive(true);

            MultiplayerData.OnOpponentTeamLoadedSignal.AddListener(StartMatch);
        }

        /// <summary>
        /// Reached either directly from OnStartMatchClicked or as the opponent-loaded callback. In
        /// the callback case it first hides the popup and unsubscribes, so it runs once per wait.
        /// </summary>
        private void StartMatch()
        {
            if (_bStartMatchOnOpponentLoaded)
            {
                _bStartMatchOnOpponentLoaded = false;
                _loadingPopup.SetActive(false);
                MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(StartMatch);
            }
            // A loaded opponent that is not a tournament one sends control back to
            // OnStartMatchClicked, which asks for a tournament opponent again.
            if (!MultiplayerData.IsTournament)
            {
                OnStartMatchClicked();
                return;
            }

            var started = MultiplayerLeaguesManager.Instance.StartTournamentMatch();

            // Analytics are logged for every started match, even when the fee is 0, but coins are
            // charged only when the fee is positive.
            if (started)
            {
                GlobalAnalytics.LogTournamentPayment(EntryFee);
                GlobalAnalytics.LogVirtualCurrencySpend("tournament_", "tournament_match", "tournament_screen", CurrencyUtils.IDToSaveID(CurrencyID.Coins), EntryFee);

                if (EntryFee > 0)
                {
                    // IsSupressedSemaphor is raised only around the local spend. The fee is then
                    // reported to Playfab by the picker's index, not by its amount.
                    PiggyBankManager.Instance.IsSupressedSemaphor = true;
                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, EntryFee);
                    PiggyBankManager.Instance.IsSupressedSemaphor = false;
                    Singleton<PlayfabManager>.Instance.PayTournamentFee(BetPicker.CurrentIndex);
                }
            }
            else
            {
                // A failed start drops the callback and retries the whole click flow, including
                // the coin check.
                MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(StartMatch);
                OnStartMatchClicked();
            }
        }

        private void OpenPlayerProfileWindow()
        {
            // Opens the profile window for the logged-in player, passing its Playfab ID, name and
            // country under the keys ID, Name and Country.
            WindowManager winMgr = Singleton<WindowManager>.Instance;
            WindowID winID = WindowID.PlayerProfileWindow;
            Dictionary<string, string> option = new Dictionary<string, string>()
            {
                { "ID", Singleton<PlayfabManager>.Instance.PlayfabId},
                { "Name", Singleton<PlayfabManager>.Instance.PlayerName},
                { "Country", Singleton<PlayfabManager>.Instance.PlayerCountry},
            };
            winMgr.OpenWindow(winID, null, option);
        }
    }
}
