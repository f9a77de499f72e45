// Stand-in for the PlayFab SDK's PlayFab.ClientModels: the requests and results of the client API
// calls the game makes, with public fields as in the SDK (JsonUtility reads some of them). The
// login's entity key is the entity API's EntityKey, so files that import both model namespaces
// see one EntityKey.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum CloudScriptRevisionOption
    {
        Live,
        Latest,
        Specific
    }

    public enum UserDataPermission
    {
        Private,
        Public
    }

    #region Login and combined info

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public bool? CreateAccount;
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
        /// <summary>When true the result carries the player's title entity token.</summary>
        public bool? LoginTitlePlayerAccountEntity;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public EntityTokenResponse EntityToken;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class EntityTokenResponse
    {
        public PlayFab.EntityModels.EntityKey Entity;
        public string EntityToken;
        public DateTime? TokenExpiration;
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public List<string> UserDataKeys;
        public bool GetUserReadOnlyData;
        public List<string> UserReadOnlyDataKeys;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
        public bool GetPlayerStatistics;
        public List<string> PlayerStatisticNames;
        public bool GetPlayerProfile;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> UserVirtualCurrencyRechargeTimes;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public uint UserReadOnlyDataVersion;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
        public PlayerProfileModel PlayerProfile;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    #endregion

    #region Inventory, catalog and currencies

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public DateTime? PurchaseDate;
        public DateTime? Expiration;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public string Annotation;
        public string CatalogVersion;
        public string BundleParent;
        public string DisplayName;
        public string UnitCurrency;
        public uint UnitPrice;
        public List<string> BundleContents;
        public Dictionary<string, string> CustomData;
    }

    public class VirtualCurrencyRechargeTime
    {
        /// <summary>Seconds until the next unit of the currency is added.</summary>
        public int SecondsToRecharge;
        public DateTime RechargeTime;
        /// <summary>The balance up to which the currency recharges.</summary>
        public int RechargeMax;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
        public uint? UsagePeriod;
        public string UsagePeriodGroup;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public List<string> BundledResultTables;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> RealCurrencyPrices;
        public List<string> Tags;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemBundleInfo Bundle;
        public bool IsStackable;
        public bool IsTradable;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
        public string CatalogVersion;
    }

    public class PurchaseItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson;
        public string Signature;
        public string CurrencyCode;
        public uint? PurchasePrice;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    #endregion

    #region Title data, user data and segments

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        /// <summary>Whose data; null means the logged-in player.</summary>
        public string PlayFabId;
        /// <summary>The keys wanted; null means every key.</summary>
        public List<string> Keys;
        public uint? IfChangedFromDataVersion;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class GetPlayerSegmentsRequest : PlayFabRequestCommon
    {
    }

    public class GetSegmentResult
    {
        public string Id;
        public string Name;
    }

    public class GetPlayerSegmentsResult : PlayFabResultCommon
    {
        public List<GetSegmentResult> Segments;
    }

    #endregion

    #region Profile

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowCreated;
        public bool ShowDisplayName;
        public bool ShowLastLogin;
        public bool ShowLocations;
        public bool ShowStatistics;
        public bool ShowTags;
        public bool ShowTotalValueToDateInUsd;
    }

    public class LocationModel
    {
        public string City;
        public ContinentCode? ContinentCode;
        public CountryCode? CountryCode;
        public double? Latitude;
        public double? Longitude;
    }

    public class TagModel
    {
        public string TagValue;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
        public int Version;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string TitleId;
        public string PublisherId;
        public string DisplayName;
        public string AvatarUrl;
        public DateTime? Created;
        public DateTime? LastLogin;
        public List<LocationModel> Locations;
        public List<TagModel> Tags;
        public List<StatisticModel> Statistics;
        /// <summary>Real money the player has spent, in US cents.</summary>
        public uint? TotalValueToDateInUSD;
    }

    public class GetPlayerProfileRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerProfileResult : PlayFabResultCommon
    {
        public PlayerProfileModel PlayerProfile;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    #endregion

    #region Statistics and leaderboards

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
        public uint? Version;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
        /// <summary>The statistics wanted; null means all of the player's.</summary>
        public List<string> StatisticNames;
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult : PlayFabResultCommon
    {
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        /// <summary>Rank from 0.</summary>
        public int Position;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public int? Version;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
        public DateTime? NextReset;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        /// <summary>Whose neighbourhood; null means the logged-in player.</summary>
        public string PlayFabId;
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
        public int? Version;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
        public DateTime? NextReset;
    }

    #endregion

    #region Cloud script

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
        public bool? GeneratePlayStreamEvent;
    }

    public class LogStatement
    {
        /// <summary>"Debug", "Info" or "Error".</summary>
        public string Level;
        public string Message;
        public object Data;
    }

    public class ScriptExecutionError
    {
        /// <summary>"JavascriptException" when the function failed, "CloudScriptNotFound" when it does not exist.</summary>
        public string Error;
        public string Message;
        public string StackTrace;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public int Revision;
        /// <summary>What the function returned, as plain JSON values (JsonObject, JsonArray, long, ...).</summary>
        public object FunctionResult;
        public bool? FunctionResultTooLarge;
        public List<LogStatement> Logs;
        public bool? LogsTooLarge;
        public double ExecutionTimeSeconds;
        public ScriptExecutionError Error;
    }

    #endregion

    #region Events, links and notifications

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
        public DateTime? Timestamp;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
        public string EventId;
    }

    public class LinkFacebookAccountRequest : PlayFabRequestCommon
    {
        public string AccessToken;
        public bool? ForceLink;
    }

    public class LinkFacebookAccountResult : PlayFabResultCommon
    {
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string DeviceToken;
        public bool? SendPushNotificationConfirmation;
        public string ConfirmationMessage;
    }

    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon
    {
    }

    #endregion
}
