/*
 * Runs the repeating free-coins offer: while the shared offer timer is not running a claim button
 * is shown, and while it runs a countdown button is shown instead. Clicking the claim button only
 * opens the free-currency window with the current offer amount. The public ResetTimer is what
 * plays the coin effects and restarts the countdown for HoursDuration hours. Entering Running also
 * fires the static OnFreeOfferObtained signal. The offer amount is read on enable and again
 * whenever a coin multiplier is bought.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Utils;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    public class FreeOfferTimerController : TimerController
    {
        /// <summary>
        /// One ID shared by every instance, so all of them read and restart the same countdown in
        /// the timer manager.
        /// </summary>
        [Header("Reward Settings")] public static string FreeOfferTimerID = "coinsFreeOfferID";
        public CurrencyAmount Reward;
        /// <summary>
        /// Countdown length in hours, turned into seconds before starting: for example, 4 hours
        /// gives 4 * 3600 = 14400 seconds.
        /// </summary>
        public int HoursDuration;

        [Header("Public properties")] [Space(5f)]
        public Button GetRewardButton;

        public Button TimerButton;
        public TextMeshProUGUI RemainingTimeText;
        public CurrencyDisplay CurrencyText;
        public OneShotAnimInstantiator OneShotAnim;

        /// <summary>
        /// Created on first access, so listeners can subscribe before any instance has been
        /// enabled.
        /// </summary>
        private static strange.extensions.signal.impl.Signal _onFreeOfferObtained;

        /// <summary>
        /// Amount shown and handed to the window; it comes from the loaded application data rather
        /// than from Reward.
        /// </summary>
        private CurrencyAmount _currencyAmount;

        public static strange.extensions.signal.impl.Signal OnFreeOfferObtained
        {
            get
            {
                if (_onFreeOfferObtained == null)
                {
                    _onFreeOfferObtained = new strange.extensions.signal.impl.Signal();
                }

                return _onFreeOfferObtained;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RegisterListeners();
            SetCurrencyAmount();

            SetTimerID(FreeOfferTimerID);

            // A countdown is started only when no timer exists under this ID, so enabling the view
            // again keeps an earlier running or expired timer. A first-ever enable starts with a
            // full wait rather than an immediate offer.
            if (!Singleton<TimerManager>.Instance.tm.IsTimerDefined(FreeOfferTimerID))
            {
                StartTimer(HoursDuration * 3600);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            UnregisterListeners();
        }

        protected override void OnStateChange(TimerState newState)
        {
            // Every state other than Running means the offer can be claimed, so only the claim
            // button is visible.
            switch (newState)
            {
                case TimerState.Undefined:
                case TimerState.NotRunning:
                case TimerState.Expired:
                {
                    if (null != GetRewardButton)
                    {
                        GetRewardButton.gameObject.SetActive(true);
                    }

                    if (null != TimerButton)
                    {
                        TimerButton.gameObject.SetActive(false);
                    }

                    break;
                }
                case TimerState.Running:
                {
                    // Fired every time this view sees the timer enter Running, before the buttons
                    // are swapped.
                    OnFreeOfferObtained.Dispatch();
                    if (null != GetRewardButton)
                    {
                        GetRewardButton.gameObject.SetActive(false);
                    }

                    if (null != TimerButton)
                    {
                        TimerButton.gameObject.SetActive(true);
                    }

                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(@"newState");
            }
        }

        private void RegisterListeners()
        {
            if (null != GetRewardButton)
            {
                GetRewardButton.onClick.AddListener(OnGetRewardClicked);
            }

            // A multiplier purchase changes the offer amount, so the amount and its display are
            // read again; OnDisable removes this listener.
            CoinMultiplierPurchaser.CoinMultiplierBought.AddListener(SetCurrencyAmount);
        }

        private void UnregisterListeners()
        {
            if (null != GetRewardButton)
            {
                GetRewardButton.onClick.RemoveListener(OnGetRewardClicked);
            }
            CoinMultiplierPurchaser.CoinMultiplierBought.RemoveListener(SetCurrencyAmount);
        }

        private void OnGetRewardClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // The timer is not restarted here; that happens only through ResetTimer.
            Singleton<WindowManager>.Instance.OpenWindow(WindowID.FreeCurrency, WindowManager.GetParentWindowDetail(gameObject), _currencyAmount);
        }

        private void SetCurrencyAmount()
        {
            _currencyAmount = GlobalData.ApplicationDataLoaded.FreeOffer;
            CurrencyText.SetCurrency(_currencyAmount);
        }

        public override void UpdateTime()
        {
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }

        public void ResetTimer()
        {
            SoundManager.PlaySFX(SoundModel.Instance.Coins);
            if (null != OneShotAnim)
            {
                OneShotAnim.CreateOneShotAnim();
            }
            // The ID is set again so that the restart always targets the shared offer timer.
            SetTimerID(FreeOfferTimerID);
            StartTimer(HoursDuration * 3600);
        }
    }
}
