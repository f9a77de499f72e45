// Stand-in for Unity IAP (UnityEngine.Purchasing): products, their definitions and store metadata,
// the product collection, payouts, store-specific ids and the purchase event arguments.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type, bool enabled, IEnumerable<PayoutDefinition> payouts)
        {
            this.id = id;
            this.storeSpecificId = string.IsNullOrEmpty(storeSpecificId) ? id : storeSpecificId;
            this.type = type;
            this.enabled = enabled;
            this.payouts = payouts == null ? new List<PayoutDefinition>() : new List<PayoutDefinition>(payouts);
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type, true, null)
        {
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }

        public bool enabled { get; private set; }

        public IEnumerable<PayoutDefinition> payouts { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }

        public string localizedTitle { get; private set; }

        public string localizedDescription { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }

        /// <summary>The unified receipt (JSON with Store, TransactionID and Payload), or null before a paid purchase.</summary>
        public string receipt { get; private set; }

        public string transactionID { get; private set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal void SetReceipt(string transaction, string unifiedReceipt)
        {
            transactionID = transaction;
            receipt = unifiedReceipt;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product[] all
        {
            get { return _products.ToArray(); }
        }

        /// <summary>The product with this id (or this store-specific id), or null.</summary>
        public Product WithID(string id)
        {
            foreach (Product product in _products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            foreach (Product product in _products)
            {
                if (product.definition.storeSpecificId == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PayoutDefinition
    {
        public PayoutDefinition(string typeString, string subtype, double quantity, string data)
        {
            this.typeString = typeString;
            this.subtype = subtype;
            this.quantity = quantity;
            this.data = data;
        }

        public string typeString { get; private set; }

        public string subtype { get; private set; }

        public double quantity { get; private set; }

        public string data { get; private set; }
    }

    /// <summary>A product's ids in the different stores, keyed by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                _byStore[store] = id;
            }
        }

        /// <summary>The id in this store, or null.</summary>
        internal string ForStore(string store)
        {
            string id;
            return store != null && _byStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _byStore.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
