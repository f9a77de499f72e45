/*
 * Counts down to the next reset of one leaderboard, looked up by type and using its statistic name
 * as the timer ID. RefreshTimer runs on enable and whenever the leaderboard finishes loading. It
 * starts the timer from NextReset, or shows dashes and requests fresh data. When the timer
 * expires, a new load is requested, and its completion restarts the countdown through
 * RefreshTimer.
 */
using System;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class LeaderboardNextResetTimer : MonoBehaviour
    {
        public LeaderboardType LeaderboardType;
        public TimerController Timer;
        public TextMeshProUGUI TimerDisplay;
        private Leaderboard _leaderboard;

        public string TimerID => Leaderboard?.StatisticName;

        /// <summary>
        /// Looked up once and then cached; the first access already happens in Awake through
        /// TimerID.
        /// </summary>
        private Leaderboard Leaderboard => _leaderboard ?? (_leaderboard = Playfab.Leaderboards.Instance.GetLeaderboard(LeaderboardType));

        private void Awake()
        {
            // Set in Awake so the ID is in place before OnEnable starts the timer.
            Timer.TimerID = TimerID;
        }

        private void RefreshTimer()
        {
            // If a load is already in progress, no second request is made; the code goes on with
            // the current data, and the load's SignalOnLoaded calls this method again.
            if (!Leaderboard.IsLoadedAndRecent && !Leaderboard.IsLoading)
            {
                DisableTimerDisplay();
                Leaderboard.UpdateFromServer();
                return;
            }

            if (Leaderboard.NextReset.HasValue)
            {
                // Example: a NextReset of 18:00 UTC at 16:30 UTC gives 5400 seconds.
                TimeSpan timeUntilNextReset = Leaderboard.NextReset.Value - DateTime.UtcNow;
                Timer.StartTimer(timeUntilNextReset.TotalSeconds);
                return;
            }

            DisableTimerDisplay();
        }

        private void OnEnable()
        {
            // Removing before adding keeps the listener registered only once across repeated
            // enables.
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            Timer.SignalOnTimerStateChange.AddListener(OnTimerChanged);
            Leaderboard.SignalOnLoaded.AddListener(RefreshTimer);
            RefreshTimer();
        }

        private void OnDisable()
        {
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            Leaderboard.SignalOnLoaded.RemoveListener(RefreshTimer);
        }

        private void OnTimerChanged(TimerController.TimerState state)
        {
            if (state == TimerController.TimerState.Expired)
            {
                Leaderboard.UpdateFromServer();
            }

            // UpdateTime is always detached first, then reattached only while Running, so it is
            // never subscribed twice. In other states the text stays as last written.
            Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            if (state != TimerController.TimerState.Running)
            {
                return;
            }

            Timer.SignalOnTimeChange.AddListener(UpdateTime);
        }

        private void UpdateTime(double remainingTime)
        {
            TimerDisplay.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        private void DisableTimerDisplay()
        {
            TimerDisplay.text = "---";
        }
    }
}
