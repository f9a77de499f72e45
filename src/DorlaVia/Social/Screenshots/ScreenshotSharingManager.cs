using System;
using System.Collections;
using System.IO;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Social.Screenshots
{
    /// <summary>
    /// Handles the capturing of a screenshot to disk and sharing it with the given platform.
    /// IMPORTANT!!! Be sure the prefab's Execution Order is prior to any game logic. This avoids issues when capturing the screenshot by ensuring the canvas is always ready.
    /// </summary>
    public class ScreenshotSharingManager : Singleton<ScreenshotSharingManager>
    {
        /// <summary>
        /// 1 keeps the native resolution. Higher values multiply the width and height.
        /// </summary>
        private const int SuperSize = 1; // generates larger than device screen resolution screenshots allegedly at the cost of performance
        
        /// <summary>
        /// Blocks a second share until the first has fully finished, including the focus wait.
        /// </summary>
        private bool _isProcessing;
        private bool _hasFocus = true;
        internal Signal SignalEnteringPhotoMode { get; } = new Signal();
        internal Signal SignalLeavingPhotoMode { get; } = new Signal();

        /// <summary>
        /// callbackOnFinished is invoked on every path, including rejected requests.
        /// </summary>
        public void ShareScreenshot(ScreenshotContext context, Action callbackOnFinished = null)
        {
            if (context == null || string.IsNullOrEmpty(context.Filename))
            {
                Debug.LogError("Invalid context!");
                callbackOnFinished?.Invoke();
                return;
            }

            if (_isProcessing)
            {
                Debug.LogError("[ScreenshotSharingManager] Already in the process of sharing a screenshot!");
                callbackOnFinished?.Invoke();
                return;
            }
            
            StartCoroutine(ShareScreenshotCoroutine(context, callbackOnFinished));
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            _hasFocus = hasFocus;
        }

        private IEnumerator ShareScreenshotCoroutine(ScreenshotContext context, Action callbackOnFinished)
        {
            _isProcessing = true;

            // Force screen render before screenshot
            SignalEnteringPhotoMode.Dispatch();
            // Lets the hide and show components apply their alpha in a rendered frame before
            // capture.
            yield return new WaitForEndOfFrame();
            
            // Screenshot is asynchronous! File won't be available on disk until a frame or two after the
            // CaptureScreenshot() call is performed, hence the extra checks a few lines below.
            var filepath = Path.Combine(Application.persistentDataPath, context.Filename);
            Debug.LogFormat("[ScreenshotSharingManager] Saving screenshot at '{0}'...", filepath);

            try
            {
                // On mobile, Unity resolves a bare filename under persistentDataPath, which
                // matches how filepath was built.
                ScreenCapture.CaptureScreenshot(context.Filename, SuperSize);
            }
            catch (Exception exception)
            {
                Debug.LogErrorFormat("[ScreenshotSharingManager] Failed to capture screenshot. " + exception);
                SignalLeavingPhotoMode.Dispatch();
                _isProcessing = false;
                callbackOnFinished?.Invoke();
                yield break;
            }
            
            // Time to wait for screenshot to be saved
            yield return null; // 1 frame min
            // Waits up to 5 seconds for the file to appear.
            yield return new WaitForFile(filepath, 5f); // additional guard frames if necessary for slower/busy systems
            
            // Shares only when IsFileLocked returns null.
            if (FileHelper.IsFileLocked(filepath) == null)
            {
                Debug.LogFormat("[ScreenshotSharingManager] Screenshot successfully saved!");
                
                var share = new NativeShare();
                // The MIME type is fixed at image/jpeg whatever extension Filename has.
                share.AddFile(filepath, "image/jpeg");
                share.SetSubject(context.Title);
                share.SetText(context.Body);
                share.SetTitle(context.ChooserMessage);
                share.Share();
            }
            else
            {
                Debug.LogErrorFormat("[ScreenshotSharingManager] Screenshot file could not be accessed!");
            }

            // NOTE: on some phones, like Sony Z3, the app focus is lost then regained after sharing, making the UI visible again without the user taking another screenshot -.-
            yield return new WaitForSecondsRealtime(1f);
            // Restores the photo-mode UI only once the app has focus again, not while the share
            // sheet covers it.
            yield return new WaitUntil(() => _hasFocus);
            SignalLeavingPhotoMode.Dispatch();
            _isProcessing = false;
            callbackOnFinished?.Invoke();
        }
    }
}
