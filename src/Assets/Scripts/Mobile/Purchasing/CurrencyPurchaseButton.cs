/*
 * A purchase button for currency bundles. Once the IAP manager is initialized, it sets its
 * displayed reward from its product's bundle info. It plays a one-shot animation after a
 * successful validation. A bundle becomes a reward only when it holds exactly one currency and no
 * items, or exactly one item and no currencies. In the item case, only a Shield item is converted.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Utils;
using DorlaVia.Purchasing;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile.Purchasing
{
    public class CurrencyPurchaseButton : PurchaseButton
    {
        public OneShotAnimInstantiator AnimAfterPurchase;
        public CurrencyDisplay displayAmount;

        private CurrencyAmount _reward;
        
        /// <summary>
        /// Cached after the first successful lookup. A missing bundle is looked up again on every
        /// state change.
        /// </summary>
        private BundleInfo _bundleInfo;
        public CurrencyAmount Reward
        {
            get
            {
                return _reward;
            }
            set
            {
                // Setting the reward also refreshes the currency display when one is assigned.
                _reward = value;
                if (displayAmount)
                    displayAmount.SetCurrency(value);
            }
        }

        protected override void HandleValidationResult(Product product, bool successful, string failureReason)
        {
            base.HandleValidationResult(product, successful, failureReason);
            // Base handling runs first. The animation plays only on success and only when an
            // instantiator is assigned.
            if (successful && AnimAfterPurchase != null)
            {
                AnimAfterPurchase.CreateOneShotAnim();
            }
        }

        protected override void OnStateChange()
        {
            base.OnStateChange();

            if (Singleton<IAPManager>.Instance.Initialized)
            {
                if (_bundleInfo == null)
                    _bundleInfo = Currency.Instance.GetBundleInfo(ProductID);

                if (_bundleInfo == null)
                {
                    UnityEngine.Debug.LogWarningFormat("[CurrencyPurchaseButton] Bundle for product '{0}' not found", ProductID);
                    return;
                }

                // Bundles with several entries or with mixed contents leave Reward unchanged.
                if (_bundleInfo.ContentCurrencies.Count == 1 && _bundleInfo.ContentItems.Count == 0)
                {
                    Reward = _bundleInfo.ContentCurrencies[0];
                } 
                else if(_bundleInfo.ContentItems.Count == 1 && _bundleInfo.ContentCurrencies.Count == 0)
                {
                    if(_bundleInfo.ContentItems.ContainsKey("Shield"))
                        Reward = CurrencyAmount.GetNew(CurrencyID.Shields, _bundleInfo.ContentItems["Shield"]);
                    else
                        UnityEngine.Debug.LogError("Bundle try set items for bought");
                }
            }
        }
    }
}
