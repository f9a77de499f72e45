namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// Entries of the server's price table (title data PriceDefinition). Each has a short key,
    /// given by Currency.GetPriceNameAbbreviations, that both the table and the server's
    /// PayFromPriceTable use.
    /// </summary>
    public enum PriceNames
    {
        RevivePrice,
        CommonCardPrice,
        RareCardPrice,
        EpicCardPrice,
        LegendaryCardPrice,
        SwitchCardPrice,
        FoodBasePrice,
        CreateClanFee
    }
}
