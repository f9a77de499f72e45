// Stand-in for UnityEngine.Application and its enums: paths (persistentDataPath from the
// UNITY_PERSISTENT_DATA_PATH environment variable, read on each access), version and platform
// (settings in Stubs.Engine.EngineSettings), network reachability (Stubs.Engine.Network), the log
// event, Quit (ends the frame loop) and OpenURL (logged).
using System;
using System.IO;
using Stubs.Engine;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event Action quitting;

        public static event Action<bool> focusChanged;

        public static event Func<bool> wantsToQuit;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static bool RaiseWantsToQuit()
        {
            if (wantsToQuit == null)
            {
                return true;
            }
            foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
            {
                if (!handler())
                {
                    return false;
                }
            }
            return true;
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }

        internal static void RaiseFocusChanged(bool focus)
        {
            focusChanged?.Invoke(focus);
        }

        /// <summary>Drops every handler (a fresh engine state).</summary>
        internal static void ClearEvents()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            quitting = null;
            focusChanged = null;
            wantsToQuit = null;
        }

        public static string persistentDataPath
        {
            get { return EngineSettings.PersistentDataPath; }
        }

        public static string temporaryCachePath
        {
            get
            {
                var path = Path.Combine(persistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return EngineSettings.DataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineSettings.DataPath, "StreamingAssets"); }
        }

        public static string version
        {
            get { return EngineSettings.Version; }
        }

        public static string identifier
        {
            get { return EngineSettings.Identifier; }
        }

        [Obsolete("use identifier")]
        public static string bundleIdentifier
        {
            get { return EngineSettings.Identifier; }
        }

        public static string productName
        {
            get { return EngineSettings.ProductName; }
        }

        public static string companyName
        {
            get { return EngineSettings.CompanyName; }
        }

        public static string unityVersion
        {
            get { return "2019.4.0f1"; }
        }

        public static string installerName
        {
            get { return "com.android.vending"; }
        }

        public static ApplicationInstallMode installMode
        {
            get { return ApplicationInstallMode.Store; }
        }

        public static string cloudProjectId
        {
            get { return ""; }
        }

        public static RuntimePlatform platform
        {
            get { return EngineSettings.Platform; }
        }

        public static bool isMobilePlatform
        {
            get { return EngineSettings.Platform == RuntimePlatform.Android || EngineSettings.Platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool isConsolePlatform
        {
            get { return false; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isFocused
        {
            get { return !Engine.Paused; }
        }

        public static bool isBatchMode
        {
            get { return true; }
        }

        public static bool genuine
        {
            get { return true; }
        }

        public static bool genuineCheckAvailable
        {
            get { return true; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return EngineSettings.SystemLanguage; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Network.Reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static void Quit()
        {
            Engine.Quit();
        }

        public static void Quit(int exitCode)
        {
            Engine.Quit();
        }

        public static void OpenURL(string url)
        {
            EngineSettings.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Answers on the next frame with an advertising id made from the device id, tracking
        /// on and no error; returns true as the request is supported.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            FrameQueue.Post(() => delegateMethod?.Invoke("aaid-" + SystemInfo.deviceUniqueIdentifier, true, ""));
            return true;
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return false;
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ApplicationInstallMode
    {
        Unknown = 0,
        Store = 1,
        DeveloperBuild = 2,
        Adhoc = 3,
        Enterprise = 4,
        Editor = 5
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
        Hungarian = 18
    }
}
