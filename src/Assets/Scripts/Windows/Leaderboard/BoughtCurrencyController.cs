/*
 * Shows which currencies a purchase granted. On open it hides the coin, diamond and shield rows,
 * then reveals and fills only those named in the context list. Opening logs a screen view to
 * Firebase, and the close button plays the coin sound before closing.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Data;

namespace Assets.Scripts.Windows.Leaderboard
{
	public class BoughtCurrencyController : WindowControllerExtended
	{
		[Space]
		public GameObject DiamondGO;
		public GameObject CoinsGO;
		public GameObject ShieldGO;
		public TextMeshProUGUI Diamonds;
		public TextMeshProUGUI Coins;
		public TextMeshProUGUI Shield;
		public Button Close;
	
		private void OnEnable()
		{
			if(Close != null)
				Close.onClick.AddListener(OnClicked);
		}

		private void OnDisable()
		{
			if(Close != null)
				Close.onClick.RemoveListener(OnClicked);
		}

		protected internal override void PrepareToOpenWindow(object context)
		{
			// Every row is hidden first so that currencies left over from an earlier opening do
			// not stay visible.
			if (CoinsGO != null) CoinsGO.SetActive(false);
			if (DiamondGO != null) DiamondGO.SetActive(false);
			if (ShieldGO != null) ShieldGO.SetActive(false);

			// The context must be a List<CurrencyAmount>; another type throws InvalidCastException
			// and a null list throws in the foreach. An ID other than the three below shows
			// nothing, and a repeated ID overwrites the text, so its last amount wins.
			List<CurrencyAmount> list = (List<CurrencyAmount>)context;

			foreach (CurrencyAmount item in list)
			{
				if (item.ID == CurrencyID.Coins)
				{
					// Unlike the hides above, these calls have no null checks, so any currency
					// that appears in the list needs its row object and text assigned.
					CoinsGO.SetActive(true);
					Coins.text = item.Value.ToString();
				}

				if (item.ID == CurrencyID.Diamonds)
				{
					DiamondGO.SetActive(true);
					Diamonds.text = item.Value.ToString();
				}

				if (item.ID == CurrencyID.Shields)
				{
					ShieldGO.SetActive(true);
					Shield.text = item.Value.ToString();
				}
			}
		}

		protected internal override void OnWindowOpened()
		{
			FirebaseManager.LogNewScreen(WindowID.BoughtCurrency.ToString(), FirebaseManager.PuppetScreenClass.Menu);
		}

		private void OnClicked()
		{
			SoundManager.PlaySFX(SoundModel.Instance.Coins);
			CloseWindow();
		}
	}
}
