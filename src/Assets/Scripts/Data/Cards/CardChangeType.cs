namespace Assets.Scripts.Data.Cards
{
    /// <summary>
    /// What changed in a card's data, passed with each data change event. All is sent after the
    /// data is (re)loaded, so listeners refresh every field.
    /// </summary>
    public enum CardChangeType
    {
        All,
        NumOfCards,
        Level,
        Quality,
        Own,
        NewCard
    }
}
