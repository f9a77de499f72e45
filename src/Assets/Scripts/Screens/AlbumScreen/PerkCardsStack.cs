/*
 * Plugs perk cards into the generic card stack. The available IDs come from the perk definition's
 * static list, and each card object comes from the perk card cache by ID. A card is hidden from
 * the stack while its controller reports it as selected.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Graphic.LeveledCards;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// CardsStack for perks.
    /// </summary>
    public class PerkCardsStack : ACardsStack<PerkID, PerkCardController>
    {
        protected override List<PerkID> GetAllAvailableCardIDs()
        {
            return ABaseCardDefinition<PerkID, PerkDefinition>.GetAllAvailableCardIDs();
        }

        protected override ICard<PerkID> GetCachedCard(PerkID cardID)
        {
            return ABaseCard<PerkID, PerkDefinition, PerkData, PerkCard>.GetCachedCard(cardID);
        }

        protected override bool ShouldHideCard(PerkCardController cardController)
        {
            return cardController.IsSelected();
        }
    }
}
