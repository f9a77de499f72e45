using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.Singletons;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Windows;
using Assets.Scripts.Core.Timer;
using Assets.Scripts.Timers;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.ExternalAssets.DorlaVia.View.Window;

namespace Assets.Scripts.Graphic.Buttons
{
    /// <summary>
    /// Shows the offer button only while a server offer timer runs. It counts down the first
    /// available offer, and a click opens each available offer window in turn.
    /// </summary>
    public class ServerSpecialOfferButton : MonoBehaviour
    {
        public Button SpecialOfferButton;

        public Text TimeRemainingText;

        int _actualOfferIndex = 0;

        TimerController _assignedTimer;

        void OnEnable()
        {
            if (SpecialOfferButton)
            {
                // When no offer timer runs, the button is hidden. The click listener is still
                // added, so the removal in OnDisable always has a matching add.
                if (!QUAROVIOTimerManager.ServerSpecialOfferTimersRef.TimerRunning)
                {
                    SpecialOfferButton.gameObject.SetActive(false);
                }
                else
                {
                    if (TimeRemainingText)
                    {
                        SpecialOfferButton.gameObject.SetActive(true);
                        AssignTimer();
                    }
                }
                SpecialOfferButton.onClick.AddListener(OnSpecialOfferButtonClick);
            }
        }

        void OnDisable()
        {
            RemoveTimerListeners();
            SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferButtonClick);
        }

        void AssignTimer()
        {
            // The countdown always follows the first available offer, whichever offer the window
            // sequence has reached.
            _assignedTimer = QUAROVIOTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(ServerSpecialOfferManager.Instance.AvailableOffers[0].ID);
            if (_assignedTimer != null)
            {
                _assignedTimer.SignalOnTimeChange.AddListener(UpdateTimeCounter);
                _assignedTimer.SignalOnTimerStateChange.AddListener(UpdateTimerState);
            }
        }

        void RemoveTimerListeners()
        {
            if (_assignedTimer != null)
            {
                _assignedTimer.SignalOnTimeChange.RemoveListener(UpdateTimeCounter);
                _assignedTimer.SignalOnTimerStateChange.RemoveListener(UpdateTimerState);
            }
        }

        void UpdateTimeCounter(double remainingTime)
        {
            string uiString = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeRemainingText.text = uiString;
        }

        void UpdateTimerState(TimerController.TimerState newState)
        {
            if (newState == TimerController.TimerState.Expired)
            {
                if (!QUAROVIOTimerManager.ServerSpecialOfferTimersRef.TimerRunning)
                {
                    SpecialOfferButton.gameObject.SetActive(false);
                }
                else
                {
                    // Another offer timer is still running. Detach from the expired timer before
                    // following the new first offer, so the old timer stops driving the text.
                    RemoveTimerListeners();
                    AssignTimer();
                }
            }
            else if (newState == TimerController.TimerState.Running)
            {
                SpecialOfferButton.gameObject.SetActive(true);
            }
        }

        void OnSpecialOfferButtonClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            OpenOfferWindow();
        }

        void OpenOfferWindow()
        {
            WindowMgr.OpenWindow(WindowID.ServerSpecialOfferWindow, null, ServerSpecialOfferManager.Instance.AvailableOffers[_actualOfferIndex], OfferWindowCloseCallback);
        }

        /// <summary>
        /// Each close opens the next offer. After the last one, the index wraps to 0 and no window
        /// opens, so the next click starts from the first. With 3 offers, closing offers 0 and 1
        /// opens 1 and 2, and closing offer 2 resets the index to 0.
        /// </summary>
        void OfferWindowCloseCallback(WindowDetail wd, object result)
        {
            _actualOfferIndex++;
            if (_actualOfferIndex >= ServerSpecialOfferManager.Instance.AvailableOffers.Count)
                _actualOfferIndex = 0;
            else
                OpenOfferWindow();
        }
    }
}
