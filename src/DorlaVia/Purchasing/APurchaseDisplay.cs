/*
 * Binds one store product, picked by its ID, to UI text and to product-specific events. While
 * enabled, the component listens to the IAPManager's state, purchase and validation signals. On
 * each state change it refreshes the title, description and price, writing "N/A" until purchasing
 * is initialized. Results for other products are ignored; matching ones go first to the
 * overridable Handle methods and then to the UnityEvents set in the inspector. Subclasses decide
 * which texts exist and where they are written.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
	public abstract class APurchaseDisplay : MonoBehaviour
	{
		[Serializable]
		public class OnPurchaseResultEvent : UnityEvent<Product, bool, PurchaseFailureReason> { }

		[Serializable]
		public class OnValidationResultEvent : UnityEvent<Product, bool, string> { }

		[SerializeField]
		private ProductID _productID;

		public string ProductID
		{
			get { return _productID.ID; }
			// The texts are refreshed at once only when the GameObject itself is active; otherwise
			// the new ID shows at the next OnEnable.
			set
			{
				_productID.ID = value;

				if(gameObject.activeSelf)
					OnStateChange();
			}
		}

		public OnPurchaseResultEvent OnPurchaseResult;
		public OnValidationResultEvent OnValidationResult;

		protected virtual void OnEnable()
		{
			IAPManager.Instance.OnStateChange.AddListener(OnStateChange);
			IAPManager.Instance.OnPurchaseResult.AddListener(OnPurchaseResultCheck);
			IAPManager.Instance.OnValidationResult.AddListener(OnValidationResultCheck);

			// Refresh immediately, because a state change dispatched before this component was
			// enabled never reached it.
			OnStateChange();
		}

		protected virtual void OnDisable()
		{
			// The instance is checked so that disabling still completes when the manager no longer
			// exists; only the removals are skipped.
			if(IAPManager.Instance != null)
			{
				IAPManager.Instance.OnStateChange.RemoveListener(OnStateChange);
				IAPManager.Instance.OnPurchaseResult.RemoveListener(OnPurchaseResultCheck);
				IAPManager.Instance.OnValidationResult.RemoveListener(OnValidationResultCheck);
			}
		}

		protected virtual void OnStateChange()
		{
			if(IAPManager.Instance.Initialized)
			{
				Product product = IAPManager.Instance.GetProduct(_productID.ID);

				// A null product, from an unknown or empty ID, leaves the texts unchanged.
				if(product != null)
				{
					if(TitleEnabled)
						Title = product.metadata.localizedTitle;

					if(DescriptionEnabled)
						Description = product.metadata.localizedDescription;

					if(PriceEnabled)
						Price = product.metadata.localizedPriceString;
				}
			}
			else
			{
				if(TitleEnabled)
					Title = "N/A";

				if(DescriptionEnabled)
					Description = "N/A";

				if(PriceEnabled)
					Price = "N/A";
			}
		}

		protected virtual void HandlePurchaseResult(Product product, bool successful, PurchaseFailureReason failureReason)
		{
		}

		protected virtual void HandleValidationResult(Product product, bool successful, string failureReason)
		{
		}

		/// <summary>
		/// Matching on the product definition id makes each display react only to its own product;
		/// subclass handling runs before the UnityEvent listeners.
		/// </summary>
		private void OnPurchaseResultCheck(Product product, bool successful, PurchaseFailureReason failureReason)
		{
			if(product.definition.id == _productID.ID)
			{
				HandlePurchaseResult(product, successful, failureReason);
				OnPurchaseResult.Invoke(product, successful, failureReason);
			}
		}

		private void OnValidationResultCheck(Product product, bool successful, string failureReason)
		{
			if(product.definition.id == _productID.ID)
			{
				HandleValidationResult(product, successful, failureReason);

				if(OnValidationResult != null)
					OnValidationResult.Invoke(product, successful, failureReason);
			}
		}

		public abstract bool TitleEnabled { get; }
		public abstract bool DescriptionEnabled { get; }
		public abstract bool PriceEnabled { get; }
		public abstract string Title { get; set;  }
		public abstract string Description { get; set; }
		public abstract string Price { get; set; }
	}
}
