/*
 * Shows a badge with the number of tournament history entries. It refreshes whenever a window
 * starts closing, and once after the player leaves the level screen. Subscriptions made in Start
 * are removed in OnDestroy, with null checks for managers that are already gone.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation {
    public class TournamentHint : MonoBehaviour {
        public GameObject Hint;
        public TextMeshProUGUI Number;

        /// <summary>
        /// Ensures only one refresh per stay away from the level screen; the flag is cleared each
        /// time the level screen is entered.
        /// </summary>
        private bool _checked;

        private void Start () {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
            WindowMgr.OnWindowEventSignal.AddListener (OnWindowChanged);
        }

        private void OnDestroy () {
            if (ScreenMgr != null) {
                ScreenMgr.OnScreenChangedSignal.RemoveListener (OnScreenChanged);
            }
            if ( WindowMgr ) {
                WindowMgr.OnWindowEventSignal.RemoveListener (OnWindowChanged);
            }
        }

        private void OnWindowChanged (WindowEventType type, WindowDetail detail) {
            if ( type == WindowEventType.Closing ) {
                UpdateHint ();
            }
        }

        /// <summary>
        /// Example: level screen, then menu, then shop. The menu refreshes the hint and sets the
        /// flag; the shop does nothing until the level screen is entered again.
        /// </summary>
        private void OnScreenChanged (string screenID) {
            if ( screenID != ScreenIDs.LEVEL_SCREEN ) {
                if ( !_checked ) {
                    UpdateHint ();
                    _checked = true;
                }

            }
            else {
                _checked = false;
            }
        }

        private void UpdateHint () {
            // Missing stats or history data count as zero, which hides the hint while the text is
            // still set to "0".
            int historyCount = 0;
            if ( GlobalData.StatsData != null && GlobalData.StatsData.TournamentHistories != null
                 && GlobalData.StatsData.TournamentHistories.Histories != null) {
                historyCount = GlobalData.StatsData.TournamentHistories.Histories.Length;
            }
            Hint.SetActive(historyCount > 0);
            Number.text = historyCount.ToString ();
        }
    }
}
