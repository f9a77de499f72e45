/*
 * Character tab stack. It feeds all character card IDs and their cached cards into the base stack,
 * and highlights the card of the selected character.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Screens.AlbumScreen
    {
    /// <summary>
    /// Card stack container for player cards.
    /// </summary>
    public class AlbumCardStackPlayers : AAlbumCardsStack<CharacterCardID, PlayerCardController>
        {
        protected override List<CharacterCardID> GetAllAvailableCardIDs()
            {
            return ABaseCardDefinition<CharacterCardID, CharacterCardDefinition>.GetAllAvailableCardIDs();
            }

        public override AlbumTab TabToDisplayIn => AlbumTab.Character;

        protected override ICard<CharacterCardID> GetCachedCard(CharacterCardID cardID)
            {
            return ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.GetCachedCard(cardID);
            }

        public override void HighlightSelectedCard()
            {
            // The lookup uses the selected character's CardID. A null result, as for an ID not yet
            // bound, leaves every card unhighlighted.
            CharacterSettings settings = CampaignGlobalData.SelectedCharacter;
            PlayerCardController card = GetCardControllerByID(settings.CardID);
            if (card != null)
                card.HighlightCard();
            }
        }
    }
