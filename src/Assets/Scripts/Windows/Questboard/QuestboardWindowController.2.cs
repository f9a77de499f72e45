/*
 * Drives a quest board window. It subscribes to the close button and a shared offer period timer
 * while enabled, and keeps the scroll view off except while the window is fully open. Each timer
 * tick writes the formatted remaining time into a label, and opening logs a menu screen view.
 */
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Questboard
{
    public class QuestboardWindowController : PuppetBaseWindowController
    {
        #region Public members
        public Button CloseButton;
        public ScrollRect Scroller;
        public Text TimeText;
        #endregion
        
        #region Unity events

        /// <summary>
        /// Listeners are added here and removed in OnDisable, so re-enabling the object does not
        /// stack duplicate handlers.
        /// </summary>
        private void OnEnable()
        {
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }

            // Unity's implicit bool check skips a missing or destroyed timer; a timer that appears
            // after enabling never updates the label.
            if (OfferManager.PeriodTimerRef)
            {
                OfferManager.PeriodTimerRef.SignalOnTimeChange.AddListener(UpdateTime);
            }
        }

        private void OnDisable()
        {
            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }
            
            if (OfferManager.PeriodTimerRef)
            {
                OfferManager.PeriodTimerRef.SignalOnTimeChange.RemoveListener(UpdateTime);
            }
        }

        #endregion
        
        #region Puppet Base Window Controller implementation

        protected internal override void PrepareToOpenWindow(object context)
        {
            // Scrolling stays off during the opening transition and after closing, and
            // OnWindowOpened is the only place that turns it back on.
            Scroller.enabled = false;
        }

        protected internal override void OnWindowOpened()
        {
            Scroller.enabled = true;
            GlobalAnalytics.LogNewScreen(WindowID.QuestsWindow.ToString(), PuppetScreenClass.Menu);
        }

        protected internal override void OnWindowClosed()
        {
            Scroller.enabled = false;
        }

        #endregion
        
        #region Logic
        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }
        /// <summary>
        /// TimeText is used without a null check, unlike CloseButton.
        /// </summary>
        private void UpdateTime(double remainingTime)
        {
            string timeStr = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeText.text = timeStr;
        }
        #endregion
    }
}
