using Assets.Scripts.Core.Dough;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.View.Window
{
	public class OpenSingleOfferWindowButton : MonoBehaviour
	{
		public CurrencyID CurrencyToOffer;
		public long AmountToOffer;

		private Button _button;

		private void Awake()
		{
			_button = GetComponent<Button>();
		}

		/// <summary>
		/// Pairs with OnDisable so each enable adds one click listener, and repeated enable cycles
		/// never stack duplicate window openings.
		/// </summary>
		private void OnEnable()
		{
			_button.onClick.AddListener(OpenSingleOfferWindow);
		}

		private void OnDisable()
		{
			_button.onClick.RemoveListener(OpenSingleOfferWindow);
		}

		private void OpenSingleOfferWindow()
		{
			Game.WindowMgr.OpenWindowOnRoot(WindowID.SingleOffer, new CurrencyAmount(CurrencyToOffer, AmountToOffer));
		}
	}
}
