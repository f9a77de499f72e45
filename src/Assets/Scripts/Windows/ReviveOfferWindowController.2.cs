using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Core.Timer;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Countdown window that offers a revive after a loss and closes with a ReviveOfferInfo that
    /// tells the caller whether the player was revived.
    /// </summary>
    public class ReviveOfferWindowController : PuppetBaseWindowController
    {
        public enum ReviveOfferResult
        {
            NotRevived,
            Revived
        }

        /// <summary>
        /// Passed in as the open context and handed back through CloseWindow, so the caller carries
        /// the counters from one offer to the next.
        /// </summary>
        public struct ReviveOfferInfo
        {
            public int UsedRevive;
            public int UsedVideoRevive;
            public ReviveOfferResult Result;
        }

        private static string ReviveOfferVideoID = "reviveOfferVideo";
        public int TimeToDecide = 10;
        public int MaxFreeRevives = 3;
        public CurrencyAmount BasicPrice;
        public Button VideoButton;
        public Button BuyButton;
        public CurrencyDisplay BuyButtonDisplay;
        public Button CloseButton;
        public TimerController Timer;
        public Text RemainingTimeText;
        public GameObject ClickHereHint;

        private int _maxUseVideoRevive = 2;
        private int _priceMultiplier = 0;
        private int _usedVideoRevive = 0;
        private CurrencyAmount _currentPrice;
        private bool _reviveBought;
        private bool _freeRevive = true;
        private ReviveOfferInfo _info;

        protected internal override void PrepareToOpenWindow(object context)
        {
            _reviveBought = false;

            if (context != null)
            {
                // The context must be a boxed ReviveOfferInfo or the cast throws. A null context
                // leaves the state from the previous opening.
                _info = (ReviveOfferInfo)context;

                // Free revives are counted in persisted stats. While fewer than MaxFreeRevives are
                // used, the video counter restarts at zero.
                if (GlobalData.StatsData.NumOfRevives < MaxFreeRevives)
                {
                    _priceMultiplier = 0;
                    _usedVideoRevive = 0;
                    _freeRevive = true;

                    if (BuyButtonDisplay != null)
                        BuyButtonDisplay.SetPriceToFree();

                    if (ClickHereHint != null)
                        ClickHereHint.SetActive(true);
                }
                else
                {
                    // The price grows by one BasicPrice per paid revive. For example, BasicPrice 5
                    // with UsedRevive 2 gives a multiplier of 3 and a price of 15.
                    _priceMultiplier = _info.UsedRevive + 1;
                    _usedVideoRevive = _info.UsedVideoRevive;

                    _currentPrice = new CurrencyAmount(BasicPrice.ID, BasicPrice.Value * _priceMultiplier);
                    _freeRevive = false;

                    if (BuyButtonDisplay != null)
                        BuyButtonDisplay.SetCurrency(_currentPrice);

                    if (ClickHereHint != null)
                        ClickHereHint.SetActive(false);
                }

                // The video button shows only while fewer than _maxUseVideoRevive video revives
                // were used in this run.
                if (_usedVideoRevive < _maxUseVideoRevive && VideoButton)
                {
                    VideoButton.gameObject.SetActive(true);
                }
                else if (VideoButton)
                {
                    VideoButton.gameObject.SetActive(false);
                }
            }
        }

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            if (Timer != null)
                Timer.StartTimer(TimeToDecide);

            GlobalAnalytics.LogNewScreen(WindowID.ReviveOffer.ToString(), PuppetScreenClass.Gameplay);
        }

        #region Setup/Teardown

        private void OnEnable()
        {
            BuyButton.onClick.AddListener(OnBuyClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
            if (Timer != null)
            {
                Timer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
                Timer.SignalOnTimeChange.AddListener(OnTimeChange);
            }
            VideoButton.onClick.AddListener(OnVideoClicked);
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            // reset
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
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
        }

        #endregion

        #region Methods

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (Timer != null)
            {
                // Set before expiring so that OnTimerStateChange sees the flag and does not close
                // with NotRevived.
                _reviveBought = true;
                Timer.ExpireTimer();
            }
           
            if (_freeRevive)
            {
                // A free revive is saved to stats and resets UsedRevive, so the first paid revive
                // afterwards costs BasicPrice × 1.
                GlobalData.StatsData.NumOfRevives++;
                GlobalData.StatsDS.Save();

                _info.UsedRevive = 0;
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }
            else if (_currentPrice.Value > Currency.Instance.GetCurrency(_currentPrice.ID))
            {
                // Too few gems opens the diamond shop. The timer is already expired with
                // _reviveBought set, so the expiry never closes this window.
                GetOpenedWindowDetail().ShowShop(NewShopWindowController.Tab.Diamonds);
            }
            else
            {
                GlobalAnalytics.LogVirtualCurrencySpend("revive", "revive", "revive_offer", _currentPrice.ID.IDToSaveID(),
                (int)_currentPrice.Value);
                GlobalAnalytics.LogRevive("gems", (int)_currentPrice.Value);
                Currency.Instance.SpendCurrency(_currentPrice);
                Currency.Instance.Save();

                // Each paid revive raises the price of the next offer by one BasicPrice.
                _info.UsedRevive++;
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }

            
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (Timer != null)
            {
                // While the timer runs, expiring it lets OnTimerStateChange close with NotRevived.
                // Once it has stopped, the window closes here instead.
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
            if (Singleton<MobileManager>.Instance.IsRewardedVideoReady)
            {
                // Claims the expiry so the window stays open until the rewarded video reports
                // back.
                _reviveBought = true;

                if (Timer != null)  { Timer.ExpireTimer(); }

                Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(ReviveOfferVideoID);

                GlobalAnalytics.LogVideoAdClicked(VideoAdWatchContext.ReviveOffer, 1, 1, "revive", 1);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // The signal is shared by every ad placement, so only a completed view of this
            // placement revives. Any other result leaves the window open.
            if (locationID == ReviveOfferVideoID && completed)
            {
                GlobalAnalytics.LogRevive("ad", 1);
                GlobalAnalytics.LogVideoAdWatch(VideoAdWatchContext.ReviveOffer, 1, 1, "revive", 1);

                _info.UsedVideoRevive++;
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }
        }

        private void OnTimeChange(double remainingTime)
        {
            var shortenStr = DateTimeHelper.TimeToStringHighest2(remainingTime);
            // Shows the formatted time without its final character.
            RemainingTimeText.text = shortenStr.Remove(shortenStr.Length - 1);
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.Undefined:
                    break;
                case TimerController.TimerState.NotRunning:
                    break;
                case TimerController.TimerState.Running:
                    break;
                case TimerController.TimerState.Expired:
                    // A buy or video click already took over closing the window, so expiry must
                    // not close it as NotRevived.
                    if (_reviveBought) {return; }
                    _info.Result = ReviveOfferResult.NotRevived;
                    CloseWindow(_info);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("newState");
            }
        }

        #endregion

    }
}
