/*
 * Lights up a tab button's decorations while its target tab is the album controller's active tab,
 * and asks the controller to switch to that tab on click. The controller's tab-change event drives
 * the re-highlighting. OnEnable also refreshes once, so a tab switch made while the button was
 * disabled still shows.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumTabButton : MonoBehaviour
    {
        public AlbumScreenController AlbumScreenController;
        public AlbumTab TargetTab;

        public Button Button;

        /// <summary>
        /// Every entry is switched on together while the target tab is active, and off otherwise.
        /// </summary>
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
            // Compares the controller's current tab with this button's tab on every change, so
            // exactly the matching button stays lit.
            var isActive = AlbumScreenController.ActiveTab == TargetTab;
            if (HighlightedState != null)
            {
                foreach (var o in HighlightedState)
                {
                    o.SetActive(isActive);
                }
            }
        }
    }
}
