// Stand-in for Unity IAP's product catalog (UnityEngine.Purchasing.ProductCatalog): the products the
// game sells, read from the Resources text asset "IAPProductCatalog" (plain JSON, see below) when one
// ships; an empty catalog otherwise.
//   { "products": [ { "id": "gems_small", "type": "Consumable", "title": "...", "description": "...",
//                     "price": 0.99, "currency": "USD", "storeIDs": [ { "store": "GooglePlay", "id": "..." } ],
//                     "payouts": [ { "typeString": "Currency", "subtype": "DM", "quantity": 100, "data": "" } ] } ] }
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UnityEngine.Purchasing
{
    public class ProductCatalog
    {
        /// <summary>The Resources path of the default catalog.</summary>
        public const string ResourcePath = "IAPProductCatalog";

        [JsonProperty("products")]
        private List<ProductCatalogItem> _products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts
        {
            get { return _products; }
        }

        /// <summary>The products with an id.</summary>
        public ICollection<ProductCatalogItem> allValidProducts
        {
            get { return _products.FindAll(p => !string.IsNullOrEmpty(p.id)); }
        }

        public static ProductCatalog LoadDefaultCatalog()
        {
            TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                return new ProductCatalog();
            }
            return FromJson(asset.text);
        }

        public static ProductCatalog FromJson(string json)
        {
            ProductCatalog catalog = JsonConvert.DeserializeObject<ProductCatalog>(json) ?? new ProductCatalog();
            if (catalog._products == null)
            {
                catalog._products = new List<ProductCatalogItem>();
            }
            return catalog;
        }
    }

    public class ProductCatalogItem
    {
        public string id;

        [JsonConverter(typeof(StringEnumConverter))]
        public ProductType type;

        public string title;

        public string description;

        public decimal price;

        public string currency = "USD";

        [JsonProperty("storeIDs")]
        private List<StoreID> _storeIDs = new List<StoreID>();

        [JsonProperty("payouts")]
        private List<ProductCatalogPayout> _payouts = new List<ProductCatalogPayout>();

        public ICollection<StoreID> allStoreIDs
        {
            get { return _storeIDs ?? new List<StoreID>(); }
        }

        public IList<ProductCatalogPayout> Payouts
        {
            get { return _payouts ?? new List<ProductCatalogPayout>(); }
        }
    }

    public class StoreID
    {
        public string store;

        public string id;
    }

    public class ProductCatalogPayout
    {
        public string typeString;

        public string subtype;

        public double quantity;

        public string data;
    }
}
