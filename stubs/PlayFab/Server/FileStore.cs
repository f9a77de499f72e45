// Stand-in internals (not a PlayFab API): where entity files live. A finalized file's contents are
// kept in the server state under a storage key; its DownloadUrl and the UploadUrl of a pending
// upload are addresses of this store, read and written by PlayFabHttp's GET and PUT.
using System;
using System.Security.Cryptography;
using PlayFab.EntityModels;
using Stubs.Engine;

namespace Stubs.PlayFab
{
    public static class FileStore
    {
        public const string BaseUrl = "https://files.playfab.standin/";
        private const string DownloadPrefix = BaseUrl + "download/";
        private const string UploadPrefix = BaseUrl + "upload/";

        public static string DownloadUrl(string storageKey)
        {
            return DownloadPrefix + storageKey;
        }

        public static string UploadUrl(string token)
        {
            return UploadPrefix + token;
        }

        /// <summary>Where the contents PUT to an upload token wait for FinalizeFileUploads.</summary>
        public static string UploadKey(string token)
        {
            return "upload-" + token;
        }

        public static byte[] Read(string storageKey)
        {
            string base64;
            return storageKey != null && PlayFabServer.State.FileContents.TryGetValue(storageKey, out base64)
                ? Convert.FromBase64String(base64)
                : null;
        }

        public static void Write(string storageKey, byte[] contents)
        {
            PlayFabServer.State.FileContents[storageKey] = Convert.ToBase64String(contents);
        }

        public static string Checksum(byte[] contents)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(contents)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public static void Get(string url, Action<byte[]> success, Action<string> error)
        {
            bool reachable = Network.Reachable;
            FrameQueue.Post(() =>
            {
                if (!reachable)
                {
                    Transport.Deliver(error, "Could not reach the server");
                    return;
                }
                byte[] contents = url != null && url.StartsWith(DownloadPrefix, StringComparison.Ordinal)
                    ? Read(url.Substring(DownloadPrefix.Length))
                    : null;
                if (contents == null)
                {
                    Transport.Deliver(error, "404 Not Found");
                    return;
                }
                Transport.Deliver(success, contents);
            });
        }

        public static void Put(string url, byte[] payload, Action success, Action<string> error)
        {
            bool reachable = Network.Reachable;
            byte[] sent = payload != null ? (byte[]) payload.Clone() : new byte[0];
            FrameQueue.Post(() =>
            {
                if (!reachable)
                {
                    Transport.Deliver(error, "Could not reach the server");
                    return;
                }
                string token = url != null && url.StartsWith(UploadPrefix, StringComparison.Ordinal) ? url.Substring(UploadPrefix.Length) : null;
                if (token == null || !IsPending(token))
                {
                    Transport.Deliver(error, "403 Forbidden");
                    return;
                }
                Write(UploadKey(token), sent);
                PlayFabServer.Save();
                if (success != null)
                {
                    Transport.Deliver<object>(_ => success(), null);
                }
            });
        }

        private static bool IsPending(string token)
        {
            foreach (EntityRecord entity in PlayFabServer.State.Entities.Values)
            {
                if (entity.PendingUploads.ContainsValue(token))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
