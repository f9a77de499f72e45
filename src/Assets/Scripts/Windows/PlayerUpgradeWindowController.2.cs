/*
 * Plays the card level-up screen. When the window is opened with a CardID, it loads the cached
 * card and shows each stat at its lower level, next to the per-level addition. As the animator
 * fires UpgradingAnimEvents signals, each stat counts up and the needed-card count counts down to
 * zero. The Skip button speeds the animator by SkipSpeedMultiplier and hides itself, which makes
 * every running LerpValue snap to its end value. The continue signal restores normal speed and
 * starts the album tutorial; TutorialAlbumBtnWindowCallback closes the window, goes home and
 * records the tutorial step.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.PlayerUpgrade;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class PlayerUpgradeWindowController : DefaultWindowController
    {
        /// <summary>
        /// Factor applied to UpgradingAnim.speed when Skip is pressed; with 5 the animator runs
        /// five times faster until OnContinueButtonShown sets it back to 1.
        /// </summary>
        public float SkipSpeedMultiplier = 5;

        public CardDetailStat Strength;
        public CardDetailStat Speed;
        public CardDetailStat Jump;
        public Text LevelText;
        public Text CardCount;
        public CardController CardController;

        public Button CloseButton;
        public Button SkipButton;
        public Button ContinueButton;

        public GameObject NewAbility;
        public UpgradingAnimEvents events;
        public Text Name;

        public Animator UpgradingAnim;

        public TutorialAlbumController AlbumController;

        /// <summary>
        /// _neededCard is both the count shown for this level and the start value of the countdown
        /// in ShowCardSum.
        /// </summary>
        private int _neededCard;
        private int _numCard;

        private Card _card;

        /// <summary>
        /// Each stat keeps a previous value (level - 1 additions) and an actual value (level
        /// additions); UpdateVisual fills both and the Show methods animate between them, so they
        /// must be set before the animation signals fire.
        /// </summary>
        private int _previousStrength;
        private int _actualStrength;
        private int _previousSpeed;
        private int _actualSpeed;
        private int _previousJump;
        private int _actualJump;


        /// <summary>
        /// Besides hooking signals and buttons, this re-shows the Skip button on every enable,
        /// since a skip or continue in an earlier run left it hidden and a hidden Skip button makes
        /// LerpValue end at once.
        /// </summary>
        private void OnEnable()
        {
            if (events)
            {
                events.SignalOnBonusStrenght.AddListener(ShowStrenght);
                events.SignalOnShowedBonusJump.AddListener(ShowJump);
                events.SignalOnShowedBonusSpeed.AddListener(ShowSpeed);
                events.SignalOnCardNum.AddListener(ShowCardSum);
                events.SignalOnContinueButton.AddListener(OnContinueButtonShown);
            }
            if (CloseButton != null) CloseButton.onClick.AddListener(OncloseClick);
            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(true);
                SkipButton.onClick.AddListener(SkipAnimation);
            }
        }

        /// <summary>
        /// Removes the same listeners OnEnable adds, so re-enabling the window does not deliver
        /// each signal twice.
        /// </summary>
        private void OnDisable()
        {
            if (events)
            {
                events.SignalOnBonusStrenght.RemoveListener(ShowStrenght);
                events.SignalOnShowedBonusJump.RemoveListener(ShowJump);
                events.SignalOnShowedBonusSpeed.RemoveListener(ShowSpeed);
                events.SignalOnCardNum.RemoveListener(ShowCardSum);
                events.SignalOnContinueButton.RemoveListener(OnContinueButtonShown);
            }
            if (CloseButton != null) CloseButton.onClick.RemoveListener(OncloseClick);
            if (SkipButton != null) SkipButton.onClick.RemoveListener(SkipAnimation);
        }

        /// <summary>
        /// Leaves the upgrade window for home: closes through this controller and through the
        /// WindowManager, triggers the navigation bar's tutorial home action, then marks
        /// AlbumTutorial4Played completed and saves the hints data.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowDetail wd, object context)
        {
            OncloseClick();
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.UpgradeWindow, null);

            FindObjectOfType<NavigationBarController>().TutorialOnHomeClicked();

            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial4Played" });
            GlobalData.HintsData.Save();
        }

        private void OncloseClick()
        {
            CloseWindow();
        }

        /// <summary>
        /// Binds the card view and puts the name, level, card count and stat rows into their
        /// starting state before the animation runs.
        /// </summary>
        private void UpdateVisual()
        {
            CardController.LinkCard(_card.CardID);

            var level = _card.Data.Level;
            Name.text = _card.Definition.AliasName;
            LevelText.text = level.ToString();
            // CardCount starts at the needed count for this level and ShowCardSum later counts it
            // down to 0.
            _neededCard = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(level);
            _numCard = _card.Data.NumOfCardsOwned;
            CardCount.text = _neededCard.ToString();

            // Each stat is its base plus LevelAddition per level: with base Speed 10,
            // LevelAddition 2 and level 3, previous is 10 + 2*2 = 14 and actual is 10 + 2*3 = 16,
            // so the row shows 14 with +2 until ShowSpeed animates it to 16. The cast truncates
            // LevelAddition, so 2.5 would add 2 per level.
            _previousSpeed = _card.Definition.Speed + (int)CardUpgradeConstants.LevelAddition * (level - 1);
            _actualSpeed = _card.Definition.Speed + (int)CardUpgradeConstants.LevelAddition * (level);
            Speed.SetValue(_previousSpeed);
            Speed.SetAddition((int)CardUpgradeConstants.LevelAddition);
            
            _previousJump = _card.Definition.Jump + (int)CardUpgradeConstants.LevelAddition * (level - 1);
            _actualJump = _card.Definition.Jump + (int)CardUpgradeConstants.LevelAddition * (level);
            Jump.SetValue(_previousJump);
            Jump.SetAddition((int)CardUpgradeConstants.LevelAddition);

            _previousStrength = _card.Definition.Attack + (int)CardUpgradeConstants.LevelAddition * (level - 1);
            _actualStrength = _card.Definition.Attack + (int)CardUpgradeConstants.LevelAddition * (level);
            Strength.SetValue(_previousStrength);
            Strength.SetAddition((int)CardUpgradeConstants.LevelAddition);
        }

        /// <summary>
        /// Only a CardID payload loads a card; any other content leaves _card and the shown values
        /// unchanged.
        /// </summary>
        protected internal override void PrepareToOpenWindow(object content)
        {
            if (content is Assets.Scripts.Objects.LeveledCards.Presets.CardID)
            {
                var id = (Assets.Scripts.Objects.LeveledCards.Presets.CardID) content;
                _card = Card.GetCachedCard(id);

                UpdateVisual();
            }
        }

        /// <summary>
        /// Called on the animator's strength signal; the three stat handlers each animate from the
        /// previous to the actual value over 1 second.
        /// </summary>
        private void ShowStrenght()
        {
            StartCoroutine(LerpValue(_previousStrength, _actualStrength, 1f, Strength));
        }

        private void ShowJump()
        {
            StartCoroutine(LerpValue(_previousJump, _actualJump, 1f, Jump));
        }

        private void ShowSpeed()
        {
            StartCoroutine(LerpValue(_previousSpeed, _actualSpeed, 1f, Speed));
        }

        /// <summary>
        /// Counts the CardCount text down from the needed number to 0 over 0.75 seconds; no stat
        /// row is passed, so only the text changes.
        /// </summary>
        private void ShowCardSum()
        {
            StartCoroutine(LerpValue(_neededCard, 0, 0.75f, null, CardCount));
        }

        /// <summary>
        /// Moves a stat row, a text label or both from startValue to endValue over time seconds,
        /// rounding each frame to the nearest int; halfway through a 1-second run from 14 to 16 the
        /// fraction is 0.5 and the label shows 15.
        /// </summary>
        private IEnumerator LerpValue(float startValue, float endValue, float time, CardDetailStat label,
            Text textLabel = null)
        {
            // The loop below runs once per frame until time has passed or the Skip button is
            // hidden, so SkipAnimation and OnContinueButtonShown end it early; a null SkipButton
            // never stops it.
            var start = Time.time;
            // ReSharper disable once Unity.NoNullPropagation
            while (Time.time - start < time && (SkipButton == null || SkipButton.gameObject.activeSelf))
            {
                float lerp = (Time.time - start) / time;
                float value = Mathf.Lerp(startValue, endValue, lerp);
                if (textLabel != null)
                {
                    textLabel.text = Mathf.RoundToInt(value).ToString();
                }
                if (label != null)
                {
                    label.SetValue(Mathf.RoundToInt(value));
                }

                yield return null;
            }

            // Whether the loop timed out or was cut short, the labels are set to the exact end
            // value here, since the last frame's fraction stays below 1.
            if (label != null)
            {
                label.SetValue(Mathf.RoundToInt(endValue));
            }
            if (textLabel != null)
            {
                textLabel.text = Mathf.RoundToInt(endValue).ToString();
            }
        }

        /// <summary>
        /// Hiding the Skip button ends every running LerpValue on the next frame, while the faster
        /// animator brings the remaining signals and the continue signal sooner.
        /// </summary>
        private void SkipAnimation()
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (SkipButton != null) SkipButton.gameObject.SetActive(false);

            UpgradingAnim.speed = SkipSpeedMultiplier;
        }

        /// <summary>
        /// Fired when the continue button appears: hides Skip, which snaps any running counters to
        /// their end values, restores normal animator speed and hands this controller to the album
        /// tutorial.
        /// </summary>
        private void OnContinueButtonShown()
        {
            // ReSharper disable once Unity.NoNullPropagation
            if (SkipButton != null) SkipButton.gameObject.SetActive(false);

            UpgradingAnim.speed = 1;
            AlbumController.InitializeTutorial(this);
        }
    }
}
