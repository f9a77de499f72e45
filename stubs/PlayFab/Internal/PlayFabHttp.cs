// Stand-in for the PlayFab SDK's PlayFab.Internal.PlayFabHttp: the plain GET and PUT of entity file
// contents, served by the stand-in server's file store on the next frame.
using System;
using Stubs.PlayFab;

namespace PlayFab.Internal
{
    public static class PlayFabHttp
    {
        /// <summary>Downloads a file by its DownloadUrl; an unknown address fails with "404 Not Found".</summary>
        public static void SimpleGetCall(string fullUrl, Action<byte[]> successCallback, Action<string> errorCallback)
        {
            FileStore.Get(fullUrl, successCallback, errorCallback);
        }

        /// <summary>Uploads a file's contents to an UploadUrl from InitiateFileUploads.</summary>
        public static void SimplePutCall(string fullUrl, byte[] payload, Action successCallback, Action<string> errorCallback)
        {
            FileStore.Put(fullUrl, payload, successCallback, errorCallback);
        }
    }
}
