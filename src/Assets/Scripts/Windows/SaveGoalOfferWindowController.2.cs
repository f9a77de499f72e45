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
    /// Countdown window that offers to save a goal for currency or a rewarded video and closes with
    /// true only when the save was paid for.
    /// </summary>
    public class SaveGoalOfferWindowController : PuppetBaseWindowController
    {
        private enum PlayerAction
        {
            Video,
            Diamonds,
            Close
        }

        public static string SaveGoalVideoID = "SaveGoalVideo";

        [Header("References")]
        public Button VideoButton;
        public Button BuyButton;
        public Button CloseButton;

        public Text RemainingTimeText;
        public CurrencyDisplay ButtonBuyPrice;
        public TimerController SaveGoalTimer;

        [Header("Setup")]
        public int SecondsTimeShown = 10;

        public CurrencyAmount PriceForOneSave;

        private int _numOfSavesShown;
        private CurrencyAmount _actualPrice;
        private bool _saveGoalBought;
        private bool _videoAdWatching;
        private bool _shopping;
        private bool _windowOpened;

        #region Setup/Teardown

        /// <summary>
        /// Flags are reset on every enable, so a timer expiry before OnWindowOpened cannot close
        /// the window.
        /// </summary>
        private void OnEnable()
        {
            //Initialise parameters
            _windowOpened = false;
            _shopping = false;
            //Button openods
            BuyButton.onClick.AddListener(OnBuyClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
            //Timer actions
            SaveGoalTimer.SignalOnTimerStateChange.AddListener(UpdateTimerState);
            SaveGoalTimer.SignalOnTimeChange.AddListener(UpdateTime);
            //Video function action
            VideoButton.onClick.AddListener(OnVideoClicked);
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            BuyButton.onClick.RemoveListener(OnBuyClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);

            SaveGoalTimer.SignalOnTimerStateChange.RemoveListener(UpdateTimerState);
            SaveGoalTimer.SignalOnTimeChange.RemoveListener(UpdateTime);

            VideoButton.onClick.RemoveListener(OnVideoClicked);
            Singleton<MobileManager>.Instance.OnRewardedVideoCompletedSignal.RemoveListener(OnVideoCompleted);
        }

        #endregion Setup/Teardown

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();
            // The expiry handler closes the window only after this flag is set.
            _windowOpened = true;
            SaveGoalTimer.StartTimer((float)SecondsTimeShown);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            _saveGoalBought = false;
            _videoAdWatching = false;
            _shopping = false;
            // The context must be a boxed int holding the number of saves offered. The price
            // scales with it, for example PriceForOneSave 20 × 3 saves = 60.
            _numOfSavesShown = (int)context;

            _actualPrice = new CurrencyAmount(PriceForOneSave.ID, PriceForOneSave.Value * _numOfSavesShown);
            ButtonBuyPrice.SetCurrency(_actualPrice);

            // The video option covers a single save only.
            if (_numOfSavesShown > 1)
            {
                if (VideoButton != null)
                {
                    VideoButton.gameObject.SetActive(false);
                }
            }
            else
            {
                if (VideoButton != null)
                {
                    VideoButton.gameObject.SetActive(true);
                }
            }
        }

        #region Private methods

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (_actualPrice.Value > Currency.Instance.GetCurrency(_actualPrice.ID))
            {
                var targetTab = (_actualPrice.ID == CurrencyID.Diamonds) ? NewShopWindowController.Tab.Diamonds : NewShopWindowController.Tab.Gold;
                GetOpenedWindowDetail().ShowShop(targetTab);
                // With _shopping set before expiry, UpdateTimerState skips closing, so the window
                // stays open behind the shop. Buy or close then closes it directly.
                RemainingTimeText.gameObject.SetActive(false);
                _shopping = true;
                SaveGoalTimer.ExpireTimer();
            }
            else
            {
                Currency.Instance.SpendCurrency(_actualPrice);
                Currency.Instance.Save();
                FirebaseManager.LogCancelGoal(PlayerAction.Diamonds.ToString(), _actualPrice.Value + "D");
                _saveGoalBought = true;

                // After shopping the timer has already expired, so close here. Otherwise expiring
                // the timer lets UpdateTimerState close with the bought result.
                if (_shopping)
                {
                    CloseWindow(_saveGoalBought);
                }
                else
                {
                    SaveGoalTimer.ExpireTimer();
                }
            }
        }

        private void OnCloseClicked()
        {
            _saveGoalBought = false;
            SaveGoalTimer.ExpireTimer();

            // The same rule as buying: once shopping, expiry no longer closes the window, so close
            // directly.
            if (_shopping)
            {
                CloseWindow(_saveGoalBought);
            }
        }

        private void UpdateTime(double remainingTime)
        {
            RemainingTimeText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        private void UpdateTimerState(TimerController.TimerState newState)
        {
            // Expiry closes the window only when it is open, no video is playing and the shop was
            // not opened.
            if (newState == TimerController.TimerState.Expired && _windowOpened && !_videoAdWatching && !_shopping)
            {
                SaveGoalTimer.RemoveExpiredTimer();
                CloseWindow(_saveGoalBought);
            }
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (Singleton<MobileManager>.Instance.IsRewardedVideoReady)
            {
                // Set before expiring so the expiry handler leaves the window open while the ad
                // plays.
                _videoAdWatching = true;
                SaveGoalTimer.ExpireTimer();
                Singleton<MobileManager>.Instance.ShowRewardedVideoIfReady(SaveGoalVideoID);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Any completion signal, from any placement and whether finished or not, ends the wait
            // and closes the window. Only a finished SaveGoalVideo counts as a save.
            _videoAdWatching = false;

            if (locationID == SaveGoalVideoID && completed)
            {
                _saveGoalBought = true;
                FirebaseManager.LogCancelGoal(PlayerAction.Video.ToString(), "1V");
            }
            else
            {
                _saveGoalBought = false;
            }

            CloseWindow(_saveGoalBought);
        }

        #endregion Private methods
    }
}
