using System.Collections.Generic;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// What one catalog bundle holds and costs, built by Currency.LoadBundles from the server
    /// catalog. The bundle's ID is also the store product ID of real-money bundles.
    /// </summary>
    public class BundleInfo
    {
        public string ID;
        /// <summary>
        /// Virtual currencies the bundle grants, one entry per currency.
        /// </summary>
        public List<CurrencyAmount> ContentCurrencies = new List<CurrencyAmount>();
        /// <summary>
        /// Catalog items the bundle grants, counted by item ID (for example "Shield").
        /// </summary>
        public Dictionary<string, int> ContentItems = new Dictionary<string, int>();
        /// <summary>
        /// The bundle's prices in virtual currencies; a real-money price is not listed.
        /// </summary>
        public List<CurrencyAmount> VirtualPrices = new List<CurrencyAmount>();
        /// <summary>
        /// The catalog item's custom data, every value as text (for example "Duration").
        /// </summary>
        public Dictionary<string, string> CustomData = new Dictionary<string, string>();
    }
}
