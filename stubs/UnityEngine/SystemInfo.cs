// Stand-in for UnityEngine.SystemInfo and DeviceType: a fixed, plain phone description; the device's
// unique identifier is made once per data folder and kept in a file there, so it is stable across starts.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private const string IdFile = "device-id.txt";
        public const string unsupportedIdentifier = "n/a";

        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, IdFile);
                lock (typeof(SystemInfo))
                {
                    if (File.Exists(path))
                    {
                        var id = File.ReadAllText(path).Trim();
                        if (id.Length > 0)
                        {
                            return id;
                        }
                    }
                    var made = Guid.NewGuid().ToString("N");
                    File.WriteAllText(path, made);
                    return made;
                }
            }
        }

        public static string deviceModel => "Headless Phone";
        public static string deviceName => "headless";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 10 / API-29";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;
        public static int systemMemorySize => 4096;
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static string processorType => "ARM64";
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Headless";
        public static string graphicsDeviceVendor => "Headless";
        public static string graphicsDeviceVersion => "None";
        public static int graphicsShaderLevel => 50;
        public static bool supportsVibration => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
        public static int maxTextureSize => 4096;
        public static float batteryLevel => 1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Full;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public enum OperatingSystemFamily
    {
        Other = 0,
        MacOSX = 1,
        Windows = 2,
        Linux = 3
    }

    public enum BatteryStatus
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        NotCharging = 3,
        Full = 4
    }
}
