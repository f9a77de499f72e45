// Stand-in internals for Unity IAP (not a Unity IAP API): the store behind the stand-in. The only
// store shipped declines every payment, so no purchase is ever paid; a test may put its own store in
// Store.BackEnd (the seam), from code that lies among the tests.
using UnityEngine.Purchasing;

namespace Stubs.Purchasing
{
    /// <summary>What a store answers to a payment request.</summary>
    public sealed class StorePayment
    {
        private StorePayment()
        {
        }

        public bool Paid { get; private set; }

        public PurchaseFailureReason FailureReason { get; private set; }

        public string StoreName { get; private set; }

        public string TransactionId { get; private set; }

        /// <summary>The store's own receipt data, carried as the unified receipt's Payload.</summary>
        public string Payload { get; private set; }

        public static StorePayment Declined(PurchaseFailureReason reason)
        {
            return new StorePayment { Paid = false, FailureReason = reason };
        }

        public static StorePayment Approved(string storeName, string transactionId, string payload)
        {
            return new StorePayment { Paid = true, StoreName = storeName, TransactionId = transactionId, Payload = payload };
        }
    }

    /// <summary>The store that describes products and takes (or refuses) payments.</summary>
    public interface IStoreBackEnd
    {
        /// <summary>The store's title, description and price of a product.</summary>
        ProductMetadata Describe(ProductDefinition definition);

        /// <summary>Asks the user to pay for the product.</summary>
        StorePayment Pay(ProductDefinition definition);
    }

    /// <summary>The shipped store: describes products from the product catalog and declines every payment.</summary>
    public sealed class DecliningStore : IStoreBackEnd
    {
        public ProductMetadata Describe(ProductDefinition definition)
        {
            ProductCatalogItem item = null;
            ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();
            foreach (ProductCatalogItem candidate in catalog.allProducts)
            {
                if (candidate.id == definition.id)
                {
                    item = candidate;
                }
            }
            if (item == null)
            {
                return new ProductMetadata("", definition.id, "", "USD", 0m);
            }
            string price = item.price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            return new ProductMetadata(item.currency == "USD" ? "$" + price : price + " " + item.currency,
                string.IsNullOrEmpty(item.title) ? item.id : item.title, item.description ?? "", item.currency, item.price);
        }

        public StorePayment Pay(ProductDefinition definition)
        {
            return StorePayment.Declined(PurchaseFailureReason.PaymentDeclined);
        }
    }

    public static class Store
    {
        /// <summary>The store the stand-in asks; the declining store unless a test replaced it.</summary>
        public static IStoreBackEnd BackEnd = new DecliningStore();
    }
}
