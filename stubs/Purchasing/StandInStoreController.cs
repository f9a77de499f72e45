// Stand-in internals for Unity IAP (not a Unity IAP API): the store controller UnityPurchasing hands
// to the game's IStoreListener. Answers come on the next frame, as a store's would.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Stubs.Engine;
using UnityEngine.Purchasing;

namespace Stubs.Purchasing
{
    public sealed class StandInStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;
        private readonly List<Product> _pending = new List<Product>();
        private Product _inFlight;

        internal StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        /// <summary>The controller of the last initialisation, used by IAPButton; null before one.</summary>
        public static StandInStoreController Active { get; internal set; }

        public ProductCollection products { get; private set; }

        /// <summary>Purchases processed as Pending and not yet confirmed.</summary>
        public IList<Product> PendingPurchases
        {
            get { return _pending.AsReadOnly(); }
        }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product == null ? null : product.definition.id);
        }

        public void InitiatePurchase(string productId)
        {
            Buy(productId, _listener.ProcessPurchase, _listener.OnPurchaseFailed);
        }

        /// <summary>
        /// Runs one purchase: the store is asked on the next frame; a payment goes to
        /// <paramref name="process"/> with its receipt, a refusal to <paramref name="failed"/>.
        /// </summary>
        internal void Buy(string productId, Func<PurchaseEventArgs, PurchaseProcessingResult> process, Action<Product, PurchaseFailureReason> failed)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                UnityEngine.Debug.LogWarning("[Purchasing] Unknown product '" + productId + "'");
                Product unknown = new Product(new ProductDefinition(productId ?? "", ProductType.Consumable), new ProductMetadata("", productId, "", "", 0m), false);
                FrameQueue.Post(() => failed(unknown, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!product.availableToPurchase)
            {
                FrameQueue.Post(() => failed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (_inFlight != null)
            {
                FrameQueue.Post(() => failed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            _inFlight = product;
            FrameQueue.Post(() =>
            {
                StorePayment payment = Store.BackEnd.Pay(product.definition);
                _inFlight = null;
                if (!payment.Paid)
                {
                    UnityEngine.Debug.Log("[Purchasing] Purchase of '" + product.definition.id + "' failed: " + payment.FailureReason);
                    failed(product, payment.FailureReason);
                    return;
                }
                string receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "Store", payment.StoreName },
                    { "TransactionID", payment.TransactionId },
                    { "Payload", payment.Payload }
                });
                product.SetReceipt(payment.TransactionId, receipt);
                UnityEngine.Debug.Log("[Purchasing] Purchase of '" + product.definition.id + "' paid, transaction " + payment.TransactionId);
                if (process(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending && !_pending.Contains(product))
                {
                    _pending.Add(product);
                }
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && _pending.Remove(product))
            {
                UnityEngine.Debug.Log("[Purchasing] Confirmed pending purchase of '" + product.definition.id + "'");
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            return default(T);
        }

        /// <summary>Restoring finds nothing: the callback reports success on the next frame and no purchase is replayed.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            FrameQueue.Post(() =>
            {
                if (callback != null)
                {
                    callback(true);
                }
            });
        }
    }
}
