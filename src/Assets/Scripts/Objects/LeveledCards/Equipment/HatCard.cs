/*
 * A hat card is unlocked when it has both definition and data and one of three holds: it is owned,
 * the PlayFab player's level has reached AvailableFromLvl, or its ID is Undefined, which then
 * always counts as unlocked.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;

namespace Assets.Scripts.Objects.LeveledCards.Equipment
{
    public class HatCard : ABaseCard<HatID, HatDefinition, HatCardData, HatCard>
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
                       (Definition.AvailableFromLvl <= PlayfabManager.Instance.Player.Level) ||
                       ID == HatID.Undefined;
            }
        }
    }
}
