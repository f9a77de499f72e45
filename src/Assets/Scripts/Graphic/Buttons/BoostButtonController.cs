/*
 * Wraps a boost purchase button: it shows a price and a boost amount and re-sends clicks as
 * OnButtonClickedSignal. The click listener exists only while the component is enabled, so
 * toggling it never registers twice.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons {
	public class BoostButtonController : MonoBehaviour {

		private Signal _onBtnClickedSignal = new Signal ();
		public Signal OnButtonClickedSignal { get { return _onBtnClickedSignal; } }

		public CurrencyDisplay CurrencyDisplay;
		public TextMeshProUGUI BoostText;
		public Button ButtonComponent;

		void OnEnable() {
			if (ButtonComponent != null) {
				ButtonComponent.onClick.AddListener (OnButtonClick);
			}
		}

		void OnDisable() {
			if (ButtonComponent != null) {
				ButtonComponent.onClick.RemoveListener (OnButtonClick);
			}
		}

		/// <summary>
		/// The price is forwarded only when a CurrencyDisplay is assigned; otherwise the call does
		/// nothing.
		/// </summary>
		public void SetPrice(CurrencyID currecyID, long amount) {
			if (CurrencyDisplay != null) {
				CurrencyDisplay.SetCurrency (currecyID, amount);
			}
		}

		public void SetBoostAmount(int amount) {
			BoostText.text = amount.ToString ();
		}

		private void OnButtonClick() {
			_onBtnClickedSignal.Dispatch ();
		}
	}
}
