/*
 * Purchase display that starts the purchase on click. On each state change it disables the button
 * while purchasing is uninitialized and, if enabled, while a purchase or restore runs.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
	[RequireComponent(typeof(Button))]
	public class PurchaseButton : PurchaseDisplay
	{
		private Button _button;

		public bool UninteractiveWhenPurchasing = true;

		protected virtual void Awake()
		{
			_button = GetComponent<Button>();
		}

		/// <summary>
		/// Awake has already cached _button, so it is set by the time the base refresh reaches the
		/// override below.
		/// </summary>
		protected override void OnEnable()
		{
			_button.onClick.AddListener(OnClick);

			base.OnEnable();
		}

		protected override void OnDisable()
		{
			_button.onClick.RemoveListener(OnClick);

			base.OnDisable();
		}

		private void OnClick()
		{
			IAPManager.Instance.InitiatePurchase(ProductID);
		}
		protected override void OnStateChange()
		{
			base.OnStateChange();

			// Update interactivity
			if(_button != null)
			{
				if(IAPManager.Instance.Initialized)
				{
					// With UninteractiveWhenPurchasing off, an initialized manager leaves
					// interactable untouched, keeping whatever value it last had, including false
					// from before initialization.
					if(UninteractiveWhenPurchasing)
						_button.interactable = IAPManager.Instance.Initialized && IAPManager.Instance.CurrentPurchaseID == null && !IAPManager.Instance.RestoringTransactions;
				}
				else
				{
					_button.interactable = false;
				}
			}
		}
	}
}
