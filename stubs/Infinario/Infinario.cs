// Stand-in for the Infinario analytics SDK (Infinario.Infinario): what is called is written to the log.
using System.Collections.Generic;
using System.Linq;

namespace Infinario
{
    public class Infinario
    {
        private static Infinario _instance;
        private string _projectToken;
        private string _customerId;

        private Infinario()
        {
        }

        public static Infinario GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Infinario();
            }
            return _instance;
        }

        /// <summary>Drops the shared instance (a fresh start).</summary>
        internal static void ResetInstance()
        {
            _instance = null;
        }

        public void Initialize(string projectToken, string appVersion = null)
        {
            _projectToken = projectToken;
            UnityEngine.Debug.Log("[Infinario] initialized for project '" + _projectToken + "', app version " + appVersion);
        }

        public void Identify(string customerId, Dictionary<string, object> properties = null)
        {
            _customerId = customerId;
            UnityEngine.Debug.Log("[Infinario] identify " + customerId + Describe(properties));
        }

        public void Track(string type, Dictionary<string, object> properties = null)
        {
            UnityEngine.Debug.Log("[Infinario] track " + type + " for " + (_customerId ?? "(anonymous)") + Describe(properties));
        }

        public void TrackSessionStart(Dictionary<string, object> properties = null)
        {
            Track("session_start", properties);
        }

        public void SessionStatus(bool paused)
        {
            UnityEngine.Debug.Log("[Infinario] session " + (paused ? "paused" : "resumed"));
        }

        private static string Describe(Dictionary<string, object> properties)
        {
            if (properties == null || properties.Count == 0)
            {
                return "";
            }
            return " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
