/*
 * Links the logged-in server account to the player's Facebook login, so the same account can be
 * reached from another device. The Facebook session comes from the scene's FacebookManager.
 */
using System;
using Assets.Scripts.Mobile.Facebook;
using Assets.Scripts.Mobile.PlayfabUtils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DorlaVia.Server.Login
{
    public class PlayfabLogin : MonoBehaviour
    {
        /// <summary>
        /// Links the account to the Facebook session. forceLink moves a Facebook login that is
        /// linked to another server account over to this one. The callback gets how it ended.
        /// Without a Facebook session the player is asked to log in to Facebook first; a log-in
        /// that fails or is cancelled (or no Facebook at all) gives NotLogedInLinkAccount.
        /// </summary>
        public void LinkToFacebookAccount(bool forceLink, Action<PlayfabLinkResult> resultCallback)
        {
            var facebook = FacebookManager.Instance;
            if (facebook != null && !facebook.IsLoggedIn && facebook.State == FacebookState.Initialized)
            {
                Action onLoggedIn = null;
                Action onFailed = null;
                onLoggedIn = () =>
                {
                    facebook.OnFacebookLoginFailedSignal.RemoveListener(onFailed);
                    facebook.OnFacebookLoginSuccededSignal.RemoveListener(onLoggedIn);
                    LinkLoggedIn(forceLink, resultCallback);
                };
                onFailed = () =>
                {
                    facebook.OnFacebookLoginFailedSignal.RemoveListener(onFailed);
                    facebook.OnFacebookLoginSuccededSignal.RemoveListener(onLoggedIn);
                    Report(resultCallback, PlayfabLinkResult.NotLogedInLinkAccount);
                };
                facebook.OnFacebookLoginSuccededSignal.AddListener(onLoggedIn);
                facebook.OnFacebookLoginFailedSignal.AddListener(onFailed);
                facebook.LogIn();
                return;
            }

            LinkLoggedIn(forceLink, resultCallback);
        }

        private void LinkLoggedIn(bool forceLink, Action<PlayfabLinkResult> resultCallback)
        {
            var facebook = FacebookManager.Instance;
            if (facebook == null || !facebook.IsLoggedIn || string.IsNullOrEmpty(facebook.AccessTokenString))
            {
                Report(resultCallback, PlayfabLinkResult.NotLogedInLinkAccount);
                return;
            }

            if (!PlayFabClientAPI.IsClientLoggedIn())
            {
                Report(resultCallback, PlayfabLinkResult.Error);
                return;
            }

            var request = new LinkFacebookAccountRequest
            {
                AccessToken = facebook.AccessTokenString,
                ForceLink = forceLink
            };
            PlayFabClientAPI.LinkFacebookAccount(request,
                result => Report(resultCallback, PlayfabLinkResult.SuccessfullyLinked),
                error => Report(resultCallback, ToLinkResult(error)));
        }

        private static PlayfabLinkResult ToLinkResult(PlayFabError error)
        {
            switch (error.Error)
            {
                case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
                    return PlayfabLinkResult.LinkAccountAlreadyLinked;
                case PlayFabErrorCode.AccountAlreadyLinked:
                    return PlayfabLinkResult.PlayfabAccountAlreadyLinked;
                default:
                    Debug.LogWarning("[PlayfabLogin] Linking Facebook failed: " + error.ErrorMessage);
                    return PlayfabLinkResult.Error;
            }
        }

        private static void Report(Action<PlayfabLinkResult> resultCallback, PlayfabLinkResult linkResult)
        {
            if (resultCallback != null)
            {
                resultCallback(linkResult);
            }
        }
    }
}
