using UnityEngine;
using strange.extensions.signal.impl;
using PlayFab;
using PlayFab.ClientModels;
using DorlaVia.Notifications.Push;

namespace DorlaVia.Server.Playfab
{
    /// <summary>
    /// Implements IServerLoginInterface yet forwards login state to another component on the same
    /// GameObject.
    /// </summary>
    public class PlayfabManagerExtensions : MonoBehaviour, IRegisterAAIDInterface, IRegisterForPushNotifications, IServerLoginInterface
    {
        protected IServerLoginInterface _serverLoginInterface;
        private System.Action<bool, string> _resultCallback;

        private void Awake()
        {
            var serverLoginInterfaceComponents = GetComponents<IServerLoginInterface>();
            foreach (var component in serverLoginInterfaceComponents)
            {
                // Skips itself; otherwise IsLoggedIn and SignalOnLoginSuccess would call
                // themselves endlessly.
                if (!ReferenceEquals(component, this))
                {
                    _serverLoginInterface = component;
                    break;
                }
            }
            
            if (_serverLoginInterface == null)
            {
                Debug.Log("[PlayfabManagerExtensions] IServerLoginInterface not found!");
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                if (_serverLoginInterface == null)
                {
                    Debug.Log("[PlayfabManagerExtensions] IServerLoginInterface not found!");
                    return false;
                }

                return _serverLoginInterface.IsLoggedIn;
            }
        }

        public Signal SignalOnLoginSuccess
        {
            get
            {
                if (_serverLoginInterface == null)
                {
                    Debug.Log("[PlayfabManagerExtensions] IServerLoginInterface not found!");
                    // Null when no login component exists, so callers must check it before adding
                    // listeners.
                    return null;
                }

                return _serverLoginInterface.SignalOnLoginSuccess;
            }
        }

        public void LinkAAID(string aaid, System.Action<bool , string> resultCallback)
        {
            // Only one callback is held. A second LinkAAID before the first answers replaces it,
            // and the first caller never hears back.
            _resultCallback = resultCallback;
            var linkRequest = new LinkCustomIDRequest
            {
                CustomId = aaid
            };

            PlayFabClientAPI.LinkCustomID(linkRequest, OnLinkResult, OnLinkError);
        }

        private void OnLinkResult(LinkCustomIDResult result)
        {
            if (_resultCallback != null)
            {
                _resultCallback(true, null);
                // Cleared so each callback runs at most once.
                _resultCallback = null;
            }
        }

        private void OnLinkError(PlayFabError error)
        {
            if (_resultCallback != null)
            {
                _resultCallback(false, error.ErrorMessage);
                _resultCallback = null;
            }
        }

        public void RegisterForPushNotifications(string tokenID)
        {
            Debug.Log("[PlayFab] Sending Push Notification Registration request");

            // The token is registered only as an Android device token.
            var request = new AndroidDevicePushNotificationRegistrationRequest { DeviceToken = tokenID };
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, OnPfAndroidReg, OnPfFail);
        }

        private void OnPfAndroidReg(AndroidDevicePushNotificationRegistrationResult result)
        {
            Debug.Log("[PlayFab] Push Notification Registration Successful");
        }

        private void OnPfFail(PlayFabError error)
        {
            Debug.Log("[PlayFab] api error: " + error.GenerateErrorReport());
        }
    }
}
