namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A card display that can be bound to a card by its ID, such as a rewarded card.
    /// </summary>
    public interface ICardLinkable<TID>
    {
        void LinkCard(TID cardID);
    }
}
