/*
 * The countdown of the limited-time special offer. It runs under one fixed timer ID, and the ID
 * of the offer on sale is the parameter it was started with (OfferManager reads it back). While a
 * purchase of the offer is in progress the countdown is expired; SaveTimerState keeps what was
 * left so that ResumeTimer can put it back when the purchase fails.
 */
using DorlaVia.Timer;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Timers
{
    public class SpecialOfferTimer : TimerController
    {
        public static string SpecialOfferTimerID = "specialOfferID";

        private readonly Signal _onTimerExpiredSignal = new Signal();
        private double _savedRemainingSeconds;
        private string _savedParam;
        private bool _hasSavedState;

        /// <summary>
        /// Dispatched each time the countdown runs out (or is expired).
        /// </summary>
        public Signal OnTimerExpiredSignal
        {
            get { return _onTimerExpiredSignal; }
        }

        protected override void OnEnable()
        {
            if (string.IsNullOrEmpty(TimerID))
            {
                TimerID = SpecialOfferTimerID;
            }

            base.OnEnable();
        }

        protected override void OnStateChange(TimerState newState)
        {
            if (newState == TimerState.Expired)
            {
                _onTimerExpiredSignal.Dispatch();
            }
        }

        /// <summary>
        /// Remembers the time left and the offer of a running countdown; a countdown that is not
        /// running leaves nothing to resume.
        /// </summary>
        public void SaveTimerState()
        {
            _hasSavedState = IsTimerRunning;
            _savedRemainingSeconds = _hasSavedState ? GetRemainingTimeInSeconds() : 0;
            _savedParam = _hasSavedState ? TimerParam : null;
        }

        /// <summary>
        /// Runs the countdown saved by SaveTimerState again, for the time that was left.
        /// </summary>
        public void ResumeTimer()
        {
            if (!_hasSavedState)
            {
                return;
            }

            _hasSavedState = false;
            StartTimer(_savedRemainingSeconds, _savedParam);
        }
    }
}
