/*
 * Shows a character card slot as a head icon plus a level number, or hides both when the slot is
 * empty. Initialize is the only entry point. An Invalid card ID switches the slot off. Any other
 * ID is looked up through the LeveledCardPresets singleton, and the head sprite comes from that
 * definition's avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using TMPro;

namespace Assets.Scripts.Grahic.LeveledCards {
    public class CardIconDisplay : MonoBehaviour {
        public Image HeadIcon;
        public TextMeshProUGUI LevelText;

        /// <summary>
        /// Set only on the valid-card path, so an Invalid call leaves the value from the previous
        /// valid call in place.
        /// </summary>
        private int _selectedAbility;

        public void Initialize(CharacterCardID cardID, int level, int selectedAbility) {
            // Returns before touching the sprite or text, so whatever they held stays behind the
            // hidden objects.
            if (cardID == CharacterCardID.Invalid) {
                this.SetOccupied(false);
                return;
            }

            _selectedAbility = selectedAbility;

            this.SetOccupied(true);
            UpdateCardIcon(LeveledCardPresets.Instance.GetCardDefinition(cardID));
            UpdateLevel(level);
        }

        private void SetOccupied(bool isOccupied) {
            HeadIcon.gameObject.SetActive(isOccupied);
            LevelText.gameObject.SetActive(isOccupied);
        }

        private void UpdateLevel(int level) {
            LevelText.text = level.ToString();
        }

        private void UpdateCardIcon(CharacterCardDefinition cardDef) {
            HeadIcon.sprite = cardDef.AvatarDefinition.HeadSprite;
        }
    }
}
