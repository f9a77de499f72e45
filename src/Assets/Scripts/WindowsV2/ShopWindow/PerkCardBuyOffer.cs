/*
 * Runs one shop slot that sells a bundle of copies of a perk card for diamonds. UpdateDisplay
 * reads the perk id at Index from OfferManager's perk offers and hides the slot when the list is
 * empty or the id is 0. Otherwise it links the card, tints the bundle label and icon by rarity,
 * and caches the diamond price. OnShowView connects the buy button and the offers-update signal,
 * and OnHideView disconnects them. BuyPerk either grants the bundle, queues a buy order, spends
 * the diamonds and raises PerkCardBoughtEvent, or opens the diamonds shop when funds are short.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Perks;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Windows;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.WindowsV2.ShopWindow
{
	public class PerkCardBuyOffer : ParentViewBehaviour
	{
		/// <summary>
		/// Event name sent through SendGameEvent after each successful purchase.
		/// </summary>
		public static string PerkCardBoughtEvent = "PerkCardBought";
		/// <summary>
		/// Position in OfferManager's perkOffers; it must be below that list's count or the lookup
		/// throws.
		/// </summary>
		public int Index;
		public Button BuyButton;
		public PerkCardController PerkCardController;
		public Assets.Scripts.Core.Dough.View.CurrencyDisplay PriceDisplay;
		public Assets.Scripts.Utils.OneShotAnimInstantiator AnimInstantiator;
		public TMPro.TextMeshProUGUI BundleSizeDisplay;
		public Image BundleCardsIcon;
		public Assets.Scripts.Windows.ShopWindow.PerkBuyOrder PerkBuyOrder;
			
		private PerkID _linkedCard;
		/// <summary>
		/// Diamond price cached by UpdateDisplay and checked in BuyPerk.
		/// </summary>
		private int _price;
		
		protected internal override void OnShowView(DorlaVia.View.Behaviour.BaseParentViewBehaviour parentView)
		{
			base.OnShowView(parentView);
			if (BuyButton)
			{
				BuyButton.onClick.AddListener(BuyPerk);
			}

			if (OfferManager.Instance)
			{
				OfferManager.Instance.SignalOnUpdateOffers.AddListener(UpdateDisplay);
			}

			UpdateDisplay();
		}

		protected internal override void OnHideView(DorlaVia.View.Behaviour.BaseParentViewBehaviour parentView)
		{
			base.OnHideView(parentView);
			if (BuyButton)
			{
				BuyButton.onClick.RemoveListener(BuyPerk);
			}

			if (OfferManager.Instance)
			{
				OfferManager.Instance.SignalOnUpdateOffers.RemoveListener(UpdateDisplay);
			}
		}

		private void BuyPerk()
		{
			// Compares against the price from the last UpdateDisplay; having exactly the price is
			// enough.
			if (Currency.Instance.Diamonds >= _price)
			{
				if (AnimInstantiator)
				{
					AnimInstantiator.CreateOneShotAnim();
				}

				PerkCard.UnlockAndAddCards(new List<PerkCardAmount>{new PerkCardAmount(_linkedCard, LeveledCardPresets.Instance.CardsInOfferPackage)});
				PerkBuyOrder.OrderPerk(_linkedCard, LeveledCardPresets.Instance.CardsInOfferPackage);
				Currency.Instance.SpendCurrencyLocal(new CurrencyAmount(CurrencyID.Diamonds, _price));
				FirebaseManager.LogPerkBought(_linkedCard.ToString());
				FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PerkCard, "card_perk_" + _linkedCard, CurrencyID.Diamonds, _price);
				// Refreshes the slot so it shows whatever perk offer now sits at Index.
				UpdateDisplay();

				SendGameEvent(PerkCardBoughtEvent);
			}
			else
			{
				WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
			}
		}

		private void UpdateDisplay()
		{
			if (OfferManager.Instance.perkOffers == null || OfferManager.Instance.perkOffers.Count == 0)
			{
				gameObject.SetActive(false);
				return;
			}

			// A perk id of 0 means the slot has no offer.
			_linkedCard = OfferManager.Instance.perkOffers[Index];
			if (_linkedCard == 0)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);
			PerkCardController.LinkCard(_linkedCard);
			
			PerkCard perkCard = PerkCard.GetCachedCard(_linkedCard);
			Color backgroundColor = LeveledCardPresets.Instance.GetBackgroundColor(perkCard.Definition.Rarity);

			if (BundleSizeDisplay != null)
			{
				BundleSizeDisplay.SetText($"+{LeveledCardPresets.Instance.CardsInOfferPackage}x");
				BundleSizeDisplay.color = backgroundColor;
			}

			if (BundleCardsIcon != null)
			{
				BundleCardsIcon.color = backgroundColor;
			}

			// The price table is indexed by the definition's RT value as an int, while the tint
			// above comes from Rarity.
			_price = LeveledCardPresets.Instance.PerkShopPrices[(int)perkCard.Definition.RT];
			
			PriceDisplay.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, _price));
		}
	}
}
