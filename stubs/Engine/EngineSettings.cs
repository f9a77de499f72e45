// Stand-in engine internals (not an engine API): the settings a real build would fix (version,
// platform, screen size, language) and the folders the engine reads: the persistent data folder
// (environment variable UNITY_PERSISTENT_DATA_PATH, read on each access) and the Resources folder
// (UNITY_RESOURCES_PATH, else src/Assets/Resources found above the program's folder).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Stubs.Engine
{
    public static class EngineSettings
    {
        public const string PersistentDataEnv = "UNITY_PERSISTENT_DATA_PATH";
        public const string ResourcesEnv = "UNITY_RESOURCES_PATH";

        /// <summary>Application.version.</summary>
        public static string Version = "1.0.0";

        public static string Identifier = "com.example.soccercards";
        public static string ProductName = "SoccerCards";
        public static string CompanyName = "Studio";
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static bool IsDebugBuild;
        public static int ScreenWidth = 1080;
        public static int ScreenHeight = 1920;
        public static float ScreenDpi = 420f;

        /// <summary>Every URL Application.OpenURL was asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        private static string _resourcesPath;

        /// <summary>Back to the defaults above (a fresh engine).</summary>
        internal static void Reset()
        {
            Version = "1.0.0";
            Identifier = "com.example.soccercards";
            ProductName = "SoccerCards";
            CompanyName = "Studio";
            Platform = RuntimePlatform.Android;
            SystemLanguage = SystemLanguage.English;
            IsDebugBuild = false;
            ScreenWidth = 1080;
            ScreenHeight = 1920;
            ScreenDpi = 420f;
            OpenedUrls.Clear();
        }

        /// <summary>The data folder: the environment variable when set, else a folder under the temp dir.
        /// Created when absent.</summary>
        public static string PersistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(PersistentDataEnv);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "headless-engine", "persistent");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string DataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>The Resources folder, or null when none is found. Setting it overrides the lookup.</summary>
        public static string ResourcesPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable(ResourcesEnv);
                if (!string.IsNullOrEmpty(env))
                {
                    return Path.GetFullPath(env);
                }
                if (_resourcesPath == null)
                {
                    _resourcesPath = FindResources();
                }
                return _resourcesPath;
            }
            set { _resourcesPath = value; }
        }

        private static string FindResources()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets", "Resources")))
                {
                    return Path.Combine(dir.FullName, "src", "Assets", "Resources");
                }
                dir = dir.Parent;
            }
            return null;
        }
    }
}
