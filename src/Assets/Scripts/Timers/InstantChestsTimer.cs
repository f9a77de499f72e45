/*
 * Shows how long remains until instant chests return, using the chest manager's timer ID that is
 * bound on enable. While that timer runs, the countdown object is shown and the optional
 * placeholder is hidden. Any other state reverses this. UpdateTime writes the formatted remaining
 * time.
 */
using System;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class InstantChestsTimer : TimerController
    {
        public GameObject TimerDisplay;

        public GameObject Placeholder;
        public TextMeshProUGUI RemainingTimeText;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetTimerID(ChestManager.InstantChestsTimerID);
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                case TimerState.Undefined:
                case TimerState.NotRunning:
                case TimerState.Expired:
                {
                    // TimerDisplay must be assigned, but Placeholder may be left empty and is then
                    // skipped.
                    TimerDisplay.SetActive(false);
                    if (null != Placeholder)
                    {
                        Placeholder.SetActive(true);
                    }

                    break;
                }
                case TimerState.Running:
                {
                    TimerDisplay.SetActive(true);
                    if (null != Placeholder)
                    {
                        Placeholder.SetActive(false);
                    }

                    break;
                }
                default: throw new ArgumentOutOfRangeException(@"newState");
            }
        }

        public override void UpdateTime()
        {
            // Formatting is left to the timer manager, using this controller's current timer info.
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }
    }
}
