using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Base for one save file at SaveDataDirectory/uniqueSaveID.dat. Subclasses turn their state
    /// into a string and back through SaveData and ParseData. The file is encrypted only when kluc
    /// is non-empty.
    /// </summary>
    public abstract class ADataStorage : ISavableObject
    {
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        private readonly Crypt<AesManaged> _crypt;
        private readonly string _filePath;
        private readonly bool _locked;

        /// <summary>
        /// Provides the path for the save file.
        /// </summary>
        /// <param name="kluc"><c>null</c> or empty if no password is to be used.</param>
        protected ADataStorage(string uniqueSaveID, string kluc)
        {
            UniqueSaveID = uniqueSaveID;

            _filePath = GetFilePath(uniqueSaveID);
            _locked = !string.IsNullOrEmpty(kluc);

            if (_locked)
            {
                // The password interleaves the device identifier with kluc, so the key depends on
                // the device that wrote the file.
                string password = AddStrings(SystemInfo.deviceUniqueIdentifier, kluc);
                _crypt = new Crypt<AesManaged>(password, _salt);
            }
        }

        protected bool SaveFileExists { get; private set; }
        protected bool FileDecrypted { get; private set; }
        protected readonly string UniqueSaveID;

        /// <summary>
        /// Returns false only when an encrypted file fails to decrypt. A missing file or a failed
        /// parse still returns true once defaults are written.
        /// </summary>
        public bool Load(bool overrideExisting = true)
        {
            var result = false;

            if (File.Exists(_filePath))
            {
                SaveFileExists = true;

                using (var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
                {
                    using (var sr = new StreamReader(stream))
                    {
                        var data = sr.ReadToEnd();
                        
                        if (_locked)
                        {
                            // Attemps to decrypt the data.
                            FileDecrypted = _crypt.Decrypt(data, out data);

                            if (!FileDecrypted)
                            {
                                Debug.LogErrorFormat("[{0}] Unable to Decrypt file {1}", GetType().Name, UniqueSaveID);
                                // Strips the four-character ".dat" extension, so ".../slot1.dat"
                                // gives ".../slot1.bkp".
                                var path = _filePath.Substring(0, _filePath.Length - 4);
                                var pathBackup = path + ".bkp";

                                // Only the first undecryptable file is kept. File.Copy without
                                // overwrite would throw if the backup already exists.
                                if (!File.Exists(pathBackup))
                                {
                                    Debug.LogWarningFormat("[{0}] Making backup file and resetting data ({1})", GetType().Name, UniqueSaveID);
                                    File.Copy(_filePath, pathBackup);
                                }

                                WriteDefaults();
                                return false;
                            }
                        }

                        result = ParseData(data, overrideExisting);
                    }
                }
            }
            else
            {
                SaveFileExists = false;
            }

            // A missing file and a false ParseData both fall back to defaults.
            if (!result)
            {
                WriteDefaults();
            }

            return true;
        }

        /// <summary>
        /// Preload value from the file.
        /// </summary>
        public string PreloadStringValue(string propertyName)
        {
            if (File.Exists(_filePath))
            {
                using (var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read))
                {
                    using (var sr = new StreamReader(stream))
                    {
                        var data = sr.ReadToEnd();
                        if (_locked)
                        {
                            // Attemps to decrypt the data.
                            FileDecrypted = _crypt.Decrypt(data, out data);

                            if (!FileDecrypted)
                            {
                                Debug.LogErrorFormat("[ADataStorage] Unable to Decrypt file {0}", UniqueSaveID);
                                return null;
                            }
                        }

                        var result = PreloadStringValue(data, propertyName);
                        return result;
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent, so this also works before any save.
        /// </summary>
        public void DeleteData()
        {
            File.Delete(_filePath);
            SaveFileExists = false;
            WriteDefaults();
        }

        public abstract bool Save();

        public abstract void WriteDefaults();

        /// <summary>
        /// FileMode.Create truncates, so each call replaces the whole file. When locked, encryption
        /// runs before writing.
        /// </summary>
        protected void SaveData(string data)
        {
            if (_locked)
            {
                data = _crypt.Encrypt(data);
            }

            using (var stream = new FileStream(_filePath, FileMode.Create, FileAccess.Write))
            {
                using (var sw = new StreamWriter(stream))
                {
                    sw.Write(data);
                    sw.Flush();
                    stream.Flush();
                }
            }
        }

        protected abstract bool ParseData(string data, bool overrideExisting = true);

        protected virtual string PreloadStringValue(string data, string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Deletes by id without constructing a storage, since constructing one can load the file.
        /// </summary>
        public static void DeleteSaveFile(string uniqueSaveID)
        {
            var path = GetFilePath(uniqueSaveID);
            File.Delete(path);
        }

        private static string GetFilePath(string uniqueSaveID)
        {
            return string.Format("{0}/{1}.dat", StandardPaths.SaveDataDirectory, uniqueSaveID);
        }

        /// <summary>
        /// Interleaves the characters, then appends the rest of the longer string: "abc" and "12"
        /// give "a1b2c".
        /// </summary>
        private static string AddStrings(string s1, string s2)
        {
            var stringBuilder = new StringBuilder();

            var length = Mathf.Max(s1.Length, s2.Length);

            for (var i = 0; i < length; i++)
            {
                if (i < s1.Length)
                {
                    stringBuilder.Append(s1[i]);
                }

                if (i < s2.Length)
                {
                    stringBuilder.Append(s2[i]);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
