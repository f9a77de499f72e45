using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Password-based symmetric encryption of UTF-8 strings. The stored form is the Base64 of the
    /// cipher bytes.
    /// </summary>
    public class Crypt<T> where T : SymmetricAlgorithm, new()
    {
        private readonly T _cipher;
        private readonly byte[] _keyBytes;

        private readonly byte[] _vectorBytes;

        public Crypt(string password, string salt, int keySize = 128, int iterations = 2): this(password, Encoding.ASCII.GetBytes(salt), keySize, iterations)
        {
            
        }

        /// <summary>
        /// Key and IV come from one derived-byte stream. With keySize 128, bytes 0-15 form the key
        /// and 16-31 the IV. The same password and salt always give the same IV.
        /// </summary>
        public Crypt(string password, byte[] salt, int keySize = 128, int iterations = 2)
        {
            var key = new Rfc2898DeriveBytes(password, salt, iterations);
            _keyBytes = key.GetBytes(keySize / 8);
            _vectorBytes = key.GetBytes(keySize / 8);

            _cipher = new T {Mode = CipherMode.CBC};
        }

        public string Encrypt(string value)
        {
            var valueBytes = Encoding.UTF8.GetBytes(value);

            byte[] encrypted;
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, _cipher.CreateEncryptor(_keyBytes, _vectorBytes), CryptoStreamMode.Write))
                {
                    cs.Write(valueBytes, 0, valueBytes.Length);
                    cs.FlushFinalBlock();
                    encrypted = ms.ToArray();
                }
            }

            _cipher.Clear();

            var result = Convert.ToBase64String(encrypted);
            return result;
        }

        /// <summary>
        /// Non-Base64 input gives false and null. A decryption exception, such as from a wrong key,
        /// gives false and an empty string.
        /// </summary>
        public bool Decrypt(string encrypted, out string decrypted)
        {
            byte[] encryptedBytes;

            try
            {
                encryptedBytes = Convert.FromBase64String(encrypted);
            }
            catch (Exception)
            {
                decrypted = null;
                return false;
            }

            byte[] decryptedBytes;
            var decryptedByteCount = 0;

            try
            {
                using (var ms = new MemoryStream(encryptedBytes))
                {
                    using (var cs = new CryptoStream(ms, _cipher.CreateDecryptor(_keyBytes, _vectorBytes), CryptoStreamMode.Read))
                    {
                        // Plaintext is never longer than its ciphertext, so this buffer is large
                        // enough. Only the first decryptedByteCount bytes are used.
                        decryptedBytes = new byte[encryptedBytes.Length];
                        decryptedByteCount = cs.ReadAtLeast(decryptedBytes, decryptedBytes.Length, false);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Decryption Exception: {0}", e.Message);
                decrypted = string.Empty;
                return false;
            }

            _cipher.Clear();

            decrypted = Encoding.UTF8.GetString(decryptedBytes, 0, decryptedByteCount);
            return true;
        }
    }
}
