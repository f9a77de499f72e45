using DorlaVia.EditorUtils.EditorAtributes;
using Facebook.Unity;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mobile.Facebook
{
    /// <summary>
    /// Scene wrapper around the Facebook SDK. LogIn and LogOut compare FacebookState values by
    /// order, so its members must stay declared in lifecycle order, from Uninitialized to LoggedIn.
    /// </summary>
    public class FacebookManager : MonoBehaviour
    {
        public List<string> RequiredPermissions;
        public bool AutoLogin = false;

        [SerializeField, DisableInInspector]
        public FacebookState _state;
        List<string> _requestedPermissions;
        UnityAction<bool> _loginCallback;
        UnityAction<bool> _requestPermissionsCallback;

        [Header("AppInvite")]
        public string AppLinkUrl;
        public string PreviewImageUrl;
        UnityAction<bool> _appInviteCallback;


        public static FacebookManager Instance { get; private set; }

        public FacebookState State { get { return _state; } }
        /// <summary>
        /// Returns Uninitialized when no instance exists yet, so callers can poll before the
        /// manager is awake.
        /// </summary>
        public static FacebookState GetState()
        {
            return Instance != null ? Instance.State : FacebookState.Uninitialized;
        }
        public bool IsLoggedIn { get { return FB.IsLoggedIn; } }
        public IEnumerable<string> CurrentPermissions { get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions : null; } }
        public string AccessTokenString { get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null; } }

        /// <summary>
        /// Static, so listeners survive this component being destroyed and recreated. It is only
        /// dispatched once something has read OnStateChangeSignal.
        /// </summary>
        static Signal _onStateChangeSignal;
        Signal _onFacebookLoginFailedSignal;
        Signal _onFacebookLoginSuccededSignal;

        public static Signal OnStateChangeSignal
        {
            get
            {
                if (_onStateChangeSignal == null) _onStateChangeSignal = new Signal();
                return _onStateChangeSignal;
            }
        }
        public Signal OnFacebookLoginFailedSignal
        {
            get
            {
                if (_onFacebookLoginFailedSignal == null) _onFacebookLoginFailedSignal = new Signal();
                return _onFacebookLoginFailedSignal;
            }
        }
        public Signal OnFacebookLoginSuccededSignal
        {
            get
            {
                if (_onFacebookLoginSuccededSignal == null) _onFacebookLoginSuccededSignal = new Signal();
                return _onFacebookLoginSuccededSignal;
            }
        }

        void Awake()
        {
            Instance = this;
        }
        public void Start()
        {
            SetState(FacebookState.Initializing);

            FB.Init(OnFacebookInitialized);
        }
        /// <summary>
        /// Runs only on resume and only after FB.Init has finished. OnFacebookInitialized sends the
        /// first activation itself.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
            }
        }
        /// <summary>
        /// Returns false when there is no access token. Matching is exact and case-sensitive.
        /// </summary>
        public bool HasPermission(string permission)
        {
            IEnumerable<string> permissions = CurrentPermissions;
            if (permissions == null) return false;

            foreach (var current in permissions)
            {
                if (current == permission) return true;
            }
            return false;
        }
        /// <summary>
        /// An empty list returns true. A null list throws.
        /// </summary>
        public bool HasPermissions(List<string> permissions)
        {
            for (int i = 0; i < permissions.Count; i++)
            {
                string permission = permissions[i];
                if (!HasPermission(permission)) return false;
            }
            return true;
        }
        /// <summary>
        /// Only one invite callback is kept, so a second call before the first answers replaces it.
        /// Both URLs must be valid absolute URIs, or the Uri constructor throws.
        /// </summary>
        public void ShowAppInvite(UnityAction<bool> appInviteCallback)
        {
            _appInviteCallback = appInviteCallback;
            FB.Mobile.AppInvite(new Uri(AppLinkUrl), new Uri(PreviewImageUrl), AppInviteCallback);
        }
        /// <summary>
        /// Returns false and clears the pending request when the SDK is not initialized. On a
        /// failed login, resultCallback is never invoked.
        /// </summary>
        public bool RequestPermissions(List<string> permissions, UnityAction<bool> resultCallback)
        {
            _requestPermissionsCallback = resultCallback;
            _requestedPermissions = permissions;

            bool result = LogIn(permissions, OnRequestedPermissionCheck);
            if (!result)
            {
                _requestPermissionsCallback = null;
                _requestedPermissions = null;
            }
            return result;
        }
        public void LogIn()
        {
            LogIn(RequiredPermissions);
        }
        public bool LogOut()
        {
            // Any state up to and including Initialized counts as not logged in.
            if (State <= FacebookState.Initialized)
            {
                Debug.LogError("[FacebookManager].LogOut() - Not logged in!");
                return false;
            }

            FB.LogOut();
            SetState(FacebookState.Initialized);
            return true;
        }

        void OnFacebookInitialized()
        {
            SetState(FacebookState.Initialized);
            FB.ActivateApp();
            if (AutoLogin)
            {
                LogIn(RequiredPermissions);
            }
        }
        /// <summary>
        /// A null result or an error is reported as false, the same as a cancel.
        /// </summary>
        void AppInviteCallback(IAppInviteResult result = null)
        {
            if (result != null && string.IsNullOrEmpty(result.Error))
            {
                if (result.Cancelled)
                {
                    if (_appInviteCallback != null) _appInviteCallback(false);
                }
                else
                {
                    if (_appInviteCallback != null) _appInviteCallback(true);
                }
            }
            else
            {
                if (_appInviteCallback != null) _appInviteCallback(false);
            }
        }
        bool LogIn(List<string> permissions, UnityAction<bool> resultCallback = null)
        {
            if (State < FacebookState.Initialized)
            {
                Debug.LogError("[FacebookManager].RequestPermissions() - Facebook is not initialized!");
                return false;
            }

            SetState(FacebookState.LoggingIn);
            // Overwrites any pending callback. The public LogIn passes none, so it drops a pending
            // permission request's callback.
            _loginCallback = resultCallback;
            FB.LogInWithReadPermissions(permissions, OnFacebookLoggedIn);
            return true;
        }
        void OnFacebookLoggedIn(ILoginResult result)
        {
            if (result == null || (string.IsNullOrEmpty(result.Error) && !result.Cancelled))
            {
                // Listeners run before State becomes LoggedIn, so they still read LoggingIn. A
                // null result counts as success.
                if (_onFacebookLoginSuccededSignal != null) _onFacebookLoginSuccededSignal.Dispatch();
                SetState(FacebookState.LoggedIn);
                if (_loginCallback != null) _loginCallback(true);
            }
            else
            {
                if (_onFacebookLoginFailedSignal != null) _onFacebookLoginFailedSignal.Dispatch();
                SetState(FacebookState.Initialized);
                if (_loginCallback != null) _loginCallback(false);
            }
        }
        void OnRequestedPermissionCheck(bool loggedIn)
        {
            if (loggedIn)
            {
                if (_requestPermissionsCallback != null)
                {
                    _requestPermissionsCallback(HasPermissions(_requestedPermissions));
                }
            }
            // Cleared on both success and failure, so a later login cannot reuse the request.
            _requestPermissionsCallback = null;
            _requestedPermissions = null;
        }
        void SetState(FacebookState newState)
        {
            // Dispatches only on an actual change.
            if (_state != newState)
            {
                _state = newState;
                if (_onStateChangeSignal != null) _onStateChangeSignal.Dispatch();
            }
        }
    }
}
