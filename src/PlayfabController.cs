/*
 * Base component for server controllers, with shared response checks. CloudScriptOkResponseTest
 * logs a script error and every Error-level log, and only when neither appears does it pass the
 * result to HandleResult. HandleResult looks up a public method named after the called function on
 * the checker's runtime type and invokes it with the function's result. ReturnedDataTest checks
 * that user or title data results carry every required key, and API errors are forwarded to the
 * manager singleton.
 */
using System;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Object = System.Object;
using Singleton = DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>;

public class PlayfabController : MonoBehaviour
{
    internal void CloudScriptOkResponseTest(ExecuteCloudScriptResult result)
	{
        bool error = false;

        if (result.Error != null)
        {
            Debug.LogErrorFormat("Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}", result.Error.Error, result.Error.Message, result.Error.StackTrace);
            error = true;
        }

        if (result.Logs != null && result.Logs.Count > 0)
        {
            // Every error log is reported rather than stopping at the first, so one response can
            // produce several log lines.
            foreach (var log in result.Logs)
            {
                if (log.Level != "Error")
                    continue;

                Debug.LogErrorFormat("Playfab: Error log with message: {0}", log.Message);
                error = true;
            }
        }

        if (!error)
            HandleResult<object>(this, result);
    }

    public virtual void HandleResult<T>(T checker, ExecuteCloudScriptResult result)
    {
        // The method is found by name on the runtime type, so a checker needs a public method
        // whose name equals result.FunctionName. GetMethod throws if several public overloads
        // share that name.
        Type t = checker.GetType();
        var method = t.GetMethod(result.FunctionName);
        if (method == null)
        {
            Debug.LogError("Cannot find suitable method in Playfab ResultChecker! " + result.FunctionName);
            return;
        }

        // The parameter count is checked only for logging, and the call below always passes
        // FunctionResult as the single argument.
        var parameters = method.GetParameters();
        if (parameters.Length != 1)
            Debug.LogErrorFormat(
                "PlayFabResultChecker: method '{0}' has an incorrect signature (has {1} parameters, should have 1 parameter of type 'object')",
                result.FunctionName, parameters.Length);
        
        method.Invoke(checker, new[] {result.FunctionResult});
    }

    public void OnApiError(PlayFabError error)
    {
        Singleton.Instance.OnApiError(error);
    }

    /// <summary>
    /// Logs and returns false when returned is null, its Data is null, or any identifier is missing
    /// from Data. Any other result type passes once it is non-null, and an empty identifiers array
    /// passes whenever Data is non-null.
    /// </summary>
    public bool ReturnedDataTest(Type type, Object returned, string[] identifiers)
    {
        if (returned != null)
        {
            if (type == typeof(GetUserDataResult))
            {
                var result = (GetUserDataResult) returned;
                if (result.Data != null)
                {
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
            if (type == typeof(GetTitleDataResult))
            {
                var result = (GetTitleDataResult) returned;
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
            Debug.LogError("Getting user/title data from server failed (result is empty)");
            return false;
        }
        
        return true;
    }
}
