/*
 * Drives one card slot in the shop's card offers, chosen by Index into the offer manager's card
 * list. Showing the view hooks the buy button and the offer-update signal and then redraws; hiding
 * unhooks them. UpdateDisplay reads the slot's card and its purchase count, and takes the price
 * and purchase limit from the card's rarity. It then shows a free sign, a rising price, or a
 * sold-out shadow and label.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.View.Window;

namespace Assets.Scripts.Graphic.Offers
{
    public class CardBuyOffer : AWindowBehaviour
    {
        public bool AvailableForFree = false;
        /// <summary>
        /// Index must be valid in cardOffers. Slots 0 and 1 also have their own free-offer rules.
        /// </summary>
        public int Index;
        public Button BuyButton;
        public GameObject FreeSign;
        public SimpleCardControler CardController;
        public CurrencyDisplay PriceDisplay;
        public Image Shadow;
        public GameObject Label;

        /// <summary>
        /// This default is replaced on the first UpdateDisplay.
        /// </summary>
        private CharacterCardID _linkedCard = CharacterCardID.Barnetta;
        private int _numBought;

        protected internal override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);
            if ( BuyButton ) {
                BuyButton.onClick.AddListener (OpenBuyWindow);
            }
            if (OfferManager.Instance)
                OfferManager.Instance.SignalOnUpdateOffers.AddListener(UpdateDisplay);
            // Redraws right away so the slot is current without waiting for an update signal.
            UpdateDisplay();
        }

        protected internal override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);

            if ( BuyButton ) {
                BuyButton.onClick.RemoveListener (OpenBuyWindow);
            }

            if (OfferManager.Instance)
                OfferManager.Instance.SignalOnUpdateOffers.RemoveListener(UpdateDisplay);
        }           
                
        private void OpenBuyWindow()
        {
            // Opens the shop's card-offer window for this slot's index.
            OfferManager.Instance.Shop.OpenPlayerCardOffer(Index);
        }

        private void UpdateDisplay()
        {
            _linkedCard = OfferManager.Instance.cardOffers[Index].cardID;
            _numBought = OfferManager.Instance.cardOffers[Index].numBought;
            CardController.LinkCard(_linkedCard);

            var card = ABaseCard<CharacterCardID, CharacterCardDefinition, Data.Cards.CharacterCardData,CharacterCard>.GetCachedCard (_linkedCard);
            var price = OfferPlayerWindowController.GetPrice(card.Definition.Rarity);
            var limit = OfferPlayerWindowController.GetLimits(card.Definition.Rarity);

            // The card can still be bought while fewer than the rarity limit have been bought.
            if (limit > _numBought)
            {
                // && binds tighter than ||. Slot 0 is free while video ads are on and the used
                // ad-offer count is below its maximum. Slot 1 is free while ads are on and the
                // free rare card has not been obtained. No other slot is ever free.
                if(Index == 0 && AvailableForFree &&  !GlobalData.ApplicationData.VideoAdsOff && GlobalData.ApplicationData.UsedVideoAdCardOffer < GlobalData.ApplicationData.MaxUseVideoAdCardOffer 
                    || Index == 1 && AvailableForFree &&  !GlobalData.ApplicationData.VideoAdsOff && !GlobalData.ApplicationData.FreeRareCardGot)
                {
                    if (FreeSign)
                    {
                        FreeSign.SetActive(true);
                    }
                    // On the free path the price is hidden and the button is shown.
                    BuyButton.gameObject.SetActive(true);
                    PriceDisplay.gameObject.SetActive(false);
                }
                else
                {
                    if (FreeSign)
                    {
                        FreeSign.SetActive(false);
                    }
                    BuyButton.gameObject.SetActive(true);
                    PriceDisplay.gameObject.SetActive(true);
                    // The price rises linearly with purchases: a base of 100 with 2 already bought
                    // shows 300 for the next one.
                    PriceDisplay.SetCurrency(price.ID, price.Value*(_numBought+1));
                }
                Shadow.gameObject.SetActive(false);
                Label.SetActive(false);
            }
            else
            {
                // At the limit the buy button is hidden, and the shadow and label mark the slot as
                // sold out.
                BuyButton.gameObject.SetActive(false);
                Shadow.gameObject.SetActive(true);
                Label.SetActive(true);
            }
        }
    }
}
