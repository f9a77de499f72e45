/*
 * Reward asset base whose hooks do nothing by default; the bool hooks return false unless
 * overridden, and ValidatePurchase is a plain serialized flag.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
	public abstract class APurchaseReward : ScriptableObject
	{
		public bool ValidatePurchase;

		public virtual void OnPurchaseInitiated(string productID)
		{
		}

		public virtual bool OnPurchaseCompleteUnvalidated(Product product)
		{
			return false;
		}

		public virtual void OnPurchaseFailed(Product product)
		{
		}

		public virtual bool OnPurchaseValidated(Product product)
		{
			return false;
		}

		public virtual void OnValidationFailed(Product product, string errorMessage)
		{
		}
	}
}
