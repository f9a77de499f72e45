/*
 * Shows one named timer of the TimerManager on a view: the state of the timer with TimerID, and
 * while it runs the remaining seconds every frame (SignalOnTimeChange and UpdateTime). State
 * changes, whether made through this controller or elsewhere, are reported through OnStateChange
 * and SignalOnTimerStateChange; enabling the controller or setting its ID reports the current
 * state once more.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Timer
{
    public class TimerController : MonoBehaviour
    {
        /// <summary>
        /// Undefined: no timer ID set. NotRunning: no timer with the ID. Running: the timer counts
        /// down. Expired: the timer has run out and is still defined.
        /// </summary>
        public enum TimerState
        {
            Undefined,
            NotRunning,
            Running,
            Expired
        }

        [SerializeField] private string _timerID;

        private TimerState _state = TimerState.Undefined;
        private readonly Signal<TimerState> _signalOnTimerStateChange = new Signal<TimerState>();
        private readonly Signal<double> _signalOnTimeChange = new Signal<double>();

        public string TimerID
        {
            get { return _timerID; }
            set { _timerID = value; }
        }

        public TimerState State
        {
            get { return _state; }
        }

        public bool IsTimerRunning
        {
            get { return _state == TimerState.Running; }
        }

        /// <summary>
        /// The saved timer with TimerID, or null when there is none.
        /// </summary>
        public TimerInfoSO CurrentTimerInfo
        {
            get { return string.IsNullOrEmpty(_timerID) ? null : Timers.GetTimerInfo(_timerID); }
        }

        /// <summary>
        /// The parameter the current timer was started with (null when there is no timer).
        /// </summary>
        public string TimerParam
        {
            get
            {
                TimerInfoSO info = CurrentTimerInfo;
                return info != null ? info.Param : null;
            }
        }

        public Signal<TimerState> SignalOnTimerStateChange
        {
            get { return _signalOnTimerStateChange; }
        }

        /// <summary>
        /// Dispatched every frame while the timer runs, with the remaining seconds.
        /// </summary>
        public Signal<double> SignalOnTimeChange
        {
            get { return _signalOnTimeChange; }
        }

        private static ITimerManager Timers
        {
            get { return TimerManager.Instance.tm; }
        }

        protected virtual void OnEnable()
        {
            RefreshState(true);
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Update()
        {
            RefreshState(false);
            if (_state == TimerState.Running)
            {
                _signalOnTimeChange.Dispatch(GetRemainingTimeInSeconds());
                UpdateTime();
            }
        }

        /// <summary>
        /// Called every frame while the timer runs, after SignalOnTimeChange; views write the
        /// remaining time here.
        /// </summary>
        public virtual void UpdateTime()
        {
        }

        /// <summary>
        /// Called with the new state whenever it changes (and when it is reported again).
        /// </summary>
        protected virtual void OnStateChange(TimerState newState)
        {
        }

        public void SetTimerID(string timerID)
        {
            _timerID = timerID;
            RefreshState(true);
        }

        /// <summary>
        /// Starts the timer with TimerID for the given seconds, replacing any earlier run.
        /// </summary>
        public void StartTimer(double seconds, string param = null)
        {
            if (string.IsNullOrEmpty(_timerID))
            {
                Debug.LogWarningFormat("[TimerController] '{0}' has no timer ID to start.", name);
                return;
            }
            Timers.CreateTimer(_timerID, seconds, param);
            RefreshState(false);
        }

        /// <summary>
        /// Makes the timer expire now if it is running.
        /// </summary>
        public void ExpireTimer()
        {
            if (string.IsNullOrEmpty(_timerID))
                return;
            Timers.SetExpiredIfRunning(_timerID);
            RefreshState(false);
        }

        /// <summary>
        /// Removes the timer from the saved timers once it has expired; a running timer stays.
        /// </summary>
        public void RemoveExpiredTimer()
        {
            if (string.IsNullOrEmpty(_timerID) || !Timers.IsTimerExpired(_timerID))
                return;
            Timers.RemoveTimer(_timerID);
            RefreshState(false);
        }

        /// <summary>
        /// Takes the given seconds off a running timer; taking more than is left makes it expire.
        /// </summary>
        public void RemoveTime(double seconds)
        {
            if (string.IsNullOrEmpty(_timerID) || !Timers.IsTimerRunning(_timerID))
                return;
            Timers.ChangeTimerDurationIfRunning(_timerID, GetRemainingTimeInSeconds() - seconds);
            RefreshState(false);
        }

        /// <summary>
        /// Seconds until the timer runs out; zero when it is not running.
        /// </summary>
        public double GetRemainingTimeInSeconds()
        {
            return Timers.GetTimerExpirationDuration(CurrentTimerInfo);
        }

        private TimerState ReadState()
        {
            if (string.IsNullOrEmpty(_timerID))
                return TimerState.Undefined;
            if (!Timers.IsTimerDefined(_timerID))
                return TimerState.NotRunning;
            return Timers.IsTimerRunning(_timerID) ? TimerState.Running : TimerState.Expired;
        }

        private void RefreshState(bool report)
        {
            TimerState newState = ReadState();
            if (newState == _state && !report)
                return;

            _state = newState;
            OnStateChange(newState);
            _signalOnTimerStateChange.Dispatch(newState);
        }
    }
}
