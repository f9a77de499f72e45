/*
 * Keeps the album's detail panel in step with the highlighted card through three highlight
 * callbacks. Each loads the selected character's current character, hat and accessory cards, swaps
 * the highlighted card into its own slot and passes the set with the matching AlbumTab to
 * CardDetail. For example, highlighting a hat shows the selected character wearing that hat with
 * their current accessory.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class SelectedCardDisplay : ReactToHighlightedCardBehaviour
    {
        public CardDetailController CardDetail;

        protected override void OnHighlightedCardChanged(CharacterCard character)
        {
            var selectedCharacter = CampaignGlobalData.SelectedCharacter;
            selectedCharacter.WithLvls().GetCards(out CharacterCard card, out HatCard hat, out AccessoryCard accessory);

            UpdateCardDetail(character, hat, accessory, AlbumTab.Character);
        }

        protected override void OnHighlightedHatChanged(HatCard hat)
        {
            var selectedCharacter = CampaignGlobalData.SelectedCharacter;
            selectedCharacter.WithLvls().GetCards(out CharacterCard card, out HatCard oldHat, out AccessoryCard accessory);

            UpdateCardDetail(card, hat, accessory, AlbumTab.Hat);
        }

        protected override void OnHighlightedAccessoryChanged(AccessoryCard accessory)
        {
            var selectedCharacter = CampaignGlobalData.SelectedCharacter;
            selectedCharacter.WithLvls().GetCards(out CharacterCard card, out HatCard hat, out AccessoryCard oldAccessory);

            UpdateCardDetail(card, hat, accessory, AlbumTab.Accessory);
        }

        /// <summary>
        /// Nothing is shown without a character card that has a definition, so a highlighted hat or
        /// accessory needs a selected character.
        /// </summary>
        private void UpdateCardDetail(CharacterCard card, HatCard hat, AccessoryCard accessory, AlbumTab albumTab)
        {
            if (card == null || card.Definition == null)
            {
                return;
            }

            CardDetail.DisplayCard(card, hat, accessory, albumTab);
        }
    }
}
