/*
 * Plays the level-up presentation for one character card. PrepareToOpenWindow fetches the cached
 * card for the CharacterCardID it receives. UpdateVisual fills the card view and seeds the stat
 * rows with the previous level's values, and then the Animator is restarted. Animation events then
 * call ShowStrenght, ShowSpeed, ShowJump and ShowCardSum, each starting a coroutine that counts a
 * figure from its old value to its new one. The skip button speeds up the Animator and, by
 * deactivating itself, makes running count-ups jump to their end values; the continue event
 * restores normal speed.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.PlayerUpgrade;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class PlayerUpgradeWindowController : WindowControllerExtended
    {
        public CardDetailStat Strength;
        public CardDetailStat Speed;
        public CardDetailStat Jump;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI CardCount;
        public PlayerCardController PlayerCardController;
        public Button CloseButton;
        public Button SkipButton;
        public Button ContinueButton;
        public AbilityIconShow NewAbility;
        public UpgradingAnimEvents Events;
        /// <summary>
        /// Animator speed while skipping; 5 plays the rest of the animation five times faster.
        /// </summary>
        public float SkipSpeedMultiplier = 5f;
        public TextMeshProUGUI Name;

        public Animator UpgradingAnim;

        public TutorialAlbumController AlbumController;

        public Localize RarityText;
        public Image RarrityRibbon;

        /// <summary>
        /// Stats for the previous and the new level. UpdateVisual sets them, and the Show* handlers
        /// read them when their animation events fire.
        /// </summary>
        private CardUpgradeConstants.FootballLevelStatsNormalized _statsBefore;
        private CardUpgradeConstants.FootballLevelStatsNormalized _statsNow;
        /// <summary>
        /// Cards required for the new level; ShowCardSum counts this down to zero.
        /// </summary>
        private int _neededCard;
        private int _numCard;

        private CharacterCard _card;

        /// <summary>
        /// Subscribes to the animation events and buttons; HideWindow removes the same handlers.
        /// The skip button is re-shown on every opening because SkipAnimation and
        /// OnContinueButtonShown hide it.
        /// </summary>
        protected internal override void ShowWindow()
        {
            base.ShowWindow();

            if (Events)
            {
                Events.SignalOnBonusStrenght.AddListener(ShowStrenght);
                Events.SignalOnShowedBonusJump.AddListener(ShowJump);
                Events.SignalOnShowedBonusSpeed.AddListener(ShowSpeed);
                Events.SignalOnCardNum.AddListener(ShowCardSum);
                Events.SignalOnContinueButton.AddListener(OnContinueButtonShown);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OncloseClick);
            }

            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(true);
                SkipButton.onClick.AddListener(SkipAnimation);
            }
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();

            if (Events)
            {
                Events.SignalOnBonusStrenght.RemoveListener(ShowStrenght);
                Events.SignalOnShowedBonusJump.RemoveListener(ShowJump);
                Events.SignalOnShowedBonusSpeed.RemoveListener(ShowSpeed);
                Events.SignalOnCardNum.RemoveListener(ShowCardSum);
                Events.SignalOnContinueButton.RemoveListener(OnContinueButtonShown);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OncloseClick);
            }

            if (SkipButton != null)
            {
                SkipButton.onClick.RemoveListener(SkipAnimation);
            }
        }

        /// <summary>
        /// Closes this window with the card as its result, then closes the upgrade-card window. It
        /// also moves the navigation bar to its home tutorial step and records the album tutorial
        /// step before saving hints. This requires a NavigationBarController in the scene.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
        {
            OncloseClick();

            WindowManager.Instance.CloseWindow(WindowID.UpgradeCard);
            FindObjectOfType<NavigationBarController>().TutorialOnHomeClicked();
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial4Played" });
            GlobalData.HintsData.Save();
        }

        void OncloseClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, doNotInterruptSameSFX: false,
                                 maxAmounSimultaneousInPlayerClip: 0, playerClipLength: float.MaxValue,
                                 audioSourceMaxDistance: float.MaxValue);

            // The card is returned as the window result.
            CloseWindow(_card);
        }

        /// <summary>
        /// Treats _card.Data.Level as the new level: it steps back one for the baseline stats, then
        /// forward again for the target. At Level 1 the baseline becomes level 0, so it is all
        /// zeros and the target is level 1's stats.
        /// </summary>
        void UpdateVisual()
        {
            // The card is shown as a non-interactive display outside the album, with its shadow
            // hidden.
            PlayerCardController.InAlbum = false;
            PlayerCardController.LinkCard(_card.ID);

            if (PlayerCardController.View && PlayerCardController.View.ShadowImage)
            {
                PlayerCardController.View.ShadowImage.gameObject.SetActive(false);
            }

            PlayerCardController.Interactable = false;

            int level = _card.Data.Level - 1;

            if (Name)
                Name.text = _card.Definition.GetLocalizedName();

            if (level <= 0)
            {
                _statsBefore = new CardUpgradeConstants.FootballLevelStatsNormalized(0, 0, 0);
            }
            else
            {
                _statsBefore = CardUpgradeConstants.GetFootballLevelStatsNormalized(_card.ID, level);
            }

            level += 1;
            _statsNow = CardUpgradeConstants.GetFootballLevelStatsNormalized(_card.ID, level);

            LevelText.text = level.ToString();

            // The ability icon shows only when the definition reports an ability unlocked at the
            // new level, meaning any index other than -1.
            if (NewAbility != null)
            {
                if (_card.Definition.IndexUnlockedAbilityAtLevel(level) != -1)
                {
                    NewAbility.gameObject.SetActive(true);

                    NewAbility.Show(_card);
                }
                else
                {
                    NewAbility.gameObject.SetActive(false);
                }

                NewAbility.gameObject.SetActive((_card.Definition.IndexUnlockedAbilityAtLevel(level) != -1)
                                                    ? true
                                                    : false);
            }

            // Rows start at the previous values with no addition; the animation events reveal the
            // gains later.
            Strength.SetTotalValue(_statsBefore.Attack);
            Speed.SetTotalValue(_statsBefore.Speed);
            Jump.SetTotalValue(_statsBefore.Jump);

            CardDetailStat[] stats = { Strength, Speed, Jump };

            foreach (var stat in stats)
            {
                stat.SetAddition(0);
            }

            // The counter starts at the cards needed for this level, and ShowCardSum later counts
            // it down to 0.
            _neededCard = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(level);
            _numCard = _card.Data.NumOfCardsOwned;

            CardCount.text = _neededCard.ToString();

            if (RarityText)
            {
                RarityText.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(_card.Definition.Rarity).Term;
            }

            if (RarrityRibbon)
            {
                RarrityRibbon.color = LeveledCardPresets.Instance.GetBackgroundColor(_card.Definition.Rarity);
            }
        }

        /// <summary>
        /// Shows the old value plus its gain. Going from 40 to 46 sets an addition of 6 and counts
        /// the total from 40 to 46 over one second. An unchanged stat gets addition 0 and no
        /// coroutine.
        /// </summary>
        void ShowStat(CardDetailStat statDisplay, int statBefore, int statNow)
        {
            statDisplay.SetTotalValue(statBefore);
            statDisplay.SetAddition(statNow - statBefore);

            bool animateVal = (statNow != statBefore);
            if (animateVal)
                StartCoroutine(LerpValue(statBefore, statNow, 1f, statDisplay));
        }

        protected internal override void PrepareToOpenWindow(object content)
        {
            // Content that is not a CharacterCardID leaves the previous card and visuals in place.
            if (content is CharacterCardID)
            {
                var id = (CharacterCardID)content;
                _card = CharacterCard.GetCachedCard(id);

                UpdateVisual();

                // Restart replays the upgrade animation from its start, and its events then drive
                // the stat reveals.
                UpgradingAnim.SetTrigger("Restart");
            }
        }

        void ShowStrenght()
        {
            ShowStat(Strength, _statsBefore.Attack, _statsNow.Attack);
        }

        void ShowJump()
        {
            ShowStat(Jump, _statsBefore.Jump, _statsNow.Jump);
        }

        void ShowSpeed()
        {
            ShowStat(Speed, _statsBefore.Speed, _statsNow.Speed);
        }

        void ShowCardSum()
        {
            // Counts the card number from the needed amount down to 0 over 0.75 seconds.
            StartCoroutine(LerpValue(_neededCard, 0f, 0.75f, null, CardCount));
        }

        /// <summary>
        /// Interpolates linearly by elapsed Time.time and writes the rounded value to whichever
        /// target is given; 40 to 46 over 1 s shows 43 at 0.5 s. The loop ends early once an
        /// existing skip button is deactivated. The exact end value is always written afterwards,
        /// so a skip snaps the display to the final figure.
        /// </summary>
        IEnumerator LerpValue(float startValue, float endValue, float time, CardDetailStat label, TextMeshProUGUI textLabel = null)
        {
            var start = Time.time;

            while (Time.time - start < time && (SkipButton == null || (SkipButton != null && SkipButton.gameObject.activeSelf)))
            {
                var lerp = (Time.time - start) / time;
                float value = Mathf.Lerp(startValue, endValue, lerp);

                if (textLabel != null)
                {
                    textLabel.text = Mathf.RoundToInt(value).ToString();
                }

                if (label != null)
                {
                    label.SetTotalValue(Mathf.RoundToInt(value));
                }

                yield return null;
            }

            if (label != null)
            {
                label.SetTotalValue(Mathf.RoundToInt(endValue));
            }

            if (textLabel != null)
            {
                textLabel.text = Mathf.RoundToInt(endValue).ToString();
            }
        }

        /// <summary>
        /// Hiding the skip button also ends any running LerpValue loops.
        /// </summary>
        void SkipAnimation()
        {
            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(false);
            }

            UpgradingAnim.speed = SkipSpeedMultiplier;
        }

        /// <summary>
        /// Runs when the animation reaches its continue button and restores normal speed after a
        /// skip.
        /// </summary>
        void OnContinueButtonShown()
        {
            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(false);
            }

            UpgradingAnim.speed = 1f;
        }
    }
}
