/*
 * Decides whether a character card is unlocked. The card must have both a definition and data. It
 * is then unlocked if owned, or once the PlayFab player's level reaches AvailableFromLvl; a value
 * of 5 unlocks at level 5 or above.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.LeveledCards.Characters
{
    public class CharacterCard : ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>

    {
        public override bool Unlocked
        {
            get
            {
                if (Definition == null || Data == null)
                {
                    return false;
                }

                return Data.Owned ||
                       Definition.AvailableFromLvl <= PlayfabManager.Instance.Player.Level;
            }
        }
    }
}
