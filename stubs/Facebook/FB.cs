// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init initialises (its callback runs on
// the next frame), log-in is always cancelled by the user, so no access token exists and nothing is
// linked; app activations and purchases are written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Engine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppInviteResult : IResult
    {
    }

    public class AccessToken
    {
        /// <summary>Never set: no log-in succeeds.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    /// <summary>A result the user cancelled: no error, Cancelled set, no token.</summary>
    internal sealed class CancelledResult : ILoginResult, IAppInviteResult
    {
        public string Error
        {
            get { return null; }
        }

        public bool Cancelled
        {
            get { return true; }
        }

        public string RawResult
        {
            get { return "{\"cancelled\":true}"; }
        }

        public AccessToken AccessToken
        {
            get { return null; }
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Always false: every log-in is cancelled.</summary>
        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            FrameQueue.Post(() =>
            {
                IsInitialized = true;
                UnityEngine.Debug.Log("[Facebook] Initialized");
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
            RequireInit("ActivateApp");
            UnityEngine.Debug.Log("[Facebook] App activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RequireInit("LogInWithReadPermissions");
            UnityEngine.Debug.Log("[Facebook] Log-in asked for " + string.Join(", ", permissions ?? Enumerable.Empty<string>()) + ": cancelled");
            FrameQueue.Post(() =>
            {
                if (callback != null)
                {
                    callback(new CancelledResult());
                }
            });
        }

        public static void LogOut()
        {
            RequireInit("LogOut");
            UnityEngine.Debug.Log("[Facebook] Logged out");
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            RequireInit("LogPurchase");
            UnityEngine.Debug.Log("[Facebook] Purchase logged: " + logPurchase.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency + Describe(parameters));
        }

        public static class Mobile
        {
            /// <summary>The invite dialog is cancelled by the user.</summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                RequireInit("AppInvite");
                UnityEngine.Debug.Log("[Facebook] App invite for " + appLinkUrl + ": cancelled");
                FrameQueue.Post(() =>
                {
                    if (callback != null)
                    {
                        callback(new CancelledResult());
                    }
                });
            }
        }

        /// <summary>The SDK refuses calls before FB.Init has finished; here they are logged as warnings and still run.</summary>
        private static void RequireInit(string call)
        {
            if (!IsInitialized)
            {
                UnityEngine.Debug.LogWarning("[Facebook] " + call + " called before FB.Init finished");
            }
        }

        /// <summary>Back to before FB.Init (a fresh start).</summary>
        internal static void Reset()
        {
            IsInitialized = false;
        }

        private static string Describe(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return "";
            }
            return " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
