// Stand-in internals (not a PlayFab API): everything the stand-in server keeps between starts -
// accounts, their inventories, currencies, data and statistics, entities (players and groups) with
// their objects and files - written as one JSON file.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.EntityModels;

namespace Stubs.PlayFab
{
    public class ServerState
    {
        /// <summary>Accounts by PlayFabId.</summary>
        public Dictionary<string, PlayerRecord> Players = new Dictionary<string, PlayerRecord>();

        /// <summary>Android device id to the PlayFabId of the account it logs in to.</summary>
        public Dictionary<string, string> DeviceLogins = new Dictionary<string, string>();

        /// <summary>Current version and next reset of each statistic that resets.</summary>
        public Dictionary<string, StatisticVersionRecord> StatisticVersions = new Dictionary<string, StatisticVersionRecord>();

        /// <summary>Entities (title players and groups) by EntityRecord.KeyOf.</summary>
        public Dictionary<string, EntityRecord> Entities = new Dictionary<string, EntityRecord>();

        /// <summary>Groups by group id.</summary>
        public Dictionary<string, GroupRecord> Groups = new Dictionary<string, GroupRecord>();

        /// <summary>Contents of uploaded files by their storage key (see FileStore).</summary>
        public Dictionary<string, string> FileContents = new Dictionary<string, string>();
    }

    public class PlayerRecord
    {
        public string PlayFabId;
        /// <summary>Id of the player's title_player_account entity.</summary>
        public string EntityId;
        public string DeviceId;
        public string CustomId;
        /// <summary>The Facebook login linked to the account, or null.</summary>
        public string FacebookId;
        public string PushToken;
        public string DisplayName;
        /// <summary>Two-letter country code of the player's location.</summary>
        public string Country;
        public DateTime Created;
        public DateTime LastLogin;
        /// <summary>Real money spent, in US cents.</summary>
        public uint TotalValueToDateInUSD;
        public List<string> Tags = new List<string>();

        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> Currencies = new Dictionary<string, int>();
        /// <summary>For recharging currencies, when the running recharge period started.</summary>
        public Dictionary<string, DateTime> RechargeStarted = new Dictionary<string, DateTime>();

        public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        public uint DataVersion;
        public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
        public uint ReadOnlyDataVersion;
        public Dictionary<string, UserDataRecord> PublisherData = new Dictionary<string, UserDataRecord>();
        public uint PublisherDataVersion;

        public Dictionary<string, PlayerStatisticRecord> Statistics = new Dictionary<string, PlayerStatisticRecord>();

        /// <summary>Values only the server's functions see (the title's internal data), by key.</summary>
        public Dictionary<string, string> InternalData = new Dictionary<string, string>();
    }

    public class PlayerStatisticRecord
    {
        public int Value;
        public uint Version;
        public DateTime Updated;
    }

    public class StatisticVersionRecord
    {
        public uint Version;
        /// <summary>When the statistic next resets, or null when it never does.</summary>
        public DateTime? NextReset;
    }

    /// <summary>One entity's profile: its objects, files and policy.</summary>
    public class EntityRecord
    {
        public string Id;
        public EntityTypes Type;
        public int ProfileVersion;
        /// <summary>Objects as plain JSON values.</summary>
        public Dictionary<string, object> Objects = new Dictionary<string, object>();
        public Dictionary<string, FileRecord> Files = new Dictionary<string, FileRecord>();
        /// <summary>Uploads begun with InitiateFileUploads and not yet finalized or aborted, by file name.</summary>
        public Dictionary<string, string> PendingUploads = new Dictionary<string, string>();
        public List<EntityPermissionStatement> Permissions = new List<EntityPermissionStatement>();

        public static string KeyOf(EntityTypes type, string id)
        {
            return type + "/" + id;
        }
    }

    public class FileRecord
    {
        public string FileName;
        /// <summary>Storage key of the finalized contents.</summary>
        public string StorageKey;
        public string Checksum;
        public int Size;
        public DateTime LastModified;
    }

    public class GroupRecord
    {
        public string Id;
        public string Name;
        public DateTime Created;
        /// <summary>Role id ("admins", "members") to the title player entity ids holding it.</summary>
        public Dictionary<string, List<string>> Roles = new Dictionary<string, List<string>>();
        /// <summary>Title player entity ids that applied, with when the application expires.</summary>
        public Dictionary<string, DateTime> Applications = new Dictionary<string, DateTime>();
        /// <summary>Title player entity ids invited, with when the invitation expires.</summary>
        public Dictionary<string, DateTime> Invitations = new Dictionary<string, DateTime>();
    }
}
