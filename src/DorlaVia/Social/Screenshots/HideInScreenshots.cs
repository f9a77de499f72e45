using UnityEngine;

namespace DorlaVia.Social.Screenshots
{
    /// <summary>
    /// Fades out or hides graphics of the GameObject it is attached to as if they were not there in case a screenshotting operation is active.
    /// MonoBehaviours' functions OnEnable() and OnDisable() needs to be respected by the caller.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class HideInScreenshots : MonoBehaviour
    {
        private float _alphaToRestore;
        private CanvasGroup _canvasGroup;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }
        
        private void OnEnable()
        {
            // Subscribes only if the manager already exists at enable time. An element enabled
            // earlier never reacts to shots.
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
            // Elements already invisible are skipped and never subscribe to restore, so they stay
            // hidden after the shot.
            if (_canvasGroup.alpha > 0 && ScreenshotSharingManager.Instance != null)
            {
                // Alpha is captured at each shot, so changes made between shots are kept.
                _alphaToRestore = _canvasGroup.alpha;
                _canvasGroup.alpha = 0;
                ScreenshotSharingManager.Instance.SignalLeavingPhotoMode.AddListener(OnLeavingPhotoMode);
            }
        }

        private void OnLeavingPhotoMode()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                // Unsubscribes itself so each shot restores alpha only once.
                ScreenshotSharingManager.Instance.SignalLeavingPhotoMode.RemoveListener(OnLeavingPhotoMode);
            }

            _canvasGroup.alpha = _alphaToRestore;
        }
    }
}
