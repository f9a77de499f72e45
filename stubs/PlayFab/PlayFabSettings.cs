// Stand-in for the PlayFab SDK's PlayFab.PlayFabSettings: the title id and the device id the
// device logins send.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        /// <summary>The title the client talks to; the stand-in server serves one title whatever it is.</summary>
        public static string TitleId { get; set; } = "STANDIN";

        /// <summary>The engine's device id, which the stand-in server keys accounts by.</summary>
        public static string DeviceUniqueIdentifier
        {
            get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
