/*
 * Shows the end-of-match screen for a league game, records its statistics, grants its rewards, and
 * then moves the player on. The window manager passes in a MatchManager, and PrepareToOpenWindow
 * resets and fills the window from it. While filling it, the window works out the result, updates
 * and saves the statistics, records the score in the league cup, and grants the coin and chest
 * rewards. When the reward animation finishes on a win, or straight away otherwise, buttons appear
 * one after another and an optional countdown starts. Continuing may open a special offer or an
 * interstitial ad, and closing returns to the tournament screen unless another screen was requested.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using I2.Loc;

using Assets.ExternalAssets.DorlaVia.CupSystem;
using Assets.ExternalAssets.DorlaVia.CupSystem.League;
using Assets.ExternalAssets.DorlaVia.CupSystem.Teams;
using Assets.ExternalAssets.DorlaVia.EditorUtils;

using Assets.ExternalAssets.DorlaVia.View.Window;

using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough.RewardConverters;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.View.Window;

using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;

using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils.I2Utils;

using Assets.Scripts.Windows.Extensions;

using Assets.Scripts.SoccerMatchManager;

using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Core.Unibill;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The right-hand side is the player: its score, power-ups and abilities feed the bonus
    /// display, and it wins when ScoreRight is larger.
    /// </summary>
    public class AfterLevelChampionshipController : PuppetBaseWindowController
    {
        [Space(10)]
        public CardRewardsDisplay RewardsDisplay;
        public UnityEngine.UI.Text RewardsText;
        public AfterLevelBonusDisplay AfterLevelBonusDisplay;
        public ToggleGameObject TrainerToggler;

        [Header("Buttons")]
        public Button DoubleButton;
        public Button NextButton;
        public Button SpecialOfferButton;

        [Header("Window title")]
        public Text ScoreText;
        public Text LeftTeamText;
        public Text RightTeamText;
        public Image LeftTeamIcon;
        public Image RightTeamIcon;
        public Image ScoreBackground;

        public I2ColoredTermSelector VictoryTerm;
        public I2ColoredTermSelector DrawTerm;
        public I2ColoredTermSelector DefeatTerm;

        public Localize CountDownLocalize;
        public Text CountDownNumberText;
        [Header("Continue CountDown")]
        public int ContinueTime = -1;

        [Header("Particles")]
        public GameObject Particles;

        /// <summary>
        /// This builder formats the score text and is reused each time the window opens, by
        /// resetting its Length instead of allocating a new one.
        /// </summary>
        private StringBuilder _strBuilder;
        private MatchManager _matchManager;

        [SerializeField, EditorAtributes.DisableInInspector]
        private List<CurrencyAmount> _currencyRewards;

        private List<CardAmount> _cardRewards;

        private MatchResult _result;

        /// <summary>
        /// This field tracks only the countdown coroutine, so StopContinueCoroutine can cancel it
        /// without touching the button-reveal coroutines.
        /// </summary>
        private Coroutine _currentCoroutine;

        private bool _screenChangeRequested;

        protected override void Awake()
        {
            base.Awake();
            _strBuilder = new StringBuilder(6);
        }

        /// <summary>
        /// Listeners are added here and removed in OnDisable as a pair, so reopening the window
        /// does not register a handler twice.
        /// </summary>
        private void OnEnable()
        {
            if (NextButton != null)
            {
                NextButton.onClick.AddListener(OnContinueClicked);
            }

            if (DoubleButton != null)
            {
                DoubleButton.onClick.AddListener(OnDoubleClicked);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.AddListener(OnSpecialOfferClicked);
            }
        }

        private void OnDisable()
        {
            if (NextButton != null)
            {
                NextButton.onClick.RemoveListener(OnContinueClicked);
            }

            if (DoubleButton != null)
            {
                DoubleButton.onClick.RemoveListener(OnDoubleClicked);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferClicked);
            }
        }

        /// <summary>
        /// The special offer window raises this event; its parameter is a screen ID string. A valid
        /// screen is opened in place of this flow, and anything else continues normally.
        /// Propagation is stopped for every event, not only this one.
        /// </summary>
        public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = true;
            if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {
                string returnScreenID = (string)param;
                ScreenID screenID = ScreenUtils.ScreenIDToEnum(returnScreenID);
                if (screenID != ScreenID.Undefined)
                {
                    ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(screenID));

                    _screenChangeRequested = true;
                    CloseWindow();
                }
                else
                    ProceedContinue();
            }
        }

        /// <summary>
        /// A Victory plays the version that may show a rating prompt; a Tie or Defeat both take the
        /// plain version.
        /// </summary>
        public void DoAfterAnimation()
        {
            switch (_result)
            {
                case MatchResult.Victory:
                    StartCoroutine(ShowButtonsAfterVictory());
                    break;
                default:
                    StartCoroutine(ShowButtonsAfterLoosing());
                    break;
            }
        }

        /// <summary>
        /// The context must be a MatchManager, or the cast throws. Buttons are hidden before setup,
        /// so on a loss the button reveal that setup starts begins from a hidden state.
        /// </summary>
        protected internal override void PrepareToOpenWindow(object context)
        {
            _matchManager = (MatchManager)context;
            _screenChangeRequested = false;
            ResetWindow();
            SetupWindow();
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            // Only the reward display's animation-done signal calls DoAfterAnimation on a win; the
            // handler removes itself after the first call.
            RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
            if (_result == MatchResult.Victory)
                RewardsDisplay.OnAnimationDoneSignal.AddListener(OnRewardsAnimationComplete);

            RewardsDisplay.ChestInteractable = true;
        }

        private void ResetWindow()
        {
            if (RewardsDisplay != null)
            {
                RewardsDisplay.gameObject.SetActive(true);
            }

            if (NextButton != null)
            {
                NextButton.gameObject.SetActive(false);
            }

            if (CountDownLocalize != null)
            {
                CountDownLocalize.gameObject.SetActive(false);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.gameObject.SetActive(false);
            }
        }

        private void SetupWindow()
        {
            if (AfterLevelBonusDisplay != null)
            {
                AfterLevelBonusDisplay.RewardAndDisplayBonus(_matchManager.ScoreRight, _matchManager.PowerUpManager.RightPlayerPowerUpsCollected, _matchManager.SaveBonusReceived, _matchManager.HitBonusReceived, _matchManager.PowerUpManager.RightPlayerAbilityUsed);
            }

            if (ScoreText != null)
            {
                _strBuilder.Length = 0;
                // For example, ScoreLeft 1 and ScoreRight 3 produce "1 : 3".
                _strBuilder.AppendFormat("{0} : {1}", _matchManager.ScoreLeft, _matchManager.ScoreRight);
                ScoreText.text = _strBuilder.ToString();
            }

            LeagueLevelSetings leagueSettings = (LeagueLevelSetings)_matchManager.Settings;
            TeamDefinition def = TeamPresets.GetTeamDefinition(leagueSettings.MatchSetup.Team1);
            LeftTeamIcon.sprite = def.TeamSprite;
            LeftTeamText.text = def.NameTerm.GetTranslation();

            def = TeamPresets.GetTeamDefinition(leagueSettings.MatchSetup.Team2);
            RightTeamIcon.sprite = def.TeamSprite;
            RightTeamText.text = def.NameTerm.GetTranslation();

            // The player is on the right, so 1 : 3 is a Victory, 3 : 1 a Defeat and 2 : 2 a Tie.
            if (_matchManager.ScoreLeft < _matchManager.ScoreRight)
                _result = MatchResult.Victory;
            else if (_matchManager.ScoreLeft > _matchManager.ScoreRight)
                _result = MatchResult.Defeat;
            else
                _result = MatchResult.Tie;

            // ScoreLeft is counted as goals conceded and ScoreRight as goals scored, which matches
            // the player being on the right.
            GlobalData.StatsData.ReceivedGoalsLeague += _matchManager.ScoreLeft;
            GlobalData.StatsData.ScoredGoalsLeague += _matchManager.ScoreRight;

            if (_matchManager.Settings is LeagueLevelSetings)
            {
                UpdateBasicReward(_result);

                switch (_result)
                {
                    case MatchResult.Victory:
                        if (TrainerToggler != null)
                            TrainerToggler.State = true;

                        ++GlobalData.StatsData.MatchesWonLeague;
                        SoccerCampaignsManager.Instance.SaveIfNeeded();

                        if (Particles != null)
                            Particles.SetActive(true);
                        if (ScoreText != null)
                            VictoryTerm.UpdateColor(ScoreText);
                        break;
                    // Ties take the same path as defeats: the defeat colour, no particles, and the
                    // buttons shown at once without waiting for the reward animation.
                    default:
                        if (TrainerToggler != null)
                            TrainerToggler.State = false;
                        if (Particles != null)
                            Particles.SetActive(false);
                        if (ScoreText != null)
                            DefeatTerm.UpdateColor(ScoreText);
                        DoAfterAnimation();
                        break;
                }

                ++GlobalData.StatsData.MatchesPlayedLeague;
                GlobalData.StatsDS.Save();

                // The final score is written into the cup's match setup before
                // CompleteCurrentMatch is called, so the cup records this match's result.
                BasicMatch basicMatch = (_matchManager.Settings as LeagueLevelSetings).MatchSetup;
                basicMatch.Score1 = _matchManager.ScoreLeft;
                basicMatch.Score2 = _matchManager.ScoreRight;

                LeagueCup.Instance.CompleteCurrentMatch(basicMatch);

                // This runs only after CompleteCurrentMatch, so the league state it reads is the
                // state after this match was recorded.
                UpdateRewards(_result);
                AchievementsMgr.DoOnLevelEndAchievementsCheck();
            }
        }

        /// <summary>
        /// Grants the cup's per-match reward for the result. With no reward, the reward text and
        /// display are hidden and the list is emptied.
        /// </summary>
        private void UpdateBasicReward(MatchResult result)
        {
            var reward = LeagueCup.Instance.GetCurrentMatchReward(result);

            if (reward == null)
            {
                if (RewardsText != null)
                    RewardsText.enabled = false;

                if (RewardsDisplay != null)
                    RewardsDisplay.gameObject.SetActive(false);

                _currencyRewards = new List<CurrencyAmount>();
                return;
            }

            _currencyRewards = new List<CurrencyAmount>();
            // The reward is added to the list before it is multiplied; the null check shows it is
            // a reference, so the list sees the multiplied value too.
            _currencyRewards.Add(reward);

            // For example, 100 coins with a multiplier of 2 grants and shows 200.
            if (reward.ID == CurrencyID.Coins && GlobalData.ApplicationData.CoinsMultiplier > 1)
            {
                reward.Value *= GlobalData.ApplicationData.CoinsMultiplier;
            }

            // With a multiplier of 2, the double button's label becomes "x3"; with 3, the button
            // is hidden.
            if (GlobalData.ApplicationData.CoinsMultiplier == 2)
                DoubleButton.GetComponentInChildren<Text>().text = "x3";
            else if(GlobalData.ApplicationData.CoinsMultiplier == 3)
                DoubleButton.gameObject.SetActive(false);

            Currency.Instance.AddCurrency(reward, true);
        }

        /// <summary>
        /// Adds the end-of-league rewards when this match finished the league, then fills
        /// RewardsDisplay with every currency reward gathered so far.
        /// </summary>
        private void UpdateRewards(MatchResult result)
        {
            CurrencyAmount reward;
            Chest victChest = null;

            Truhla victTruhla = null;
            if (LeagueCup.Instance.State == LeagueCupState.LeagueEnded)
            {
                // The place of the player's selected team in the final table decides the
                // end-position reward and whether the victory chest is given.
                int place = LeagueCup.Instance.SpiderSO.GetTeamPlace(LeagueCup.Instance.SelectedTeamID.ToStringID());
                reward = LeagueCup.Instance.GetEndPositionReward(place);
                if (reward != null)
                {
                    // The end-position reward uses the same multiplier and double-button rules as
                    // the per-match reward.
                    _currencyRewards.Add(reward);

                    if (reward.ID == CurrencyID.Coins && GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        reward.Value *= GlobalData.ApplicationData.CoinsMultiplier;
                    }

                    if (GlobalData.ApplicationData.CoinsMultiplier == 2)
                        DoubleButton.GetComponentInChildren<Text>().text = "x3";
                    else if(GlobalData.ApplicationData.CoinsMultiplier == 3)
                        DoubleButton.gameObject.SetActive(false);

                    Currency.Instance.AddCurrency(reward, true);
                }

                if (place == 1)
                {
                    victChest = LeagueCup.Instance.VictoryChest;
                    // The chest is stored and saved only when a free slot exists; otherwise no
                    // chest is granted.
                    victTruhla = GlobalData.TruhlyData.GetFreeSlot();

                    if (victChest != null && victTruhla != null)
                    {
                        victTruhla.Set(victChest.ChestID, victChest.SecondaryID);
                        victTruhla.NewFlag = true;
                        GlobalData.TruhlyDS.Save();
                    }
                }
            }

            if (RewardsDisplay != null)
            {
                RewardsDisplay.gameObject.SetActive(true);

                RewardsDisplay.ClearRewards();
                
                // The last argument tells the display whether a free chest slot was found for the
                // victory chest.
                RewardsDisplay.SetRewards(_currencyRewards, null, victChest, victTruhla != null);
            }

            // The text stays hidden when no currency reward was gathered.
            if (RewardsText != null)
                RewardsText.enabled = _currencyRewards.Count > 0;
        }

        private void OnRewardsAnimationComplete()
        {
            RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);

            DoAfterAnimation();
        }

        private void StartContinueCoroutine()
        {
            _currentCoroutine = StartCoroutine(ContinueCoroutine());
        }

        private void StopContinueCoroutine()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }
        }

        /// <summary>
        /// With ContinueTime at 3, the number shows 2, 1 and 0, each followed by a one-second wait,
        /// and then the window continues by itself after about three seconds.
        /// </summary>
        private IEnumerator ContinueCoroutine()
        {
            if (ContinueTime < 0)
            {
                if (CountDownLocalize != null)
                    CountDownLocalize.gameObject.SetActive(false);

                if (CountDownNumberText != null)
                    CountDownNumberText.gameObject.SetActive(false);

                yield break;
            }

            if (CountDownLocalize != null)
                CountDownLocalize.gameObject.SetActive(true);

            if (CountDownNumberText != null)
                CountDownNumberText.gameObject.SetActive(true);

            int remainingTime = ContinueTime;
            while (remainingTime > 0)
            {
                --remainingTime;

                if (CountDownNumberText != null)
                    CountDownNumberText.text = remainingTime.ToString();

                yield return new WaitForSecondsWindow(this, 1f);
            }

            // The field is cleared before continuing, because OnContinueClicked calls
            // StopContinueCoroutine, and that would otherwise try to stop this very coroutine.
            _currentCoroutine = null;

            OnContinueClicked();
        }

        /// <summary>
        /// Buttons appear in order, each waiting for its show animation. The special offer button
        /// appears only while the offer reward timer runs.
        /// </summary>
        private IEnumerator ShowButtonsAfterVictory()
        {
            yield return StartCoroutine(ShowButton(NextButton));

            if (OfferManager.Instance.RewardTimerRunning == true)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }

            bool rateAppShown = false;
            // The rating prompt is tried only on a win by two or more goals, for example 1 : 3. If
            // the prompt opens, no countdown starts and the window waits for a button press.
            if (_matchManager.ScoreLeft + 2 <= _matchManager.ScoreRight)
            {
                rateAppShown = RateAppUtils.OpenWindowIfAppropriate();
            }

            if (rateAppShown == true)
            {
                yield break;
            }

            StartContinueCoroutine();
        }

        private IEnumerator ShowButtonsAfterLoosing()
        {
            yield return StartCoroutine(ShowButton(NextButton));

            if (OfferManager.Instance.RewardTimerRunning == true)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }

            StartContinueCoroutine();
        }

        /// <summary>
        /// The wait uses real time and the length of the current state on animator layer 0; the
        /// code expects every shown button to carry an Animator.
        /// </summary>
        private IEnumerator ShowButton(Button btn)
        {
            if (btn != null)
            {
                btn.gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            }
        }

        /// <summary>
        /// This handles both the Next button and the end of the countdown. When no offer timer is
        /// running, it may open a new special offer first; that window later answers through
        /// OnGameEvent.
        /// </summary>
        private void OnContinueClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false);
            StopContinueCoroutine();

            if (!OfferManager.Instance.RewardTimerRunning)
            {
                // Show special offer if present.
                RewardPack specialOffer = OfferManager.Instance.GetNewActualOffer();

                if (specialOffer != null)
                {
                    WindowManager.Instance.OpenWindow(WindowID.SpecialOfferWindow, GetOpenedWindowDetail(), specialOffer);
                }
                else
                    ProceedContinue();
            }
            else
                ProceedContinue();
        }

        /// <summary>
        /// Only the automatic continue is stopped here, so the player is not moved on while looking
        /// at the offer.
        /// </summary>
        private void OnSpecialOfferClicked()
        {
            CountDownLocalize.gameObject.SetActive(false);
            StopContinueCoroutine();
        }

        /// <summary>
        /// The ad is requested before the window closes, and OnWindowClosed then switches to the
        /// tournament screen.
        /// </summary>
        private void ProceedContinue()
        {
            ShowAd();
            CloseWindow();
        }

        /// <summary>
        /// A close switches to the tournament screen, except a close that follows a screen
        /// change in OnGameEvent.
        /// </summary>
        protected internal override void OnWindowClosed()
        {
            base.OnWindowClosed();
            if (!_screenChangeRequested)
                ScreenMgr.ChangeScreen(ScreenIDs.TOURNAMENT_SCREEN);
        }

        private void ShowAd()
        {
            // The check uses the total MatchesPlayed, not the league count. It must be strictly
            // greater than the mobile manager's threshold before an ad is shown.
            if (GlobalData.StatsData.MatchesPlayed > MobileManager.Instance.MatchesPlayedForInterstitial)
            {
                MobileManager.Instance.ShowInterstitialIfReady();
            }
        }

        /// <summary>
        /// StopAllCoroutines cancels the countdown and any button reveal still running. The coin
        /// tab of the shop then opens; no coins are granted here.
        /// </summary>
        private void OnDoubleClicked()
        {
            StopAllCoroutines();
            if(CountDownLocalize != null)
                CountDownLocalize.gameObject.SetActive(false);

            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false);
            WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
        }
    }
}
