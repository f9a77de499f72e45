using Assets.Scripts.Core;
using DorlaVia;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    //used by CloudScript to execute the requested function
    class CloudScriptInternalExecutionHandler<ReturnType> : ICloudScriptInternalExecutionHandler
    {
        private string _functionName;
        private object _functionArgs;
        private Action<ReturnType> _callbackOnSuccess;
        private Action<PlayFabError> _callbackOnFail;
        private Action<ICloudScriptInternalExecutionHandler> _internalCallbackOnFinished;
        /// <summary>
        /// Counts every attempt, including the first. With MaxRetries at 3, a throttled function is
        /// sent at most three times in total.
        /// </summary>
        private int _retriesLeft;
        private Coroutine _timeoutCoroutine;

        const int MaxRetries = 3;

        /// <summary>
        /// Building the handler sends the request at once. internalCallbackOnFinished must be
        /// non-null, because every ending path invokes it and a null one throws.
        /// </summary>
        public CloudScriptInternalExecutionHandler(string functionName, object functionArgs
            , Action<ReturnType> callbackOnSuccess, Action<PlayFabError> callbackOnFail
            , Action<ICloudScriptInternalExecutionHandler> internalCallbackOnFinished)
        {
            _functionName = functionName;
            _functionArgs = functionArgs;
            _callbackOnSuccess = callbackOnSuccess;
            _callbackOnFail = callbackOnFail;
            _internalCallbackOnFinished = internalCallbackOnFinished;
            _retriesLeft = MaxRetries;

            Execute();
        }

        private void Execute()
        {
            // The count drops before sending, so the first attempt uses up one of MaxRetries.
            _retriesLeft--;

            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = _functionName,
                FunctionParameter = _functionArgs,
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            },
            OnSuccessResponse, OnApiError);

            // Each attempt gets its own 10-second countdown. The coroutine runs on PlayfabManager
            // because this plain class cannot host one.
            _timeoutCoroutine = Singleton<PlayfabManager>.Instance.StartCoroutine(TimeoutCountdown());
        }

        private void OnSuccessResponse(ExecuteCloudScriptResult result)
        {
            if (_timeoutCoroutine == null)
                return;
            // Stop the countdown first, so the timeout cannot also report this already-answered
            // call as failed.
            Singleton<PlayfabManager>.Instance.StopCoroutine(_timeoutCoroutine);

            // The call reached the server but the function itself threw. This is reported as a
            // failure with an empty PlayFabError, with no pop-up and no retry.
            if (result.Error != null)
            {
                Debug.LogErrorFormat("Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}", result.Error, result.Error.Message, result.Error.StackTrace);
                InvokeCallbackOnFail(new PlayFabError());
                return;
            }

            var errorDetected = false;
            // Error-level script logs are only written to the console. The result below is still
            // delivered through the success path.
            foreach (var log in result.Logs)
            {
                if (log.Level == "Error")
                { 
                    Debug.LogErrorFormat("Playfab: Error log with message: {0}", log.Message);
                    errorDetected = true;
                }
            }

            InvokeCallbackOnSuccess(result.FunctionResult);
        }

        private void OnApiError(PlayFabError error)
        {
            if (_timeoutCoroutine == null)
                return;
            Singleton<PlayfabManager>.Instance.StopCoroutine(_timeoutCoroutine);
            Debug.LogError("API call error: " + error + Environment.NewLine + error.GenerateErrorReport());

            switch (error.Error)
            {
                //General network problems
                case PlayFabErrorCode.UnableToConnectToDatabase:
                case PlayFabErrorCode.ServiceUnavailable:
                    // Connection problems: the pop-up offers a reconnect. While loading, it closes
                    // on the everything-loaded signal. The caller is failed right away.
                    Game.WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                        new Assets.Scripts.Windows.NetworkErrorPopUpController.NetworkErrorPopUpContext
                        {
                            Message = "ConnectionFailed",
                            RetryAction = Singleton<PlayfabManager>.Instance.Reconnect,
                            CloseOnSignal = Singleton<PlayfabManager>.Instance.IsLoading ? Singleton<PlayfabManager>.Instance.SignalOnEverythingLoaded : null,
                        });

                    InvokeCallbackOnFail(error);
                    break;
                //Server busy
                case PlayFabErrorCode.APIClientRequestRateLimitExceeded:
                case PlayFabErrorCode.CloudScriptExecutionTimeLimitExceeded:
                case PlayFabErrorCode.DataUpdateRateExceeded:
                    // Busy server: the retry runs from the pop-up's close callback, so the next
                    // attempt waits until the window closes (DelayToClose 10).
                    Game.WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                        new Assets.Scripts.Windows.NetworkErrorPopUpController.NetworkErrorPopUpContext
                        {
                            Message = "ServerAreBusy",
                            DelayToClose = 10,
                        },
                        _ =>
                        {
                            OnThrottledRetry(error);
                        });

                    break;
                //Server side issues
                case PlayFabErrorCode.InvalidJSONContent:
                case PlayFabErrorCode.InvalidDropTable:
                case PlayFabErrorCode.StatisticCountLimitExceeded:
                case PlayFabErrorCode.StatisticVersionIncrementRateExceeded:
                case PlayFabErrorCode.CloudScriptFunctionArgumentSizeExceeded:
                case PlayFabErrorCode.CloudScriptAPIRequestCountExceeded:
                case PlayFabErrorCode.CloudScriptHTTPRequestError:
                case PlayFabErrorCode.OverLimit:
                case PlayFabErrorCode.CatalogNotConfigured:
                case PlayFabErrorCode.GameServerBuildSizeLimitExceeded:
                case PlayFabErrorCode.GameServerBuildCountLimitExceeded:
                case PlayFabErrorCode.VirtualCurrencyCountLimitExceeded:
                case PlayFabErrorCode.TitleNewsItemCountLimitExceeded:
                case PlayFabErrorCode.DAULimitExceeded:
                case PlayFabErrorCode.APIRequestLimitExceeded:
                case PlayFabErrorCode.BuildNotAvailable:
                case PlayFabErrorCode.KeyLengthExceeded:
                case PlayFabErrorCode.DataLengthExceeded:
                case PlayFabErrorCode.TooManyKeys:
                case PlayFabErrorCode.BuildNotFound:
                case PlayFabErrorCode.InvalidDeveloper:
                case PlayFabErrorCode.JavascriptException:
                case PlayFabErrorCode.InternalServerError:
                case PlayFabErrorCode.DatabaseThroughputExceeded:
                case PlayFabErrorCode.VersionNotFound:
                case PlayFabErrorCode.GameServerHostCountLimitExceeded:
                case PlayFabErrorCode.PlayerTagCountLimitExceeded:
                case PlayFabErrorCode.InvalidParams:
                case PlayFabErrorCode.FailedByPaymentProvider:
                case PlayFabErrorCode.GameNotFound:
                case PlayFabErrorCode.TitleNotActivated:
                case PlayFabErrorCode.BodyTooLarge:
                case PlayFabErrorCode.BuildPackageDoesNotExist:
                case PlayFabErrorCode.ContentQuotaExceeded:
                case PlayFabErrorCode.TotalDataSizeExceeded:
                case PlayFabErrorCode.LimitNotAnUpgradeOption:
                case PlayFabErrorCode.APIRequestsDisabledForTitle:
                    // Server-side faults: the pop-up has no retry and no signal to close on. The
                    // caller is failed at once.
                    Game.WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                        new Assets.Scripts.Windows.NetworkErrorPopUpController.NetworkErrorPopUpContext
                        {
                            Message = "ServerError",
                            RetryAction = null,
                            CloseOnSignal = null
                        });

                    InvokeCallbackOnFail(error);
                    break;
                default:
                    InvokeCallbackOnFail(error);
                    break;
            }
        }

        /// <summary>
        /// Only the busy-server branch comes here. When no attempts are left, the last throttling
        /// error goes to the caller.
        /// </summary>
        private void OnThrottledRetry(PlayFabError error)
        {
            if (_retriesLeft > 0)
            {
                Execute();
                return;
            }

            Debug.LogErrorFormat("Execution of CloudScript function '{0}' has failed after {1} retries", _functionName, MaxRetries);
            InvokeCallbackOnFail(error);
        }

        private void InvokeCallbackOnSuccess(object functionResult)
        {
            // A missing success callback or a null FunctionResult skips delivery, but the handler
            // still finishes.
            if (_callbackOnSuccess != null && functionResult != null)
            {
                // FunctionResult arrives as loose JSON objects. Serializing and deserializing maps
                // it onto ReturnType, while object is passed through raw.
                if (typeof(ReturnType) != typeof(object))
                {
                    string jsonResult = JsonWrapper.SerializeObject(functionResult);
                    ReturnType @object;
                    try
                    {
                        @object = JsonWrapper.DeserializeObject<ReturnType>(jsonResult);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Could not deserialize object as " + typeof(ReturnType));
                        // Falls back to a direct cast of the raw result.
                        @object = (ReturnType)functionResult;
                    }
                    _callbackOnSuccess(@object);
                }
                else
                {
                    _callbackOnSuccess((ReturnType)functionResult);
                }
            }

            InvokeInternalCallbackOnFinished();
        }

        /// <summary>
        /// The fail callback is optional, but the finish notification is always sent.
        /// </summary>
        private void InvokeCallbackOnFail(PlayFabError error)
        {
            if (_callbackOnFail != null)
            {
                _callbackOnFail.Invoke(error);
            }

            InvokeInternalCallbackOnFinished();
        }

        IEnumerator TimeoutCountdown()
        {
            // Unscaled time, so a changed Time.timeScale does not stretch or shrink the 10
            // seconds.
            var timeoutTime = Time.unscaledTime + 10f;
            while (Time.unscaledTime < timeoutTime)
                yield return null;

            OnTimedOut();
        }
        /// <summary>
        /// A timeout does not retry; it reports the failure with the message "Timed out".
        /// </summary>
        void OnTimedOut()
        {
            Debug.LogErrorFormat("Execution of CloudScript function '{0}' has timed out!", _functionName);
            _timeoutCoroutine = null;
            InvokeCallbackOnFail(new PlayFabError() { ErrorMessage = "Timed out" });
        }

        /// <summary>
        /// Success, failure, timeout and exhausted retries all end here, so the owner can release
        /// this handler.
        /// </summary>
        private void InvokeInternalCallbackOnFinished()
        {
            if (_internalCallbackOnFinished == null)
            {
                throw new Exception("Callback on finished may not be null!");
            }

            _internalCallbackOnFinished(this);
        }
    }
}
