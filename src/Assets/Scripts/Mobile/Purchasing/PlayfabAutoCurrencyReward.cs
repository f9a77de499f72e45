/*
 * Grants a single currency amount for a purchased bundle, either as soon as the store reports
 * completion or only after validation, depending on ApplyRewardTime. Each store callback routes
 * into ApplyReward. ApplyReward resolves the bundle's one reward through GetBundleReward, adds it
 * locally, dispatches the purchase event, optionally opens the bought-currency window and then
 * asks PlayfabManager to resync currency. For each of the two RewardingMethod values, exactly one
 * of the two completion callbacks applies the reward. Any other value grants nothing.
 */
using DorlaVia.Purchasing;
using DorlaVia.Utils;
using Assets.Scripts.Core.Dough;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using UnityEngine.Purchasing;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Mobile.Purchasing
{
    [CreateAssetMenu(fileName = "AutoSingleCurrencyReward", menuName = "DorlaVia/Mobile/Purchasing/AutoSingleCurrencyReward")]
    public class PlayfabAutoCurrencyReward : APurchaseReward
    {
        /// <summary>
        /// Chooses which of OnPurchaseCompleteUnvalidated and OnPurchaseValidated grants the
        /// reward; the other one returns false without touching currency.
        /// </summary>
        public RewardingMethod ApplyRewardTime;
        public bool OpenRewardWindowAfterPurchase = true;

        public override void OnPurchaseInitiated(string productID)
        {
            base.OnPurchaseInitiated(productID);
            // Set when the purchase starts, before either completion callback can run.
            Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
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
            CurrencyAmount reward = GetBundleReward(product.definition.id);

            // Null means the bundle info is missing or its contents don't reduce to one currency
            // amount; nothing is added and false is returned.
            if (reward == null)
            {
                return false;
            }

            // The local grant comes before the dispatch, the window and the resync, so
            // OnPurchaseMade listeners run after the balance has already changed.
            Currency.Instance.AddCurrencyLocal(reward);

            Singleton<PlayfabManager>.Instance.OnPurchaseMade.Dispatch(product.definition.id);

            if (OpenRewardWindowAfterPurchase)
            {
                Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency,
                    new List<CurrencyAmount >() { reward }
                );
            }

            Singleton<PlayfabManager>.Instance.ResyncCurrency();

            return true;
        }  

        private CurrencyAmount GetBundleReward(string bundleID)
        {
            CurrencyAmount res = null;

            BundleInfo BI = Currency.Instance.GetBundleInfo(bundleID);

            if (BI == null)
            {
                UnityEngine.Debug.Log("[PlayfabAutoCurrencyReward] Bundles aren't loaded! Can't apply reward.");
                return null;
            }

            // Accepts exactly one currency with no items, or exactly one item with no currencies;
            // for example, a bundle holding one Energy entry returns that same entry object.
            if (BI.ContentCurrencies.Count == 1 && BI.ContentItems.Count == 0)
            {
                res = BI.ContentCurrencies[0];
            }
            else if (BI.ContentItems.Count == 1 && BI.ContentCurrencies.Count == 0)
            {
                // Shield is the only item turned into a currency, e.g. an item map of {"Shield":
                // 3} becomes a new Shields amount of 3; any other single item logs an error and
                // leaves res null.
                if (BI.ContentItems.ContainsKey("Shield"))
                {
                    res = CurrencyAmount.GetNew(CurrencyID.Shields, BI.ContentItems["Shield"]);
                }
                else
                {
                    UnityEngine.Debug.LogError("Bundle try set items for bought");
                }
            }
            else
            {
                // Reached for mixed contents, several entries or an empty bundle (which logs no
                // IDs); every such case returns null.
                string log = " Try add multiple curenties to shop: ";
                foreach (var item in BI.ContentCurrencies)
                {
                    log += "" + item.ID + ", ";
                }
                foreach (var item in BI.ContentItems)
                {
                    log += "" + item.Key + ", ";
                }

                UnityEngine.Debug.LogError(log);
            }

            return res;
        }
    }
}
