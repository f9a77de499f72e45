/*
 * Contract for components the IAPManager consults per product: it asks IsListeningToId first and
 * forwards initiation, processing and failure only for matching IDs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
	public abstract class APurchaseListener : MonoBehaviour
	{
		public abstract void OnPurchaseInitiated(string productID);
		public abstract PurchaseProcessingResult ProcessPurchase(Product product);
		public abstract void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		public abstract bool IsListeningToId(string id);
	}
}
