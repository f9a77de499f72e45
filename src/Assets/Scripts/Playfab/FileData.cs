/*
 * One file of a clan group (the chat) as the game holds it: its text and the server's metadata of
 * the version that text was read from, which tells whether the server has a newer one.
 */
using System;
using PlayFab.EntityModels;

namespace Assets.Scripts.Playfab
{
    [Serializable]
    public class FileData
    {
        public string Data;
        public GetFileMetadata MetaData;

        /// <summary>
        /// A file written here, not yet uploaded.
        /// </summary>
        public FileData(string rawData)
        {
            Data = rawData;
        }

        /// <summary>
        /// A file on the server whose text is still to be downloaded.
        /// </summary>
        public FileData(GetFileMetadata metaData)
        {
            MetaData = metaData;
        }

        public void SetData(string rawData)
        {
            Data = rawData;
        }
    }
}
