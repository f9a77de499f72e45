/*
 * Shows one stat value and hides the whole object when the value carries no information. The
 * numeric setters hide when the value equals DefaultValue; otherwise they format it and pass it to
 * Set(string). Set(string) treats the empty string as "hide". It toggles this object and, when
 * Text lives on a separate child, that child too. Subclasses override the numeric setters to
 * change formatting.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoDisplay : MonoBehaviour {
        public TextMeshProUGUI Text;
        public int DefaultValue;

        /// <summary>
        /// Toggles only this object and always hides a separate Text child. After Set(true) the
        /// frame is visible but empty until Set(string) supplies text.
        /// </summary>
        public virtual void Set(bool show) {
            base.gameObject.SetActive(show);
            if ((Text != null) && (Text.gameObject != base.gameObject)) {
                Text.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// With DefaultValue 0, SetPercent(0) hides the display and SetPercent(15) shows "15%".
        /// </summary>
        public virtual void SetPercent(int value) {
            if (value == DefaultValue) {
                this.Set(string.Empty);
            } else {
                this.Set(value + "%");
            }
        }

        /// <summary>
        /// The value matching DefaultValue is the hide case, e.g. a zero bonus when DefaultValue is
        /// 0.
        /// </summary>
        public virtual void Set(int value) {
            if (value == DefaultValue) {
                this.Set(string.Empty);
            } else {
                this.Set(value.ToString());
            }
        }

        /// <summary>
        /// Only string.Empty hides. Null is not equal to it, so null takes the show branch.
        /// </summary>
        public virtual void Set(string value) {
            if (value != string.Empty) {
                base.gameObject.SetActive(true);
                if (Text && (Text.gameObject != base.gameObject)) {
                    Text.gameObject.SetActive(true);
                }
                SetText(value);
            } else {
                base.gameObject.SetActive(false);
                if (Text && (Text.gameObject != base.gameObject)) {
                    Text.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Re-checks for empty and a missing Text, so a display with no Text reference still
        /// toggles visibility without failing.
        /// </summary>
        private void SetText(string text) {
            if ((Text != null) && (text != string.Empty)) {
                if (Text.gameObject != base.gameObject) {
                    Text.gameObject.SetActive(true);
                }
                Text.text = text;
            }
        }
    }
}
