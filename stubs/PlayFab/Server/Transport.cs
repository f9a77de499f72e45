// Stand-in internals (not a PlayFab API): how an SDK call reaches the stand-in server. The request
// is copied as it would be sent; the server handles it and the callback runs at the start of the
// next frame, never inside the call. With no network every call fails with ServiceUnavailable.
using System;
using PlayFab;
using PlayFab.SharedModels;
using Stubs.Engine;

namespace Stubs.PlayFab
{
    public static class Transport
    {
        /// <summary>
        /// Sends a request to a server handler. A ServerError thrown by the handler becomes the
        /// PlayFabError given to errorCallback; any other exception is a server fault
        /// (InternalServerError). Either callback may be null. As the SDK does, a call that needs a
        /// session made before login throws PlayFabException at once and sends nothing.
        /// </summary>
        public static void Send<TRequest, TResult>(string endpoint, TRequest request, Action<TResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData, Func<TRequest, TResult> handler)
            where TRequest : PlayFabRequestCommon
            where TResult : PlayFabResultCommon
        {
            RequireSession(endpoint);
            bool reachable = Network.Reachable;
            TRequest sent = reachable ? PlainJson.Copy(request) : null;
            FrameQueue.Post(() =>
            {
                PlayFabError error = null;
                TResult result = null;
                if (!reachable)
                {
                    error = new PlayFabError
                    {
                        ApiEndpoint = endpoint,
                        HttpCode = 503,
                        HttpStatus = "ServiceUnavailable",
                        Error = PlayFabErrorCode.ServiceUnavailable,
                        ErrorMessage = "Could not reach the server"
                    };
                }
                else
                {
                    try
                    {
                        // The answer is a copy too, so the client never holds the server's own objects.
                        result = PlainJson.Copy(handler(sent));
                    }
                    catch (ServerError e)
                    {
                        PlayFabServer.WriteLog(endpoint + " refused: " + e.Code + " " + e.Message);
                        error = e.ToError(endpoint);
                    }
                    catch (Exception e)
                    {
                        PlayFabServer.WriteLog(endpoint + " failed: " + e);
                        error = new ServerError(PlayFabErrorCode.InternalServerError, "Internal server error: " + e.Message, 500).ToError(endpoint);
                    }
                }

                if (error != null)
                {
                    error.CustomData = customData;
                    Deliver(errorCallback, error);
                }
                else
                {
                    result.Request = request;
                    result.CustomData = customData;
                    Deliver(resultCallback, result);
                }
            });
        }

        /// <summary>
        /// Client calls other than the logins need the session ticket of a login; entity calls need
        /// the entity token the login gave. Without it the SDK refuses to send the call.
        /// </summary>
        private static void RequireSession(string endpoint)
        {
            if (endpoint.StartsWith("/Client/Login", StringComparison.Ordinal) || PlayFabServer.SessionTicket != null)
            {
                return;
            }
            if (endpoint.StartsWith("/Client/", StringComparison.Ordinal))
            {
                throw new PlayFabException(PlayFabExceptionCode.NotLoggedIn, "Must be logged in to call this method");
            }
            throw new PlayFabException(PlayFabExceptionCode.EntityTokenNotSet, "Must call GetEntityToken before calling this method");
        }

        /// <summary>Runs a callback; an exception in the game's callback is logged as the engine would, not thrown on.</summary>
        public static void Deliver<T>(Action<T> callback, T value)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback(value);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>Runs a callback with no argument on the next frame, logging an exception it throws.</summary>
        public static void Post(Action callback)
        {
            FrameQueue.Post(() =>
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            });
        }
    }
}
