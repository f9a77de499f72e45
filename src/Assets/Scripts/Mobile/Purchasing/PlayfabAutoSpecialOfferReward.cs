/*
 * Grants every currency in a special offer bundle and records the offer as bought, at the point
 * chosen by ApplyRewardTime. Starting a purchase saves the special offer timer's state and then
 * expires the timer. A failed purchase resumes that timer. ApplyReward dispatches the purchase
 * event and adds the currencies. It then stamps the last-bought time, appends the product ID to
 * the bought offers list and saves application data before optionally opening the reward window.
 */
using DorlaVia.Purchasing;
using DorlaVia.Utils;
using Assets.Scripts.Core.Dough;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using UnityEngine.Purchasing;
using UnityEngine;
using Assets.Scripts.Data.Offers;
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Saving;

namespace Assets.Scripts.Mobile.Purchasing
{
    [CreateAssetMenu(fileName = "AutoSpecialOfferReward", menuName = "DorlaVia/Mobile/Purchasing/AutoSpecialOfferReward")]
    public class PlayfabAutoSpecialOfferReward : APurchaseReward
    {
        public RewardingMethod ApplyRewardTime;
        public bool OpenRewardWindowAfterPurchase = true;

        public override void OnPurchaseInitiated(string productID)
        {
            base.OnPurchaseInitiated(productID);
            Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
            // The state is saved before expiring so that OnPurchaseFailed can resume the timer
            // from it.
            OfferManager.SpecialOfferTimerRef.SaveTimerState();
            OfferManager.SpecialOfferTimerRef.ExpireTimer();

        }

        public override void OnPurchaseFailed(Product product)
        {
            base.OnPurchaseFailed(product);
            // Resumes only when a timer reference exists.
            if (OfferManager.SpecialOfferTimerRef != null)
            {
                OfferManager.SpecialOfferTimerRef.ResumeTimer();
            }
        }

        public override bool OnPurchaseCompleteUnvalidated(Product product)
        {
            switch (ApplyRewardTime)
            {
                case RewardingMethod.Unvalidated:
                    return ApplyReward(product);
                case RewardingMethod.AfterValidation:
                    return false;
            }
            return false;
        }

        public override bool OnPurchaseValidated(Product product)
        {
            switch (ApplyRewardTime)
            {
                case RewardingMethod.Unvalidated:
                    return false;
                case RewardingMethod.AfterValidation:
                    return ApplyReward(product);
            }
            return false;
        }

        public bool ApplyReward(Product product)
        {
            string productId = product.definition.id;

            // Unlike the single-currency reward, the purchase event is dispatched before any
            // currency is added.
            Singleton<PlayfabManager>.Instance.OnPurchaseMade.Dispatch(productId);

            BundleInfo BI = Currency.Instance.GetBundleInfo(productId);

            // Add each of the bundle's currency contents
            for (int i = 0; i < BI.ContentCurrencies.Count; i++)
            {
                CurrencyAmount contentCurrency = BI.ContentCurrencies[i];

                // Null entries are skipped here, but the window below still receives the full
                // ContentCurrencies list, nulls included.
                if (contentCurrency != null)
                {
                    Currency.Instance.AddCurrencyLocal(BI.ContentCurrencies[i]);
                }
            }


            Singleton<OfferManager>.Instance.AddLastBoughtTimestamp(false);
            // The product ID is appended without a duplicate check, and the application data
            // storage is saved right after so the record is written out.
            ApplicationData.BoughtOffersList.Add(productId);

            ((ADataStorage)Assets.Scripts.Data.GlobalData.ApplicationDS).Save();

            if (OpenRewardWindowAfterPurchase)
            {
                Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency,
                    BI.ContentCurrencies
                );
            }

            return true;
        }
    }
}
