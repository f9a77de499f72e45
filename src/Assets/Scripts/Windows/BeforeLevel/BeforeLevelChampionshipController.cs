/*
 * Runs the window shown before a league match. It shows both teams, gives the opponent a strength
 * near the player team's own quality, and lets the player raise their side with coin boosts or
 * lower the opponent with diamond or rewarded-video sabotages. PrepareToOpenWindow takes the match
 * settings, resets the purchase counters and calls SetupWindow. After that, every change runs
 * RecalcQuality, then UpdateQualityDisplay, then UpdateQualityBtns, in that order, because each
 * one reads what the step before it wrote. Pressing play writes the final qualities and shields
 * into Settings and starts the match after the window closes.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Onboarding;
using Assets.Scripts.Windows.Tutorial;
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.CupSystem.League;
using UnityEngine;
using UnityEngine.UI;
using Assets.ExternalAssets.DorlaVia.CupSystem.Teams;
using Assets.ExternalAssets.DorlaVia.CupSystem.Players;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.Scripts.Windows.BeforeLevel
{
    /// <summary>
    /// BeforeLevelChampionshipController is loading data for Before level window and launching the match
    /// </summary>
    public class BeforeLevelChampionshipController : PuppetBaseWindowController
    {
        [Header("Window Objects")]
        public Button PlayButton;

        public Button CloseButton;

        [Header("Level Setup")]
        public LeagueLevelSetings Settings;

        public BeforeLevelTeamController OpponentTeam;
        public BeforeLevelTeamController PlayerTeam;

        public Image OpponentIcon;
        public Image PlayerIcon;

        public Text OpponentTeamNameText;
        public Text PlayerTeamNameText;

        public Button SwitchPlayerButton;

        public BrankaUIController LeftBrankaUIController;
        public BrankaUIController RightBrankaUIController;

        public BoostButtonController BoostButton;
        public BoostButtonController SabotageButton;
        public Button VideoSabotageButton;

        public Text PlayerTeamQualityText;
        public Text OppoonentTeamQualityText;

        public GameObject ExplosionParticle;

        /// <summary>
        /// Looks up the slot holding the card whose ID is in
        /// GlobalData.CampaignGlobalData.CurrentLeveledCardID, not the card last clicked. It is
        /// null when the team has no such slot or the slot is not a BeforeLevelTeamSlot.
        /// </summary>
        public BeforeLevelTeamSlot SelectedSlot => PlayerTeam.GetSlotByCardID(GlobalData.CampaignGlobalData.CurrentLeveledCardID) as BeforeLevelTeamSlot;


        [Header("Boosts")]
        public int BoostCap = 5;

        public int SabotageCap = 5;

        public int BoostAddition = 10;
        public int SabotageSubstraction = 10;

        /// <summary>
        /// Boost and sabotage buttons stay hidden until GlobalData.StatsData.MatchesPlayed reaches
        /// this count.
        /// </summary>
        public int ShowFromMatch = 11;

        public int BoostBaseCoinPrice = 500;
        public int BoostBaseDiamondPrice = 1;

        /// <summary>
        /// Purchases made during the current opening. They set both the quality change and the next
        /// price, and PrepareToOpenWindow sets them back to 0.
        /// </summary>
        public int BoostBought;
        public int SabotageBought;

        /// <summary>
        /// Largest quality gap that boosts or sabotages may still widen in the player's favour. It
        /// is also passed on when the quality pair is turned into BrankaHeights.
        /// </summary>
        public int QualityClippingLimit = 50;

        /// <summary>
        /// Upper limit on how far the opponent's quality may sit above the player team's real
        /// quality.
        /// </summary>
        public int Player1MaxDiffereneceLimit = 100;

        [Header("Quality")]
        public int OpponentTeamQuality;
        public int PlayerTeamQuality;
        /// <summary>
        /// Opponent base quality, rolled once in SetupWindow. Card upgrades made while the window
        /// is open raise the player's real quality, but this value stays the same.
        /// </summary>
        private int _artificialQuality;

        [Header("Shields")]
        public int ShieldPlus1At = 20;

        [Space(10)]
        public Vector2 BrankaHeights = new Vector2(1f, 1f);

        private SoccerMatch _campaignMatch;

        private bool _videoAdWatched = false;

        private int _currentLevel;

        /// <summary>
        /// Card that is highlighted by a click. It is kept apart from _selectedCardForGame, which
        /// is the card marked to play the match.
        /// </summary>
        private CardController _selectedCard;

        private CardController _selectedCardForGame;

        /// <summary>
        /// Holds the inspector value of SabotageSubstraction, captured on the first opening.
        /// OnVideoCompleted overwrites the field, so later openings restore it from here.
        /// </summary>
        private int? _configuredSabotageSubstraction;

        protected internal override void InitializeWindow()
        {
        }

        protected internal override void OnWindowOpened()
        {
            // Runs after PrepareToOpenWindow has filled the team, so OccupiedSlots shows the
            // current lineup.
            base.OnWindowOpened();

            if (SwitchPlayerButton != null)
            {
                // Switching players only makes sense when at least two slots hold cards.
                SwitchPlayerButton.gameObject.SetActive(PlayerTeam.OccupiedSlots.Length > 1);
            }
        }
        protected internal override void PrepareToOpenWindow(object context)
        {
            // The context must be a LeagueLevelSetings. Anything else makes the cast throw, before
            // any counters are reset.
            Settings = (LeagueLevelSetings)context;

            BoostBought = 0;
            SabotageBought = 0;
            _videoAdWatched = false;

            // On the first opening this records the configured amount. On every later opening it
            // undoes the 25 that a completed sabotage video may have written.
            if (_configuredSabotageSubstraction == null)
            {
                _configuredSabotageSubstraction = SabotageSubstraction;
            }
            else
            {
                SabotageSubstraction = _configuredSabotageSubstraction.Value;
            }

            _selectedCard = null;

            SetupWindow();
        }

        void OnEnable()
        {
            // Each AddListener here has a matching RemoveListener in OnDisable, so enabling the
            // window again does not register handlers twice.
            CardController.SignalOnCardClick.AddListener(OnCardClick);

            if (PlayButton != null)
            {
                PlayButton.onClick.AddListener(OnPlayClicked);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseClicked);
            }

            if (SwitchPlayerButton != null)
            {
                SwitchPlayerButton.onClick.AddListener(OnSwitchPlayerClick);
            }

            if (BoostButton != null)
            {
                BoostButton.OnButtonClickedSignal.AddListener(OnBoostClicked);
            }

            if (SabotageButton != null)
            {
                SabotageButton.OnButtonClickedSignal.AddListener(OnSabotageClicked);
            }
            VideoSabotageButton.onClick.AddListener(OnVideoClicked);

            // Completed rewarded videos reach OnVideoCompleted only while this window is enabled.
            MobileManager.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);

        }

        void OnDisable()
        {
            CardController.SignalOnCardClick.RemoveListener(OnCardClick);

            if (PlayButton != null)
            {
                PlayButton.onClick.RemoveListener(OnPlayClicked);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }

            if (SwitchPlayerButton != null)
            {
                SwitchPlayerButton.onClick.RemoveListener(OnSwitchPlayerClick);
            }


            if (BoostButton != null)
            {
                BoostButton.OnButtonClickedSignal.RemoveListener(OnBoostClicked);
            }

            if (SabotageButton != null)
            {
                SabotageButton.OnButtonClickedSignal.RemoveListener(OnSabotageClicked);
            }
            VideoSabotageButton.onClick.RemoveListener(OnVideoClicked);


            // MobileManager.Instance is checked for null only here, so removal is skipped when no
            // instance exists.
            if (MobileManager.Instance != null)
            {
                MobileManager.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
            }
        }

        private void OnCardClick(CardController cardController)
        {
            // Only one card stays highlighted: clicking a new card clears the highlight on the
            // previous one, and clicking the same card again leaves it alone.
            if (_selectedCard != null && _selectedCard != cardController)
            {
                _selectedCard.DeSelectCard();
            }

            PlayerTeam.ShowSecondHintArrow(cardController);

            _selectedCard = cardController;


            // The settings are read from the global current card ID, so a click on its own changes
            // only the highlight and hint arrow.
            UpdatePlayerCardSettings();
        }

        void OnSwitchPlayerClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            /* Equip next player */
            BeforeLevelTeamSlot selectedSlot = SelectedSlot;

            // SelectedSlot must be read before the slots are rearranged, because the next occupied
            // slot is found relative to it.
            BeforeLevelTeamSlot nextOccupiedSlot = PlayerTeam.GetNextOccupiedSlotAfter(selectedSlot);

            // Only one card is marked for play at a time: the old mark is cleared before the next
            // card gets it.
            if (_selectedCardForGame != null)
            {
                _selectedCardForGame.DeselectCardForGame();
            }

            nextOccupiedSlot.AttachedCard.SelectCardForGame();

            _selectedCardForGame = nextOccupiedSlot.AttachedCard;

            // The second argument is true here, while SetupWindow and OnGameEvent pass false.
            PlayerTeam.RearrangeSlots(nextOccupiedSlot, true);

            /* Update Player card settings */
            UpdatePlayerCardSettings();
        }

        void SetupWindow()
        {
            /* Randomize team quality with a gap */
            _artificialQuality = Mathf.Max(4, PlayerTeam.GetTeamQuality() + UnityEngine.Random.Range(-10, 10));

            RecalcQuality();

            UpdateQualityDisplay();

            UpdateQualityBtns();

            // Team1 is the opponent and fills the left side. Team2 is the player and fills the
            // right side, matching LeftCard1Setup and RightCard1Setup.
            TeamDefinition opponentTeamDefinition = TeamPresets.GetTeamDefinition(Settings.MatchSetup.Team1);
            OpponentIcon.sprite = opponentTeamDefinition.TeamSprite;
            OpponentTeamNameText.text = opponentTeamDefinition.NameTerm.GetTranslation();

            TeamDefinition playerTeamDefinition = TeamPresets.GetTeamDefinition(Settings.MatchSetup.Team2);
            PlayerIcon.sprite = playerTeamDefinition.TeamSprite;
            PlayerTeamNameText.text = playerTeamDefinition.NameTerm.GetTranslation();


            /* Equip first player */
            CardController currentCardController = PlayerTeam.GetCardFromTeam(GlobalData.CampaignGlobalData.CurrentLeveledCardID);

            // Read before the RearrangeSlots call below, which moves this slot into place.
            BeforeLevelTeamSlot selectedSlot = SelectedSlot;

            if (currentCardController != null)
            {
                currentCardController.SelectCardForGame();

                _selectedCard = currentCardController;
                _selectedCardForGame = currentCardController;

                // Only when the current card is found on the team; otherwise the right card setup
                // is left as it was.
                UpdatePlayerCardSettings();
            }

            if (selectedSlot != null)
            {
                PlayerTeam.RearrangeSlots(selectedSlot, false);
            }
            else
            {
                Debug.LogError("Something is wrong! No selected card in data!");
            }

            /* Setup Opponent */
            PlayerFillerSO.TeamPlayers oppPlayers = LeagueCup.Instance.PlayerFillerSO.GetTeamPlayers(Settings.MatchSetup.Team1);

            // If no opponent lineup is stored for Team1 yet, four random cards are drawn. They are
            // passed to SaveCouple with save set, and its returned record is used for the
            // opponent.
            if (oppPlayers == null)
            {
                CardID[] cards = new CardID[4];
                CardUtils.GetRandomCards(ref cards);
                oppPlayers = LeagueCup.Instance.PlayerFillerSO.SaveCouple(Settings.MatchSetup.Team1, cards[0].ToStringID(), cards[1].ToStringID(), cards[2].ToStringID(), cards[3].ToStringID(), save: true);
            }

            // All four opponent cards are placed with level 0, and the first opponent card is
            // selected.
            OpponentTeam.InitializeEnemySlots(oppPlayers.Player1.ToEnum(), 0, oppPlayers.Player2.ToEnum(), 0, oppPlayers.Player3.ToEnum(), 0, oppPlayers.Player4.ToEnum(), 0);
            OpponentTeam.SelectEnemyCard(0);

            // Only the opponent's first card goes into the match settings, at a fixed level of 1
            // whatever its slot level is.
            Settings.LeftCard1Setup.CardID = oppPlayers.Player1.ToEnum();
            Settings.LeftCard1Setup.Level = 1;

            Settings.LeftCard1Setup.PlayedPosition = OpponentTeam.GetTeamCardPosition(oppPlayers.Player1.ToEnum());
        }

        private void UpdateQualityDisplay()
        {
            LeftBrankaUIController.HeightRatio = BrankaHeights.x;
            RightBrankaUIController.HeightRatio = BrankaHeights.y;

            // Each side's arrow flag is true when its height is no greater than the other side's.
            // Equal heights set both flags true.
            LeftBrankaUIController.SetArrowColor(BrankaHeights.x <= BrankaHeights.y);
            RightBrankaUIController.SetArrowColor(BrankaHeights.y <= BrankaHeights.x);
        }

        private void RecalcQuality()
        {
            int qualityAddition = _artificialQuality;

            int playerTeamReal = PlayerTeam.GetTeamQuality();
            // The opponent starts from the rolled value, capped at real quality plus
            // Player1MaxDiffereneceLimit. Each boost adds BoostAddition to the player. Example:
            // artificial 57, real 60, 2 boosts and 1 sabotage at 10 each give player 80 and
            // opponent 47.
            OpponentTeamQuality = Mathf.Min(qualityAddition, playerTeamReal + Player1MaxDiffereneceLimit);
            PlayerTeamQuality = playerTeamReal + (BoostBought * BoostAddition);

            OpponentTeamQuality -= SabotageBought * SabotageSubstraction;

            // A large sabotage count cannot push the opponent below zero.
            OpponentTeamQuality = Mathf.Max(OpponentTeamQuality, 0);

            // Each team's QualityAddition is its change from its own base. In the example above
            // that is -10 for the opponent and +20 for the player, which UpdateTeamStats then
            // shows.
            OpponentTeam.QualityAddition =  OpponentTeamQuality - qualityAddition;
            PlayerTeam.QualityAddition = PlayerTeamQuality - playerTeamReal;

            OpponentTeam.UpdateTeamStats();
            PlayerTeam.UpdateTeamStats();

            BrankaHeights = CardQualityUtils.QualityToBrankaHeights(OpponentTeamQuality, PlayerTeamQuality,
                QualityClippingLimit);
        }

        private void UpdateQualityBtns()
        {
            // Too few matches played - don't show sabotage and boost
            if(GlobalData.StatsData.MatchesPlayed < ShowFromMatch)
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

            /* Show video or sabotage buttons depending on whether 
             * 1) Video is available
             * 2) Number of played matches is odd or even
             * 
             * Odd - Sabotage
             * Even - Video
             */
            if (GlobalData.StatsData.MatchesPlayed % 2 == 0 && MobileManager.Instance.IsRewardedVideoReady)
            {
                SabotageButton.gameObject.SetActive(false);
                VideoSabotageButton.gameObject.SetActive(true);
            }
            else
            {
                VideoSabotageButton.gameObject.SetActive(false);
                SabotageButton.gameObject.SetActive(true);
            }

            /* Update On/Off state for boosts */
            bool canBoost = PlayerTeamQuality - OpponentTeamQuality < QualityClippingLimit && (BoostBought < BoostCap);
            // Sabotage needs an opponent above zero and the same lead limit as boosting, written
            // from the opponent's side.
            bool canSabotage = OpponentTeamQuality > 0 && OpponentTeamQuality - PlayerTeamQuality > -QualityClippingLimit && (SabotageBought < SabotageCap);

            // After a completed sabotage video, no further sabotage is offered for the rest of
            // this opening.
            if (_videoAdWatched)
            {
                canSabotage = false;
            }

            BoostButton.gameObject.SetActive(canBoost);

            // activeInHierarchy is true only for the button chosen above, as long as its parents
            // are active. So only that button is narrowed by canSabotage, and the other stays
            // hidden.
            if (SabotageButton.gameObject.activeInHierarchy)
            {
                SabotageButton.gameObject.SetActive(canSabotage);
            }

            if (VideoSabotageButton.gameObject.activeInHierarchy)
            {
                VideoSabotageButton.gameObject.SetActive(canSabotage);
            }


            /* Updates prices */
            BoostButton.SetPrice(CurrencyID.Coins, GetCoinPriceForBoost(BoostBought));
            
            if (SabotageButton.gameObject.activeInHierarchy)
            {
                SabotageButton.SetPrice(CurrencyID.Diamonds, GetDiamondPriceForBoost(SabotageBought));
            }
        }

        private void UpdatePlayerCardSettings()
        {
            // The player's match card always comes from the global current card ID, not from
            // _selectedCard or _selectedCardForGame.
            Settings.RightCard1Setup.CardID = GlobalData.CampaignGlobalData.CurrentLeveledCardID;
            Settings.RightCard1Setup.PlayedPosition = PlayerTeam.GetTeamCardPosition(GlobalData.CampaignGlobalData.CurrentLeveledCardID);

            /* Set Level in settings to actual level */
            CardData cachedCardData = CardData.GetCachedCardData(GlobalData.CampaignGlobalData.CurrentLeveledCardID);

            // Without cached card data, the level from an earlier call or from the settings asset
            // is kept.
            if (cachedCardData != null)
            {
                Settings.RightCard1Setup.Level = cachedCardData.Level;
            }
        }

        /// <summary>
        /// Price grows linearly with the number already bought. With a base price of 1, sabotages
        /// cost 1, 2, 3 diamonds and so on.
        /// </summary>
        private int GetDiamondPriceForBoost(int level)
        {
            return (level + 1) * BoostBaseDiamondPrice;
        }

        private int GetCoinPriceForBoost(int level)
        {
            return (level + 1) * BoostBaseCoinPrice;
        }

        /// <summary>
        /// Both known events lead to a full refresh of the affected state. stopPropagation is set
        /// to true for every event, handled or not.
        /// </summary>
        public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            if (eventID == UpgradeCardController.PropagationEventName && param != null)
            {
                // The parameter is unboxed as a CardID, so any other non-null type throws here.
                CardID cardID = (CardID) param;

                if(cardID != CardID.None)
                {
                    /* Update team and refresh stats */
                    PlayerTeam.UpdateSlot(cardID);
                    PlayerTeam.UpdateTeamStats();

                    /* Update player card */
                    if (_selectedCardForGame != null)
                    {
                        _selectedCardForGame.DeselectCardForGame();
                    }

                    // The upgraded card becomes the match card. This assumes the team still holds
                    // it, because SelectCardForGame is called on the result without a check.
                    _selectedCardForGame = PlayerTeam.GetCardFromTeam(cardID);
                    _selectedCardForGame.SelectCardForGame();

                    PlayerTeam.RearrangeSlots(PlayerTeam.GetSlotByCardID(cardID) as BeforeLevelTeamSlot, rewards: false);

                    UpdatePlayerCardSettings();

                    /* Recalculate quality */
                    RecalcQuality();
                    UpdateQualityDisplay();
                    UpdateQualityBtns();
                }
            }
            else
            {
                // The tutorial fires this with param 1 to run the same switch as the button.
                if (eventID == SelectPlayerTutorial.SelectPlayerTutID && param != null && (int)param == 1)
                {
                    OnSwitchPlayerClick();
                }
            }

            stopPropagation = true;
        }

        public void OnPlayClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            /* Setup and start match */
            Settings.LeftCard1Setup.Quality = OpponentTeamQuality;
            Settings.RightCard1Setup.Quality = PlayerTeamQuality;

            // Each side's base shields come from its final quality and are capped at that side's
            // maximum.
            Settings.LeftCard1Setup.ShieldPresetValue = Mathf.Min(CardUpgradeConstants.GetShieldsForDefense(OpponentTeamQuality), CardUpgradeConstants.OpponentMaxShields);
            Settings.LeftCard1Setup.MaxShields = CardUpgradeConstants.OpponentMaxShields;

            Settings.RightCard1Setup.ShieldPresetValue = Mathf.Min(CardUpgradeConstants.GetShieldsForDefense(PlayerTeamQuality), CardUpgradeConstants.PlayerMaxShields);
            Settings.RightCard1Setup.MaxShields = CardUpgradeConstants.PlayerMaxShields;

            /* Add extra shields for opponent when it is much stronger than the player */
            int diff = OpponentTeamQuality - PlayerTeamQuality;

            // Strictly greater than, so a gap of exactly 20 adds nothing. A gap of 45 adds 45 / 20
            // = 2 shields with integer division, and the total still cannot exceed
            // OpponentMaxShields.
            if (diff > ShieldPlus1At)
            {
                Settings.LeftCard1Setup.ShieldPresetValue = Mathf.Min(Settings.LeftCard1Setup.ShieldPresetValue + (diff / ShieldPlus1At), CardUpgradeConstants.OpponentMaxShields);
            }

            // The match starts only in the close callback, after the window has finished closing.
            CloseWindow(true, () => { LeagueCup.Instance.StartMatch(Settings); });
        }

        public void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Closing from another screen also returns the player to the multiplayer screen once
            // the window is shut.
            if(ScreenMgr.CurrentScreenID != ScreenIDs.MULTIPLAYER_SCREEN)
            {
                CloseWindow(null, () =>
                {
                    ScreenMgr.ChangeScreen(ScreenIDs.MULTIPLAYER_SCREEN);
                });
            }
            else
            {
                CloseWindow();
            }
        }

        private void OnBoostClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Only the quality gap is checked here. The cap is enforced by hiding the button once
            // BoostBought reaches BoostCap.
            if (PlayerTeamQuality - OpponentTeamQuality < QualityClippingLimit)
            {
                // Get coins from player
                int price = GetCoinPriceForBoost(BoostBought);

                if (Currency.Instance.Coins >= price)
                {
                    Currency.Instance.Coins -= price;

                    BoostBought++;

                    // The logged level comes from _campaignMatch when one is set, otherwise from
                    // _currentLevel.
                    FirebaseManager.LogBoostClicked(_campaignMatch != null ? _campaignMatch.LevelNumber : _currentLevel, CurrencyUtils.IDToSaveID(CurrencyID.Coins), price);

                    RightBrankaUIController.BlinkGreen();
                    LeftBrankaUIController.BlinkRed();

                    RecalcQuality();
                    UpdateQualityDisplay();
                    UpdateQualityBtns();

                    CreateExplosionParticle(PlayerTeamQualityText);

                    if (BoostBought >= BoostCap)
                    {
                        BoostButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // When the player has too few coins, nothing is bought; the event is logged
                    // and the shop opens on the coin tab.
                    FirebaseManager.LogShopScreenShow(NewShopWindowController.Tab.Coins.ToString(), GetOpenedWindowDetail().WindowId.ToString());
                    GetOpenedWindowDetail().ShowShop(NewShopWindowController.Tab.Coins);
                }
            }
        }

        private void OnSabotageClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Same lead limit as canSabotage in UpdateQualityBtns. The cap is handled by hiding
            // the button.
            if (OpponentTeamQuality > 0 && OpponentTeamQuality - PlayerTeamQuality > -QualityClippingLimit)
            {
                // Get diamonds from player
                int price = GetDiamondPriceForBoost(SabotageBought);

                if (Currency.Instance.Diamonds >= price)
                {
                    Currency.Instance.Diamonds -= price;

                    SabotageBought++;

                    FirebaseManager.LogSabotageClicked(_campaignMatch != null ? _campaignMatch.LevelNumber : _currentLevel, CurrencyUtils.IDToSaveID(CurrencyID.Diamonds), price);

                    RightBrankaUIController.BlinkGreen();
                    LeftBrankaUIController.BlinkRed();

                    RecalcQuality();
                    UpdateQualityDisplay();
                    UpdateQualityBtns();


                    CreateExplosionParticle(OppoonentTeamQualityText);

                    if (SabotageBought >= SabotageCap)
                    {
                        SabotageButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // When the player has too few diamonds, nothing is bought; the event is logged
                    // and the shop opens on the diamond tab.
                    FirebaseManager.LogShopScreenShow(NewShopWindowController.Tab.Diamonds.ToString(), GetOpenedWindowDetail().WindowId.ToString());
                    GetOpenedWindowDetail().ShowShop(NewShopWindowController.Tab.Diamonds);
                }
            }
        }

        /// <summary>
        /// Places a copy of ExplosionParticle as a child of the given quality text, centred on its
        /// anchor and scaled by 50. A null text creates nothing.
        /// </summary>
        private void CreateExplosionParticle(Text qualityText)
        {
            if (qualityText == null)
            {
                return;
            }

            var go = Instantiate(ExplosionParticle, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(qualityText.transform);
            var trans = go.GetComponent<RectTransform>();
            trans.localPosition = new Vector3(0, 0, 0);
            trans.anchoredPosition = new Vector3(0, 0, 0);
            trans.localScale = new Vector3(50, 50, 50);
        }

        /// <summary>
        /// Location ID that links the ad request in OnVideoClicked to its result in
        /// OnVideoCompleted.
        /// </summary>
        private const string SabotageVideoID = "sabotage";

        void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // The click is logged with the "Video" currency and price 1 before readiness is
            // checked, so it is recorded even when no video is shown.
            FirebaseManager.LogSabotageClicked(_campaignMatch != null ? _campaignMatch.LevelNumber : _currentLevel, "Video", 1);

            if (MobileManager.Instance.IsRewardedVideoReady)
            {
                MobileManager.Instance.ShowRewardedVideoIfReady(SabotageVideoID);
            }
        }

        private void OnVideoCompleted(String locationID, bool completed)
        {
            // Results for other ad locations, and videos that were not finished, are ignored.
            if (locationID == SabotageVideoID && completed)
            {
                // Stays true until the next PrepareToOpenWindow. Until then UpdateQualityBtns
                // keeps both sabotage buttons hidden.
                _videoAdWatched = true;

                /* 1 sabotage */
                SabotageBought = 1;
                // Writes over the serialized field rather than a local, so the reduced opponent
                // strength is 25 points, and PrepareToOpenWindow restores the configured amount
                // on the next opening. With SabotageBought forced to 1, the opponent
                // quality after this is at most the capped artificial quality minus 25, floored at
                // 0.
                SabotageSubstraction = 25; /* Reset in case player did sabotage before */

                RecalcQuality();
                UpdateQualityDisplay();
                UpdateQualityBtns();

                // Hidden again explicitly after the refresh above, which could otherwise leave it
                // showing.
                VideoSabotageButton.gameObject.SetActive(false);
            }
        }
    }
}
