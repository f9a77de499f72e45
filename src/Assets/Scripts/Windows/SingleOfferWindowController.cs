/*
 * Offers the player one missing currency, in a mode chosen from the CurrencyAmount passed as
 * context. For diamonds, a configured real-money product is picked and sold through the purchase
 * button. For any other currency, the exact missing amount is priced in diamonds, and rewarded
 * videos can grant part of it. Listeners follow the component's enable and disable rather than the
 * window's show and hide. Each grant is sent to PlayFab and also applied to the local balance at
 * once.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Window controller for the Single Offer window.
    /// </summary>
    public class SingleOfferWindowController : WindowControllerExtended
    {
        /// <summary>
        /// OfferAmount is compared with the needed amount, and OfferId becomes the store product
        /// ID. The constructor leaves OfferId unset; offers built with it are used only in
        /// diamond-priced mode, which never reads it.
        /// </summary>
        [Serializable]
        public class SingleOfferSetup
        {
            public string                  OfferId;
            public CurrencyAmount          OfferAmount;
            public Sprite                  OfferSprite;

            public SingleOfferSetup(CurrencyAmount amount, Sprite sprite)
            {
                OfferAmount = amount;
                OfferSprite = sprite;
            }
        }

        private enum SingleOfferMode
        {
            REAL_MONEY_PURCHASE = 0,
            VC_PURCHASE         = 1,
        }

        public int          EnergyBasePrice                      = 0;

        [Space(5)]
        public Image        CurrentOfferImage                    = null;
        public PurchaseButton PurchaseButton = null;
        public Button       VideoButton                          = null;
        public Button       BuyVCButton                          = null;
        public CurrencyDisplay VCOfferAmount = null;
        public TextMeshProUGUI VCDiamondPrice                    = null;
        public TextMeshProUGUI VCVideoNumPerVideoAd              = null;
        public Button       CloseButton                          = null;

        [Space(5)]
        [Header("Offers setup")]
        public List<SingleOfferSetup> OffersSetup;

        /// <summary>
        /// Tag sent with the rewarded-video request; OnVideoComplete pays out only for results
        /// carrying this same ID.
        /// </summary>
        public string VideoRewardID = "SingleOfferVideo";

        /// <summary>
        /// In diamond-priced mode, rebuilt after each rewarded video with the amount still missing.
        /// </summary>
        private SingleOfferSetup   _chosenOffer                  = null;

        /// <summary>
        /// Computed in UpdateVCOfferDisplay, then checked and spent in OnBuyVCButtonClick, so the
        /// display must be refreshed before the buy button charges.
        /// </summary>
        private int _diamondPrice                                = 0;

        private SingleOfferMode    _mode                         = SingleOfferMode.REAL_MONEY_PURCHASE;

        #region MonoBehaviour

        private void OnEnable()
        {
            if (BuyVCButton)
            {
                BuyVCButton.onClick.AddListener(OnBuyVCButtonClick);
            }

            if (CloseButton)
            {
                CloseButton.onClick.AddListener(OnCloseClicked);
            }

            if (VideoButton)
            {
                VideoButton.onClick.AddListener(OnVideoButtonClick);
            }

            if (AAdsManager.Instance)
            {
                AAdsManager.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoComplete);
            }
        }

        private void OnDisable()
        {
            if (BuyVCButton)
            {
                BuyVCButton.onClick.RemoveListener(OnBuyVCButtonClick);
            }

            if (CloseButton)
            {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }

            if (PurchaseButton != null)
            {
                // Switched back on only by PrepareRealMoneyOffer, so an opening in diamond-priced
                // mode leaves it disabled.
                PurchaseButton.enabled = false;
            }

            if (VideoButton)
            {
                VideoButton.onClick.RemoveListener(OnVideoButtonClick);
            }

            if (AAdsManager.Instance)
            {
                AAdsManager.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoComplete);
            }
        }

        #endregion //MonoBehaviour

        #region Base class overrides

        protected internal override void PrepareToOpenWindow(object context)
        {
            // A null context prepares nothing and leaves the previous setup in place; any other
            // non-CurrencyAmount value makes the cast throw.
            if (context != null)
            {
                CurrencyAmount desiredCurrency = (CurrencyAmount)context;

                if (desiredCurrency.ID == CurrencyID.Diamonds)
                {
                    _mode = SingleOfferMode.REAL_MONEY_PURCHASE;

                    // Takes the first entry, in list order, whose amount covers the need. With
                    // entries 10, 50 and 100 and a need of 30, the 50 entry wins, so the list must
                    // run small to large for the smallest sufficient pack to be chosen. When no
                    // entry covers the need, the last entry is used.
                    _chosenOffer = OffersSetup[OffersSetup.Count - 1];
                    for (int i = 0; i < OffersSetup.Count; i++)
                    {
                        CurrencyAmount currAmount = OffersSetup[i].OfferAmount;

                        if (currAmount.Value >= desiredCurrency.Value)
                        {
                            _chosenOffer = OffersSetup[i];

                            break;
                        }
                    }

                    PrepareRealMoneyOffer();
                }
                else
                {
                    _mode = SingleOfferMode.VC_PURCHASE;

                    // Builds an offer for exactly the missing amount, drawn with that currency's
                    // normal sprite; OffersSetup is not used in this mode.
                    _chosenOffer = new SingleOfferSetup(new CurrencyAmount(desiredCurrency.ID, desiredCurrency.Value), Core.Dough.Currency.Instance.GetCurrencyDefinition(desiredCurrency.ID).NormalSprite);

                    PrepareVCOffer();
                }
            }
        }

        #endregion //Base class overrides

        #region Inspector related methods

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            this.CloseWindow();
        }

        #endregion //Inspector related methods

        #region Private methods

        private void PrepareRealMoneyOffer()
        {
            // The configured product goes to the purchase button; the video and diamond buttons
            // are hidden, leaving only the store purchase.
            PurchaseButton.ProductID = _chosenOffer.OfferId;
            PurchaseButton.enabled = true;

            CurrentOfferImage.sprite = _chosenOffer.OfferSprite;
            VCOfferAmount.SetCurrency(_chosenOffer.OfferAmount);	

            if (BuyVCButton)
            {
                BuyVCButton.gameObject.SetActive(false);
            }

            if (VideoButton)
            {
                VideoButton.gameObject.SetActive(false);
            }

            if (PurchaseButton)
            {
                PurchaseButton.gameObject.SetActive(true);
            }
            
        }

        private void PrepareVCOffer()
        {
            CurrentOfferImage.sprite = _chosenOffer.OfferSprite;

            UpdateVCOfferDisplay();

            if (BuyVCButton)
            {
                BuyVCButton.gameObject.SetActive(true);
            }

            if (PurchaseButton)
            {
                PurchaseButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closes only on a validated purchase; a failure leaves the window open and the error
        /// message unused.
        /// </summary>
        public void OnPurchaseValidationResult(Product product, bool successful, string errorMessage)
        {
            if(successful)
            {
                CloseWindow();
            }
        }

        private void UpdateVCOfferDisplay()
        {
            if (VideoButton)
            {
                // Visible while the saved count of used videos is below the loaded maximum; with 3
                // used and a maximum of 3 it is hidden.
                VideoButton.interactable = true;
                if (GlobalData.ApplicationData.SingleOfferVideosUsed < GlobalData.ApplicationDataLoaded.MaxNumOfFoodAds)
                {
                    VideoButton.gameObject.SetActive(true);
                }
                else
                {
                    VideoButton.gameObject.SetActive(false);
                }
            }
            
            
            VCOfferAmount.SetCurrency(_chosenOffer.OfferAmount);

            // The base price value times the offered amount, rounded up to whole diamonds: 0.3 for
            // 25 gives 7.5, charged as 8.
            _diamondPrice = Mathf.CeilToInt((float)(Core.Dough.Currency.GetPrice(PriceNames.FoodBasePrice).Value * _chosenOffer.OfferAmount.Value));

            VCDiamondPrice.text = _diamondPrice.ToString();

            if (VCVideoNumPerVideoAd)
            {
                int foodPerVideoAd = GlobalData.ApplicationDataLoaded.NumOfFoodPerVideoAd;
                // Positive counts get a plus sign, negatives keep their minus, and zero shows
                // nothing: 5 becomes "+5".
                VCVideoNumPerVideoAd.text = foodPerVideoAd != 0 ? (foodPerVideoAd > 0 ? "+" + foodPerVideoAd.ToString() : foodPerVideoAd.ToString()) : string.Empty;
            }
        }

        private void OnVideoComplete(string ID, bool complete)
        {
            // Only a completed video with this window's reward ID pays out; skipped videos and
            // other placements are ignored.
            if (ID == VideoRewardID && VideoButton)
            {
                VideoButton.interactable = true;
            }

            if (complete && ID == VideoRewardID)
            {
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.FoodOffer);
                PlayfabManager.Instance.LogUseVideoReward();

                // The server records a video-paid grant with zero diamonds, and the same count is
                // added locally, so the balance updates at once.
                PlayfabManager.Instance.BuyVCSingleOffer(GlobalData.ApplicationDataLoaded.NumOfFoodPerVideoAd, 0, true);
                
                Core.Dough.Currency.Instance.AddCurrencyLocal(_chosenOffer.OfferAmount.ID, GlobalData.ApplicationDataLoaded.NumOfFoodPerVideoAd);

                // The missing amount shrinks by the per-video count, so an offer of 20 at 5 per
                // video becomes 15, and the display below reprices it.
                _chosenOffer = new SingleOfferSetup(new CurrencyAmount(_chosenOffer.OfferAmount.ID, _chosenOffer.OfferAmount.Value - GlobalData.ApplicationDataLoaded.NumOfFoodPerVideoAd), _chosenOffer.OfferSprite);
                // Saved at once so the video limit in UpdateVCOfferDisplay keeps this count after
                // the window closes.
                GlobalData.ApplicationData.SingleOfferVideosUsed++;
                GlobalData.ApplicationDS.Save();

                if (_chosenOffer.OfferAmount.Value <= 0)
                {
                    CloseWindow();
                }
                else
                {
                    UpdateVCOfferDisplay();
                }
            }
        }

        private void OnVideoButtonClick()
        {
            // Disabled at once so repeated taps cannot request several videos; the next resync on
            // unpause is skipped before the video is requested.
            VideoButton.interactable = false;

            PlayfabManager.Instance.PreventNextResyncOnUnpause();
            if (!AAdsManager.Instance.ShowRewardedVideoIfReady(VideoRewardID))
            {
                VideoButton.interactable = true;
            }
        }

        private void OnBuyVCButtonClick()
        {
            // With too few diamonds, the shop opens on its diamonds tab and this window stays
            // open.
            if (Core.Dough.Currency.Instance.GetCurrency(CurrencyID.Diamonds) < _diamondPrice)
            {
                Core.Game.WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
            }
            else
            {
                // Only energy offers send the exchange signal and log a Firebase spend; other
                // currencies skip both but are still bought below.
                if (_chosenOffer.OfferAmount.ID == CurrencyID.Energy)
                {
                    PlayfabManager.Instance.OnCurrencyExchanged.Dispatch(_chosenOffer.OfferAmount, new CurrencyAmount(CurrencyID.Diamonds, _diamondPrice));
                    FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.FoodOffer, "food", CurrencyID.Diamonds, _diamondPrice);
                }

                // The server call and the local add and spend run without waiting for a reply, so
                // the shown balances change immediately.
                PlayfabManager.Instance.BuyVCSingleOffer((int)_chosenOffer.OfferAmount.Value, _diamondPrice, false);

                Core.Dough.Currency.Instance.AddCurrencyLocal(_chosenOffer.OfferAmount.ID, _chosenOffer.OfferAmount.Value);
                Core.Dough.Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, _diamondPrice);

                CloseWindow();
            }
        }

        #endregion //Private methods
    } // End of class
} // End of namespace
