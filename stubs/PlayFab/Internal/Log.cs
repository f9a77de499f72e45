// Stand-in for the PlayFab SDK's PlayFab.Internal.Log: the SDK's own log lines, through the
// engine's log.
namespace PlayFab.Internal
{
    public static class Log
    {
        public static void Debug(string text)
        {
            UnityEngine.Debug.Log(text);
        }

        public static void Info(string text)
        {
            UnityEngine.Debug.Log(text);
        }

        public static void Warning(string text)
        {
            UnityEngine.Debug.LogWarning(text);
        }

        public static void Error(string text)
        {
            UnityEngine.Debug.LogError(text);
        }
    }
}
