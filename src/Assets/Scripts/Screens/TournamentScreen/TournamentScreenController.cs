/*
 * Runs the daily tournament screen: it charges a coin entry fee, finds a tournament opponent,
 * starts the match and shows pending tournament results. PrepareScreen starts an opponent fetch
 * and wires the buttons; OnScreenClosing unwires them and fetches a normal opponent. A start click
 * either opens the coin shop or follows the same wait-for-opponent flow as the league start
 * button, but it accepts only tournament opponents. The fee is charged only after
 * StartTournamentMatch reports that the scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using DorlaVia.Server.Playfab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Playfab.Data;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;

namespace Assets.Scripts.Screens.TournamentScreen
{
    public class TournamentScreenController : PuppetBaseScreenController
    {
        public Button RewardsButton;
        public Button StartMatchButton;

        public Button PlayerProfileButton;

        /// <summary>
        /// Set when a result window opens; the next focus with no results left triggers the server
        /// delete once.
        /// </summary>
        bool _wasAwarded;

        bool _bStartMatchOnOpponentLoaded;

        [SerializeField]
        GameObject _loadingPopup;

        [Header("Entry Fee (Start Button)")]
        public TextMeshProUGUI EntryFeeNumber;
        public GameObject EntryFeeIcon;
        public GameObject EntryFeeFree;

        /// <summary>
        /// Equals the count of daily tournament matches played. The first match costs 0 coins and
        /// is free; after three matches the fee is 3.
        /// </summary>
        public int EntryFee
        {
            get
            {
                return GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed;
            }
        }

        public override void PrepareScreen(object[] list)
        {
            // The fetch starts during preparation, so an opponent may already be loaded by the
            // first click.
            PlayfabManager.Instance.GetTournamentOpponent();
            StartMatchButton.onClick.AddListener(OnStartMatchClicked);
            PlayerProfileButton.onClick.AddListener(OpenPlayerProfileWindow);
            RewardsButton.onClick.AddListener(OnRewardsButtonClicked);
            UpdateEntryFeeDisplay();
        }

        public override void OnScreenFocusChange(bool hasFocus)
        {
            base.OnScreenFocusChange(hasFocus);
            if (hasFocus)
            {
                // Results are consumed from the front, one per focus gain. Example: with two
                // histories, the first shows now and the second on the next focus, and the focus
                // after that calls DeleteTournamentReward.
                if (GlobalData.StatsData.TournamentHistories != null && GlobalData.StatsData.TournamentHistories.Histories != null && GlobalData.StatsData.TournamentHistories.Histories.Length > 0)
                {
                    _wasAwarded = true;
                    Game.WindowMgr.OpenWindowOnRoot(WindowID.TournamentResult, GlobalData.StatsData.TournamentHistories.Histories[0]);
                    GlobalData.StatsData.TournamentHistories.Histories = GlobalData.StatsData.TournamentHistories.Histories.Skip(1).ToArray();
                }
                else
                {
                    if(_wasAwarded)
                    {
                        PlayfabManager.Instance.DeleteTournamentReward();
                        _wasAwarded = false;
                    }
                }
       
            }
        }

        public override void OnScreenClosing()
        {
            base.OnScreenClosing();
            StartMatchButton.onClick.RemoveListener(OnStartMatchClicked);
            PlayerProfileButton.onClick.RemoveListener(OpenPlayerProfileWindow);
            RewardsButton.onClick.RemoveListener(OnRewardsButtonClicked);
            // Starts a normal opponent fetch on leaving, since the league start flow rejects
            // tournament opponents.
            PlayfabManager.Instance.GetOpponentTeam();
        }

        public void OnRewardsButtonClicked()
        {
            Game.WindowMgr.OpenWindowOnRoot(WindowID.TournamentRewards);
        }

        public void OnStartMatchClicked()
        {
            // Too few coins for the fee open the shop on its coins tab and start nothing. A fee of
            // 0 passes with any non-negative balance.
            if (Currency.Instance.Coins < EntryFee)
            {
                Game.WindowExt.ShowShop(WindowManager.GetParentWindowDetail(gameObject), NewShopWindowController.Tab.Coins);
            }
            else
            {
                SoundManager.PlaySFX(Assets.Scripts.Data.SoundModel.Instance.ButtonClick);

                // Mirrors StartMatchButtonSwitcher but requires IsTournament, so a normal opponent
                // left over from the league flow forces a tournament fetch.
                if (MultiplayerData.NextOpponent != null && MultiplayerData.NextOpponent.Character != null && !MultiplayerData.IsCurrentlyGettingOpponent && MultiplayerData.IsTournament)
                {
                    StartMatch();
                }
                else
                {
                    if (!MultiplayerData.IsCurrentlyGettingOpponent && PlayfabManager.Instance.IsLoggedIn)
                    {
                        PlayfabManager.Instance.GetTournamentOpponent();
                    }
                    _bStartMatchOnOpponentLoaded = true;
                    _loadingPopup.SetActive(true);
                    MultiplayerData.OnOpponentTeamLoadedSignal.AddListener(StartMatch);
                }
            }
        }

        private void StartMatch()
        {
            if (_bStartMatchOnOpponentLoaded)
            {
                _bStartMatchOnOpponentLoaded = false;
                _loadingPopup.SetActive(false);
                MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(StartMatch);
            }

            // A non-tournament opponent sends control back through the click flow, which fetches a
            // tournament one.
            if(!MultiplayerData.IsTournament)
            {
                OnStartMatchClicked();
                return;
            }

            var loadScene = MultiplayerLeaguesManager.Instance.StartTournamentMatch();

            if (loadScene)
            {
                // The fee is logged even when it is zero; coins are spent only when the fee is
                // positive.
                FirebaseManager.LogTournamentPayment(EntryFee);

                if (EntryFee > 0)
                {
                    // IsSupressedSemaphor is raised only around the local spend. After the local
                    // balance drops, PayTournamentFee reports the payment to the server.
                    PiggyBankManager.Instance.IsSupressedSemaphor = true;
                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, EntryFee);
                    PiggyBankManager.Instance.IsSupressedSemaphor = false;
                    PlayfabManager.Instance.PayTournamentFee();
                }

            }
            else
            {
                // If the match scene does not load, the click flow runs again and rechecks both
                // the fee and the opponent.
                MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(StartMatch);
                OnStartMatchClicked();
            }
        }

        public void UpdateEntryFeeDisplay()
        {
            // Fees below 1 count as free: the Free marker shows and the icon and number hide,
            // though the number text is still written.
            bool free = EntryFee < 1;
            if (EntryFeeFree != null)
            {
                EntryFeeFree.SetActive(free);
            }
            if (EntryFeeIcon != null)
            {
                EntryFeeIcon.SetActive(!free);
            }
            if (EntryFeeNumber != null)
            {
                EntryFeeNumber.gameObject.SetActive(!free);
                EntryFeeNumber.text = EntryFee.ToString();
            }
        }

        private void OpenPlayerProfileWindow()
        {
            // Opens the local player's own profile, passing a dictionary keyed ID, Name and
            // Country.
            WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, new Dictionary<string, string> { { "ID", PlayfabManager.Instance.PlayfabId }, { "Name", PlayfabManager.Instance.PlayerName }, { "Country", PlayfabManager.Instance.PlayerCountry } });
        }
    }
}
