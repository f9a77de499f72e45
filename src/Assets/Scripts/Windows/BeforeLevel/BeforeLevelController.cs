/*
 * Runs the pre-match window of a campaign level. It takes a CampaignLevelSettings as its context,
 * fills the opponent (Left) and player (Right) card setups, and shows both teams' quality through
 * two BrankaUIController height ratios. PrepareToOpenWindow resets the purchase state for this
 * opening and calls SetupWindow, which fills the opponent setups from the season and then
 * calculates quality. The boost, sabotage, rewarded-video and upgrade handlers change the counts
 * or the team, then call RecalcQuality, UpdateQualityDisplay and UpdateQualityBtns in that order,
 * because the display and the buttons read what RecalcQuality writes. OnPlayClicked copies the
 * final qualities and shield presets into Settings and starts the match once the window has
 * closed.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.View.Window.WindowDetail;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.Log;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Cards.Levels;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.GlobalData.ConstantHolders;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Buttons.ClickEffects;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Timer;
using Assets.Scripts.Managers.AssetsManager;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.Lists.Cards;
using Assets.Scripts.Screens.Lists.Enhance;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.BeforeLevel;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using Assets.Scripts.Subscriptions;
using Assets.Scripts.Utils.Analytics;

using System.Collections.Generic;
using System.Linq;

using Assets.ScriptExtensions;

using UnityEngine;
using UnityEngine.UI;

using Mathf = UnityEngine.Mathf;
using UnityEngine.Events;

namespace Assets.Scripts.Windows.BeforeLevel {
    public class BeforeLevelController : PuppetBaseWindowController {

        #region Buttons

        [Header("Window Objects")]
        public Button PlayButton;
        public Button CloseButton;

        public Text WindowTitleText;

        #endregion

        #region Settings

        [Header("Level Setup")]
        public CampaignLevelSettings Settings;

        public BeforeLevelTeamController OpponentTeam;
        public BeforeLevelTeamController PlayerTeam;
        public Button SwitchPlayerButton;

        public BrankaUIController LeftBrankaUIController;
        public BrankaUIController RightBrankaUIController;

        public BoostButtonController BoostButton;
        public BoostButtonController SabotageButton;
        public Button VideoSabotageButton;

        /// <summary>
        /// Number of boosts and sabotages bought during the current opening. PrepareToOpenWindow
        /// sets both to zero. RecalcQuality uses them as multipliers, and the price methods use
        /// them as the purchase level.
        /// </summary>
        public int BoostBought;
        public int SabotageBought;

        [Header("Boosts")]
        public int BoostCap = 5;
        public int SabotageCap = 5;
        /// <summary>
        /// Quality points added to the player for each boost and taken from the opponent for each
        /// sabotage. After a rewarded video, SabotageSubstraction is 25 until the next
        /// PrepareToOpenWindow puts the configured value back.
        /// </summary>
        public int BoostAddition = 10;
        public int SabotageSubstraction = 10;
        /// <summary>
        /// MatchesPlayed must be at least this value, so with 11 the three buttons stay hidden
        /// while MatchesPlayed is 0 to 10.
        /// </summary>
        public int ShowFromMatch = 11; //Show boost buttons on 11th match
        /// <summary>
        /// The price of the next purchase is (bought + 1) times the base. With 500 the coin boosts
        /// cost 500, 1000 and 1500.
        /// </summary>
        public int BoostBaseCoinPrice = 500;
        public int BoostBaseDiamondPrice = 1;

        /// <summary>
        /// Largest quality lead that counts. It is passed to QualityToBrankaHeights, and it blocks
        /// boosts or sabotage once the player already leads by this much.
        /// </summary>
        public int QualityClippingLimit = 50;
        /// <summary>
        /// The opponent's quality is capped at the player's unboosted quality plus this value,
        /// before any sabotage is taken off.
        /// </summary>
        public int Player1MaxDiffereneceLimit = 100;

        public Text PlayerTeamQualityText;
        public Text OppoonentTeamQualityText;

        public GameObject ExplosionParticle;

        [Header("Quality")]
        public int OpponentTeamQuality;
        public int PlayerTeamQuality;
        [Space(10)]
        public Vector2 BrankaHeights = new Vector2(1f, 1f);

        [Header("Objectives")]
        public ToggleDisplayArray StarsController;
        public StarRequirementDisplay FirstStarRequirementDisplay;
        public StarRequirementDisplay SecondStarRequirementDisplay;
        public StarRequirementDisplay ThirdStarRequirementDisplay;

        /// <summary>
        /// Looked up by CampaignGlobalData.CurrentLeveledCardID on every read, not from
        /// _selectedCard. It is null when the team has no slot for that ID, and SetupWindow logs an
        /// error in that case.
        /// </summary>
        public BeforeLevelTeamSlot SelectedSlot {
            get {
                return PlayerTeam.GetSlotByCardID(CampaignGlobalData.CurrentLeveledCardID) as BeforeLevelTeamSlot;
            }
        }

        [Header("Tutorials")]
        public TutorialTask Tutorial1;
        public TutorialTask Tutorial2;
        public TutorialTask Tutorial3;
        public TutorialTask Tutorial5;
        public TutorialTask Tutorial6;

        [Header("Shields")]
        public int ShieldPlus1At = 20;

        private SoccerMatch _campaignMatch;

        /// <summary>
        /// These two let the 25-point video sabotage be undone. OnVideoCompleted saves the
        /// configured subtraction here, and PrepareToOpenWindow writes it back on the next opening.
        /// </summary>
        private bool _videoAdWatched = false;
        private int _configuredSabotageSubstraction;
        private int _currentLevel;

        /// <summary>
        /// _selectedCard is the last card clicked and is used only to deselect it.
        /// _selectedCardForGame is the card currently marked with SelectCardForGame.
        /// </summary>
        private CardController _selectedCard;
        private CardController _selectedCardForGame;
        /// <summary>
        /// Location ID passed to ShowRewardedVideoIfReady. OnVideoCompleted matches against it, so
        /// completions of other rewarded videos are ignored.
        /// </summary>
        private const string SabotageVideoID = "sabotage";

        #endregion

        #region Initialization

        protected internal override void InitializeWindow() {

        }

        protected internal override void OnWindowOpened() {
            base.OnWindowOpened();

            if (SwitchPlayerButton != null) {
                // Switching cycles to the next occupied slot, so the button only appears when
                // there are at least two occupied slots.
                SwitchPlayerButton.gameObject.SetActive(PlayerTeam.OccupiedSlots.Length > 1);
            }
        }

        protected internal override void OnWindowStateChange() {
            base.OnWindowStateChange();

            if (HasFocus) {
                if (State == WindowState.Opened) {

                }
            }
        }

        protected internal override void PrepareToOpenWindow(object context) {
            // The cast throws if the context is any other type. The restore below has to run
            // before _videoAdWatched is cleared, because that flag tells whether
            // SabotageSubstraction still holds the video value.
            Settings = (CampaignLevelSettings)context;
            BoostBought = 0;
            SabotageBought = 0;
            if (_videoAdWatched) {
                SabotageSubstraction = _configuredSabotageSubstraction;
            }
            _videoAdWatched = false;
            _selectedCard = null;

            SetupWindow();
        }

        private void OnEnable() {
            // Every listener added here is removed in OnDisable, so each enable of the window
            // leaves exactly one of each subscription.
            CardController.SignalOnCardClick.AddListener(OnCardClick);

            if (PlayButton != null) {
                PlayButton.onClick.AddListener(OnPlayClicked);
            }

            if (CloseButton != null) {
                CloseButton.onClick.AddListener(OnCloseClicked);
            }

            if (SwitchPlayerButton != null) {
                SwitchPlayerButton.onClick.AddListener(OnSwitchPlayerClick);
            }

            if (BoostButton != null) {
                BoostButton.OnButtonClickedSignal.AddListener(OnBoostClicked);
            }

            if (SabotageButton != null) {
                SabotageButton.OnButtonClickedSignal.AddListener(OnSabotageClicked);
            }

            VideoSabotageButton.onClick.AddListener(OnVideoClicked);
            MobileManager.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable() {
            CardController.SignalOnCardClick.RemoveListener(OnCardClick);

            if (PlayButton != null) {
                PlayButton.onClick.RemoveListener(OnPlayClicked);
            }

            if (CloseButton != null) {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }

            if (SwitchPlayerButton != null) {
                SwitchPlayerButton.onClick.RemoveListener(OnSwitchPlayerClick);
            }

            if (BoostButton != null) {
                BoostButton.OnButtonClickedSignal.RemoveListener(OnBoostClicked);
            }

            if (SabotageButton != null) {
                SabotageButton.OnButtonClickedSignal.RemoveListener(OnSabotageClicked);
            }

            VideoSabotageButton.onClick.RemoveListener(OnVideoClicked);

            if (MobileManager.Instance != null) {
                MobileManager.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
            }
        }

        #endregion

        #region On Card Click

        private void OnCardClick(CardController cardController) {

            // A click on the card that is already selected does not deselect it. Note that
            // UpdatePlayerCardSettings reads CurrentLeveledCardID, not the clicked card.
            if (_selectedCard != null && _selectedCard != cardController) {
                _selectedCard.DeSelectCard();
            }

            PlayerTeam.ShowSecondHintArrow(cardController);

            _selectedCard = cardController;

            UpdatePlayerCardSettings();
        }

        private void OnSwitchPlayerClick() {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Order matters: deselect the old game card, select and record the next one, move the
            // slots, then rewrite the Right setups from the current data.
            BeforeLevelTeamSlot nextOccupiedSlot = PlayerTeam.GetNextOccupiedSlotAfter(SelectedSlot);

            if (_selectedCardForGame != null) {
                _selectedCardForGame.DeselectCardForGame();
            }
            nextOccupiedSlot.AttachedCard.SelectCardForGame();
            _selectedCardForGame = nextOccupiedSlot.AttachedCard;
            PlayerTeam.RearrangeSlots(nextOccupiedSlot);
            UpdatePlayerCardSettings();
        }


        #endregion

        #region Setup

        private void SetupWindow() {

            var localSettings = Settings;
            // Title, stars and opponent setups are filled only for non-tutorial settings. For
            // tutorial or null settings the method goes straight to the quality calculation.
            if (localSettings != null &&
                    localSettings.IsTutorial == false) {

                var currentSettings = localSettings;

                if (WindowTitleText != null) {
                    var season = SoccerCampaignsManager.Instance.GetSoccerSeason(currentSettings.SeasonID);
                    // _campaignMatch is set only here, inside the title branch. The boost,
                    // sabotage and video handlers later log its LevelNumber.
                    _campaignMatch = season.GetSoccerSeasonMatch(currentSettings.MatchID);

                    if (_campaignMatch != null) {
                        _currentLevel = _campaignMatch.LevelNumber;
                        WindowTitleText.text = "Level " + _currentLevel;
                    }
                }

                if (StarsController != null) {
                    StarsController.SetContinuousToggledState(currentSettings.UnlockedStars);
                }

                if (FirstStarRequirementDisplay != null) {
                    // The first star is always a win. The second and third stars come from the
                    // preset's Requrement1 and Requrement2, and only when a preset exists.
                    FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win);
                }

                if (currentSettings.MatchStarsPreset != null) {

                    var starRequirement = currentSettings.MatchStarsPreset.Requrement1;
                    if (SecondStarRequirementDisplay != null) {
                        SecondStarRequirementDisplay.Setup(starRequirement.RequirementType, starRequirement.RequirementValue.ToString());
                    }

                    starRequirement = currentSettings.MatchStarsPreset.Requrement2;
                    if (ThirdStarRequirementDisplay != null) {
                        ThirdStarRequirementDisplay.Setup(starRequirement.RequirementType, starRequirement.RequirementValue.ToString());
                    }
                }

                var campaignSeason = SoccerCampaignsManager.Instance.GetSoccerSeason(currentSettings.SeasonID);
                var currentMatch = (SoccerMatch)campaignSeason.GetSeasonMatch(currentSettings.MatchID);

                OpponentTeam.InitializeEnemySlots(
                    localSettings.Opponent1, localSettings.Level1,
                    localSettings.Opponent2, localSettings.Level2,
                    localSettings.Opponent3, localSettings.Level3,
                    localSettings.Opponent4, localSettings.Level4);

                // OpponentIndex is 1-based, while SelectEnemyCard takes a 0-based index, hence the
                // -1.
                OpponentTeam.SelectEnemyCard(currentMatch.OpponentIndex - 1);

                // LeftCard1 is the opponent at OpponentIndex. LeftCard2 to LeftCard4 take the next
                // three indices, wrapping after 4, so all four opponents are used.
                Settings.LeftCard1Setup.CardID = campaignSeason.GetOpponent(currentMatch.OpponentIndex);
                Settings.LeftCard1Setup.Level = currentSettings.GetSelectedPlayerLevel(currentMatch.OpponentIndex);
                Settings.LeftCard1Setup.PlayedPosition = OpponentTeam.GetTeamCardPosition(campaignSeason.GetOpponent(currentMatch.OpponentIndex));

                // For example, with OpponentIndex 3 the offsets 1, 2 and 3 give indices 4, 1 and
                // 2.
                var offsetIndex = GetOffsetIndex(currentMatch.OpponentIndex, 1);

                Settings.LeftCard2Setup.CardID = campaignSeason.GetOpponent(offsetIndex);
                Settings.LeftCard2Setup.Level = currentSettings.GetSelectedPlayerLevel(offsetIndex);
                Settings.LeftCard2Setup.PlayedPosition = OpponentTeam.GetTeamCardPosition(campaignSeason.GetOpponent(offsetIndex));

                offsetIndex = GetOffsetIndex(currentMatch.OpponentIndex, 2);

                Settings.LeftCard3Setup.CardID = campaignSeason.GetOpponent(offsetIndex);
                Settings.LeftCard3Setup.Level = currentSettings.GetSelectedPlayerLevel(offsetIndex);
                Settings.LeftCard3Setup.PlayedPosition = OpponentTeam.GetTeamCardPosition(campaignSeason.GetOpponent(offsetIndex));

                offsetIndex = GetOffsetIndex(currentMatch.OpponentIndex, 3);

                Settings.LeftCard4Setup.CardID = campaignSeason.GetOpponent(offsetIndex);
                Settings.LeftCard4Setup.Level = currentSettings.GetSelectedPlayerLevel(offsetIndex);
                Settings.LeftCard4Setup.PlayedPosition = OpponentTeam.GetTeamCardPosition(campaignSeason.GetOpponent(offsetIndex));


            }

            // RecalcQuality comes first because UpdateQualityDisplay reads BrankaHeights and
            // UpdateQualityBtns reads the qualities it writes.
            RecalcQuality();
            UpdateQualityDisplay();
            UpdateQualityBtns();

            var card = PlayerTeam.GetCardFromTeam(CampaignGlobalData.CurrentLeveledCardID);
            var selectedSlot = SelectedSlot;

            // The card matching CurrentLeveledCardID becomes both the clicked card and the game
            // card before the Right setups are written.
            if (card != null) {
                card.SelectCardForGame();
                _selectedCard = card;
                _selectedCardForGame = card;
                UpdatePlayerCardSettings();
            }

            if (selectedSlot != null) {
                // Without animation, so the window opens with the final slot layout already in
                // place.
                PlayerTeam.RearrangeSlots(selectedSlot, animate: false);
            } else {
                Debug.LogError("Something is wrong! No selected card in data!", null);
            }
        }

        //Offset opponents to get a different number player cards to fill vertical slots
        private int GetOffsetIndex(int selectedIndex, int offset) {
            // Maps a 1-based index plus an offset back into 1 to 4. For example, (4, 1) gives ((3
            // + 1) % 4) + 1 = 1, and (2, 3) gives (4 % 4) + 1 = 1.
            return ((selectedIndex - 1 + offset) % 4) + 1;
        }

        private void UpdateQualityDisplay() {
            LeftBrankaUIController.HeightRatio = BrankaHeights.x;
            RightBrankaUIController.HeightRatio = BrankaHeights.y;

            // Each side gets true when its height is not above the other's, so equal heights pass
            // true to both controllers.
            LeftBrankaUIController.SetArrowColor(BrankaHeights.x <= BrankaHeights.y);
            RightBrankaUIController.SetArrowColor(BrankaHeights.y <= BrankaHeights.x);
        }

        #endregion

        #region Quality
        //Quality calculator
         void RecalcQuality() {

            // Worked example with the limit at 100: opponent 300 and player 150 cap the opponent
            // at 250. Two boosts of 10 make the player 170, and one sabotage of 10 brings the
            // opponent to 240. The result is then floored at 0.
            int originalOpponentTeamQuality = OpponentTeam.GetTeamQuality();
            int originalPlayerTeamQuality = PlayerTeam.GetTeamQuality();

            OpponentTeamQuality = Mathf.Min(originalOpponentTeamQuality, originalPlayerTeamQuality + Player1MaxDiffereneceLimit);
            PlayerTeamQuality = originalPlayerTeamQuality + BoostBought * BoostAddition;
            OpponentTeamQuality -= SabotageBought * SabotageSubstraction;
            OpponentTeamQuality = Mathf.Max(OpponentTeamQuality, 0);

             // The team controllers get the change from their original quality, here -60 and +20,
             // before UpdateTeamStats refreshes them.
             OpponentTeam.QualityAddition = OpponentTeamQuality - originalOpponentTeamQuality;
             PlayerTeam.QualityAddition = PlayerTeamQuality - originalPlayerTeamQuality;

             OpponentTeam.UpdateTeamStats();
             PlayerTeam.UpdateTeamStats();

            BrankaHeights = CardQualityUtils.QualityToBrankaHeights(OpponentTeamQuality, PlayerTeamQuality, QualityClippingLimit, 0f, 1f);
        }

        void UpdateQualityBtns()
        {

            if (GlobalData.StatsData.MatchesPlayed < ShowFromMatch)
            {
                if (BoostButton != null)
                {
                    BoostButton.gameObject.SetActive(false);
                }

                if (SabotageButton != null)
                {
                    SabotageButton.gameObject.SetActive(false);
                }

                if (VideoSabotageButton != null)
                {
                    VideoSabotageButton.gameObject.SetActive(false);
                }

                return;
            }

            // With an odd MatchesPlayed, or with no video ready, the paid diamond variant is shown
            // instead.
            if (GlobalData.StatsData.MatchesPlayed % 2 == 0 && MobileManager.Instance.IsRewardedVideoReady) //On true, sabotage button will be video only
            {
                SabotageButton.gameObject.SetActive(false);
                VideoSabotageButton.gameObject.SetActive(true);
            }else

            {
                VideoSabotageButton.gameObject.SetActive(false);
                SabotageButton.gameObject.SetActive(true);
            }

            // Boosting needs the player's lead to be under the limit and fewer than BoostCap
            // boosts. With a limit of 50, a lead of 45 still allows one more boost, and the next
            // 10 points make it 55, which hides the button.
            bool allowBoost = PlayerTeamQuality - OpponentTeamQuality < QualityClippingLimit && BoostBought < BoostCap;
            // The middle test is the same as saying the player's lead is under the limit. Sabotage
            // also needs the opponent above 0 and fewer than SabotageCap purchases.
            bool allowSabotage = OpponentTeamQuality > 0 &&
                                  OpponentTeamQuality - PlayerTeamQuality > -QualityClippingLimit &&
                                  SabotageBought < SabotageCap;

            if (_videoAdWatched == true)
            {
                allowSabotage = false;
            }

            BoostButton.gameObject.SetActive(allowBoost);

            // Only the variant switched on above is re-evaluated, so the other variant stays
            // hidden.
            if (SabotageButton.gameObject.activeInHierarchy)
            {
                SabotageButton.gameObject.SetActive(allowSabotage);
            }

            if (VideoSabotageButton.gameObject.activeInHierarchy)
            {
                VideoSabotageButton.gameObject.SetActive(allowSabotage);
            }

            // The price shown is for the next purchase, because it is based on the count already
            // bought.
            BoostButton.SetPrice(CurrencyID.Coins, GetCoinPriceForBoost(BoostBought));

            if (SabotageButton.gameObject.activeInHierarchy) {
                SabotageButton.SetPrice(CurrencyID.Diamonds, GetDiamondPriceForBoost(SabotageBought));
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Writes the player side: RightCard1 is the leveled card. The remaining IDs fill
        /// RightCard2 to RightCard4 in the order attacker, midfielder, defender, goalkeeper,
        /// skipping empty IDs and the leveled card. A Level is only overwritten when cached card
        /// data exists; otherwise the setup keeps its earlier level.
        /// </summary>
        void UpdatePlayerCardSettings() {
            Settings.RightCard1Setup.CardID = CampaignGlobalData.CurrentLeveledCardID;
            Settings.RightCard1Setup.PlayedPosition = PlayerTeam.GetTeamCardPosition(CampaignGlobalData.CurrentLeveledCardID);

            var cardData = CardData.GetCachedCardData(CampaignGlobalData.CurrentLeveledCardID);
            
            if (cardData != null) {
                Settings.RightCard1Setup.Level = cardData.Level;
            }

            List<CardID> restCards = new List<CardID>() {
                 CampaignGlobalData.AttackerEnumID, CampaignGlobalData.MidfielderEnumID,
                CampaignGlobalData.DefenderEnumID, CampaignGlobalData.GoalKeeperEnumID
            }
            .Where(id => id != CardID.Empty && id != CampaignGlobalData.CurrentLeveledCardID)
            .ToList();

            var cardSetups = new LevelCardSetup[3] { Settings.RightCard2Setup, Settings.RightCard3Setup, Settings.RightCard4Setup };

            for (int i = 0; i < restCards.Count; i++) {
                var restCard = restCards[i];
                var cardSetup = cardSetups[i];

                cardSetup.CardID = restCard;
                cardSetup.PlayedPosition = PlayerTeam.GetTeamCardPosition(restCard);

                var resCardData = CardData.GetCachedCardData(restCard);
                if (resCardData != null) {
                    cardSetup.Level = resCardData.Level;
                }
            }
        }
        #endregion

        #region Boosting and Sabotagging

        int GetDiamondPriceForBoost(int level) {
            // The argument is the number already bought, so with a base of 1 the sabotages cost 1,
            // 2, 3 and so on diamonds.
            return (level + 1) * BoostBaseDiamondPrice;
        }

        int GetCoinPriceForBoost(int level) {
            return (level + 1) * BoostBaseCoinPrice;
        }

        #endregion

        #region Game Events

        public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null) {
            // After a card upgrade, that card becomes the selected card for the game and quality
            // is recalculated. The display and buttons are refreshed as well.
            if (eventID == UpgradeCardController.PropagationEventName && param != null) {
                // The upgrade event's param is a CardID. The slot is updated and the stats
                // refreshed before that card is made the game card, and the whole recalculation
                // chain runs because the upgrade changes team quality.
                var teamUpgradedCardId = (CardID)param;
                if (teamUpgradedCardId != CardID.Empty) {
                    PlayerTeam.UpdateSlot(teamUpgradedCardId);
                    PlayerTeam.UpdateTeamStats();

                    if (_selectedCardForGame != null) {
                        _selectedCardForGame.DeselectCardForGame();
                    }
                    _selectedCardForGame = PlayerTeam.GetCardFromTeam(teamUpgradedCardId);
                    _selectedCardForGame.SelectCardForGame();
                    PlayerTeam.RearrangeSlots((PlayerTeam.GetSlotByCardID(teamUpgradedCardId) as BeforeLevelTeamSlot), animate: false);

                    UpdatePlayerCardSettings();
                    RecalcQuality();
                    UpdateQualityDisplay();
                    UpdateQualityBtns();
                }
            } else if (eventID == SelectPlayerTutorial.SelectPlayerTutID && param != null && (int)param == 1) {
                // The tutorial event with param 1 acts exactly like pressing the switch button.
                OnSwitchPlayerClick();
            }

            // Every event, handled here or not, stops propagation.
            stopPropagation = true;
        }

        #endregion

        #region OnButton Clicks

        public void OnPlayClicked() {
          SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Only LeftCard1 and RightCard1 carry the adjusted qualities. Each shield preset is
            // GetShieldsForDefense of that quality, capped by its side's maximum.
            Settings.LeftCard1Setup.Quality = OpponentTeamQuality;
            Settings.RightCard1Setup.Quality = PlayerTeamQuality;

            Settings.LeftCard1Setup.ShieldPresetValue = Mathf.Min(
                CardUpgradeConstants.GetShieldsForDefense(OpponentTeamQuality),
                CardUpgradeConstants.OpponentMaxShields);
            Settings.LeftCard1Setup.MaxShields = CardUpgradeConstants.OpponentMaxShields;

            Settings.RightCard1Setup.ShieldPresetValue = Mathf.Min(
                CardUpgradeConstants.GetShieldsForDefense(PlayerTeamQuality),
                CardUpgradeConstants.PlayerMaxShields);
            Settings.RightCard1Setup.MaxShields = CardUpgradeConstants.PlayerMaxShields;

            // For example, opponent 260 and player 200 with ShieldPlus1At 20 give a delta of 60,
            // which adds 60 / 20 = 3 shields, still capped at OpponentMaxShields. A delta of
            // exactly 20 adds nothing because the test is strict.
            var qualityDelta = OpponentTeamQuality - PlayerTeamQuality;
            if (qualityDelta > ShieldPlus1At) {
                Settings.LeftCard1Setup.ShieldPresetValue = Mathf.Min(
                    Settings.LeftCard1Setup.ShieldPresetValue + (qualityDelta / ShieldPlus1At),
                    CardUpgradeConstants.OpponentMaxShields);
            }

            // The teams' own GetTeamQuality values, which RecalcQuality starts from, are stored
            // next to the adjusted ones.
            Settings.LeftCard1Setup.OriginalQuality = OpponentTeam.GetTeamQuality();
            Settings.RightCard1Setup.OriginalQuality = PlayerTeam.GetTeamQuality();

            Singleton<PlayfabManager>.Instance.OnMatchStarting(Settings);

            // PlayfabManager is told about the match before the window closes. StartMatch runs
            // only in the completion action, after the close has finished.
            CloseWindow(payload: true,
                completionAction: () => {
                    SoccerCampaignsManager.Instance.StartMatch(Settings);
                });
        }

        public void OnCloseClicked() {
          SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
          // Closing from any screen other than the multiplayer screen also switches to that screen
          // once the window has closed.
          if (ScreenMgr.CurrentScreenID != ScreenIDs.MULTIPLAYER_SCREEN) {
            CloseWindow(completionAction: () => {
                ScreenMgr.ChangeScreen(ScreenIDs.MULTIPLAYER_SCREEN);
            });
          } else {
            CloseWindow();
          }
              
    }

        private void OnBoostClicked() {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // This repeats the lead test from UpdateQualityBtns. The cap is handled by hiding the
            // button once BoostBought reaches BoostCap.
            if (PlayerTeamQuality - OpponentTeamQuality < QualityClippingLimit) {
                int currentPrice = GetCoinPriceForBoost(BoostBought);

                if (Currency.Instance.Coins >= currentPrice) {
                    //No quality limit hit, allow the boost
                    Currency.Instance.Coins -= currentPrice;
                    BoostBought += 1;

                    // The currency is deducted and the count increased before the recalculation,
                    // so the new quality and the next price both reflect this purchase.
                    FirebaseManager.LogBoostClicked(_campaignMatch.LevelNumber, CurrencyUtils.IDToSaveID(CurrencyID.Coins), currentPrice);

                    RightBrankaUIController.BlinkGreen();
                    LeftBrankaUIController.BlinkRed();

                    RecalcQuality();
                    UpdateQualityDisplay();
                    UpdateQualityBtns();

                    CreateExplosionParticle(PlayerTeamQualityText);

                    if (BoostBought >= BoostCap) {
                        BoostButton.gameObject.SetActive(false);
                    }
                }
                else {
                    // With too few coins, the shop opens on the Coins tab, and the shop view is
                    // logged.
                    FirebaseManager.LogShopScreenShow(NewShopWindowController.Tab.Coins.ToString(), GetOpenedWindowDetail().WindowId.ToString());
                    GetOpenedWindowDetail().ShowShop(NewShopWindowController.Tab.Coins);
                }
            }
        }

        private void OnSabotageClicked() {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Same gate as allowSabotage except for the cap, which is handled by hiding the button
            // afterwards.
            if (OpponentTeamQuality > 0 && OpponentTeamQuality - PlayerTeamQuality > -QualityClippingLimit) {
                int currentPrice = GetDiamondPriceForBoost(SabotageBought);

                if (Currency.Instance.Diamonds >= currentPrice) {
                    //No quality limit hit, allow the sabotage
                    Currency.Instance.Diamonds -= currentPrice;
                    SabotageBought += 1;

                    FirebaseManager.LogSabotageClicked(_campaignMatch.LevelNumber, CurrencyUtils.IDToSaveID(CurrencyID.Diamonds), currentPrice);

                    RightBrankaUIController.BlinkGreen();
                    LeftBrankaUIController.BlinkRed();

                    RecalcQuality();
                    UpdateQualityDisplay();
                    UpdateQualityBtns();

                    CreateExplosionParticle(OppoonentTeamQualityText);

                    if (SabotageBought >= SabotageCap) {
                        SabotageButton.gameObject.SetActive(false);
                    }
                }
                else {
                    // With too few diamonds, the shop opens on the Diamonds tab.
                    FirebaseManager.LogShopScreenShow(NewShopWindowController.Tab.Diamonds.ToString(), GetOpenedWindowDetail().WindowId.ToString());
                    GetOpenedWindowDetail().ShowShop(NewShopWindowController.Tab.Diamonds);
                }
            }
        }

        void CreateExplosionParticle(Text qualityText) {
            if (qualityText == null) {
                return;
            }

            // The particle is created at the origin and parented under the quality text. Its local
            // and anchored positions are then reset to zero so it sits on the text, and it is
            // scaled by 50.
            var cachedParticle = Instantiate(ExplosionParticle,Vector3.zero,Quaternion.identity);
            cachedParticle.transform.SetParent(qualityText.transform);

            var rectTransform = cachedParticle.GetComponent<RectTransform>();
            rectTransform.localPosition = new  Vector3(0,0,0);
            rectTransform.anchoredPosition = new  Vector3(0,0,0);
            rectTransform.localScale = new  Vector3(50,50,50);
        }

        void OnVideoClicked() {

            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The click is logged even when no video is ready. The video is shown only when one is
            // ready.
            FirebaseManager.LogSabotageClicked(_campaignMatch.LevelNumber, "Video", 1);

            if (MobileManager.Instance.IsRewardedVideoReady) {
                MobileManager.Instance.ShowRewardedVideoIfReady(SabotageVideoID);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed) {
            if (locationID == SabotageVideoID && completed) {
                if (!_videoAdWatched) {
                    // The configured value is saved only on the first completion in an opening, so
                    // a second completion does not save 25 over it.
                    _configuredSabotageSubstraction = SabotageSubstraction;
                }
                _videoAdWatched = true;
                // The video replaces any paid sabotages with a single one of 25.
                // PrepareToOpenWindow restores the configured SabotageSubstraction for later
                // openings of this component.
                SabotageBought = 1;
                // For example, two paid sabotages at 10 took 20 points off the opponent. After the
                // video, the opponent loses 1 × 25 = 25 points.
                SabotageSubstraction = 25;

                RecalcQuality();
                UpdateQualityDisplay();
                UpdateQualityBtns();
                VideoSabotageButton.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}
