/*
 * Pairs a primary and a secondary chest ID in a value type; Default returns both as Undefined, the
 * state that marks a chest slot as empty.
 */
namespace Assets.Scripts.Objects.Chests
{
    public struct ChestFullID
    {
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;

        public ChestFullID(ChestID chestID, ChestSecondaryID secondaryID)
        {
            ChestID = chestID;
            SecondaryID = secondaryID;
        }

        public static ChestFullID Default()
        {
            return new ChestFullID(ChestID.Undefined, ChestSecondaryID.Undefined);
        }
    }
}
