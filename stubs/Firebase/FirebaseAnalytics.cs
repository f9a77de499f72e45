// Stand-in for Firebase Analytics (Firebase.Analytics): every event, with its parameters, and every
// screen change is written to the log (Debug.Log).
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; private set; }

        /// <summary>A string, long or double.</summary>
        public object Value { get; private set; }

        public override string ToString()
        {
            return Name + "=" + System.Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLevelUp = "level_up";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";

        public const string ParameterCharacter = "character";
        public const string ParameterItemName = "item_name";
        public const string ParameterLevel = "level";
        public const string ParameterPrice = "price";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        public static void LogEvent(string name)
        {
            Write(name, null);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Write(name, parameters);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Write(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Write(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Write(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Write(name, new[] { new Parameter(parameterName, parameterValue) });
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            UnityEngine.Debug.Log("[Firebase] screen: " + screenName + " (" + screenClass + ")");
        }

        private static void Write(string name, Parameter[] parameters)
        {
            string list = parameters == null || parameters.Length == 0
                ? ""
                : " {" + string.Join(", ", parameters.Where(p => p != null).Select(p => p.ToString())) + "}";
            UnityEngine.Debug.Log("[Firebase] event: " + name + list);
        }
    }
}
