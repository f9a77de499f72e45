/*
 * Checks PlayFab responses before game code uses them. CloudScriptOkResponseTest logs any cloud
 * script error or error-level log entry. Only when none is found does it pass the function result
 * to HandleResult, which uses reflection to call a method named after the cloud function.
 * OnApiError logs failed API calls and opens the network error pop-up for connection failures and
 * for a set of server-side codes. ReturnedDataTest confirms that a user or title data result holds
 * every requested key.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.NetworkErrorPopUpController;

public class PlayfabController : MonoBehaviour
{
	internal void CloudScriptOkResponseTest(ExecuteCloudScriptResult result)
    {
        // hasError gathers both failure sources so the script error and every error log entry are
        // all logged before deciding; a result with any error is never dispatched.
        bool hasError = false;
        if (result.Error != null)
        {
            Debug.LogErrorFormat("Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}", result.Error.Error, result.Error.Message, result.Error.StackTrace);
            hasError = true;
        }
        if (result.Logs != null && result.Logs.Count > 0)
        {
            foreach (var log in result.Logs)
            {
                // The level is compared as an exact string, so only entries whose level is exactly
                // "Error" count.
                if (log.Level != "Error")
                    continue;  // I am only concerned about logging errors

                Debug.LogErrorFormat("Playfab: Error log with message: {0}", log.Message);
                hasError = true;
            }
        }
        if (!hasError)
        {
            // This controller is the checker, and GetType returns its runtime type, so the handler
            // must be a public method on PlayfabController or a subclass.
            HandleResult<object>(this, result);
        }
    }

    public virtual void HandleResult<T>(T checker, ExecuteCloudScriptResult result)
    {
        var t = checker.GetType();
        // GetMethod(string) searches public methods only and needs an exact, case-sensitive name
        // match with result.FunctionName.
        var method = t.GetMethod(result.FunctionName);
        if (method == null)
        {
            Debug.LogError("Cannot find suitable method in Playfab ResultChecker! " + result.FunctionName);
            return;
        }
        var param = method.GetParameters();

        // Only the parameter count is checked here: a handler must take exactly one argument.
        if (param.Length != 1)
        {
            Debug.LogErrorFormat("PlayFabResultChecker: method '{0}' has an incorrect signature (has {1} parameters, should have 1 parameter of type 'object')", result.FunctionName, param.Length);
            return;
        }
        // The handler receives the raw FunctionResult as its single argument, and whatever it
        // returns is discarded.
        method.Invoke(checker, new object[] { result.FunctionResult });
    }

    public void OnApiError(PlayFabError error)
    {
        Debug.LogError("API call error: " + (error.Error.ToString()) + Environment.NewLine + error.GenerateErrorReport());
        var window = Singleton<WindowManager>.Instance.GetTopWindow();
        switch (error.Error)
        {
            //Opening a pop-up when the connection failed
            case PlayFabErrorCode.ServiceUnavailable:
            // Both connection codes offer a retry through PlayfabManager.Reconnect. While the
            // manager is still loading, the pop-up also gets SignalOnEverythingLoaded as its close
            // signal; otherwise CloseOnSignal is null.
            case PlayFabErrorCode.UnableToConnectToDatabase:
                Game.WindowMgr.OpenWindow(WindowID.NetworkErrorPopUp,
                    context:
                        new NetworkErrorPopUpContext()
                        {
                            Message = "ConnectionFailed",
                            RetryAction = Singleton<PlayfabManager>.Instance.Reconnect,
                            CloseOnSignal =
                                Singleton<PlayfabManager>.Instance.IsLoading
                                    ? Singleton<PlayfabManager>.Instance.SignalOnEverythingLoaded
                                    : null
                        });
                break;
            //PlayFab server errors
            case PlayFabErrorCode.APIClientRequestRateLimitExceeded:
            case PlayFabErrorCode.InvalidJSONContent:
            case PlayFabErrorCode.InvalidDropTable:
            case PlayFabErrorCode.StatisticCountLimitExceeded:
            case PlayFabErrorCode.StatisticVersionIncrementRateExceeded:
            case PlayFabErrorCode.CloudScriptExecutionTimeLimitExceeded:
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
            case PlayFabErrorCode.DataUpdateRateExceeded:
            case PlayFabErrorCode.APIRequestsDisabledForTitle:
                // These server and limit codes show a "ServerError" pop-up with no retry action.
                // Any code not listed in either group is only logged.
                Game.WindowMgr.OpenWindow(WindowID.NetworkErrorPopUp,
                    context:
                        new NetworkErrorPopUpContext()
                        {
                            Message = "ServerError"
                        });
                break;
        }
    }

    /// <summary>
    /// Returns false on the first failed check and true otherwise. For a type other than the two
    /// data results, any non-null value passes without a key check. With no identifiers, a non-null
    /// Data dictionary passes. For example, identifiers "A" and "B" with Data holding only "A" logs
    /// the missing "B" and returns false.
    /// </summary>
    public bool ReturnedDataTest(Type type, object returned, params string[] identifiers)
    {
        if (returned != null)
        {
            if (type == typeof(GetUserDataResult))
            {
                GetUserDataResult result = (GetUserDataResult)returned;
                if (result.Data != null)
                {
                    // Keys are checked in the order given, and the loop stops at the first missing
                    // one, so only that key is logged.
                    for (int i = 0; i < identifiers.Length; i++)
                    {
                        if (!result.Data.ContainsKey(identifiers[i]))
                        {
                            Debug.LogError("Getting user data from server failed, no key: " + identifiers[i]);
                            return false;
                        }
                    }
                }
                else
                {
                    Debug.LogError("Getting user data from server failed (data is empty)");
                    return false;
                }
            }
            // This is a separate if rather than an else, but a type can equal only one of the two,
            // so at most one block runs.
            if (type == typeof(GetTitleDataResult))
            {
                GetTitleDataResult result = (GetTitleDataResult)returned;
                if (result.Data != null)
                {

                    for (int i = 0; i < identifiers.Length; i++)
                    {
                        if (!result.Data.ContainsKey(identifiers[i]))
                        {
                            Debug.LogError("Getting title data from server failed, no key: " + identifiers[i]);
                            return false;
                        }
                    }
                }
                else
                {
                    Debug.LogError("Getting title data from server failed (data is empty)");
                    return false;
                }
            }
        }
        else
        {
            // A null result fails regardless of type, before any key is examined.
            Debug.LogError("Getting user/title data from server failed (result is empty)");
            return false;
        }
        return true;
    }
}
