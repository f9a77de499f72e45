// Stand-in internals (not a PlayFab API): the in-process stand-in for the game's PlayFab title. Its
// state is one JSON file under the engine's persistentDataPath, loaded on first use and written
// after each change, so a second start finds the same accounts. Its title data, catalog and
// settings are the JSON files beside it (copied to the output's PlayFab folder).
using System;
using System.IO;
using Newtonsoft.Json;

namespace Stubs.PlayFab
{
    public static class PlayFabServer
    {
        /// <summary>Name of the state file under Application.persistentDataPath.</summary>
        public const string DataFileName = "playfab-server.json";

        private static ServerState _state;
        private static string _statePath;
        private static Title _title;

        /// <summary>Country code new accounts get as their location (and existing ones when they log in without one).</summary>
        public static string Country = "US";

        /// <summary>Added to the clock the server reads, to move its time forward in tests.</summary>
        public static TimeSpan TimeShift = TimeSpan.Zero;

        /// <summary>
        /// Decides whether a store receipt (its JSON and signature) was paid. Null, the default,
        /// refuses every receipt: purchases from the billing stand-in are never paid.
        /// </summary>
        public static Func<string, string, bool> ReceiptValidator;

        /// <summary>Where the server writes what it logs (player events, refused calls); standard error by default.</summary>
        public static TextWriter Log = Console.Error;

        /// <summary>Folder holding TitleData.json, Catalog.json and TitleSettings.json.</summary>
        public static string TitleFolder = Path.Combine(AppContext.BaseDirectory, "PlayFab");

        /// <summary>The server's clock (UTC).</summary>
        public static DateTime Now
        {
            get { return DateTime.UtcNow + TimeShift; }
        }

        /// <summary>
        /// A state file shared by several data folders (several devices playing on one server), or
        /// null for the data folder's own DataFileName.
        /// </summary>
        public static string SharedStateFile;

        public static string DataFilePath
        {
            get { return SharedStateFile ?? Path.Combine(UnityEngine.Application.persistentDataPath, DataFileName); }
        }

        /// <summary>
        /// Everything the server keeps, loaded from the state file on first use. When the data
        /// folder changes (another install), the session ends and that folder's state is read.
        /// </summary>
        public static ServerState State
        {
            get
            {
                if (_state != null && _statePath != DataFilePath)
                {
                    EndSession();
                }
                if (_state == null)
                {
                    _statePath = DataFilePath;
                    _state = LoadState(_statePath);
                }
                return _state;
            }
        }

        /// <summary>The title's data, catalog and settings, read from TitleFolder on first use.</summary>
        public static Title Title
        {
            get { return _title ?? (_title = Title.Load(TitleFolder)); }
        }

        /// <summary>PlayFabId of the account the client is logged in to, or null.</summary>
        public static string SessionPlayFabId { get; internal set; }

        public static string SessionTicket { get; internal set; }

        /// <summary>
        /// Ends the client's session and drops what is in memory, as when the app stops; the next
        /// call reads the state file again (a second start is a returning player).
        /// </summary>
        public static void EndSession()
        {
            SessionPlayFabId = null;
            SessionTicket = null;
            _state = null;
            _title = null;
        }

        /// <summary>Forgets every account and the session, deletes the state file and puts the settings back.</summary>
        public static void Reset()
        {
            string path = _statePath ?? DataFilePath;
            EndSession();
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            if (path != DataFilePath && File.Exists(DataFilePath))
            {
                File.Delete(DataFilePath);
            }
            _statePath = null;
            Country = "US";
            TimeShift = TimeSpan.Zero;
            ReceiptValidator = null;
            ClientService.Events.Clear();
        }

        /// <summary>Writes the state file.</summary>
        public static void Save()
        {
            if (_state == null)
            {
                return;
            }
            string directory = Path.GetDirectoryName(_statePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string temp = _statePath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_state, Formatting.Indented, PlainJson.Settings));
            File.Copy(temp, _statePath, true);
            File.Delete(temp);
        }

        /// <summary>Puts back a state written earlier with PlainJson.Serialize (a failed cloud function's changes are undone).</summary>
        public static void RestoreState(string snapshot)
        {
            _state = (ServerState) PlainJson.Deserialize(snapshot, typeof(ServerState));
        }

        /// <summary>One line to the server's log.</summary>
        public static void WriteLog(string message)
        {
            if (Log != null)
            {
                Log.WriteLine("[PlayFab stand-in] " + message);
            }
        }

        private static ServerState LoadState(string path)
        {
            if (!File.Exists(path))
            {
                return new ServerState();
            }
            try
            {
                return (ServerState) PlainJson.Deserialize(File.ReadAllText(path), typeof(ServerState)) ?? new ServerState();
            }
            catch (Exception e)
            {
                WriteLog("Cannot read " + path + ", starting empty: " + e.Message);
                return new ServerState();
            }
        }
    }
}
