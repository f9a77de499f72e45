/*
 * Handles instant chest bundles by granting only their Energy content locally, playing the coins
 * sound and resyncing data, at the point chosen by ApplyRewardTime. Once validated, every purchase
 * is also forwarded to PlayfabManager.BuyInstantChests, whatever that setting is.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile.Purchasing
{
    [CreateAssetMenu(fileName = "AutoInstantChestReward", menuName = "DorlaVia/Mobile/Purchasing/AutoInstantChestReward")]
    public class PlayfabAutoInstantChestReward : APurchaseReward
    {
        public RewardingMethod ApplyRewardTime;

        public override void OnPurchaseInitiated(string productID)
        {
            base.OnPurchaseInitiated(productID);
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
                    // With Unvalidated, the local grant belongs to OnPurchaseCompleteUnvalidated,
                    // so only the chest purchase below remains.
                    break;
                case RewardingMethod.AfterValidation:
                    ApplyReward(product);
                    break;
            }

            // Runs for both settings and after any local grant; the method still returns false
            // even when ApplyReward ran.
            Singleton<PlayfabManager>.Instance.BuyInstantChests(product.definition.id);
            return false;
        }

        public bool ApplyReward(Product product)
        {
            GrantBundleContentsLocal(product.definition.id);
            SoundManager.PlaySFX(SoundModel.Instance.Coins, false, 0f, float.MaxValue, float.MaxValue);
            Singleton<PlayfabManager>.Instance.ResyncData();
            return true;
        }

        private void GrantBundleContentsLocal(string bundleID)
        {
            BundleInfo bundle = Currency.Instance.GetBundleInfo(bundleID);
            
            // Other currencies in the bundle are not added here; Find returns null when there is
            // no Energy entry, and then nothing is granted.
            CurrencyAmount energyPurchased = bundle.ContentCurrencies.Find(c => c.ID == CurrencyID.Energy);
            if (energyPurchased != null)
            {
                Currency.Instance.AddCurrencyLocal(energyPurchased);
            }
        }
    }
}
