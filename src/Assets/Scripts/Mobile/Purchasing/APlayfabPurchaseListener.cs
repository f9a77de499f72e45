/*
 * A purchase listener base that sends completed store purchases to PlayFab receipt validation when
 * a subclass allows it for that product. ProcessPurchase first runs the unvalidated hook. It then
 * either starts validation and returns Pending, or returns Complete at once. The validation
 * callback logs the outcome, reports it to the IAP manager, and then passes it to the subclass
 * hook, in that order.
 */
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile.Purchasing
{
    public abstract class APlayfabPurchaseListener : APurchaseListener
    {
        public override void OnPurchaseInitiated(string productID)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' - OnPurchaseInitiated", productID);
        }

        /// <summary>
        /// Sealed, so subclasses adjust behavior only through the hooks and ValidateOnPlayfab,
        /// while the Pending or Complete decision stays here.
        /// </summary>
        public sealed override PurchaseProcessingResult ProcessPurchase(Product product)
        {
            OnPurchaseCompleteUnvalidated(product);
            if (ValidateOnPlayfab(product.definition.id))
            {
                ValidateStorePurchase(product);
                // Pending keeps the transaction unfinished in Unity IAP while PlayFab validates
                // it.
                return PurchaseProcessingResult.Pending;
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("[APlayfabPurchaseListener] Product '{0}' will ot be validated on Playfab - option is turned off", product.definition.id);
                return PurchaseProcessingResult.Complete;
            }
        }

        protected virtual void OnPurchaseCompleteUnvalidated(Product product)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' purchased, not yet validated on Playfab", product.definition.id);
        }

        protected virtual void ValidateStorePurchase(Product product)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' Validating on PlayFab...", product.definition.id);
            Singleton<PlayfabManager>.Instance.ValidateStorePurchase(product, OnValidatonResult);
        }

        /// <summary>
        /// A per-product switch that decides whether ProcessPurchase validates on PlayFab or
        /// completes immediately.
        /// </summary>
        protected abstract bool ValidateOnPlayfab(string productID);

        public override void OnPurchaseFailed(Product product, UnityEngine.Purchasing.PurchaseFailureReason reason)
        {
            UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' - purchase failed! Reason: {1}", product.definition.id, reason.ToString());
        }

        /// <summary>
        /// Empty by default. It runs after the IAP manager has been told the result.
        /// </summary>
        protected virtual void OnPurchaseValidationResult(Product product, bool validated, string errorMessage)
        { }

        /// <summary>
        /// Invoked by PlayFabManager with the outcome of ValidateStorePurchase.
        /// </summary>
        private void OnValidatonResult(Product product, bool validated, string errorMessage)
        {
            if (validated)
            {
                UnityEngine.Debug.LogFormat("[APlayfabPurchaseListener] Product '{0}' VALIDATED - Confirming purchase", product.definition.id);
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("[APlayfabPurchaseListener] Product '{0}' NOT VALIDATED! ErrorMsg: {1}", product.definition.id, errorMessage);
            }
            Singleton<IAPManager>.Instance.ReportValidationResult(product, validated, errorMessage);
            OnPurchaseValidationResult(product, validated, errorMessage);
        }
    }
}
