/*
 * Stat display that can prefix positive values with "+" and tint the text by sign. Both numeric
 * overrides format the value and then call SetColor. The tint is applied even when the value
 * equals DefaultValue and the object is hidden.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoDisplayColor : CardDetailInfoDisplay {
        public Color Positive = Color.clear;
        public Color Negative = Color.clear;
        public bool ShowPlus;
        public bool UseColor;

        public override void SetPercent(int value) {
            if (value == DefaultValue) {
                this.Set(string.Empty);
            } else if (ShowPlus && (value > 0)) {
                this.Set($"+{value}%");
            } else {
                this.Set($"{value}%");
            }
            this.SetColor(value);
        }

        public override void Set(int value) {
            if (value == DefaultValue) {
                this.Set(string.Empty);
            } else if (ShowPlus && (value > 0)) {
                this.Set($"+{value}");
            } else {
                this.Set($"{value}");
            }
            this.SetColor(value);
        }

        /// <summary>
        /// Zero falls into the else branch, so it gets the Negative color. Both colors default to
        /// Color.clear, which makes the text fully transparent if UseColor is on and the colors are
        /// never assigned.
        /// </summary>
        private void SetColor(int value) {
            if (Text && UseColor) {
                if (value > 0) {
                    Text.color = Positive;
                } else {
                    Text.color = Negative;
                }
            }
        }

    }
}
