/*
 * Watches the timers whose expiry makes something claimable again and announces the moment one of
 * them runs out, so badges can light up without each polling the timer manager. It checks every
 * frame while active; a timer found expired on the first check (it ran out while the game was
 * closed) is announced as well.
 */
using DorlaVia.Timer;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class ConsumedTimersChecker : MonoBehaviour
    {
        private static Signal _onFreeOfferTimerExpired;

        /// <summary>
        /// False until the free-offer timer is seen expired; the signal fires on each change to
        /// true.
        /// </summary>
        private bool _freeOfferExpired;

        /// <summary>
        /// Dispatched when the shared free-offer timer runs out. Created on first access, so
        /// listeners can subscribe before any checker exists.
        /// </summary>
        public static Signal OnFreeOfferTimerExpired
        {
            get
            {
                if (_onFreeOfferTimerExpired == null)
                {
                    _onFreeOfferTimerExpired = new Signal();
                }

                return _onFreeOfferTimerExpired;
            }
        }

        private void OnEnable()
        {
            _freeOfferExpired = false;
        }

        private void Update()
        {
            TimerManager timerManager = Singleton<TimerManager>.Instance;
            if (timerManager == null || timerManager.tm == null)
            {
                return;
            }

            bool expired = timerManager.tm.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID);
            if (expired && !_freeOfferExpired)
            {
                _freeOfferExpired = true;
                OnFreeOfferTimerExpired.Dispatch();
            }
            else if (!expired)
            {
                _freeOfferExpired = false;
            }
        }
    }
}
