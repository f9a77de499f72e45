/*
 * Shows a countdown window where the player keeps a goal by paying a price that grows with the
 * number of saves already shown, or by watching a rewarded video. PrepareToOpenWindow reads the
 * save count from the context, sets the price and shows the video option only for the first save.
 * OnWindowOpened then starts the countdown. Every player action forces the timer to expire, and
 * UpdateTimerState closes the window with the bought flag as its result. The _videoAdWatching and
 * _shopping flags stop that close, so the ad callback or the buy and close handlers close the
 * window instead.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.Adverts;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class SaveGoalOfferWindowController : WindowControllerExtended
    {
        /// <summary>
        /// Placement ID sent with the rewarded video and compared in OnVideoCompleted, so a result
        /// from any other placement counts as not bought.
        /// </summary>
        public static string SaveGoalVideoID = "SaveGoalVideo";

        /// <summary>
        /// Countdown length in seconds, handed to StartTimer when the window opens.
        /// </summary>
        [Header("Setup")]
        public int SecondsTimeShown = 10;

        //-----------------------------------------------------------------------

        [Header("References")]
        public Button VideoButton;
        public Button BuyButton;
        public Button CloseButton;
        public TextMeshProUGUI RemainingTimeText;
        public CurrencyDisplay ButtonBuyPrice;

        public TimerController SaveGoalTimer;

        /// <summary>
        /// Price of a single save, multiplied by the save count on every opening.
        /// </summary>
        public CurrencyAmount PriceForOneSave;

        //-----------------------------------------------------------------------

        private int _numOfSavesShown;
        private CurrencyAmount _actualPrice;

        /// <summary>
        /// Result handed to CloseWindow, true when the goal was saved by paying or by a completed
        /// video.
        /// </summary>
        private bool _saveGoalBought;

        /// <summary>
        /// While set, timer expiry does not close the window, because the ad result decides the
        /// outcome.
        /// </summary>
        private bool _videoAdWatching;

        /// <summary>
        /// Set when the shop opens for lack of funds. It stops the expiry close, and because the
        /// timer has already expired, the buy and close handlers call CloseWindow themselves.
        /// </summary>
        private bool _shopping;

        /// <summary>
        /// False until OnWindowOpened, so an expiry that arrives before the window is fully open is
        /// ignored.
        /// </summary>
        private bool _windowOpened;

        //-----------------------------------------------------------------------

        private enum PlayerAction
        {
            Video,
            Diamonds,
            Close,
        }

        //-----------------------------------------------------------------------

        #region UnityBehaviour

        private void OnEnable()
        {
            // Reset on every enable, so that a timer state change cannot close the window before
            // OnWindowOpened sets this again.
            _windowOpened = false;
            _shopping = false;

            BuyButton.onClick.AddListener(OnBuyClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
            SaveGoalTimer.SignalOnTimerStateChange.AddListener(UpdateTimerState);
            SaveGoalTimer.SignalOnTimeChange.AddListener(UpdateTime);
            VideoButton.onClick.AddListener(OnVideoClicked);
            // The ads manager is a shared singleton, so this listener must be removed in OnDisable
            // or a hidden window would react to other placements' ads.
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            BuyButton.onClick.RemoveListener(OnBuyClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
            SaveGoalTimer.SignalOnTimerStateChange.RemoveListener(UpdateTimerState);
            SaveGoalTimer.SignalOnTimeChange.RemoveListener(UpdateTime);
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
        }

        #endregion

        #region WindowController

        protected internal override void OnWindowOpened()
        {
            base.OnWindowOpened();

            _windowOpened = true;

            // The countdown starts only once the window is open, so the full SecondsTimeShown is
            // visible to the player.
            SaveGoalTimer.StartTimer(SecondsTimeShown);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            _saveGoalBought = false;
            _videoAdWatching = false;
            _shopping = false;

            // The context must be a boxed int; any other type throws InvalidCastException here.
            _numOfSavesShown = (int) context;

            // Example: PriceForOneSave of 5 diamonds and a context of 3 give a price of 15
            // diamonds.
            _actualPrice = new CurrencyAmount(PriceForOneSave.ID, PriceForOneSave.Value*_numOfSavesShown);
            ButtonBuyPrice.SetCurrency(_actualPrice);

            if (_numOfSavesShown > 1)
            {
                // Can't watch the video anymore if collected more than 1 save
                if (VideoButton != null)
                {
                    VideoButton.gameObject.SetActive(false);
                }
            }
            else if (VideoButton != null)
            {
                VideoButton.gameObject.SetActive(true);
            }
        }

        #endregion

        #region SaveGoalTimer

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // If the balance is short, the player is sent to the shop instead of being charged.
            if (_actualPrice.Value > Currency.Instance.GetCurrency(_actualPrice.ID))
            {
                // Diamonds open the Diamonds tab; any other currency opens the Waffles tab.
                NewShopWindowController.Tab tabToShow = _actualPrice.ID == CurrencyID.Diamonds
                    ? NewShopWindowController.Tab.Diamonds
                    : NewShopWindowController.Tab.Coins;
                WindowExt.ShowShop(GetOpenedWindowDetail(), tabToShow);

                // _shopping is set before ExpireTimer so the resulting expiry does not close the
                // window while the shop is shown.
                RemainingTimeText.gameObject.SetActive(false);
                _shopping = true;
                SaveGoalTimer.ExpireTimer();
            }
            else
            {
                Currency.Instance.SpendCurrency(_actualPrice);
                FirebaseManager.LogCancelGoal(PlayerAction.Diamonds.ToString(), _actualPrice.Value);
                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.SaveGoalOffer, "save_goal_offer", _actualPrice.ID, _actualPrice.Value);
                
                _saveGoalBought = true;

                // After a shop visit the timer has already expired and the expiry close is
                // blocked, so the window closes directly. Otherwise ExpireTimer triggers
                // UpdateTimerState, which closes with a true result.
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

            // Expiring the timer routes the close through UpdateTimerState, unless the shop was
            // opened, which is handled just below.
            SaveGoalTimer.ExpireTimer();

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
            // Closes only on expiry after the window has opened, with no video playing and no shop
            // visit in progress.
            if (newState == TimerController.TimerState.Expired && _windowOpened && !_videoAdWatching && !_shopping)
            {
                SaveGoalTimer.RemoveExpiredTimer();
                CloseWindow(_saveGoalBought);
            }
        }

        #endregion

        #region VideoButton

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
            {
                // The flag is set before ExpireTimer so the expiry does not close the window while
                // the ad is on screen.
                _videoAdWatching = true;
                SaveGoalTimer.ExpireTimer();

                Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(SaveGoalVideoID);
            }
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // Any ad result clears the flag, and the window always closes below. A result for
            // another placement, or an ad that was not completed, closes it with false.
            _videoAdWatching = false;

            if (locationID == SaveGoalVideoID && completed)
            {
                _saveGoalBought = true;

                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.SaveGoalOffer);
                FirebaseManager.LogCancelGoal(PlayerAction.Video.ToString(), 0);
                Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.LogUseVideoReward();
            }
            else
            {
                _saveGoalBought = false;
            }

            CloseWindow(_saveGoalBought);
        }

        #endregion
    }
}
