/*
 * Runs up to two special offer countdowns on two TimerControllers, each tagged with its offer's
 * param. Starting an offer reuses a timer already running with that param or else takes the first
 * free timer. When a timer expires, its handler removes the offer from ServerSpecialOfferManager's
 * list and frees that timer. The running flags record which timers this component has claimed, and
 * _starting keeps an expiry raised during a restart from removing an offer.
 */
using Assets.Scripts.Core;
using System;
using Assets.Scripts.Playfab;
using Assets.Scripts.Data;
using UnityEngine;
using DorlaVia.Timer;
using DorlaVia.Utils;
using Assets.Scripts.Playfab.Data;

namespace Assets.Scripts.Timers
{
    public class ServerSpecialOfferTimers : MonoBehaviour
    {
        public TimerController Timer1; 
        public TimerController Timer2; 

        /// <summary>
        /// True only inside StartServerSpecialOfferTimer, so the state handlers ignore Expired
        /// events fired while a timer is being restarted.
        /// </summary>
        private bool _starting; 
        /// <summary>
        /// Set when this component starts a timer or re-attaches to it, and cleared by that timer's
        /// expiry handler. A timer's own State can be Running while its flag is false.
        /// </summary>
        private bool _timer1Running; 
        private bool _timer2Running;

        public bool TimerRunning
        {
            get { return _timer1Running || _timer2Running; }
            
        }

        public TimerController GetRunningTimerWithID(string id)
        {
            if (Timer1 && Timer1.TimerParam == id && Timer1.State == TimerController.TimerState.Running)
            {
                return Timer1;
            }
            if (Timer2 && Timer2.TimerParam == id && Timer2.State == TimerController.TimerState.Running)
            {
                return Timer2;
            }
            return null;
        }

        public bool StartServerSpecialOfferTimer(string timerParam, int remainingTime)
        {
            // A timer already running this offer is re-attached and marked as running. The return
            // value is false because nothing new was started.
            TimerController sameTimerParamTimer = GetRunningTimerWithID(timerParam);
            if (sameTimerParamTimer != null)
            {
                if (sameTimerParamTimer == Timer1)
                {
                    _timer1Running = true;
                    Timer1.SignalOnTimerStateChange.AddListener(OnTimer1StateChange);
                }
                if (sameTimerParamTimer == Timer2)
                {
                    _timer2Running = true;
                    Timer2.SignalOnTimerStateChange.AddListener(OnTimer2StateChange);
                }
                return false;
            }
            _starting = true; 
            // A free timer that is still running an older countdown is expired first, and
            // _starting keeps that expiry from removing an offer.
            if (Timer1 && !_timer1Running)
            {
                if (Timer1.State == TimerController.TimerState.Running)
                {
                    Timer1.ExpireTimer(); 
                }
                _timer1Running = true; 
                Timer1.StartTimer(remainingTime, timerParam);
                Timer1.SignalOnTimerStateChange.AddListener(OnTimer1StateChange);
                _starting = false; 
                return true;
            }
            if (Timer2 && !_timer2Running)
            {
                if (Timer2.State == TimerController.TimerState.Running)
                {
                    Timer2.ExpireTimer();
                }
                _timer2Running = true;
                Timer2.StartTimer(remainingTime, timerParam);
                Timer2.SignalOnTimerStateChange.AddListener(OnTimer2StateChange);
                _starting = false; 
                return true;
            }
            // Both timers are claimed or unassigned, so nothing starts and false is returned.
            _starting = false; 
            Debug.LogError("ServerOfferTimers are all set or not assigned"); 
            return false;
        }

        /// <summary>
        /// Returns the smaller remaining time of the running timers, rounded to whole seconds, or 0
        /// when neither is running. For 120.4 s and 45.6 s the result is 46.
        /// </summary>
        public int GetRemainingTimeFirstExpired()
        {
            double time = -1;
            if (Timer1 != null && Timer1.State == TimerController.TimerState.Running)
            {
                time = Timer1.GetRemainingTimeInSeconds();
            }

            if (Timer2 != null && Timer2.State == TimerController.TimerState.Running)
            {
                // A first value of 0 or less counts as no value, so Timer2's time is then used on
                // its own.
                time = time > 0 ? Math.Min(Timer2.GetRemainingTimeInSeconds(), time) : Timer2.GetRemainingTimeInSeconds();
            }

            return time > 0 ? Convert.ToInt32(time) : 0;
        }

        private void OnTimer1StateChange(TimerController.TimerState newState)
        {
            if (newState == TimerController.TimerState.Expired && !_starting)
            {
                Singleton<ServerSpecialOfferManager>.Instance.RemoveSpecialOfferFromList(Timer1.TimerParam);
                Timer1.SignalOnTimerStateChange.RemoveListener(OnTimer1StateChange);
                _timer1Running = false; 
            }
        }

        private void OnTimer2StateChange(TimerController.TimerState newState)
        {
            if (newState == TimerController.TimerState.Expired && !_starting)
            {
                Singleton<ServerSpecialOfferManager>.Instance.RemoveSpecialOfferFromList(Timer2.TimerParam);
                Timer2.SignalOnTimerStateChange.RemoveListener(OnTimer2StateChange);
                _timer2Running = false; 
            }
        }
    }
}
