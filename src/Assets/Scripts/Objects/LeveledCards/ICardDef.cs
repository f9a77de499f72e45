/*
 * Describes a card's fixed definition: localized name, rarity and the level it becomes available
 * from, optionally with a typed ID.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Objects.LeveledCards
{
    public interface ICardDef
    {
        string GetLocalizedName();
        RarityTag Rarity { get; }

        int AvailableFromLvl { get; }
    }

    public interface ICardDef<TID> : ICardDef
    {
        TID ID { get; }
    }
}
