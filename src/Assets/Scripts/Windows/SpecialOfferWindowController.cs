/*
 * Shows a timed special offer or starter pack of up to two rewards bought through an in-app
 * purchase button. PrepareToOpenWindow takes a RewardPack, replaces each reward value with the
 * server bundle's value for the same currency, starts the shared offer timer if it isn't running,
 * and fills the UI. The purchase click sets _purchaseMade and expires the timer. The store then
 * reports back through PurchaseCompleted, which grants the rewards, or PurchaseFailed, which
 * resumes the timer. The static OfferManager.SpecialOfferTimerRef drives the countdown text and
 * closes the window on expiry, unless a purchase was started. _rewardPack is shared by all these
 * steps.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using DorlaVia.Timer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Core.View.Screen;
using DorlaVia.Utils;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Assets.Scripts.Utils.I2Utils;
using Assets.Scripts.Windows.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class SpecialOfferWindowController : WindowControllerExtended
    {
        /// <summary>
        /// Sent as the game event on every close path: purchase, timer expiry and the close button.
        /// </summary>
        public static String SpecialOfferEventID = "SpecialOffer";

        public OfferItem Item1;
        public OfferItem Item2;

        public I2.Loc.Localize Title;

        public Text TimeText;
        public Text PercentualDiscount;

        public Button CloseButton;
        public Button PurchaseButton;

        public IAPButton PurchaseIAPButton;

        public I2TermSelector StarterPackTerm;
        public I2TermSelector SpecialOfferTerm;

        private RewardPack _rewardPack;

        /// <summary>
        /// Lets the Expired handler tell an expiry caused by OnPurchaseClick from a real timeout.
        /// OnEnable resets it to false.
        /// </summary>
        private Boolean _purchaseMade = false;

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            // Records the app open count at which the offer was last shown and saves it at once.
            ApplicationData.SpecialOfferLastShown = ApplicationData.AppOpenCount;
            ApplicationDS.Save();

            // _rewardPack is null if the window was first prepared without a context.
            if (_rewardPack != null)
            {
                FirebaseManager.LogSpecialOfferShow(_rewardPack.ID);
            }

            FirebaseManager.LogNewScreen(WindowID.SpecialOffer, FirebaseManager.PuppetScreenClass.Menu);
        }

        private void OnEnable()
        {
            _purchaseMade = false;

            // Time changes update TimeText. State changes let the window close itself when the
            // timer expires.
            OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.AddListener(UpdateTimeCounter);
            OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseClick);
            }

            if (PurchaseButton != null)
            {
                PurchaseButton.onClick.AddListener(OnPurchaseClick);
            }
        }

        private void OnDisable()
        {
            if (OfferManager.SpecialOfferTimerRef != null)
            {
                OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.RemoveListener(UpdateTimeCounter);
                OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClick);
            }

            if (PurchaseButton != null)
            {
                PurchaseButton.onClick.RemoveListener(OnPurchaseClick);

                // The purchase controls stay inactive after disabling until FillRewards turns them
                // back on for the next pack.
                PurchaseButton.interactable = false;
            }

            if (PurchaseIAPButton != null)
            {
                PurchaseIAPButton.enabled = false;
            }
        }

        /// <summary>
        /// Its Product parameter matches the IAP button's purchase-complete callback. It grants
        /// Rewards[0] through Item1 and Rewards[1] through Item2, in the same pairing FillRewards
        /// used.
        /// </summary>
        public void PurchaseCompleted(Product product)
        {
            FirebaseManager.LogSpecialOfferBought(_rewardPack.ID);
         
            Singleton<PlayfabManager>.Instance.ValidateStorePurchase(product, null); // because it's an offer. do only here

            if (Item1 != null && _rewardPack.Rewards[0] != null)
            {
                GetReward(Item1);
            }

            if (Item2 != null && _rewardPack.Rewards[1] != null)
            {
                GetReward(Item2);
            }

            // Stores the purchase time and the pack ID in the bought-offers list, then saves
            // application data.
            Singleton<OfferManager>.Instance.AddLastBoughtTimestamp(false);
            ApplicationData.BoughtOffersList.Add(_rewardPack.ID);
            ApplicationDS.Save();

            // Opens the BoughtCurrency window on the root with both items' currencies.
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency,
                new List<CurrencyAmount> {Item1.Currency, Item2.Currency}, null, null); // festa

            String eventID = SpecialOfferEventID;
            // The pack's AfterPurchaseReturn screen goes with the event as the screen to return
            // to.
            String returnScreenID = _rewardPack.AfterPurchaseReturn.ToStringID();

            SendGameEvent(eventID, true, returnScreenID);
            CloseWindow();

        }

        public void PurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // OnPurchaseClick saved the timer state and expired it. On failure the timer is
            // resumed so the offer keeps counting down.
            if (OfferManager.SpecialOfferTimerRef != null)
            {
                OfferManager.SpecialOfferTimerRef.ResumeTimer();
            }
        }

        //========================================
        // PROTECTED
        //========================================

        protected override internal void PrepareToOpenWindow(object context)
        {
            // A null context opens nothing new. It expires a running offer timer and returns
            // before any UI is filled, so _rewardPack keeps its earlier value.
            if (context != null)
            {
                _rewardPack = (RewardPack) context;
            }
            else
            {
                if (Singleton<OfferManager>.Instance.RewardTimerRunning)
                {
                    OfferManager.SpecialOfferTimerRef.ExpireTimer();
                }

                return;
            }

            // Check against server prices
            BundleInfo bundleInfo = Currency.Instance.GetBundleInfo(_rewardPack.ID);
            // A count mismatch is only logged; the loop below still runs over the local rewards.
            if (_rewardPack.Rewards.Length != bundleInfo.ContentCurrencies.Count)
            {
                Debug.LogError("Bundle have on local less different count currencies tehen on server. Bundle " + _rewardPack.ID);
            }

            for (int i = 0; i < _rewardPack.Rewards.Length; i++)
            {
                // Matches by currency ID only; the first match wins. With no match the local value
                // stays, e.g. local 500 coins and server 600 coins gives 600.
                var currencyAmount = bundleInfo.ContentCurrencies.Find(x => x.ID == _rewardPack.Rewards[i].CurrencyAmount.ID);

                if (currencyAmount != null)
                {
                    _rewardPack.Rewards[i].CurrencyAmount.Value = currencyAmount.Value;
                }
                
            }

            if (!Singleton<OfferManager>.Instance.RewardTimerRunning)
            {
                // Hours become seconds, e.g. 24 becomes 86400. A running timer is left alone, so
                // reopening keeps the remaining time.
                OfferManager.SpecialOfferTimerRef.StartTimer(_rewardPack.HourDuration * 3600, _rewardPack.ID);
            }
            
            FillRewards();
        }

        //========================================
        // PRIVATE
        //========================================

        private void FillRewards()
        {
            // The title term is picked by pack type: SpecialOffer packs use SpecialOfferTerm, and
            // every other type uses StarterPackTerm.
            if (_rewardPack.Type == RewardPack.RewardPackType.SpecialOffer)
            {
                Title.SetTerm(SpecialOfferTerm.Term);
            }
            else
            {
                Title.SetTerm(StarterPackTerm.Term);
            }

            // The IAP button buys the store product whose ID equals the pack ID. It is re-enabled
            // here after OnDisable turned it off.
            PurchaseIAPButton.productId = _rewardPack.ID;
            PurchaseIAPButton.enabled = true;

            PurchaseButton.interactable = true;

            if (PercentualDiscount != null)
            {
                // A discount of 40 shows as "-40%".
                PercentualDiscount.text = "-" + _rewardPack.PercentDiscount + "%";
            }

            if (Item1 != null && _rewardPack.Rewards[0] != null)
            {
                Item1.InitializeItem(_rewardPack.Rewards[0]);
            }

            if (Item2 != null && _rewardPack.Rewards[1] != null)
            {
                Item2.InitializeItem(_rewardPack.Rewards[1]);
            }
        }

        private void GetReward(OfferItem reward)
        {
            if (reward.ItemRewardType == RewardType.ID.Card)
            {
            }

            else if (reward.ItemRewardType == RewardType.ID.Currency && reward.Currency != null)
            {
                // Adds the currency locally and then saves the currency state right away.
                Currency.Instance.AddCurrencyLocal(reward.Currency);
                Currency.Instance.Save();
            }
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.Undefined:
                    break;

                case TimerController.TimerState.NotRunning:
                    break;

                case TimerController.TimerState.Expired:
                    // OnPurchaseClick sets _purchaseMade before expiring the timer, so that expiry
                    // doesn't close the window while the purchase is pending.
                    if (_purchaseMade == false)
                    {
                        String eventID = SpecialOfferEventID;
                        String returnScreenID = ScreenID.Undefined.ToStringID();
                        
                        SendGameEvent(eventID, true, returnScreenID);

                        CloseWindow();
                    }
                    break;

                case TimerController.TimerState.Running:
                    break;

                default:
                    // Any state outside the four handled values throws.
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        private void UpdateTimeCounter(double remainingTime)
        {
            String remainingString = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeText.text = remainingString;
        }

        private void OnCloseClick()
        {
            String eventID = SpecialOfferEventID;
            String returnScreenID = ScreenID.Undefined.ToStringID();

            SendGameEvent(eventID, true, returnScreenID);

            CloseWindow();
        }

        private void OnPurchaseClick()
        {
            // The flag must be set before ExpireTimer so the Expired handler sees it. The timer
            // state is saved first so PurchaseFailed can resume it.
            _purchaseMade = true;

            OfferManager.SpecialOfferTimerRef.SaveTimerState();
            OfferManager.SpecialOfferTimerRef.ExpireTimer();
        }
    }
}
