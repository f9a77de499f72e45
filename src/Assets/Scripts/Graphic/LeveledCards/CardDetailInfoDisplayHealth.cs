/*
 * Health readout that pairs a number, colored by remaining fraction, with a three-layer fill bar
 * that animates changes. SetHealth sets the text and then always calls UpdateFill, which maps
 * health into the MinFill..MaxFill band. On damage, HealthFill drops at once and DelayedFill
 * trails it down. On healing, AdditionFill jumps to the new level and HealthFill catches up after
 * a pause. One coroutine field is shared, so each change stops the running animation before
 * starting its own.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoDisplayHealth : CardDetailInfoDisplay {
        public Image HealthFill;
        public Image DelayedFill;
        public Image AdditionFill;
        /// <summary>
        /// The bar is remapped so 0 health draws at 0.09 and full health at 0.97 instead of the raw
        /// 0..1.
        /// </summary>
        private const float MinFill = 0.09f;
        private const float MaxFill = 0.97f;
        private const float HealDelayDuration = 0.5f;
        private const float FillChangeDuration = 0.5f;
        private Coroutine coroutine;
        public Color UntouchedColor = Color.white;
        public Color TouchedColor = Color.white;
        public Color UnderHalfColor = Color.white;
        public Color CriticalColor = Color.white;
        public bool ChangeColor;

        /// <summary>
        /// reset snaps the bar with no animation. Color example with MaxValue 100: 100 or more
        /// gives UntouchedColor, 60 gives TouchedColor, 40 gives UnderHalfColor, 20 gives
        /// CriticalColor.
        /// </summary>
        public void SetHealth(int value, int MaxValue, bool reset = false) {
            // Even when the text is hidden here, the fill update at the end still runs.
            if (value == base.DefaultValue) {
                base.Set(string.Empty);
            } else {
                if (ChangeColor) {
                    if (value >= MaxValue) {
                        base.Text.color = this.UntouchedColor;
                    } else {
                        // The clamp to 0 happens only inside this ChangeColor branch, so only then
                        // does a negative value reach the text and bar as 0.
                        value = Mathf.Max(0, value);
                        float healthFraction = (value * 1.0f) / ((float)MaxValue);
                        if (healthFraction >= 0.5f) {
                            base.Text.color = this.TouchedColor;
                        } else if (healthFraction >= 0.25f) {
                            base.Text.color = this.UnderHalfColor;
                        } else {
                            base.Text.color = this.CriticalColor;
                        }
                    }
                }
                base.Set(value.ToString());
            }
            // Mathf.Lerp clamps its fraction to 0..1, so health above MaxValue caps the bar at
            // MaxFill.
            this.UpdateFill(value, (float)MaxValue, reset);
        }

        private void UpdateFill(float newValue, float maxHealth, bool reset) {
            float percentage = newValue / maxHealth;
            // Example: 50 of 100 gives 0.5, and Lerp(0.09, 0.97, 0.5) = 0.53.
            float curFill = Mathf.Lerp(MinFill, MaxFill, percentage);
            // A reset also zeroes both overlay layers so no leftover damage or heal preview
            // remains.
            if (reset) {
                if (coroutine != null) {
                    StopCoroutine(coroutine);
                    coroutine = null;
                }
                HealthFill.fillAmount = curFill;
                AdditionFill.fillAmount = 0.0f;
                DelayedFill.fillAmount = 0.0f;
                return;
            }

            // An equal fill matches neither branch, so the bar and any running animation are left
            // alone.
            if (curFill < HealthFill.fillAmount) {
                // Damage taken
                if (DelayedFill.fillAmount < HealthFill.fillAmount) {
                    // Raises the trailing layer to the old level first, so the lost chunk is
                    // visible before it shrinks toward the new level over 0.5 s with no delay.
                    DelayedFill.fillAmount = HealthFill.fillAmount;
                }
                if (coroutine != null) {
                    StopCoroutine(coroutine);
                }
                coroutine = StartCoroutine(UpdateDelayedHealth(this.DelayedFill, curFill, 0.0f, HealDelayDuration));
                HealthFill.fillAmount = curFill;
                AdditionFill.fillAmount = 0.0f;
            } else if (curFill > HealthFill.fillAmount) {
                // Healing
                AdditionFill.fillAmount = curFill;
                DelayedFill.fillAmount = 0.0f;

                if (coroutine != null) {
                    StopCoroutine(coroutine);
                }
                // HealthFill is not set here. The coroutine waits HealDelayDuration, then grows it
                // over FillChangeDuration while AdditionFill already shows the target.
                coroutine = StartCoroutine(UpdateDelayedHealth(HealthFill, curFill, HealDelayDuration, FillChangeDuration));
            }
        }

        /// <summary>
        /// Speed is fixed from the starting gap, so the move takes about animationDuration. The
        /// delay loop accumulates Time.deltaTime one frame at a time, and the value snaps to the
        /// target once within 0.01.
        /// </summary>
        private IEnumerator UpdateDelayedHealth(Image target, float targetPercentage, float delaySeconds, float animationDuration) {
            float difference = Mathf.Abs(target.fillAmount - targetPercentage);
            float changePerSecond = difference / animationDuration;
            for (float t = 0; t < delaySeconds; t += Time.deltaTime) {
                yield return null;
            }
            while (Mathf.Abs(target.fillAmount - targetPercentage) > 0.01f) {
                target.fillAmount = Mathf.MoveTowards(target.fillAmount, targetPercentage, changePerSecond * Time.deltaTime);
                yield return null;
            }
            target.fillAmount = targetPercentage;
        }
    }
}
