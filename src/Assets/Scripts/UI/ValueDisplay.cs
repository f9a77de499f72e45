/*
 * Writes an integer into a TextMeshPro label with an optional text prefix; the subclass can also
 * swap an icon sprite.
 */
namespace Assets.Scripts.UI {
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ValueDisplay : MonoBehaviour {

        public TextMeshProUGUI AmountText;

        public string prefix;

        /// <summary>
        /// A null or empty prefix shows just the number; prefix "x" with 5 shows "x5".
        /// </summary>
        public void UpdateAmountText(int amount) {
            if (string.IsNullOrEmpty(this.prefix)) {
                this.AmountText.text = amount.ToString();
            } else {
                this.AmountText.text = prefix + amount.ToString();
            }
        }

    }

    public class ValueDisplayWithSprite : ValueDisplay {

        public Image Image;

        /// <summary>
        /// A missing Image or a null sprite leaves the current sprite unchanged.
        /// </summary>
        public void UpdateSprite(Sprite sprite) {
            if (this.Image && sprite) {
                this.Image.sprite = sprite;
            }
        }

        public void UpdateSpriteAndText(int amount, Sprite sprite) {
            this.UpdateAmountText(amount);
            this.UpdateSprite(sprite);

        }

    }
}
