// Stand-in for Unity IAP's codeless IAPButton (UnityEngine.Purchasing): a click on the Button of its
// object buys productId through the stand-in store (declined unless a test replaced the store) and
// reports to onPurchaseComplete or onPurchaseFailed.
using System;
using Stubs.Purchasing;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public string productId;

        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private Button _button;

        private void Start()
        {
            _button = GetComponent<Button>();
            if (_button != null)
            {
                _button.onClick.AddListener(PurchaseProduct);
            }
        }

        private void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(PurchaseProduct);
            }
        }

        /// <summary>Buys productId; nothing happens while the button is disabled.</summary>
        private void PurchaseProduct()
        {
            if (!enabled)
            {
                return;
            }
            StandInStoreController controller = StandInStoreController.Active;
            if (controller == null)
            {
                Debug.LogWarning("[IAPButton] Purchasing is not initialized; cannot buy '" + productId + "'");
                return;
            }
            controller.Buy(productId, OnPurchased, (product, reason) => onPurchaseFailed.Invoke(product, reason));
        }

        private PurchaseProcessingResult OnPurchased(PurchaseEventArgs e)
        {
            onPurchaseComplete.Invoke(e.purchasedProduct);
            return PurchaseProcessingResult.Complete;
        }
    }
}
