/*
 * Accessory tab stack. It feeds every accessory ID and the cached accessory card objects into the
 * base stack, and highlights the accessory of the currently selected character.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Equipment;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// Card stack container for Accessories.
    /// </summary>
    public class AlbumCardStackAccessories : AAlbumCardsStack<AccessoryID, AccessoryCardController>
    {
        protected override List<AccessoryID> GetAllAvailableCardIDs()
        {
            return ABaseCardDefinition<AccessoryID, AccessoryDefinition>.GetAllAvailableCardIDs();
        }

        public override AlbumTab TabToDisplayIn => AlbumTab.Accessory;

        protected override ICard<AccessoryID> GetCachedCard(AccessoryID cardID)
        {
            return ABaseCard<AccessoryID, AccessoryDefinition, AccessoryCardData, AccessoryCard>.GetCachedCard(cardID);
        }

        public override void HighlightSelectedCard()
        {
            // If the selected character's accessory has no bound controller, nothing is
            // highlighted.
            CharacterSettings settings = CampaignGlobalData.SelectedCharacter;
            AccessoryCardController card = GetCardControllerByID(settings.AccessoryID);
            if (card != null)
                card.HighlightCard();
        }
    }
}
