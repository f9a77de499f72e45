/*
 * The trade window that TradeButtonController opens with the highlighted card's ID (a character,
 * hat or accessory): it drives a TradeController for that kind of card. The card to be traded and
 * its owned/required duplicates are shown; a trade (one, or ten at ten times the price) pays the
 * coins and duplicates on the device, rolls the 16-card scroll and asks the server; when the server
 * answers, the card rolled one rarity higher is claimed and shown. Without enough coins the shop
 * opens on the Coins tab, as for an upgrade.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Windows.TradeWindow
{
    public class TradeWindowController : WindowControllerExtended
    {
        /// <summary>Card view for characters (holds a RewardedCardController).</summary>
        public GameObject RewardCardPrefab;
        /// <summary>Card view for hats and accessories (holds a RewardedEquipmentController).</summary>
        public GameObject RewardEquipmentPrefab;
        public Transform OriginalCardParent;
        public Transform ClaimedCardParent;
        public Transform ScrollingCardsParent;
        public TextMeshProUGUI CardsText;
        public CurrencyDisplay Price;
        public GameObject NoAvailableCards;
        public Button TradeButton;
        public Button Trade10Button;
        public Button CloseButton;

        private ITradeController _trade;
        private GameObject _originalCard;
        private GameObject _claimedCard;
        private int _amount;

        private void OnEnable()
        {
            TradeButton.onClick.AddListener(OnTradeClicked);
            Trade10Button.onClick.AddListener(OnTrade10Clicked);
            CloseButton.onClick.AddListener(CloseWindow);
        }

        private void OnDisable()
        {
            TradeButton.onClick.RemoveListener(OnTradeClicked);
            Trade10Button.onClick.RemoveListener(OnTrade10Clicked);
            CloseButton.onClick.RemoveListener(CloseWindow);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            GameObject prefab = context is CharacterCardID ? RewardCardPrefab : RewardEquipmentPrefab;
            if (context is CharacterCardID)
            {
                _trade = new TradeController<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard, RewardedCardController, CharacterCardAmount>((CharacterCardID)context, prefab, OnTradeResponse);
            }
            else if (context is HatID)
            {
                _trade = new TradeController<HatID, HatDefinition, HatCardData, HatCard, RewardedEquipmentController, HatCardAmount>((HatID)context, prefab, OnTradeResponse);
            }
            else
            {
                _trade = new TradeController<AccessoryID, AccessoryDefinition, AccessoryCardData, AccessoryCard, RewardedEquipmentController, AccessoryCardAmount>((AccessoryID)context, prefab, OnTradeResponse);
            }

            Clear();
            _originalCard = Instantiate(prefab, OriginalCardParent, false);
            _trade.LinkOrigCard(_originalCard);
            _trade.InstantiateScrollingCards(ScrollingCardsParent, Vector2.one, 1f);
            _trade.RollCard();
            Price.SetCurrency(CurrencyID.Coins, _trade.Price);
            UpdateView();
        }

        private void UpdateView()
        {
            CardsText.text = _trade.NumOfCardsOwned + "/" + _trade.NumOfCardsRequired;
            NoAvailableCards.SetActive(_trade.NoAvailableCards);
            TradeButton.interactable = !_trade.NoAvailableCards && _trade.IsReadyToTrade();
            Trade10Button.interactable = !_trade.NoAvailableCards && _trade.IsReadyToTrade10();
        }

        private void OnTradeClicked()
        {
            Trade(1);
        }

        private void OnTrade10Clicked()
        {
            Trade(10);
        }

        private void Trade(int times)
        {
            long price = _trade.Price * times;
            if (Currency.Instance.Coins < price)
            {
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Coins);
                return;
            }

            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, price);
            _trade.NumOfCardsOwned -= _trade.NumOfCardsRequired * times;
            _amount = times;
            _trade.PopulateScrollingCards();
            TradeButton.interactable = false;
            Trade10Button.interactable = false;
            if (times == 1)
            {
                _trade.ExecuteTradeOnServer();
            }
            else
            {
                _trade.ExecuteTrade10OnServer();
            }
        }

        /// <summary>
        /// A refused trade claims nothing; an accepted one adds the rolled card, shows it and rolls
        /// the next.
        /// </summary>
        private void OnTradeResponse(ExecuteCloudScriptResult result)
        {
            if (result.Error != null)
            {
                Debug.LogError("[Trade] " + result.Error.Message);
                UpdateView();
                return;
            }

            _trade.ClaimSelectedCard(_amount);
            if (_claimedCard != null)
            {
                Destroy(_claimedCard);
            }
            _claimedCard = Instantiate(_originalCard, ClaimedCardParent, false);
            _trade.LinkClaimCard(_claimedCard, _amount);
            _trade.RollCard();
            UpdateView();
        }

        private void Clear()
        {
            foreach (Transform parent in new[] { OriginalCardParent, ClaimedCardParent, ScrollingCardsParent })
            {
                for (int i = parent.childCount - 1; i >= 0; i--)
                {
                    Destroy(parent.GetChild(i).gameObject);
                }
            }
            _claimedCard = null;
        }
    }
}
