/*
 * Drives the name-entry dialog. Submit checks the typed name's length, then asks the PlayFab
 * manager to set the display name. It then waits for either the player-info-loaded signal
 * (success, the window closes) or the name-change-failed signal (the name-taken error shows). Skip
 * adds to a saved skip counter and closes. Tutorial progress goes to Firebase only while that
 * counter is still zero. The _bWaiting flag ties submit to the two callbacks, so only one request
 * and one set of signal listeners is active at a time.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class ChangeNameWindowController : WindowControllerExtended
    {
        public Button ButtonSubmit;
        public Button ButtonSkip;
        public TextMeshProUGUI nameText;
        public GameObject ErrorNameTaken;
        public GameObject ErrorNameTooShort;
        /// <summary>
        /// True from sending a name request until one of the two signals arrives; it blocks repeat
        /// requests and repeat analytics events.
        /// </summary>
        private bool _bWaiting;

        /// <summary>
        /// Nothing to prepare; the buttons are wired in OnEnable.
        /// </summary>
        protected internal override void PrepareToOpenWindow(object context)
        {
        }

        void OnEnable()
        {
            ButtonSubmit.onClick.AddListener(OnSubmitClick);
            ButtonSkip.onClick.AddListener(OnSkipClick);
        }

        void OnDisable()
        {
            ButtonSubmit.onClick.RemoveListener(OnSubmitClick);
            ButtonSkip.onClick.RemoveListener(OnSkipClick);
        }

        void OnSubmitClick()
        {
            // Logged on every click before validation, but only while no request is pending and
            // the dialog has never been skipped.
            if (ApplicationData.ChangeNameSkippedTimes < 1 && !_bWaiting)
            {
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._7_2_submittedName);
            }
            
            // Names shorter than three characters, such as "Jo", show only the too-short error and
            // send nothing.
            if (string.IsNullOrEmpty(nameText.text) || nameText.text.Length < 3)
            {
                ErrorNameTooShort.SetActive(true);
                ErrorNameTaken.SetActive(false);
                
                return;
            }

            if (!_bWaiting)
            {
                if (ApplicationData.ChangeNameSkippedTimes < 1)
                {
                    FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._7_3_nameValid);
                }
                
                _bWaiting = true;
                // Listeners are attached before the request goes out so that a quick reply is not
                // missed. Whichever callback fires removes both.
                RegisterListeners();

                Singleton<PlayfabManager>.Instance.SetUserName(nameText.text);
            }
        }

        private void RegisterListeners()
        {
            Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.AddListener(OnChangeNameSuccess);
            Singleton<PlayfabManager>.Instance.SignalOnPlayerNameChangeFailed.AddListener(OnChangeNameFailed);
        }

        private void UnregisterListeners()
        {
            // The null check lets skip and the callbacks run when no manager instance exists.
            // Removing a listener that was never added does nothing.
            if (Singleton<PlayfabManager>.Instance != null)
            {
                Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.RemoveListener(OnChangeNameSuccess);
                Singleton<PlayfabManager>.Instance.SignalOnPlayerNameChangeFailed.RemoveListener(OnChangeNameFailed);
            }
        }

        /// <summary>
        /// Success is signalled by the player info loading again, after which the window closes.
        /// </summary>
        private void OnChangeNameSuccess()
        {
            _bWaiting = false;
            if (ApplicationData.ChangeNameSkippedTimes < 1)
            {
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._7_4_nameAvailable);
            }
            UnregisterListeners();
            CloseWindow();
        }

        /// <summary>
        /// Every failure is shown as name taken. Clearing the waiting flag lets the player edit the
        /// name and submit again.
        /// </summary>
        private void OnChangeNameFailed()
        {
            _bWaiting = false;
            UnregisterListeners();
            ErrorNameTooShort.SetActive(false);
            ErrorNameTaken.SetActive(true);
        }

        void OnSkipClick()
        {
            if (ApplicationData.ChangeNameSkippedTimes < 1)
            {
                FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._7b_nameDialogSkipped);
            }
            
            // The counter is saved across sessions. Once it is 1 or more, none of this window's
            // tutorial events are logged again.
            ApplicationData.ChangeNameSkippedTimes++;
            ApplicationData.Save();

            // Drops the listeners of a still-pending request so a late reply does not reach the
            // closed window.
            UnregisterListeners();
            CloseWindow();
        }
    }
}
