// Stand-in for Unity IAP (UnityEngine.Purchasing): the purchasing module, the configuration builder
// and UnityPurchasing.Initialize. Initialisation answers on the next frame with the products asked for,
// described by the stand-in store (Stubs.Purchasing.Store).
using System.Collections.Generic;
using Stubs.Engine;
using Stubs.Purchasing;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule()
        {
        }

        /// <summary>Kept as a setting only: no store UI is ever shown.</summary>
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null)
            {
                _instance = new StandardPurchasingModule();
            }
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            this.module = module;
        }

        public StandardPurchasingModule module { get; private set; }

        public IEnumerable<ProductDefinition> products
        {
            get { return _products; }
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule first)
        {
            return new ConfigurationBuilder(first);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs, IEnumerable<PayoutDefinition> payouts)
        {
            string storeSpecificId = storeIDs == null ? null : storeIDs.ForStore(StandInStoreName);
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, storeSpecificId, type, true, payouts));
            return this;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null, null);
        }

        /// <summary>The store name whose store-specific ids the stand-in uses.</summary>
        internal const string StandInStoreName = "GooglePlay";
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Initialises purchasing for the builder's products: on the next frame the listener gets
        /// OnInitialized with a controller holding them.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition, Store.BackEnd.Describe(definition), definition.enabled));
            }
            var controller = new StandInStoreController(listener, new ProductCollection(products));
            FrameQueue.Post(() =>
            {
                StandInStoreController.Active = controller;
                Debug.Log("[Purchasing] Initialized with " + products.Count + " product(s)");
                listener.OnInitialized(controller, controller);
            });
        }
    }
}
