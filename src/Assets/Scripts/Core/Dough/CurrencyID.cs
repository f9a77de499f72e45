namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// Every currency the player can hold. Values follow position and are stored in saves and
    /// serialized assets, so a new currency goes at the end. Only Coins, Diamonds and Energy are
    /// server virtual currencies (see Currency.Abbreviations); the others are kept on the device.
    /// </summary>
    public enum CurrencyID
    {
        /// <summary>
        /// default(CurrencyID), for amounts with no currency, such as a price text that is not a
        /// price.
        /// </summary>
        Undefined,
        Coins,
        Diamonds,
        /// <summary>
        /// Spent to play campaign matches; the server recharges it.
        /// </summary>
        Energy,
        /// <summary>
        /// Used up during matches to block the opponent's power-ups.
        /// </summary>
        Shields,
        /// <summary>
        /// Briefcases held as currency: basic, rare and legendary.
        /// </summary>
        BrfCsBasic,
        BrfCsRare,
        BrfCsLegendary,
        /// <summary>
        /// Building material.
        /// </summary>
        Brick,
        /// <summary>
        /// Placeholder reward with no use of its own.
        /// </summary>
        Dumb1
    }
}
