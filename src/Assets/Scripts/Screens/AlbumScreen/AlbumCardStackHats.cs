/*
 * Hat tab stack. It gives the base stack every hat ID and each hat's cached card, and highlights
 * the selected character's hat when it is shown.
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
    /// Card stack container for hats.
    /// </summary>
    public class AlbumCardStackHats : AAlbumCardsStack<HatID, HatCardController>
        {
        protected override List<HatID> GetAllAvailableCardIDs()
            {
            return ABaseCardDefinition<HatID, HatDefinition>.GetAllAvailableCardIDs();
            }

        public override AlbumTab TabToDisplayIn => AlbumTab.Hat;

        protected override ICard<HatID> GetCachedCard(HatID cardID)
            {
            return ABaseCard<HatID, HatDefinition, HatCardData, HatCard>.GetCachedCard(cardID);
            }

        public override void HighlightSelectedCard()
            {
            // Highlighting is skipped when the selected hat has no bound controller, for example
            // before the first refresh.
            CharacterSettings settings = CampaignGlobalData.SelectedCharacter;
            HatCardController card = GetCardControllerByID(settings.HatID);
            if (card != null)
                card.HighlightCard();
            }

        }
    }
