using UnityEngine;

namespace DorlaVia.Social.Screenshots
{
    /// <summary>
    /// Fades or shows graphics of the GameObject it is attached to as if they were there only in case a screenshotting operation is active.
    /// MonoBehaviours' functions OnEnable() and OnDisable() needs to be respected by the caller.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class ShowOnlyInScreenshots : MonoBehaviour
    {
        private float _alphaToRestore;
        private CanvasGroup _canvasGroup;
        
        /// <summary>
        /// Captures the authored alpha once and hides at once, so the element stays invisible until
        /// a shot starts.
        /// </summary>
        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _alphaToRestore = _canvasGroup.alpha;
            _canvasGroup.alpha = 0;
        }
        
        private void OnEnable()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                ScreenshotSharingManager.Instance.SignalEnteringPhotoMode.AddListener(OnEnteringPhotoMode);
            }
        }

        private void OnDisable()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                ScreenshotSharingManager.Instance.SignalEnteringPhotoMode.RemoveListener(OnEnteringPhotoMode);
            }
        }

        private void OnEnteringPhotoMode()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                // Shows the alpha captured in Awake; alpha changes made later are not picked up.
                _canvasGroup.alpha = _alphaToRestore;
                ScreenshotSharingManager.Instance.SignalLeavingPhotoMode.AddListener(OnLeavingPhotoMode);
            }
        }

        private void OnLeavingPhotoMode()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                ScreenshotSharingManager.Instance.SignalLeavingPhotoMode.RemoveListener(OnLeavingPhotoMode);
            }

            // Always returns to 0 after a shot, whatever alpha was set meanwhile.
            _canvasGroup.alpha = 0;
        }
    }
}
