/*
 * Shows one timed card or chest offer, passed in as the open context, and runs its purchase flow.
 * PrepareToOpenWindow stores the offer, shows the matching display and subscribes to the running
 * timer with the offer's ID. That timer's ticks fill the countdown, and its expiry closes the
 * window unless the offer was bought. Buttons are wired in OnEnable and unwired in OnDisable,
 * which also drops the timer listeners. Buying checks the diamond balance, asks PlayfabManager to
 * buy, logs and spends the diamonds locally, swaps in the post-purchase controls and expires the
 * timer.
 */
using System;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Core.Timer;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Playfab;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{



    /// <summary>
    /// Window that displays a server driven special offer.
    /// </summary>
    public class ServerSpecialOfferWindowController : PuppetBaseWindowController
    {

        /// <summary>
        /// Vanilla Close Button
        /// </summary>
        public Button CloseButton;

        /// <summary>
        /// Vanilla Timer Text
        /// </summary>
        public Text TimerText;

        /// <summary>
        /// The chest offer to display if the offer is a chest.
        /// </summary>
        public ChestOfferDisplay ChestOffer;

        /// <summary>
        /// The card offer to display if the offer is a card.
        /// </summary>
        public CardOfferDisplay CardOffer;

        /// <summary>
        /// Filled and shown by CardOfferBought with the bought card's ID, count and progress bar.
        /// </summary>
        public RewardedCardController RewardedCard;

        /// <summary>
        /// Button to claim rewarded card
        /// </summary>
        public Button CardClaimButton;

        /// <summary>
        /// Buy Button
        /// </summary>
        public Button BuyButton;

        /// <summary>
        /// The generate button.
        /// </summary>
        public Button GenerateButton;

        // Given offer
        private ServerSpecialOfferManager.ServerSpecialOffer _offer;

        // Assigned Timer over this offer
        private TimerController _assignedTimer;

        /// <summary>
        /// Reset on each PrepareToOpenWindow and set after a purchase, so that a later Expired
        /// state from the timer no longer closes the window.
        /// </summary>
        private bool _offerBought;

        /// <summary>
        /// Prepare Window for opening.
        /// </summary>
        /// <param name="context"></param>
        protected internal override void PrepareToOpenWindow(object context)
        {
            // With a null context nothing here changes, so _offer keeps any value it held before.
            if (context != null)
            {

                _offerBought = false;

                // Direct cast, so a context of any other type throws InvalidCastException.
                _offer = (ServerSpecialOfferManager.ServerSpecialOffer)context;

                // Every type other than Card is shown as a chest.
                if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.Card)
                {
                    SetupCardOffer();
                }
                else
                {
                    SetupChestOffer();
                }


                // Without a TimerText no timer is looked up, so expiry never closes the window.
                if (TimerText)
                {
                    // Setup timer text
                    if (QUAROVIOTimerManager.ServerSpecialOfferTimersRef == null)
                        return;

                    // If no timer with this ID is running, no countdown is shown and the window
                    // stays open until closed by a button.
                    _assignedTimer = QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(_offer.ID);

                    if (_assignedTimer != null)
                    {

                        // These listeners are removed in OnDisable, so each open adds exactly one
                        // pair.
                        _assignedTimer.SignalOnTimeChange.AddListener(UpdateTimeCounter);
                        _assignedTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);

                    }

                }
            }
        }

        /// <summary>
        /// Window is opened and ready to be used
        /// </summary>
        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            // Relies on _offer having been set by PrepareToOpenWindow.
            GlobalAnalytics.LogServerSpecialOfferShown(_offer.ID);
        }

        /// <summary>
        /// Paired with OnDisable, so re-enabling the window does not add a second listener to any
        /// button.
        /// </summary>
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

            // The timer listeners are added in PrepareToOpenWindow rather than OnEnable, but they
            // are dropped here so the timer stops calling into a disabled window.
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
        }

        private void SetupCardOffer()
        {

            CardOffer.SetOffer(_offer);

            ChestOffer.gameObject.SetActive(false);
            CardOffer.gameObject.SetActive(true);

        }

        private void UpdateTimeCounter(double remainingTime)
        {
            // Receives the remaining time from the timer signal;
            // DateTimeHelper.TimeToStringHighest2 does all the formatting.
            var remainingTimeString = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimerText.text = remainingTimeString;
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            // An expiry after a purchase is ignored, so the window stays open for the claim or
            // generate step.
            if (newState == TimerController.TimerState.Expired && !_offerBought)
            {
                CloseWindow();
            }
        }

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Price.To is the diamond cost. For example, a price of 50 with 30 owned opens the
            // top-up offer for the missing 20.
            if (Currency.Instance.GetCurrency(CurrencyID.Diamonds) < _offer.Price.To)
            {
                // Open not enough diamonds window, then get back into here.
                WindowMgr.OpenWindow(Assets.ExternalAssets.DorlaVia.View.Window.WindowID.SingleOffer, GetOpenedWindowDetail(), new CurrencyAmount(CurrencyID.Diamonds, _offer.Price.To - Currency.Instance.GetCurrency(CurrencyID.Diamonds)));
                // Nothing is bought or spent on this path.
                return;
            }

            // Buy offer
            PlayfabManager.Instance.BuySpecialOffer(_offer.ID);

            // Log spending of diamonds
            GlobalAnalytics.LogVirtualCurrencySpend("ServerSpecialOffer", _offer.ID, "offer",
                CurrencyUtils.IDToSaveID(CurrencyID.Diamonds), _offer.Price.To);

            // Deducts the price from the local balance in addition to the server purchase call
            // above.
            Currency.Instance.SpendCurrencyLocal(new CurrencyAmount(CurrencyID.Diamonds,
                _offer.Price.To));

            if (_offer.Type == ServerSpecialOfferManager.ServerSpecialOffer.ServerSpecialOfferType.Card)
            {
                CardOfferBought();
            }
            else
            {
                ChestOfferBought();
            }


            // Set before ExpireTimer so that OnTimerStateChange treats any resulting expiry as a
            // bought offer.
            _offerBought = true;

            if (_assignedTimer != null)
            {
                _assignedTimer.ExpireTimer();

            }
        }

        private void OnCardClaimClick()
        {
            // The bought card copies are added only here, when claim is pressed.
            CardUtils.AddCards(_offer.CardContent.cardID, _offer.CardContent.numBought, true);
            CloseWindow();
        }

        private void OnCloseButtonClick()
        {
            CloseWindow();
        }

        private void ChestOfferBought()
        {

            // Close is hidden, so the player continues through GenerateButton.
            BuyButton.gameObject.SetActive(false);
            GenerateButton.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(false);
        }

        private void CardOfferBought()
        {
            // Hiding Close and Buy leaves the claim button as the only button out, so
            // OnCardClaimClick runs before a manual close.
            CloseButton.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(false);
            CardOffer.gameObject.SetActive(false);

            RewardedCard.LinkCard(_offer.CardContent.cardID);
            RewardedCard.SetNumOfRewardedCards(_offer.CardContent.numBought);
            RewardedCard.SetProgressBar();
            RewardedCard.gameObject.SetActive(true);
            CardClaimButton.gameObject.SetActive(true);
        }
    }
}
