/*
 * Keeps a menu button in step with the daily reward state. While a reward can be claimed it shows
 * an alert badge; otherwise it shows a countdown, and clicking opens the daily rewards window.
 * OnEnable subscribes to the manager's claim-state and timer signals, then applies the current
 * state at once, because no signal fires for a state already in place.
 */
using Assets.Scripts.Graphic.Hints;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.Graphic.Rewards
{
    public class DailyRewardNotificationButton : MonoBehaviour, IAlertHint
    {
        public Button Button;
        public GameObject AlertGameObject;
        public GameObject TimerGameObject;
        public TextMeshProUGUI TimerText;

        void OnEnable()
        {
            Button.onClick.AddListener(OnClick);

            SignalAlertStateChanged.AddListener(OnClaimStateChange);
            DailyRewardsMgr.DailyTimer.SignalOnTimeChange.AddListener(OnTimeChange);

            OnClaimStateChange(IsAlertActive);
        }

        void OnDisable()
        {
            Button.onClick.RemoveListener(OnClick);

            if (DailyRewardsMgr != null)
            {
                SignalAlertStateChanged.RemoveListener(OnClaimStateChange);
                DailyRewardsMgr.DailyTimer.SignalOnTimeChange.RemoveListener(OnTimeChange);
            }
        }

        void OnClick()
        {
            WindowMgr.OpenWindowOnRoot(WindowID.DailyRewards);
        }

        /// <summary>
        /// The timer object is toggled only when an alert object is assigned, so when both exist
        /// they are always opposite.
        /// </summary>
        void OnClaimStateChange(bool claimable)
        {
            if (AlertGameObject != null)
            {
                AlertGameObject.SetActive(claimable);

                if (TimerGameObject != null)
                {
                    TimerGameObject.SetActive(!claimable);
                }
            }
        }

        /// <summary>
        /// Receives the remaining time from the daily timer's signal and formats it through the
        /// shared time helper.
        /// </summary>
        void OnTimeChange(double remainingTime)
        {
            if (TimerText != null)
            {
                TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            }
        }
        public bool IsAlertActive
        {
            get { return DailyRewardsMgr.Claimable; }
        }

        /// <summary>
        /// Returns null when there is no manager. OnDisable checks for the manager before removing
        /// listeners, so teardown after the manager is gone does not reach it.
        /// </summary>
        public Signal<bool> SignalAlertStateChanged
        {
            get
            {
                if (DailyRewardsMgr == null)
                    return null;
                return DailyRewardsMgr.OnClaimStateChangeSignal;
            }
        }
    }
}
