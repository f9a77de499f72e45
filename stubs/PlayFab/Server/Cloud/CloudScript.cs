// Stand-in internals (not a PlayFab API): the stand-in server's cloud script. Each function is a
// static method marked [CloudFunction("Name")] taking a CloudContext and returning what the script
// would return (any object, sent to the client as plain JSON). Functions are found by reflection,
// so a new one is one more marked method in any class here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CloudFunctionAttribute : Attribute
    {
        public CloudFunctionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>Thrown by a cloud function to fail (the client gets an ExecuteCloudScriptResult with Error set).</summary>
    public class CloudScriptError : Exception
    {
        public CloudScriptError(string message) : base(message)
        {
        }
    }

    public static class CloudScript
    {
        private static Dictionary<string, Func<CloudContext, object>> _functions;

        /// <summary>The functions the server knows, by name.</summary>
        public static Dictionary<string, Func<CloudContext, object>> Functions
        {
            get
            {
                if (_functions == null)
                {
                    var functions = new Dictionary<string, Func<CloudContext, object>>();
                    foreach (Type type in typeof(CloudScript).Assembly.GetTypes())
                    {
                        foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                        {
                            var attribute = method.GetCustomAttribute<CloudFunctionAttribute>();
                            if (attribute != null)
                            {
                                functions[attribute.Name] = (Func<CloudContext, object>) method.CreateDelegate(typeof(Func<CloudContext, object>));
                            }
                        }
                    }
                    _functions = functions;
                }
                return _functions;
            }
        }

        /// <summary>
        /// Runs the named function for the logged-in player. A function that fails leaves the
        /// state as it was and reports the error in the result, as a script exception does.
        /// </summary>
        public static ExecuteCloudScriptResult Execute(ExecuteCloudScriptRequest request)
        {
            PlayerRecord player = Accounts.Current();
            var result = new ExecuteCloudScriptResult
            {
                FunctionName = request.FunctionName,
                Revision = 1,
                Logs = new List<LogStatement>()
            };
            Func<CloudContext, object> function;
            if (request.FunctionName == null || !Functions.TryGetValue(request.FunctionName, out function))
            {
                result.Error = new ScriptExecutionError
                {
                    Error = "CloudScriptNotFound",
                    Message = "No function named " + request.FunctionName + " was found to execute"
                };
                PlayFabServer.WriteLog("cloud function not found: " + request.FunctionName);
                return result;
            }

            var args = request.FunctionParameter as JsonObject ?? new JsonObject();
            var context = new CloudContext(player, args, result.Logs);
            string snapshot = PlainJson.Serialize(PlayFabServer.State);
            DateTime started = DateTime.UtcNow;
            try
            {
                object value = function(context);
                result.FunctionResult = value == null ? null : PlainJson.Parse(PlainJson.Serialize(value));
                PlayFabServer.Save();
            }
            catch (Exception e)
            {
                PlayFabServer.RestoreState(snapshot);
                bool expected = e is CloudScriptError || e is ServerError;
                string message = e is ServerError ? ((ServerError) e).Code + ": " + e.Message : e.Message;
                result.Error = new ScriptExecutionError
                {
                    Error = "JavascriptException",
                    Message = message,
                    StackTrace = expected ? "at " + request.FunctionName : e.ToString()
                };
                result.Logs.Add(new LogStatement { Level = "Error", Message = message });
                PlayFabServer.WriteLog("cloud function " + request.FunctionName + " failed: " + (expected ? message : e.ToString()));
            }
            result.ExecutionTimeSeconds = (DateTime.UtcNow - started).TotalSeconds;
            return result;
        }
    }

    /// <summary>What a cloud function gets: the caller, the arguments and the log.</summary>
    public class CloudContext
    {
        private readonly List<LogStatement> _logs;

        public CloudContext(PlayerRecord player, JsonObject args, List<LogStatement> logs)
        {
            Player = player;
            Args = args;
            _logs = logs;
        }

        public PlayerRecord Player { get; private set; }

        public JsonObject Args { get; private set; }

        public Title Title
        {
            get { return PlayFabServer.Title; }
        }

        public DateTime Now
        {
            get { return PlayFabServer.Now; }
        }

        /// <summary>Seconds since 1970 on the server clock.</summary>
        public long UnixNow
        {
            get { return new DateTimeOffset(PlayFabServer.Now).ToUnixTimeSeconds(); }
        }

        public void Log(string message)
        {
            _logs.Add(new LogStatement { Level = "Info", Message = message });
        }

        public CloudScriptError Fail(string message)
        {
            return new CloudScriptError(message);
        }

        #region Arguments

        public bool Has(string key)
        {
            object value;
            return Args.TryGetValue(key, out value) && value != null;
        }

        public object Arg(string key)
        {
            object value;
            return Args.TryGetValue(key, out value) ? value : null;
        }

        public string String(string key, string fallback = null)
        {
            object value = Arg(key);
            return value == null ? fallback : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The argument as text, failing when it is missing or empty.</summary>
        public string RequiredString(string key)
        {
            string value = String(key);
            if (string.IsNullOrEmpty(value))
            {
                throw Fail("Missing argument " + key);
            }
            return value;
        }

        public int Int(string key, int fallback = 0)
        {
            object value = Arg(key);
            return value == null ? fallback : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool Bool(string key, bool fallback = false)
        {
            object value = Arg(key);
            return value == null ? fallback : Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public JsonArray Array(string key)
        {
            return Arg(key) as JsonArray ?? new JsonArray();
        }

        #endregion

        #region Read-only data

        public string ReadOnly(string key)
        {
            return Accounts.ReadOnlyValue(Player, key);
        }

        /// <summary>A read-only value read as a JSON object, or null when absent or not an object.</summary>
        public JsonObject ReadOnlyObject(string key)
        {
            string raw = ReadOnly(key);
            if (string.IsNullOrEmpty(raw))
            {
                return null;
            }
            try
            {
                return PlainJson.Parse(raw) as JsonObject;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Writes read-only keys (a string value as is, any other as JSON; null removes the key).</summary>
        public void SetReadOnly(params KeyValuePair<string, object>[] values)
        {
            var data = new Dictionary<string, string>();
            foreach (var pair in values)
            {
                data[pair.Key] = pair.Value == null ? null : pair.Value as string ?? PlainJson.Serialize(pair.Value);
            }
            Accounts.SetReadOnlyData(Player, data);
        }

        public void SetReadOnly(string key, object value)
        {
            SetReadOnly(new KeyValuePair<string, object>(key, value));
        }

        #endregion

        /// <summary>
        /// The answer of a function that changed the player: the given keys and values, the
        /// player's balances ("VirtualCurrency", code to balance) and the read-only data version
        /// after the change ("DataVersion"). The game's result checker applies each part.
        /// </summary>
        public JsonObject Changed(params object[] keysAndValues)
        {
            JsonObject answer = Object(keysAndValues);
            var balances = new JsonObject();
            foreach (var pair in Accounts.Balances(Player))
            {
                balances[pair.Key] = pair.Value;
            }
            answer["VirtualCurrency"] = balances;
            answer["DataVersion"] = Player.ReadOnlyDataVersion;
            return answer;
        }

        public JsonObject TitleObject(string key)
        {
            return Title.ReadTitleJson(key) as JsonObject;
        }

        public static JsonObject Object(params object[] keysAndValues)
        {
            var obj = new JsonObject();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                obj[(string) keysAndValues[i]] = keysAndValues[i + 1];
            }
            return obj;
        }
    }
}
