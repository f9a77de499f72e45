/*
 * Keeps one album tab button in sync with the album screen. A click asks the controller to switch
 * to TargetTab. Each tab-change event from the controller re-runs UpdateState, which turns each
 * HighlightedState object on only while the controller's ActiveTab equals TargetTab. Listeners are
 * added in OnEnable and removed in OnDisable, so the button reacts only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// Button for switching tabs in album screen.
    /// Is updates itself on tab change to show active and inactive states.
    /// </summary>
    public class AlbumTabButton : MonoBehaviour
    {
        public AlbumScreenController AlbumScreenController;
        public AlbumTab TargetTab;
        public Button Button;
        [Space(5f)]
        public GameObject[] HighlightedState;

        private void OnEnable()
        {
            if (AlbumScreenController != null)
            {
                AlbumScreenController.OnActiveTabChanged.AddListener(OnAlbumTabChanged);
            }
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            // Refreshes at once, because a tab change made while this object was disabled was
            // never heard.
            UpdateState();
        }

        private void OnClicked()
        {
            AlbumScreenController.ChangeTab(TargetTab);
        }

        private void OnDisable()
        {
            if (AlbumScreenController != null)
            {
                AlbumScreenController.OnActiveTabChanged.RemoveListener(OnAlbumTabChanged);
            }
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnAlbumTabChanged()
        {
            UpdateState();
        }

        private void UpdateState()
        {
            var isActive = AlbumScreenController.ActiveTab == TargetTab;

            if (HighlightedState != null)
            {
                foreach (var go in HighlightedState)
                {
                    go.SetActive(isActive);
                }
            }
        }
    }
}
