/*
 * The card window (WindowID.UpgradeCard), opened with a CharacterCardID: it shows the card, its
 * details and the coin price of its next level, and upgrades it. An upgrade with enough coins goes
 * the way of the album's upgrade button: the coins are spent locally, the server is asked, the
 * level rises and the cards are used up, and the level-up window opens above this one. The upgrade
 * is then sent up the window tree as PropagationEventName with the card's ID, so the screen below
 * redraws that card. Too few coins open the shop on the Coins tab.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class UpgradeCardController : WindowControllerExtended
    {
        /// <summary>
        /// Game event sent after a card is upgraded here; its parameter is the CharacterCardID.
        /// </summary>
        public static string PropagationEventName = "CardUpgraded";

        public PlayerCardController PlayerCard;
        public CardDetailController CardDetail;
        public Button UpgradeButton;
        public CurrencyDisplay UpgradePrice;
        public Button CloseButton;

        private CharacterCard _card;

        protected internal override void PrepareToOpenWindow(object content)
        {
            base.PrepareToOpenWindow(content);

            // Any other content keeps the card shown before.
            if (content is CharacterCardID)
            {
                _card = CharacterCard.GetCachedCard((CharacterCardID)content);
                UpdateVisual();
            }
        }

        protected internal override void ShowWindow()
        {
            base.ShowWindow();

            if (UpgradeButton != null)
            {
                UpgradeButton.onClick.AddListener(OnUpgradeClicked);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseClicked);
            }
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();

            if (UpgradeButton != null)
            {
                UpgradeButton.onClick.RemoveListener(OnUpgradeClicked);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }
        }

        /// <summary>
        /// The card is drawn as a display outside the album, with no hat or accessory. The button
        /// can be pressed only while the card is owned and holds the cards for its next level.
        /// </summary>
        private void UpdateVisual()
        {
            if (_card == null)
                return;

            if (PlayerCard != null)
            {
                PlayerCard.InAlbum = false;
                PlayerCard.LinkCard(_card.ID);
                PlayerCard.Interactable = false;
            }

            if (CardDetail != null)
            {
                CardDetail.DisplayCard(_card, null, null, AlbumTab.Character);
            }

            bool upgradeReady = _card.Data.Owned && CardUpgradeConstants.IsUpgradable(_card) && CardUpgradeConstants.IsReadyToUpgrade(_card);
            if (UpgradeButton != null)
            {
                UpgradeButton.interactable = upgradeReady;
            }

            if (UpgradePrice != null)
            {
                UpgradePrice.gameObject.SetActive(upgradeReady);
                if (upgradeReady)
                {
                    UpgradePrice.SetCurrency(CardUpgradeConstants.GetUpgradeCoinPrice(_card, _card.Data.Level + 1));
                }
            }
        }

        /// <summary>
        /// Price and cards used are those of the level after the current one; exactly enough coins
        /// is enough.
        /// </summary>
        private void OnUpgradeClicked()
        {
            if (_card == null)
                return;

            int upgradePrice = CardUpgradeConstants.GetUpgradeCoinPrice(_card, _card.Data.Level + 1);
            int neededCards = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(_card.Data.Level + 1);
            if (Currency.Instance.Coins >= upgradePrice)
            {
                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PlayerUpgrade, "upgrade_" + _card.StringID, CurrencyID.Coins, upgradePrice);
                FirebaseManager.LogCardUpgrade(_card.StringID, _card.Data.Level + 1);
                FirebaseManager.LogUpgradeCard(upgradePrice);

                Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, upgradePrice);
                PlayfabManager.Instance.UpgradeCardOnServer(_card, upgradePrice);
                GlobalData.StatsData.CardUpgraded += 1;
                GlobalData.StatsDS.Save();

                _card.Data.Level += 1;
                _card.Data.NumOfCardsOwned -= neededCards;

                SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
                WindowMgr.OpenWindow(WindowID.PlayerUpgraded, GetOpenedWindowDetail(), _card.ID);
                SendGameEvent(PropagationEventName, true, _card.ID);
                UpdateVisual();
            }
            else
            {
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Coins);
            }
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow(_card != null ? (object)_card.ID : null);
        }
    }
}
