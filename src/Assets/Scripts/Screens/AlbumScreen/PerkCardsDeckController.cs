/*
 * Perk version of the deck. Awake hands the inspector Slots array to the base so its bulk methods
 * have slots to walk. Each of the three lookups picks the first occupied slot whose attached card
 * has the given perk ID.
 */
using System.Linq;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Screens.AlbumScreen
{
    using Graphic.LeveledCards;
    /// <summary>
    /// CardsDeckController for perks.
    /// </summary>
    public class PerkCardsDeckController : CardsDeckController<PerkID, PerkCardController>
    {
        #region Inspector fields
        public AlbumPerkSlot[] Slots;
        #endregion

        private void Awake()
        {
            _cardSlots = Slots;
        }

        public override PerkCardController GetCardFromTeam(PerkID cardID)
        {
            // Occupied is tested first, so slots whose card ID equals the default PerkID are
            // skipped before the ID comparison.
            var slot = _cardSlots.FirstOrDefault(s => (s.Occupied && (s.AttachedCard.LinkedCardID == cardID)));
            if (slot != null)
            {
                return slot.AttachedCard;
            }
            else
            {
                return null;
            }
        }

        public override AlbumSlot<PerkID, PerkCardController> GetSlotByID(PerkID cardID)
        {
            return (_cardSlots.FirstOrDefault(s => (s.Occupied && (s.AttachedCard.LinkedCardID == cardID))));
        }

        public override void UpdateSlot(Objects.LeveledCards.Presets.PerkID updatedCard)
        {
            var slot = _cardSlots.FirstOrDefault(s => (s.Occupied && (s.AttachedCard.LinkedCardID == updatedCard)));
            if (slot != null)
            {
                // Only the matching slot is re-initialised; an ID with no occupied slot is
                // ignored.
                slot.InitializeSlot();
            }
        }
    }
}
