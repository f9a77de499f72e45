/*
 * Shop button for the timed special offer. It is visible only while the offer timer is running,
 * shows the remaining time from the timer's time-change signal, and opens the special-offer window
 * with the current offer when clicked. Timer state changes show or hide the button. The
 * _buttonClicked flag keeps it visible if the timer ends after a click.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class SpecialOfferButton : MonoBehaviour
    {
        public Button OfferButton;
        public TextMeshProUGUI TimeText;

        /// <summary>
        /// Prevents the click listener from being added twice within one enabled period; it is
        /// cleared in OnDisable, where the listener is removed.
        /// </summary>
        bool _listenerRegistered;
        private bool _buttonClicked;
        
        void Start()
        {
        }

        void OnEnable()
        {
            // Deactivating here also runs OnDisable, whose RemoveListener calls do nothing for
            // listeners that were never added.
            if (OfferManager.SpecialOfferTimerRef.State != TimerController.TimerState.Running)
            {
                gameObject.SetActive(false);
                return;
            }
            // Each enable starts without a pending click, so a timer that stops will hide the
            // button again.
            _buttonClicked = false;
            if (OfferButton != null && !_listenerRegistered)
            {
                _listenerRegistered = true;
                OfferButton.onClick.AddListener(OnOfferClick);
            }
            // Both timer listeners are removed in OnDisable, so every enable adds them once.
            OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.AddListener(UpdateTime);
        }

        void OnDisable()
        {
            _listenerRegistered = false;
            if (OfferButton != null)
            {
                OfferButton.onClick.RemoveListener(OnOfferClick);
            }
            if (OfferManager.SpecialOfferTimerRef != null)
            {
                OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.RemoveListener(UpdateTime);
            }
        }


        /// <summary>
        /// Clears the click flag and shows or hides the button from the current timer state.
        /// </summary>
        public void AfterShowCallback()
        {
            _buttonClicked = false;
            if (OfferManager.SpecialOfferTimerRef.State != TimerController.TimerState.Running )
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

        }

        void OnOfferClick()
        {
            // Set before the window opens, so the timer expiring while the window is up does not
            // hide the button.
            _buttonClicked = true;
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            Singleton<WindowManager>.Instance.OpenWindow(WindowID.SpecialOffer,WindowManager.GetParentWindowDetail(gameObject),Singleton<OfferManager>.Instance.GetActualOffer());

        }
        
        void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                // Any non-running state hides the button unless it was clicked. Hiding runs
                // OnDisable, which drops these listeners, so a later Running state is not heard
                // until something enables the object again.
                case TimerController.TimerState.Undefined:
                case TimerController.TimerState.NotRunning:
                case TimerController.TimerState.Expired:
                    if (!_buttonClicked)
                        gameObject.SetActive(false);
                    break;
                case TimerController.TimerState.Running:
                    gameObject.SetActive(true);
                    break;
                default:
                    // Any enum value not handled above throws.
                    throw new ArgumentOutOfRangeException(nameof(newState));
            }
        }

        void UpdateTime(double remainingTime)
        {
            // TimeText must be assigned; the remaining time goes through the shared formatter on
            // every tick.
            var ts = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeText.text = ts;
        }

    }
}
