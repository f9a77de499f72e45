/*
 * Runs the ranking window. Before the window opens, the display controller refreshes the shown
 * leaderboard; once it is open, scrolling is enabled and a screen view is logged to Firebase.
 * Closing the window disables scrolling again. The close button's listener is added while the
 * component is enabled and removed when it is disabled.
 */
using Assets.Scripts.Utils.Firebase;

namespace Assets.Scripts.Windows.Leaderboard {

    using Extensions;
    using DorlaVia.View.Window;
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardWindowController : WindowControllerExtended {
        public Button CloseButton;

        public ScrollRect Scroller;

        public LeaderboardDisplayController Display;

        private void OnEnable() {
            if (CloseButton != null) {
                CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }
        }

        private void OnDisable() {
            if (CloseButton != null) {
                CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }
        }

        protected internal override void PrepareToOpenWindow(object context) {
            Display.UpdateShownLeaderBoard();
        }

        protected internal override void OnWindowOpened() {
            Scroller.enabled = true;
            FirebaseManager.LogNewScreen(WindowID.MatchHistory.ToString(), FirebaseManager.PuppetScreenClass.Menu);
        }

        protected internal override void OnWindowClosed() {
            Scroller.enabled = false;
        }

        private void OnCloseButtonClicked() {
            CloseWindow();
        }
    }
}
