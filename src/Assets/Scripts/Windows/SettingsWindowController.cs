/*
 * Runs the settings window's buttons while it is shown. The controls, language and credits buttons
 * open their own windows, and the sound button only plays the click effect. The quit button asks
 * for confirmation before leaving the game. Listeners are added in ShowWindow and removed in
 * HideWindow, so the two must stay paired. Opening the window is reported to Firebase Analytics.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Window controller for the Global Settings window.
    /// </summary>
    public class SettingsWindowController : WindowControllerExtended
    {
        [Header("Sound")]
        public Button SoundButton;

        [Header("Controls")]
        public Button ControlsButton;

        [Header("Language")]
        public Button LanguageButton;

        [Header("Credits")]
        public Button CreditsButton;

        [Header("Quit")]
        public Button QuitButton;

        [Header("Confirmation Setup")]
        public ConfirmationWindowSetup ExitGameConfirmationSetup;

        #region Base class overrides

        protected internal override void ShowWindow()
        {
            // Base setup runs before any listener is attached; every button is optional and an
            // unassigned one is skipped.
            base.ShowWindow();

            if (SoundButton != null)
            {
                SoundButton.onClick.AddListener(OnSoundClick);
            }

            if (ControlsButton != null)
            {
                ControlsButton.onClick.AddListener(OnControlsClick);
            }

            if (LanguageButton != null)
            {
                LanguageButton.onClick.AddListener(OnLanguageClick);
            }

            if (CreditsButton != null)
            {
                CreditsButton.onClick.AddListener(OnCreditsClick);
            }

            if (QuitButton != null)
            {
                QuitButton.onClick.AddListener(OnQuitClick);
            }
        }

        protected internal override void HideWindow()
        {
            // Removes the same method references ShowWindow added; without this, each reopening
            // would add another copy and one click would run its handler several times.
            base.HideWindow();

            if (SoundButton != null)
            {
                SoundButton.onClick.RemoveListener(OnSoundClick);
            }

            if (ControlsButton != null)
            {
                ControlsButton.onClick.RemoveListener(OnControlsClick);
            }

            if (LanguageButton != null)
            {
                LanguageButton.onClick.RemoveListener(OnLanguageClick);
            }

            if (CreditsButton != null)
            {
                CreditsButton.onClick.RemoveListener(OnCreditsClick);
            }

            if (QuitButton != null)
            {
                QuitButton.onClick.RemoveListener(OnQuitClick);
            }
        }

        /// <summary>
        /// Takes no context, so the window looks the same however it was opened.
        /// </summary>
        protected internal override void PrepareToOpenWindow(object context)
        {
        }

        protected internal override void OnWindowOpened()
        {
            FirebaseManager.LogNewScreen(WindowID.GlobalSettings, FirebaseManager.PuppetScreenClass.Menu);
        }

        #endregion

        #region Private methods

        private void OnSoundClick()
        {
            // Only the click sound plays here; no other window opens.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
        }

        private void OnLanguageClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            WindowManager.Instance.OpenWindow(WindowID.Languages, GetOpenedWindowDetail());
        }

        private void OnControlsClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            WindowManager.Instance.OpenWindow(WindowID.Controls, GetOpenedWindowDetail());
        }

        private void OnCreditsClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            WindowManager.Instance.OpenWindow(WindowID.Credits, GetOpenedWindowDetail());
        }

        private void OnQuitClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // The confirmation below opens whether or not an ad was shown.
            AAdsManager.Instance.ShowInterstitialIfReady("OnGameExit");

            // Opened on the root rather than over this window, with OnExitConfirmation receiving
            // the player's answer.
            WindowManager.Instance.OpenWindowOnRoot(WindowID.Confirmation, ExitGameConfirmationSetup, OnExitConfirmation);
        }

        private void OnExitConfirmation(WindowReturnData windowReturnData)
        {
            // The result must be a boxed bool or the cast throws; a false answer leaves the game
            // running.
            bool confirmation = (bool)windowReturnData.Result;
            if (!confirmation)
            {
                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the current activity is moved to the back through the Java bridge, so
                // the app goes to the background instead of terminating.
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject unityActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                unityActivity.Call<bool>("moveTaskToBack", true);
            }
            else
            {
                // Other platforms call Application.Quit, which does nothing in the editor.
                Application.Quit();
            }
        }

        #endregion
    }
}
