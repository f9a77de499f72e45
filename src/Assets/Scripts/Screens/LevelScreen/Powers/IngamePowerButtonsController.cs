/*
 * Drives the slide-out menu of in-match power buttons. Clicking the powers button toggles all
 * active buttons between height 0 and 80 with staggered bounce tweens. Each button's height tween
 * gets an id from a fixed hash plus the button's hash. Before new tweens start, running tweens
 * with that id are completed, so quick re-clicks never leave two tweens fighting over one button.
 * The controller hides itself once a perk is used and no button is still active.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public class IngamePowerButtonsController : MonoBehaviour
    {
        public List<IngamePowerButton> Buttons;
        public Button PowersButton;
        public Animation PowersButtonAnimation;
        public Image BlinkingImage;

        /// <summary>
        /// Seconds per button height tween. The stagger uses ButtonTweenSequenceWait, so with the
        /// defaults the third button opening starts 0.08 s after the first.
        /// </summary>
        public float ButtonTweenDuration = 0.08f;
        public float ButtonTweenSequenceWait = 0.04f;

        /// <summary>
        /// Base for per-button tween ids. Adding a button's GetHashCode gives each button its own
        /// id, which ToggleAllAvailableButtons uses to find and complete that button's tweens.
        /// </summary>
        private readonly int TweenerID = "PowerButton".GetHashCode();

        /// <summary>
        /// Tracks whether the menu is open. It is flipped after each toggle, so the first click
        /// opens.
        /// </summary>
        private bool opened;

        private void Start()
        {
            foreach (var button in Buttons)
                button.Setup();
        }

        private void OnEnable()
        {
            if (PowersButton)
                PowersButton.onClick.AddListener(OnPowersButtonClicked);

            foreach (var powerButton in Buttons)
            {
                var rect = powerButton.GetComponent<RectTransform>();
                // Collapses every button to zero height each time the controller is enabled, so
                // the first toggle always opens from a closed state.
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, 0);

                // OnDisable removes this same listener, so enabling the controller again never
                // registers OnPerkUsed twice.
                powerButton.SignalOnPerkUsed.AddListener(OnPerkUsed);
            }
        }

        private void OnDisable()
        {
            if (PowersButton)
                PowersButton.onClick.RemoveListener(OnPowersButtonClicked);

            foreach (var powerButton in Buttons)
                powerButton.SignalOnPerkUsed.RemoveListener(OnPerkUsed);
        }

        private void OnPowersButtonClicked()
        {
            // Stops the attention animation and makes the blinking image fully transparent once
            // the player has interacted.
            PowersButtonAnimation.enabled = false;

            BlinkingImage.color = new Color(
                BlinkingImage.color.r,
                BlinkingImage.color.g,
                BlinkingImage.color.b,
                0
            );

            ToggleAllAvailableButtons(!opened);
            opened = !opened;
        }

        /// <summary>
        /// Opening staggers buttons top to bottom with delays 0, 1, 2 times the wait; closing
        /// counts down from the active count - 1 so the last one goes first.
        /// </summary>
        private void ToggleAllAvailableButtons(bool show)
        {
            // When closing, the count starts at active count - 1. With 3 active buttons the delays
            // are 2, 1 and 0 waits, so the bottom button collapses first.
            var order = 0;
            if (!show)
                order = Buttons.FindAll(b => b.Active).Count - 1;

            // Completes, rather than kills, any of this controller's running tweens, so each
            // button snaps to its target height before the new tween reads rt.sizeDelta.y as its
            // start.
            var tweenerList = DOTween.PlayingTweens();
            foreach (var powerButton in Buttons)
                if (tweenerList != null)
                    foreach (var tweener in tweenerList)
                    {
                        var buttonTweenerId = TweenerID + powerButton.GetHashCode();
                        if (tweener.intId.Equals(buttonTweenerId))
                            tweener.Complete();
                    }

            foreach (var powerButton in Buttons)
            {
                // Inactive buttons take no stagger slot, so the delays among the active ones stay
                // consecutive.
                if (!powerButton.Active) continue;

                var rt = powerButton.GetComponent<RectTransform>();
                if (!show)
                {
                    DOTween
                        .To(() => rt.sizeDelta.y, value => { rt.sizeDelta = new Vector2(rt.sizeDelta.x, value); },
                            0f, ButtonTweenDuration)
                        .SetDelay(order * ButtonTweenSequenceWait)
                        .SetEase(Ease.OutBounce)
                        .SetId(TweenerID + powerButton.GetHashCode());
                    order--;
                }
                else
                {
                    // Opening activates the GameObject before growing it. Closing only shrinks it
                    // to 0 and leaves it active.
                    powerButton.gameObject.SetActive(true);
                    DOTween
                        .To(() => rt.sizeDelta.y, value => { rt.sizeDelta = new Vector2(rt.sizeDelta.x, value); }, 80f,
                            ButtonTweenDuration)
                        .SetDelay(order * ButtonTweenSequenceWait)
                        .SetEase(Ease.OutBounce)
                        .SetId(TweenerID + powerButton.GetHashCode());
                    order++;
                }
            }
        }

        private void OnPerkUsed()
        {
            var anyButtonsRemaining = false;
            foreach (var button in Buttons)
                if (button.Active)
                {
                    anyButtonsRemaining = true;
                    break;
                }

            // Deactivating the object runs OnDisable, which removes this listener and the
            // powers-button click handler.
            gameObject.SetActive(anyButtonsRemaining);
        }
    }
}
