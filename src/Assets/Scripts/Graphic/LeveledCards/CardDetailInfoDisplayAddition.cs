/*
 * Adds a signed bonus label to the stat display. Positive bonuses get a "+" prefix, negative ones
 * keep their own minus sign, and zero hides the label along with the optional AdditionalGO
 * companion. When Additional is unassigned the call does nothing.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoDisplayAddition : CardDetailInfoDisplay {
        public TextMeshProUGUI Additional;
        public GameObject AdditionalGO;

        public void SetAdditional(int add) {
            if (Additional != null) {
                if (add > 0) {
                    Additional.text = "+" + add.ToString();
                } else if (add < 0) {
                    Additional.text = add.ToString();
                } else {
                    Additional.gameObject.SetActive(false);
                    if (AdditionalGO) {
                        AdditionalGO.SetActive(false);
                    }
                    // Returning here skips the re-activation below, so a zero bonus stays hidden.
                    return;
                }
                Additional.gameObject.SetActive(true);
                if (AdditionalGO) {
                    AdditionalGO.SetActive(true);
                }
            }
        }
    }
}
