/*
 * Offers a revive during a match while a countdown runs. The player can pay gems, watch a rewarded
 * video, or decline. The window closes with a ReviveOfferInfo that carries updated usage counters
 * and the result. The caller passes that struct as the open context; from it the price is scaled
 * by the revives already used, and the video button appears only while fewer than two video
 * revives were used. When the timer expires without a purchase or video, the window closes as not
 * revived.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class ReviveOfferWindowController : WindowControllerExtended
    {
        /// <summary>
        /// Passed in as the window context and returned through CloseWindow with its counters and
        /// Result updated.
        /// </summary>
        public struct ReviveOfferInfo
        {
            public int UsedRevive;
            public int UsedVideoRevive;
            public ReviveOfferResult Result;
        }
        public enum ReviveOfferResult
        {
            NotRevived,
            Revived
        }

        /// <summary>
        /// Seconds given to the timer when the window finishes opening.
        /// </summary>
        public int TimeToDecide = 10;
        public int MaxFreeRevives = 3;
        
        public CurrencyAmount BasicPrice;

        public Button VideoButton;
        /// <summary>
        /// Video revives are offered while UsedVideoRevive is below this value, that is at 0 or 1.
        /// </summary>
        private int _maxUseVideoRevive = 2;

        public Button BuyButton;
        public CurrencyDisplay BuyButtonDisplay;

        public Button CloseButton;

        public TimerController Timer;
        public TextMeshProUGUI RemainingTimeText;
        private int _priceMultiplier;
        private int _usedVideoRevive;

        private CurrencyAmount _currentPrice;
        /// <summary>
        /// Stays true only when the window opens with a null context; any context makes the revive
        /// paid.
        /// </summary>
        private bool _freeRevive = true;

        /// <summary>
        /// Set when a buy or video click expires the timer, so the resulting Expired state doesn't
        /// close the window as a refusal.
        /// </summary>
        private bool _reviveBought;
        private ReviveOfferInfo _info;
        private static string ReviveOfferVideoID = "reviveOfferVideo";

        public GameObject ClickHereHint;

        protected internal override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                // Unboxing throws InvalidCastException if the context isn't a ReviveOfferInfo.
                _info = (ReviveOfferInfo)context;
                // The price grows linearly with revives used. With a base of 10 and UsedRevive 2,
                // the multiplier is 3 and the price 30.
                _priceMultiplier = _info.UsedRevive + 1;
                _usedVideoRevive = _info.UsedVideoRevive;
                _currentPrice = new CurrencyAmount(BasicPrice.ID, BasicPrice.Value * _priceMultiplier);
                _freeRevive = false;
                if(BuyButtonDisplay != null)
                {
                    BuyButtonDisplay.SetCurrency(_currentPrice);
                }

                if (ClickHereHint != null)
                {
                    ClickHereHint.SetActive(false);
                }

                // For example, UsedVideoRevive 1 shows the video button and 2 hides it.
                if (_usedVideoRevive < _maxUseVideoRevive)
                {
                    if (VideoButton)
                    {
                        VideoButton.gameObject.SetActive(true);
                    }
                }
                else if(VideoButton)
                {
                    VideoButton.gameObject.SetActive(false);
                }
            }
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            _reviveBought = false;
            if (Timer != null)
            {
                // The countdown starts after the open transition, not during it.
                Timer.StartTimer(TimeToDecide, null);
            }
            FirebaseManager.LogNewScreen(WindowID.ReviveOffer.ToString(), FirebaseManager.PuppetScreenClass.Gameplay);
        }

        private void OnEnable()
        {
            BuyButton.onClick.AddListener(OnBuyClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);

            if (Timer != null)
            {
                Timer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
                Timer.SignalOnTimeChange.AddListener(OnTimeChange);
            }

            // Reloads the base revive price from the price table every time the object is enabled.
            BasicPrice = Currency.GetPrice(PriceNames.RevivePrice);
            VideoButton.onClick.AddListener(OnVideoClicked);
            // Receives every rewarded-video result; OnVideoCompleted keeps only this window's
            // location id.
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            // Restores the video button to visible; PrepareToOpenWindow decides again on the next
            // open.
            VideoButton.gameObject.SetActive(true);
            BuyButton.onClick.RemoveListener(OnBuyClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);

            if (Timer != null)
            {
                Timer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                Timer.SignalOnTimeChange.RemoveListener(OnTimeChange);
                Timer.RemoveExpiredTimer();
            }
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
        }

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // _reviveBought is set only when a timer exists. It makes OnTimerStateChange ignore
            // the Expired state that follows.
            if (Timer != null)
            {
                _reviveBought = true;
                Timer.ExpireTimer();
            }

            //if first time use free revive
            if (_freeRevive)
            {
                GlobalData.StatsData.NumOfRevives++;
                GlobalData.StatsDS.Save();
                // The free revive sets UsedRevive to 0 and spends no currency.
                _info.UsedRevive = 0;

                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
                return;
            }
            
            //else if Revive, we use revive from price table
            if (_currentPrice.Value > Currency.Instance.GetCurrency(_currentPrice.ID))
            {
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
                return;
            }
            else
            {
                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ReviveOffer,
                 "revive_offer", _currentPrice.ID, _currentPrice.Value);

                // Gems are spent locally first; then the server is asked to charge the same
                // price-table entry with the same multiplier.
                Currency.Instance.SpendCurrencyLocal(_currentPrice);

                Singleton<PlayfabManager>.Instance.OnReviveOfferBought.Dispatch();
                Singleton<PlayfabManager>.Instance.PayFromPriceTable(PriceNames.RevivePrice, _priceMultiplier);
                // The next offer will cost one more multiple of the base price.
                _info.UsedRevive += 1;
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (Timer != null)
            {
                // A running timer is expired, and OnTimerStateChange then closes the window as not
                // revived. Otherwise the window closes here. With no timer assigned, the click
                // only plays a sound.
                if (Timer.State == TimerController.TimerState.Running)
                {
                    Timer.ExpireTimer();
                }
                else
                {
                    _info.Result = ReviveOfferResult.NotRevived;
                    CloseWindow(_info);
                }
            }
        }
        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // If no video is ready, the click only plays a sound and the countdown keeps running.
            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
            {
                // Set before the timer expires, so the Expired handler returns and the window
                // waits for the video result.
                _reviveBought = true;
                if (Timer != null)
                {
                    Timer.ExpireTimer();
                }
                Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(ReviveOfferVideoID);
            }
        }
        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Results for other ad locations and unfinished videos are ignored.
            if(locationID == ReviveOfferVideoID && completed)
            {
                //log video
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.ReviveOffer);
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                _info.UsedVideoRevive++;
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }
        }

        private void OnTimeChange(double remainingTime)
        {
            var text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            // Drops the last character of the formatted text, so the formatted text must not be
            // empty.
            RemainingTimeText.text = text.Remove(text.Length - 1);
        }

        /// <summary>
        /// Only the Expired state is handled; other states change nothing.
        /// </summary>
        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.Expired:
                    {
                        if (_reviveBought)
                        {
                            return;
                        }
                        _info.Result = ReviveOfferResult.NotRevived;
                        CloseWindow(_info);
                    }
                    break;
            }
        }
    }
}
