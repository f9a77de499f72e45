/*
 * Window that frames the quest board. It wires the close button, shows the remaining time of the
 * offer manager's period timer, and keeps the scroll view disabled except while the window is
 * fully open. Button and timer listeners are added in ShowWindow and removed in HideWindow, so
 * those two calls must come in pairs.
 */
using DorlaVia.Utils;
using Assets.Scripts.Windows.Extensions;
using TMPro;
using UnityEngine.UI;
using Assets.Scripts.Data.Offers;

namespace Assets.Scripts.Windows.Questboard
{
    public class QuestboardWindowController : WindowControllerExtended
    {
        public Button CloseButton;
        public ScrollRect Scroller;
        public TextMeshProUGUI TimeText;

        protected internal override void HideWindow()
        {
            base.HideWindow();
            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }
            // With no period timer reference, no listener is touched and TimeText keeps its
            // previous text.
            if (OfferManager.PeriodTimerRef)
            {
                OfferManager.PeriodTimerRef.SignalOnTimeChange.RemoveListener(UpdateTime);
            }
        }

        protected internal override void ShowWindow()
        {
            base.ShowWindow();
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }
            if (OfferManager.PeriodTimerRef)
            {
                OfferManager.PeriodTimerRef.SignalOnTimeChange.AddListener(UpdateTime);
            }
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            // Scrolling is off during the opening transition and after closing, and on only once
            // opening finishes.
            Scroller.enabled = false;
        }

        protected internal override void OnWindowOpened()
        {
            Scroller.enabled = true;
        }

        protected internal override void OnWindowClosed()
        {
            Scroller.enabled = false;
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }

        private void UpdateTime(double remainingTime)
        {
            // Shows the full formatted text; the revive window uses the same formatter but trims
            // the last character.
            var text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeText.text = text;
        }
    }
}
