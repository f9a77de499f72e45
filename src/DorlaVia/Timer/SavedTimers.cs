/*
 * The timers of ITimerManager kept in the player's saved preferences, so they keep running across
 * sessions: each change is written at once, and whether a timer has run out is read from the UTC
 * clock.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Utils;
using UnityEngine;

namespace DorlaVia.Timer
{
    public class SavedTimers : ITimerManager
    {
        /// <summary>
        /// The saved form: JsonUtility writes lists only inside an object.
        /// </summary>
        [Serializable]
        private class SavedTimerList
        {
            public List<TimerInfoSO> Timers = new List<TimerInfoSO>();
        }

        private const string SaveKey = "DorlaVia_Timers";

        private readonly SavedTimerList _saved;

        public SavedTimers()
        {
            _saved = new SavedTimerList();
            string json = PlayerPrefs.GetString(SaveKey, string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                JsonUtility.FromJsonOverwrite(json, _saved);
                if (_saved.Timers == null)
                    _saved.Timers = new List<TimerInfoSO>();
            }
        }

        public void CreateTimer(string timerID, double durationInSeconds, string param = null)
        {
            long now = GetCurrentTicks();
            TimerInfoSO timer = GetTimerInfo(timerID);
            if (timer == null)
            {
                timer = new TimerInfoSO { ID = timerID };
                _saved.Timers.Add(timer);
            }
            timer.Param = param;
            timer.StartTicks = now;
            timer.EndTicks = now + TicksFromSeconds(durationInSeconds);
            Save();
        }

        public void RemoveTimer(string timerID)
        {
            if (_saved.Timers.RemoveAll(timer => timer.ID == timerID) > 0)
                Save();
        }

        public bool IsTimerDefined(string timerID)
        {
            return GetTimerInfo(timerID) != null;
        }

        public bool IsTimerRunning(string timerID)
        {
            return IsRunning(GetTimerInfo(timerID));
        }

        public bool IsTimerExpired(string timerID)
        {
            TimerInfoSO timer = GetTimerInfo(timerID);
            return timer != null && !IsRunning(timer);
        }

        public void SetExpiredIfRunning(string timerID)
        {
            SetExpiredIfRunning(GetTimerInfo(timerID));
        }

        public void SetExpiredIfRunning(TimerInfoSO timerInfo)
        {
            if (!IsRunning(timerInfo))
                return;
            timerInfo.EndTicks = GetCurrentTicks();
            Save();
        }

        public void ChangeTimerDurationIfRunning(string timerID, double durationInSeconds)
        {
            TimerInfoSO timer = GetTimerInfo(timerID);
            if (!IsRunning(timer))
                return;
            timer.EndTicks = GetCurrentTicks() + TicksFromSeconds(durationInSeconds);
            Save();
        }

        public TimerInfoSO GetTimerInfo(string timerID)
        {
            if (string.IsNullOrEmpty(timerID))
                return null;
            return _saved.Timers.Find(timer => timer.ID == timerID);
        }

        public TimerInfoSO GetRunningTimerInfo(string timerID)
        {
            TimerInfoSO timer = GetTimerInfo(timerID);
            return IsRunning(timer) ? timer : null;
        }

        public double GetTimerExpirationDuration(TimerInfoSO timerInfo)
        {
            if (timerInfo == null)
                return 0;
            double seconds = TimeSpan.FromTicks(timerInfo.EndTicks - GetCurrentTicks()).TotalSeconds;
            return seconds > 0 ? seconds : 0;
        }

        public string GetTimerExpirationDurationFormat(TimerInfoSO timerInfo)
        {
            return DateTimeHelper.TimeToStringHighest2(GetTimerExpirationDuration(timerInfo));
        }

        public long GetCurrentTicks()
        {
            return DateTime.UtcNow.Ticks;
        }

        private bool IsRunning(TimerInfoSO timer)
        {
            return timer != null && timer.EndTicks > GetCurrentTicks();
        }

        private static long TicksFromSeconds(double seconds)
        {
            return seconds > 0 ? (long)(seconds * TimeSpan.TicksPerSecond) : 0;
        }

        private void Save()
        {
            PlayerPrefs.SetString(SaveKey, JsonUtility.ToJson(_saved));
            PlayerPrefs.Save();
        }
    }
}
