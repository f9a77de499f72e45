/*
 * Shows a small card icon: the head sprite from the card's definition and its level as text. An
 * empty slot (CharacterCardID.Undefined) hides both the icon and the level, and the early return leaves
 * the old sprite, level text and stored ability in place.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Grahic.LeveledCards
{
    public class CardIconDisplay : MonoBehaviour
    {
        public Image HeadIcon;
        public TextMeshProUGUI LevelText;

        int _selectedAbility;

        public void Initialize (CharacterCardID cardID, int level, int selectedAbility)
        {
            if( cardID == CharacterCardID.Undefined )
            {
                SetOccupied( false );
                return;
            }
            _selectedAbility = selectedAbility; 
            SetOccupied( true );
            // The sprite is the avatar's head sprite from the definition that the
            // LeveledCardPresets singleton returns for this ID.
            UpdateCardIcon( Singleton<LeveledCardPresets>.Instance.GetCardDefinition( cardID ) );
            UpdateLevel( level );
        }

        private void SetOccupied (bool isOccupied)
        {
            HeadIcon.gameObject.SetActive( isOccupied );
            LevelText.gameObject.SetActive( isOccupied );
        }

        private void UpdateLevel (int level)
        {
            LevelText.text = level.ToString();
        }

        private void UpdateCardIcon (CharacterCardDefinition cardDef)
        {
            HeadIcon.sprite = cardDef.AvatarDefinition.HeadSprite;
        }

    }

}
