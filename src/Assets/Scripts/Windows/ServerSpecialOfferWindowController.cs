/*
 * Shows one server special offer passed as context and picks the chest, card or generic display by
 * offer type. It copies the offer's running countdown into TimerText and closes when that timer
 * expires, unless the offer was bought. Buying with too few diamonds opens a single-offer window
 * for the missing amount. Otherwise it reports the purchase to PlayFab, spends the diamonds
 * locally, records the time and runs a follow-up for the offer type. A card purchase switches to a
 * reward view whose claim button adds the cards and closes the window. Timer listeners are added
 * in PrepareToOpenWindow and removed in OnDisable.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FirebaseManager = Assets.Scripts.Utils.Firebase.FirebaseManager;

namespace Assets.Scripts.Windows
{
    public class ServerSpecialOfferWindowController : WindowControllerExtended
    {
        public Button CloseButton;
        public TextMeshProUGUI TimerText;

        public ChestOfferDisplay ChestOffer;
        public CardOfferDisplay CardOffer;
        public NoChestTimersOfferDisplay NoChestTimersOffer;

        public RewardedCardController RewardedCard;

        public Button CardClaimButton;

        //==========================================================

        public Button BuyButton;
       
        //==========================================================

        public Button GenerateButton;

        //-----------------------------------------------------------

        private ServerSpecialOfferManager.ServerSpecialOffer _offer;
        /// <summary>
        /// The running timer found by offer ID. It stays null when no timer runs, and then there is
        /// no countdown text and no automatic close.
        /// </summary>
        private DorlaVia.Timer.TimerController _assignedTimer;

        //-----------------------------------------------------------

        private bool _offerBought;

        protected internal override void PrepareToOpenWindow(object context)
        {
            // A null context skips all setup, which leaves the offer and timer from the previous
            // opening in place.
            if (context != null)
            {
                _offerBought = false;
                _offer = (ServerSpecialOfferManager.ServerSpecialOffer) context;

                // Card and TailoredCard share the card display. Any type not listed below falls
                // through to the no-timers display.
                if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.Card
                    || _offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.TailoredCard)
                {
                    SetupCardOffer();
                }
                else if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.Chest)
                {
                    SetupChestOffer();
                }
                else if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.CoinsIncome)
                {
                    SetupCoinsIncomeOffer();
                }
                else
                {
                    SetupNoTimersOffer();
                }

                // Without a TimerText reference no timer listeners are added, so the window never
                // closes on expiry.
                if (TimerText)
                {
                    if (QUAROVIOTimerManager.ServerSpecialOfferTimersRef == null)
                    {
                        // The offer display is already set up at this point, so this return only
                        // skips the countdown hookup.
                        return;
                    }

                    _assignedTimer = QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(_offer.ID);
                    
                    if (_assignedTimer != null)
                    {
                        _assignedTimer.SignalOnTimeChange.AddListener(UpdateTimeCounter);
                        _assignedTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
                    }
                }
            }
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            // Logged only after the window is fully open, using the offer set in
            // PrepareToOpenWindow.
            FirebaseManager.LogServerSpecialOfferShown(_offer.ID);
        }

        private void OnEnable()
        {
            if (CloseButton)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClick);
            }

            if (BuyButton)
            {
                BuyButton.onClick.AddListener(OnBuyClicked);
            }

            if (CardClaimButton)
            {
                CardClaimButton.onClick.AddListener(OnCardClaimClick);
            }


        }

        private void OnDisable()
        {
            if (CloseButton)
            {
                CloseButton.onClick.RemoveListener(OnCloseButtonClick);
            }

            if (BuyButton)
            {
                BuyButton.onClick.RemoveListener(OnBuyClicked);
            }

            if (_assignedTimer != null)
            {
                _assignedTimer.SignalOnTimeChange.RemoveListener(UpdateTimeCounter);
                _assignedTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            }

            if (CardClaimButton)
            {
                CardClaimButton.onClick.RemoveListener(OnCardClaimClick);
            }


        }

        private void SetupChestOffer()
        {
            ChestOffer.SetOffer(_offer);

            ChestOffer.gameObject.SetActive(true);
            CardOffer.gameObject.SetActive(false);
            NoChestTimersOffer.gameObject.SetActive(false);
        }

        private void SetupCardOffer()
        {
            CardOffer.SetOffer(_offer);

            ChestOffer.gameObject.SetActive(false);
            NoChestTimersOffer.gameObject.SetActive(false);
            CardOffer.gameObject.SetActive(true);
        }

        private void SetupCoinsIncomeOffer()
        {
            // A coins-income offer hides all three offer displays.
            NoChestTimersOffer.gameObject.SetActive(false);
            ChestOffer.gameObject.SetActive(false);
            CardOffer.gameObject.SetActive(false);
        }

        private void SetupNoTimersOffer()
        {
            NoChestTimersOffer.SetOffer(_offer);

            ChestOffer.gameObject.SetActive(false);
            CardOffer.gameObject.SetActive(false);
            NoChestTimersOffer.gameObject.SetActive(true);
        }

        private void UpdateTimeCounter(double remainingTime)
        {
            string timeString = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimerText.text = timeString;
        }

        private void OnTimerStateChange(DorlaVia.Timer.TimerController.TimerState newState)
        {
            // OnBuyClicked expires the timer after a purchase, and this check keeps the window
            // open for the chest and card follow-ups.
            if (newState == DorlaVia.Timer.TimerController.TimerState.Expired && _offerBought == false)
            {
                CloseWindow();
            }
        }

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            // Example: a price of 120 with 80 diamonds in hand opens the single-offer window
            // asking for 40 diamonds.
            if (Currency.Instance.GetCurrency(CurrencyID.Diamonds) < _offer.Price.To)
            {
                WindowMgr.OpenWindow(WindowID.SingleOffer, GetOpenedWindowDetail(),
                    new CurrencyAmount(CurrencyID.Diamonds,
                        _offer.Price.To - Currency.Instance.GetCurrency(CurrencyID.Diamonds)));
            }
            else
            {
                // On a purchase the signal is dispatched first, then the server purchase is
                // requested. After that the diamonds are deducted locally and the last-shown time
                // is saved in local time.
                Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.OnServerOfferBought.Dispatch(_offer.ID, _offer.Price.To);

                Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.BuySpecialOffer(_offer.ID);

                Currency.Instance.SpendCurrencyLocal(new CurrencyAmount(CurrencyID.Diamonds, _offer.Price.To));

                GlobalData.ApplicationData.ServerOfferLastShownTime = System.DateTime.Now;
                GlobalData.ApplicationDS.Save();

                if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.Card
                    || _offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.TailoredCard)
                {
                    // Card and TailoredCard offers share the reward view that follows.
                    CardOfferBought();
                }
                else if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.Chest)
                {
                    ChestOfferBought();
                }
                else if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.CoinsIncome)
                {
                    CoinsIncomeOfferBought();
                }
                else
                {
                    NoChestTimersOfferBought();
                }

                // By this point the coins-income and no-timers follow-ups have already called
                // CloseWindow. For card and chest offers, this flag keeps the forced expiry from
                // closing the window.
                _offerBought = true;
                
                if (_assignedTimer != null)
                {
                    _assignedTimer.ExpireTimer();
                }
            }
        }

        private void OnCardClaimClick()
        {
            // Adds numBought copies of the offer's card, then closes. This is the only exit left
            // once a card offer is bought, since the close button is hidden.
            CharacterCard.AddCards(_offer.CardContent.cardID, _offer.CardContent.numBought, true);

            CloseWindow();
        }

        private void OnCloseButtonClick()
        {
            CloseWindow();
        }

        private void ChestOfferBought()
        {
            // Both buttons are hidden, so the purchase cannot be repeated and the chest display
            // stays on screen.
            BuyButton.gameObject.SetActive(false);
            CloseButton.gameObject.SetActive(false);
        }

        private void CardOfferBought()
        {
            CloseButton.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(false);

            CardOffer.gameObject.SetActive(false);

            // The card offer panel is replaced by the rewarded card view, showing the bought card,
            // its count and progress, with the claim button.
            RewardedCard.LinkCard(_offer.CardContent.cardID);
            RewardedCard.SetNumOfRewardedCards(_offer.CardContent.numBought);
            RewardedCard.SetProgressBar();
            RewardedCard.gameObject.SetActive(true);

            CardClaimButton.gameObject.SetActive(true);
        }

        private void CoinsIncomeOfferBought()
        {
            // A bought coins-income offer sets the application's coins multiplier to 2 and closes
            // at once.
            GlobalData.ApplicationData.CoinsMultiplier = 2;
            
            CloseWindow();
        }

        private void NoChestTimersOfferBought()
        {
            CloseWindow();
        }
    }
}
