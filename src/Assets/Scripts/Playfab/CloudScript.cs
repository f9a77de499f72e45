/*
 * Runs cloud functions with retries and a timeout (CloudScriptInternalExecutionHandler) and hands
 * their result to the caller already read as the type it asks for. Each running call is kept here
 * until it has finished, so nothing collects it while it waits for the server.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;

namespace Assets.Scripts.Playfab
{
    public static class CloudScript
    {
        private static readonly List<ICloudScriptInternalExecutionHandler> _runningHandlers = new List<ICloudScriptInternalExecutionHandler>();

        /// <summary>
        /// Runs the function; its result arrives as a JSON object.
        /// </summary>
        public static void Execute(string functionName, object functionArgs, Action<JsonObject> callbackOnSuccess, Action<PlayFabError> callbackOnFail)
        {
            Execute<JsonObject>(functionName, functionArgs, callbackOnSuccess, callbackOnFail);
        }

        /// <summary>
        /// Runs the function; its result arrives read as T.
        /// </summary>
        public static void Execute<T>(string functionName, object functionArgs, Action<T> callbackOnSuccess, Action<PlayFabError> callbackOnFail = null)
        {
            // The server answers on a later frame at the earliest, so the handler is kept before
            // it can finish.
            _runningHandlers.Add(new CloudScriptInternalExecutionHandler<T>(functionName, functionArgs, callbackOnSuccess, callbackOnFail, OnHandlerFinished));
        }

        private static void OnHandlerFinished(ICloudScriptInternalExecutionHandler handler)
        {
            _runningHandlers.Remove(handler);
        }
    }
}
