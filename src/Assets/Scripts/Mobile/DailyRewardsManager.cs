/*
 * The daily reward: the list of rewards from the title data, a timer counting down to the next
 * claim (set from the server's data through RestartTimer) and whether a reward can be claimed now.
 * A reward becomes claimable when the timer expires. Claiming grants the day's reward, reports the
 * claim to the server, moves on to the next day and drops the timer until the server sets the next
 * one.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    public class DailyRewardsManager : MonoBehaviour
    {
        public static readonly string DailyRewardTimerID = "DailyReward";

        public TimerController DailyTimer;

        private readonly Signal<bool> _onClaimStateChangeSignal = new Signal<bool>();
        private bool _claimable;

        /// <summary>
        /// The rewards of the days in order; null until the title data is loaded.
        /// </summary>
        public CurrencyAmount[] DailyRewards { get; set; }

        public bool Claimable
        {
            get { return _claimable; }
        }

        /// <summary>
        /// Dispatched with the new value whenever Claimable changes.
        /// </summary>
        public Signal<bool> OnClaimStateChangeSignal
        {
            get { return _onClaimStateChangeSignal; }
        }

        private void Awake()
        {
            DailyTimer.TimerID = DailyRewardTimerID;
            DailyTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
        }

        private void OnDestroy()
        {
            if (DailyTimer != null)
            {
                DailyTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            }
        }

        /// <summary>
        /// Starts the countdown to the next claim; zero or less makes the reward claimable now.
        /// </summary>
        public void RestartTimer(float seconds)
        {
            DailyTimer.SetTimerID(DailyRewardTimerID);
            DailyTimer.StartTimer(Mathf.Max(0f, seconds));
            SetClaimable(DailyTimer.State == TimerController.TimerState.Expired);
        }

        /// <summary>
        /// True for the currencies that stand for briefcases (chests).
        /// </summary>
        public bool IsChest(CurrencyID currencyID)
        {
            return currencyID == CurrencyID.BrfCsBasic
                   || currencyID == CurrencyID.BrfCsRare
                   || currencyID == CurrencyID.BrfCsLegendary;
        }

        /// <summary>
        /// Grants the current day's reward (coins scaled by the coins multiplier, everything doubled
        /// when asked) and reports the claim. Does nothing when nothing is claimable.
        /// </summary>
        public void ClaimReward(bool doubleAmount)
        {
            if (!_claimable || DailyRewards == null || DailyRewards.Length == 0)
                return;

            int index = GlobalData.ApplicationData.DailyRewardIndex % DailyRewards.Length;
            CurrencyAmount reward = DailyRewards[index];

            long amount = reward.Value;
            if (reward.ID == CurrencyID.Coins && GlobalData.ApplicationData.CoinsMultiplier > 1)
                amount *= GlobalData.ApplicationData.CoinsMultiplier;
            if (doubleAmount)
                amount *= 2;

            PlayfabManager.Instance.ClaimDailyReward(index, reward.ID, (int)reward.Value, doubleAmount);
            Currency.Instance.AddCurrencyLocal(reward.ID, amount);

            GlobalData.ApplicationData.DailyRewardIndex++;
            GlobalData.ApplicationData.DailyRewardAllTimeIndex++;
            GlobalData.ApplicationDS.Save();

            // The expired timer is dropped, so nothing is claimable until the server sets the next
            // countdown.
            TimerManager.Instance.tm.RemoveTimer(DailyRewardTimerID);
            SetClaimable(false);
        }

        private void OnTimerStateChange(TimerController.TimerState state)
        {
            if (state == TimerController.TimerState.Expired)
                SetClaimable(true);
            else if (state == TimerController.TimerState.Running)
                SetClaimable(false);
        }

        private void SetClaimable(bool claimable)
        {
            if (_claimable == claimable)
                return;
            _claimable = claimable;
            _onClaimStateChangeSignal.Dispatch(claimable);
        }
    }
}
