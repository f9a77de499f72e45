/*
 * Shows a value and its maximum in one label as value, delimiter, maximum, and rewrites the text
 * on every change.
 */
namespace Assets.Scripts.UI {
    using TMPro;
    using UnityEngine;

    public class ValueFractionDisplay : MonoBehaviour {

        /// <summary>
        /// Assigned in the Inspector; every text update writes to it.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _displayText;

        private int _value;
        private int _maximum;

        public string Delimiter = " / ";

        public int Value {
            get {
                return this._value;
            }
            set {
                this._value = value;
                this.UpdateDisplayText();
            }
        }

        public int Maximum {
            get {
                return this._maximum;
            }
            set {
                this._maximum = value;
                this.UpdateDisplayText();
            }
        }

        /// <summary>
        /// Sets both numbers before a single redraw, so a change in both never passes through a
        /// state where value exceeds maximum; a value above maximum is logged and clamped, e.g. (7,
        /// 5) shows "5 / 5".
        /// </summary>
        public void SetValueAndMaximum(int value, int maximum) {
            if (value > maximum) {
                Debug.LogError("Displayed value is higher than displayed maximum. Clamping.");
                value = maximum;
            }

            this._value = value;
            this._maximum = maximum;
            this.UpdateDisplayText();
        }

        /// <summary>
        /// Only logs when value exceeds maximum; the text is still written unclamped.
        /// </summary>
        private void UpdateDisplayText() {
            if (this._value > this._maximum) {
                Debug.LogError("Displayed value is higher than displayed maximum. You can use SetValueAndMaximum() to set them at the same time.");
            }

            // A maximum of int.MaxValue is drawn as "-", e.g. "3 / -".
            this._displayText.text = $"{this._value}{this.Delimiter}{(this._maximum != int.MaxValue ? this._maximum.ToString() : "-")}";
        }
    }
}
