/*
 * Counts down to the next midnight UTC under a fixed timer ID and writes the remaining time to a
 * text field. Each enable expires any earlier run and restarts from the current UTC time of day.
 */
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class MidnightTimer : TimerController
    {
        public static readonly string MidnightTimerID = "MidnightTimer";
        public TextMeshProUGUI RemainingTimeText;

        protected override void OnEnable()
        {
            base.OnEnable();

            SetTimerID(MidnightTimerID);
            ExpireTimer();
            // At 18:30 UTC, 24 h minus 18.5 h leaves 5.5 h, so the timer starts at 19800 seconds.
            TimeSpan remainingTime = TimeSpan.FromHours(24) - DateTime.UtcNow.TimeOfDay;
            StartTimer(remainingTime.TotalSeconds);
        }

        public override void UpdateTime()
        {
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }
    }
}
