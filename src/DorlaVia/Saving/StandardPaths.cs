using System.IO;
using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Where the save files live.
    /// </summary>
    public static class StandardPaths
    {
        /// <summary>
        /// A folder under Application.persistentDataPath, made on first use.
        /// </summary>
        public static string SaveDataDirectory
        {
            get
            {
                var directory = Path.Combine(Application.persistentDataPath, "SaveData");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }
    }
}
