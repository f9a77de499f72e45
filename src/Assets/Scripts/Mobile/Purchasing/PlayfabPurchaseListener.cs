/*
 * The game's store purchase listener: for each store product it holds the reward assets that grant
 * that product's content. It passes every step of a purchase on to them: the start, the store's
 * unvalidated success, a failure, and the outcome of PlayFab's receipt check. A product is checked
 * on PlayFab when any of its rewards asks for validation.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Purchasing;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile.Purchasing
{
    public class PlayfabPurchaseListener : APlayfabPurchaseListener
    {
        [Serializable]
        public class ProductRewards
        {
            public ProductID Product;
            public List<APurchaseReward> Rewards;
        }

        public List<ProductRewards> Products;

        public override bool IsListeningToId(string id)
        {
            return GetRewards(id) != null;
        }

        public override void OnPurchaseInitiated(string productID)
        {
            base.OnPurchaseInitiated(productID);

            List<APurchaseReward> rewards = GetRewards(productID);
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                rewards[i].OnPurchaseInitiated(productID);
            }
        }

        public override void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            base.OnPurchaseFailed(product, reason);

            List<APurchaseReward> rewards = GetRewards(product.definition.id);
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                rewards[i].OnPurchaseFailed(product);
            }
        }

        protected override bool ValidateOnPlayfab(string productID)
        {
            List<APurchaseReward> rewards = GetRewards(productID);
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                if (rewards[i].ValidatePurchase)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnPurchaseCompleteUnvalidated(Product product)
        {
            base.OnPurchaseCompleteUnvalidated(product);

            List<APurchaseReward> rewards = GetRewards(product.definition.id);
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                rewards[i].OnPurchaseCompleteUnvalidated(product);
            }
        }

        /// <summary>
        /// Runs after the IAP manager has been told the outcome, so a validated purchase is already
        /// confirmed with the store when the rewards are granted.
        /// </summary>
        protected override void OnPurchaseValidationResult(Product product, bool validated, string errorMessage)
        {
            base.OnPurchaseValidationResult(product, validated, errorMessage);

            List<APurchaseReward> rewards = GetRewards(product.definition.id);
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                if (validated)
                {
                    rewards[i].OnPurchaseValidated(product);
                }
                else
                {
                    rewards[i].OnValidationFailed(product, errorMessage);
                }
            }
        }

        /// <summary>
        /// The reward list of the product, or null when this listener does not handle it.
        /// </summary>
        private List<APurchaseReward> GetRewards(string productID)
        {
            if (Products == null || string.IsNullOrEmpty(productID))
            {
                return null;
            }

            for (int i = 0; i < Products.Count; i++)
            {
                ProductRewards entry = Products[i];
                if (entry != null && entry.Product != null && entry.Product.ID == productID)
                {
                    return entry.Rewards;
                }
            }
            return null;
        }
    }
}
