/*
 * Describes a card through a string ID, its definition, its per-player data and an unlock flag,
 * with a generic variant adding a typed ID.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    public interface ICard
    {
        string StringID { get; }
        ICardDef IDefinition { get; }
        ICardData IData { get; }

        bool Unlocked { get; }
    }

    public interface ICardData
    {
        int NumOfCardsOwned { get; set; }
        int Level { get; set; }
        bool Complete { get; }
        bool Owned { get; }
        bool NewCard { get; set; }
    }

    public interface ICard<TID> : ICard
    {
        TID ID { get; }
    }
}
