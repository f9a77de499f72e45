/*
 * Sells copies of one character card, taken from the offer manager's card offers at the index
 * passed when the window opens. Each single copy costs the rarity's base price times its position
 * in the sequence, and buying all charges the sum of the remaining positions. Buy, BuyAll and the
 * video and free paths each raise the offer's bought count, add the cards locally and refresh the
 * display. Only local currency is spent during the session. The copies gained, the positions
 * gained by video or for free, and the currency spent are kept until OnClose reports them to the
 * server and the piggy bank in one batch.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
	public class OfferPlayerWindowController : WindowControllerExtended
	{
		public Button CloseBtn;
		public Button BuyBtn;
		public CurrencyDisplay BuyBtnCurrency;
		public Button BuyAllBtn;
		public CurrencyDisplay BuyAllBtnCurrency;
		public PlayerCardController MainPlayerCard;
		public List<Image> BgCards;
		public TextMeshProUGUI CardLeft;
		public TextMeshProUGUI CardName;
		public TextMeshProUGUI LevelValue;
		public TextMeshProUGUI LevelText;
		public Button ButtonFree;
		public string VideoRewardID = "CardOfferVideo";
		public Button VideoButton;
		public GameObject VideoProgressBarGO;
		public Image VideoProgressBar;

		/// <summary>
		/// Position of the shown offer in the manager's card offers. Offer 0 uses the common-card
		/// video rules and offer 1 the rare-card video rules.
		/// </summary>
		private int _index;
		private int _cardLeft;
		private CardOffer _offer;
		private CharacterCard _card;
		private CurrencyAmount _price;
		/// <summary>
		/// Copies gained since the window opened, by any path. A nonzero value makes OnClose report
		/// to the server.
		/// </summary>
		private int _nowBought = 0;
		/// <summary>
		/// Currency spent locally since opening, summed as an int. It is passed to the shop event
		/// and the piggy bank on close, then zeroed.
		/// </summary>
		private int _pricePaidLocal = 0;
		/// <summary>
		/// The post-increment bought count of each copy gained by video or for free, so the server
		/// can tell these positions apart from paid ones.
		/// </summary>
		private List<int> indexVideobought = new List<int>();

		/// <summary>
		/// Listeners added here are removed in OnDisable with the same delegates, so reopening the
		/// window does not stack duplicate handlers.
		/// </summary>
		private void OnEnable()
		{
			if (CloseBtn)
				CloseBtn.onClick.AddListener(OnClose);
			if (BuyBtn)
				BuyBtn.onClick.AddListener(Buy);
			if (BuyAllBtn)
				BuyAllBtn.onClick.AddListener(BuyAll);
			if (VideoButton)
				VideoButton.onClick.AddListener(UseVideoBuy);
			if (ButtonFree)
				ButtonFree.onClick.AddListener(BuyForFree);

			if (Singleton<AAdsManager>.Instance)
			{
				Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(CompletedVideo);
			}
		}

		private void OnDisable()
		{
			if (CloseBtn)
				CloseBtn.onClick.RemoveListener(OnClose);
			if (BuyBtn)
				BuyBtn.onClick.RemoveListener(Buy);
			if (BuyAllBtn)
				BuyAllBtn.onClick.RemoveListener(BuyAll);
			if (VideoButton)
				VideoButton.onClick.RemoveListener(UseVideoBuy);
			if (ButtonFree)
				ButtonFree.onClick.RemoveListener(BuyForFree);

			if (Singleton<AAdsManager>.Instance)
			{
				Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(CompletedVideo);
			}
		}

		/// <summary>
		/// Receives every rewarded video result from the ads manager. Only a completed video with
		/// this window's reward ID grants a copy.
		/// </summary>
		private void CompletedVideo(string ID, bool complete)
		{
			if (complete)
			{
				if (ID == VideoRewardID)
				{
					// For offer 0 the use counter is raised and saved before the card is granted.
					// The button, disabled in UseVideoBuy, is re-enabled only while uses stay
					// below the maximum.
					if (_index == 0)
					{
						GlobalData.ApplicationData.UsedVideoAdCardOffer += 1;
						GlobalData.ApplicationData.Save();
						if (GlobalData.ApplicationData.UsedVideoAdCardOffer < GlobalData.ApplicationData.MaxUseVideoAdCardOffer)
						{
							VideoButton.interactable = true;
						}
					}

					Singleton<PlayfabManager>.Instance.LogUseVideoReward();

					// Grants one copy with no currency check and no spend.
					Buy(true, false);
				}
			}
		}
		
		private void UseVideoBuy()
		{
			// Disabled until a result arrives, so a second tap cannot request another ad.
			// CompletedVideo or the next UpdateDisplay can turn it back on.
			VideoButton.interactable = false;
			Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
			Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(VideoRewardID);
		}

		void Start()
		{
		}

		/// <summary>
		/// Rebuilds every view from the offer at _index. It runs on open and after each purchase,
		/// and it must run before Buy or BuyAll, because they read _offer, _card and _price set
		/// here.
		/// </summary>
		private void UpdateDisplay()
		{
			_offer = Singleton<OfferManager>.Instance.cardOffers[_index];
			_card = ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.GetCachedCard(_offer.cardID);
			int limit = GetLimits(_card.Definition.Rarity);
			_price = GetPrice(_card.Definition.Rarity);
			_cardLeft = limit - _offer.numBought;
			CardLeft.text = _cardLeft.ToString();
			// The next copy costs base × (numBought + 1). With a base of 10 and 2 already bought,
			// the third copy shows 30.
			BuyBtnCurrency.SetCurrency(new CurrencyAmount(_price.ID, _price.Value * (_offer.numBought + 1)));
			// The sum of base × k for k = 1..n is base × (n + n(n−1)/2). With a limit of 5, 2
			// bought and a base of 10: full = (5 + 10) × 10 = 150 and got = (2 + 1) × 10 = 30, so
			// buy-all shows 120, which is 30 + 40 + 50.
			float fullPrice = (limit + 0.5f * limit * (limit - 1)) * _price.Value;
			float gotPrice = (_offer.numBought + 0.5f * _offer.numBought * (_offer.numBought - 1)) * _price.Value;
			BuyAllBtnCurrency.SetCurrency(new CurrencyAmount(_price.ID, (long) (fullPrice - gotPrice)));
			if (_cardLeft > 0)
			{
				BuyBtn.gameObject.SetActive(true);
				// Buy-all is hidden when one copy is left, since its price would equal the single
				// price.
				if (_cardLeft > 1)
				{
					BuyAllBtn.gameObject.SetActive(true);
				}
				else
				{
					BuyAllBtn.gameObject.SetActive(false);
				}
			}
			else
			{
				BuyBtn.gameObject.SetActive(false);
				BuyAllBtn.gameObject.SetActive(false);
				if (VideoButton)
				{
					VideoButton.gameObject.SetActive(false);
				}
				if (ButtonFree)
				{
					ButtonFree.gameObject.SetActive(false);
				}
			}

			MainPlayerCard.InAlbum = false;
			MainPlayerCard.LinkCard(_offer.cardID);
			if (MainPlayerCard.View.ShadowImage)
			{
				MainPlayerCard.View.ShadowImage.gameObject.SetActive(false);
			}

			MainPlayerCard.Interactable = false;
			for (int i = 0; i < BgCards.Count; i++)
			{
				BgCards[i].sprite = LeveledCardPresets.Instance.GetBackgroundSprite(_card.Definition.Rarity);
			}


			if (VideoButton)
			{
				if (ButtonFree)
				{
					ButtonFree.gameObject.SetActive(false);
				}
				// Offer 0 shows the video button while uses are under the maximum, an ad is ready
				// and copies remain. Offer 1 shows it while the free rare card is not yet taken,
				// its video progress is below the maximum and copies remain. VideoAdsOff hides it
				// for both.
				bool buttonVideoEnable = _index == 0 &&
                                         GlobalData.ApplicationData.UsedVideoAdCardOffer <
                                         GlobalData.ApplicationData.MaxUseVideoAdCardOffer &&
                                         AAdsManager.Instance.IsRewardedVideoReady && _cardLeft > 0;
				bool rareCardVideoProgressButton = _index == 1 && !GlobalData.ApplicationData.FreeRareCardGot &&
				                              GlobalData.ApplicationData.RareCardVideoProgress <
				                              GlobalData.ApplicationData.MaxRareCardVideoProgress &&
				                                   _cardLeft > 0;
				if ((buttonVideoEnable || rareCardVideoProgressButton) && !GlobalData.ApplicationData.VideoAdsOff)
				{
					VideoButton.interactable = true;
					VideoButton.gameObject.SetActive(true);
					VideoProgressBarGO.SetActive(false);
				}
				else
				{
					VideoButton.gameObject.SetActive(false);
				}
			}
		}


		/// <summary>
		/// The rarity's enum value indexes the limits array directly, so the array order must
		/// follow RarityTag.
		/// </summary>
		public static int GetLimits(RarityTag player)
		{
			int index = (int)player;
			return Singleton<OfferManager>.Instance.BuyCardLimitsByRarity[index];
		}

		public static CurrencyAmount GetPrice(RarityTag player)
		{
			switch (player)
			{
				case RarityTag.Common:
					return Currency.GetPrice(PriceNames.CommonCardPrice);
				case RarityTag.Rare:
					return Currency.GetPrice(PriceNames.RareCardPrice);
				case RarityTag.Epic:
					return Currency.GetPrice(PriceNames.EpicCardPrice);
				case RarityTag.Legendary:
					return Currency.GetPrice(PriceNames.LegendaryCardPrice);
				// Any rarity not listed above falls back to the common price.
				default: 
					return Currency.GetPrice(PriceNames.CommonCardPrice);
			}
		}

		public void OnClose()
		{
			OnClose(null);
		}
		
		/// <summary>
		/// Reports the session's purchases in one batch: the server gets the offer index, the copy
		/// count and the video or free positions.
		/// </summary>
		private void OnClose(CurrencyAmount priceTemp)
		{
			if (_nowBought > 0)
			{
				Singleton<PlayfabManager>.Instance.BuyCardSpecialOfferServer(_index, _nowBought, indexVideobought.ToArray());
				Singleton<PlayfabManager>.Instance.OnShopCardBought.Dispatch(_card.ID, _pricePaidLocal);
				Singleton<PiggyBankManager>.Instance.AddCoinsLimited(_pricePaidLocal, true);
				_pricePaidLocal = 0;
			}

			// _price is null only before the first UpdateDisplay. Otherwise the given price goes
			// to CloseWindow; the public OnClose passes null.
			if (_price != null)
			{
				CloseWindow(priceTemp);
			}
			else
			{
				CloseWindow();
			}
		}

		private void BuyForFree()
		{
			Buy(false, true);
		}
		
		private void Buy()
		{
			Buy(false, false);
		}
		
		/// <summary>
		/// Affordability is checked against the next copy's price before numBought is raised. After
		/// the increment, base × numBought equals that same price, so the check, the logs and the
		/// spend all use one amount. For example, with a base of 10 and 2 bought, the check is 30,
		/// numBought becomes 3, and 30 is spent.
		/// </summary>
		private void Buy(bool buyVideo, bool buyForFree)
		{
			if (buyVideo || buyForFree || Currency.Instance.GetCurrency(_price.ID) >= _price.Value * (_offer.numBought + 1))
			{
				// Only a video on offer 1 sets the free rare card flag and resets its progress.
				if (_index == 1 && buyVideo)
				{
					Assets.Scripts.Utils.Firebase.FirebaseManager.LogVideoAdWatch(Assets.Scripts.Utils.Firebase.FirebaseManager.VideoAdWatchContext.FreeRareCard_Instant);
					if (!GlobalData.ApplicationData.FreeRareCardGot)
					{
						GlobalData.ApplicationData.FreeRareCardGot = true;
						GlobalData.ApplicationData.RareCardVideoProgress = 0;
						GlobalData.ApplicationDS.Save();
					}
				}
				Assets.Scripts.Utils.Firebase.FirebaseManager.LogVirtualCurrencySpend(Assets.Scripts.Utils.Firebase.FirebaseManager.CurrencySpendContext.ShopCard, "card_" + _offer.cardID.ToString(), _price.ID, _price.Value * (_offer.numBought + 1));
				Assets.Scripts.Utils.Firebase.FirebaseManager.LogCardPurchase(_offer.cardID.ToString(), (int)(_price.Value * (_offer.numBought + 1)));
				_offer.numBought++;
				_nowBought++;
				// The changed offer is stored back at _index, so the manager and
				// SignalOnUpdateOffers listeners see the new count.
				Singleton<OfferManager>.Instance.cardOffers[_index] = _offer;

				CharacterCardAmount newCharacterCardCard = new CharacterCardAmount(_card.ID, 1);
				ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.UnlockAndAddCards<CharacterCardAmount>(new List<CharacterCardAmount>() {newCharacterCardCard});
				
				if (buyVideo)
				{
					if (_index == 0)
					{
					    Assets.Scripts.Utils.Firebase.FirebaseManager.LogVideoAdWatch(Assets.Scripts.Utils.Firebase.FirebaseManager.VideoAdWatchContext.FreeCommonCard);
					}

                    // Records the new position, e.g. 3 for the third copy.
                    indexVideobought.Add(_offer.numBought);
				}
				else if (buyForFree)
				{
                    indexVideobought.Add(_offer.numBought);
                    GlobalData.ApplicationData.FreeCardGot = true;
					GlobalData.ApplicationDS.Save();
                }
				else
				{
					// The flag is raised only around the local spend and cleared right after. The
					// spent amount reaches the piggy bank once, through OnClose.
					Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = true;
					Currency.Instance.SpendCurrencyLocal(_price.ID, _price.Value * _offer.numBought);
					// Convert.ToInt32 throws OverflowException if the amount exceeds the int
					// range.
					_pricePaidLocal += Convert.ToInt32(_price.Value * _offer.numBought);
					Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = false;
				}
				UpdateDisplay();
				Singleton<OfferManager>.Instance.SignalOnUpdateOffers.Dispatch();
			}
			else
			{
				// Without enough currency, the window closes and passes the price on to
				// CloseWindow.
				OnClose(_price);
			}
		}
		
		/// <summary>
		/// Recomputes the remaining-sum price with the same formula as UpdateDisplay rather than
		/// reading it from the button. The float result is truncated to long.
		/// </summary>
		private void BuyAll()
		{
			int limit = GetLimits(_card.Definition.Rarity);
			float fullPrice = (limit + 0.5f * limit * (limit - 1)) * _price.Value;
			float gotPrice = (_offer.numBought + 0.5f * _offer.numBought * (_offer.numBought - 1)) * _price.Value;
			long actualPrice = (long) (fullPrice - gotPrice);
			if (Currency.Instance.GetCurrency(_price.ID) >= actualPrice)
			{
				Assets.Scripts.Utils.Firebase.FirebaseManager.LogVirtualCurrencySpend(Assets.Scripts.Utils.Firebase.FirebaseManager.CurrencySpendContext.ShopCard, "card_all_" + _offer.cardID.ToString(), _price.ID, actualPrice);
				Assets.Scripts.Utils.Firebase.FirebaseManager.LogCardPurchase("all_" + _offer.cardID.ToString(), (int)(actualPrice));
				// All remaining copies are added as one amount and _nowBought grows by that count.
				// No positions go into the video list, since these copies are all paid.
				int toAdd = limit - _offer.numBought;
				_offer.numBought = limit;
				_nowBought += toAdd;
				Singleton<OfferManager>.Instance.cardOffers[_index] = _offer;

				CharacterCardAmount newCharacterCardCard = new CharacterCardAmount(_card.ID, toAdd);
				ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.UnlockAndAddCards<CharacterCardAmount>(new List<CharacterCardAmount>() {newCharacterCardCard});
				
				Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = true;
				Currency.Instance.SpendCurrencyLocal(_price.ID, actualPrice);
				_pricePaidLocal += Convert.ToInt32(actualPrice);
				Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = false;
				UpdateDisplay();
				Singleton<OfferManager>.Instance.SignalOnUpdateOffers.Dispatch();
			}
			else
			{
				OnClose(_price);
			}
		}

		protected internal override void PrepareToOpenWindow(object content)
		{
			indexVideobought.Clear();

			// content is the offer index. The session counters and the video list are reset before
			// the first display, so OnClose reports only this opening.
			_index = Convert.ToInt32(content);
			_nowBought = 0;
			_pricePaidLocal = 0;
			UpdateDisplay();
		}
	}
}
