/*
 * Lets a button start RestoreTransactions only when purchasing is initialized, no purchase is
 * running and no restore is underway. It re-evaluates on every manager state change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
	public class RestorePurchasesButton : MonoBehaviour
	{
		private Button _button;

		protected virtual void Awake()
		{
			_button = GetComponent<Button>();
		}

		protected virtual void OnEnable()
		{
			IAPManager.Instance.OnStateChange.AddListener(OnStateChange);
			_button.onClick.AddListener(OnClick);
			OnStateChange();
		}

		protected virtual void OnDisable()
		{
			// Each removal is skipped when its target is null, so disabling still completes if the
			// manager or the button is gone.
			if(IAPManager.Instance != null)
				IAPManager.Instance.OnStateChange.RemoveListener(OnStateChange);

			if(_button != null)
				_button.onClick.RemoveListener(OnClick);
		}
		private void OnClick()
		{
			IAPManager.Instance.RestoreTransactions();
		}

		private void OnStateChange()
		{
			_button.interactable = IAPManager.Instance.Initialized && IAPManager.Instance.CurrentPurchaseID == null && !IAPManager.Instance.RestoringTransactions;
		}
	}
}
