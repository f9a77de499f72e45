/*
 * Connects the game client to the PlayFab backend: it logs the player in with the Android device
 * ID, loads title data, read-only player data, statistics, inventory and profile, and pushes the
 * parsed values into game-wide singletons, GlobalData and Strange signals. Most writes are Cloud
 * Script calls whose successful results go to CloudScriptOkResponse, which finds a public method
 * with the same name as the cloud function on a PlayFabResultChecker component and invokes it by
 * reflection. Each loader sets a static flag and calls UpdateLoadingProgress, which fires the
 * everything-loaded and data-sync signals once all eight counted flags are true. Most failures go
 * to OnApiError, which picks a network-error window by error code. Login has to succeed first,
 * because many later requests send the PlayFab ID stored in OnLoginSuccess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using ConditionalReward = Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Mobile.PlayfabUtils;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Reward;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia.Adverts;
using DorlaVia.Notifications;
using DorlaVia.Purchasing;
using DorlaVia.Server.Login;
using DorlaVia.Timer;
using DorlaVia.Timer.Util;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Facebook.Unity;
using System.Net.NetworkInformation;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Screens.MainScreen;
using Firebase;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;

namespace DorlaVia.Server.Playfab
{
    /// <summary>
    /// Single scene-wide manager reached through Singleton&lt;PlayfabManager&gt;.Instance; it also
    /// serves as the target for linking an advertising ID, registering push tokens and performing
    /// server login through the three interfaces it implements.
    /// </summary>
    public class PlayfabManager : Singleton<PlayfabManager>, IRegisterAAIDInterface, IRegisterForPushNotifications, IServerLoginInterface
    {
        /// <summary>
        /// Callback of the one pending LinkAAID call; a second LinkAAID before the first answer
        /// replaces it, and each result handler clears it after use, so a caller is notified at
        /// most once.
        /// </summary>
        private Action<bool, string> _resultCallback;
        /// <summary>
        /// Set together with ResyncRequestPurchasingOptions by RequestResync; the options list may
        /// be null when the caller passes none.
        /// </summary>
        protected bool ResyncRequestedPurchasing;
        protected List<string> ResyncRequestPurchasingOptions;
        /// <summary>
        /// Time.realtimeSinceStartup when InPurchasingProcess last became true, so it measures
        /// unscaled time since the purchase began even while the game is paused.
        /// </summary>
        public float PurchaseInitializedAt;
        /// <summary>
        /// Backing field of InPurchasingProcess; write through the property so that
        /// PurchaseInitializedAt stays in step.
        /// </summary>
        private bool _inPurchasingProcess;

        /// <summary>
        /// Default used until app data supplies the "GSPE" key, which SetAppData converts with
        /// Convert.ToSingle and stores here.
        /// </summary>
        public float GoalShrinkPerElimination = 0.33f;

        public List<PlayfabController> modulePlayfabControllers;

        public PlayfabLogin PlayfabLogin;
        /// <summary>
        /// Both payer flags are reset and recomputed from the player's segments on every
        /// ParsePlayerSegmnets call; IsPremiumUser is mirrored into the ads manager's HasRemoveAds.
        /// </summary>
        public bool IsPremiumUser;
        public bool IsBigPayer;
        private PlayerProfile _player;
        private Leaderboards _leaderboards;
        /// <summary>
        /// Set by OnLoginSuccess when the account was just created or arrived with an empty
        /// inventory; ParseDataFromLoad then requests the first-purchase token.
        /// </summary>
        public bool NewlyCreated;
        /// <summary>
        /// UTC moment at which the extra combined-data request for a new or empty account was sent
        /// from OnLoginSuccess.
        /// </summary>
        public DateTime timeRequest;

        /// <summary>
        /// Read from the "Developer" read-only data key and copied into the ads manager; it stays
        /// false when that key is missing.
        /// </summary>
        public bool IsDeveloper;

        /// <summary>
        /// Sent as RevisionSelection in every Cloud Script request built here, so all cloud calls
        /// of a session run against the same script revision.
        /// </summary>
        public CloudScriptRevisionOption CloudScriptRevision;

        /// <summary>
        /// FIFO of reward bundles waiting to be shown; promo claims and the version-update reward
        /// each enqueue a one-item coin list, and some other component is expected to dequeue them.
        /// </summary>
        public System.Collections.Generic.Queue<System.Collections.Generic.List<CurrencyAmount>> PendingRewardsToDisplay =
            new System.Collections.Generic.Queue<System.Collections.Generic.List<CurrencyAmount>>();

        public int LastTimeAddedCrowns;


        private MatchResults _lastMatchResults;

        /// <summary>
        /// NonSerialized keeps Unity from serializing the field; it is filled from the "CrossPromo"
        /// title data by JsonUtility and then completed with the games already shown.
        /// </summary>
        [NonSerialized]
        public CrossPromoManager CrossPromo;

        /// <summary>
        /// Entity key built from the login result's entity token, converted from the client model
        /// type to the entity model type in OnLoginSuccess.
        /// </summary>
        public PlayFab.EntityModels.EntityKey EntityKey;
        /// <summary>
        /// Promo code from the "ActivePromoCode" title data; SetUserReadOnlyData compares its
        /// lower-case form with the player's "LastPromo" value, so title data must be parsed first.
        /// </summary>
        private string _actualPromoCode;


        /// <summary>
        /// Set only in OnLoginSuccess; requests that send PlayFabId (history, quests, campaign
        /// progress, cross-promo, profile) need it to be filled.
        /// </summary>
        private string _playfabId;
        /// <summary>
        /// Static and true from start-up; UpdateLoadingProgress sets it to false once every counted
        /// loader flag is true, and SetStatistics only toggles it for the duration of one Crowns
        /// reset.
        /// </summary>
        private static bool _bLoading = true;
        private string _playfabSessionTicket;
        private int _crowns;
        /// <summary>
        /// Combined-info payload from the login response, kept only when the existing account came
        /// back with a non-empty inventory.
        /// </summary>
        private GetPlayerCombinedInfoResultPayload _loadedData;
        /// <summary>
        /// Coins granted by the version check that arrived before the inventory;
        /// SetUserInventoryAndCurrencies adds them to "CN" and resets this to 0.
        /// </summary>
        private int _pendingRewardForUpdate;
        /// <summary>
        /// Fraction of counted loader flags that were true at the last UpdateLoadingProgress call,
        /// set to 1 when loading finishes.
        /// </summary>
        private static float _loadingProgress;
        /// <summary>
        /// Static loader flags: inventory, card data, read-only data, prices, profile, statistics,
        /// opponent and version check each count as one eighth of the progress computed by
        /// UpdateLoadingProgress.
        /// </summary>
        public static bool bInventoryLoaded;
        public static bool bCardDataLoaded;
        public static bool bUserRODLoaded;
        public static bool bPricesLoaded;
        public static bool bPlayerLeaderboardLoaded;
        public static bool bPlayerProfileLoaded;
        public static bool bPlayerStatisticsLoaded;
        public static bool bOpponentLoaded;
        public static bool bVersionCheckOk;
        /// <summary>
        /// One-shot flag set by PreventNextResyncOnUnpause; the next resume from pause clears it
        /// instead of reconnecting.
        /// </summary>
        private bool bPreventNextResyncOnUnpause;

        /// <summary>
        /// Request parameters shared by Login and GetPlayerCombinedData, so both receive the same
        /// title data keys, read-only keys, "MPPoints" statistic, profile, currency and inventory;
        /// the InfoRequestParam setter only appends to these key lists.
        /// </summary>
        private GetPlayerCombinedInfoRequestParams _infoRequestParam = new GetPlayerCombinedInfoRequestParams
        {
            GetTitleData = true,
            TitleDataKeys = new List<string>
            {
                "CardDefinition",
                "CardRarityStats",
                "PriceDefinition",
                "_appData",
                "ActivePromoCode",
                "DailyRewards",
                "DailyQuestsDefinition",
                "MatchStarsPresets",
                "CampaignDefinition",
                "CrossPromo",
                "BossOpponents",
                "LatestVersion",
                "SubscriptionDefsV43",
                "PiggyBank",
                "PotionsDefinition",
                "CampaignRewards",
                "ChestDefinition",
                "EquipmentDefinition"
            },
            UserDataKeys = new List<string>(),
            GetUserReadOnlyData = true,
            UserReadOnlyDataKeys = new List<string>
            {
                "Character",
                "DailyData",
                "Stats",
                "Hints",
                "PeriodData",
                "TRews",
                "TournamentDailyM",
                "TournamentLBVer",
                "PiggyBank",
                "PIG",
                "PromoRews",
                "LastPromo",
                "DailyRew",
                "CampaignProgress",
                "BossComplete",
                "NoChestTimers",
                "CoinMultiplier",
                "SubscribedSubscriptions"
            },
            GetPlayerStatistics = true,
            PlayerStatisticNames = new List<string>
            {
                "MPPoints",
				"tester"
            },
            GetPlayerProfile = true,
            GetUserVirtualCurrency = true,
            GetUserInventory = true,
        };

        /// <summary>
        /// Links the given advertising ID as a PlayFab custom ID on the logged-in account;
        /// resultCallback later receives true and null, or false and the PlayFab error message.
        /// </summary>
        public void LinkAAID(string aaid, Action<bool, string> resultCallback)
        {
            _resultCallback = resultCallback;
            LinkCustomIDRequest request = new LinkCustomIDRequest()
            {
                CustomId = aaid
            };

            PlayFabClientAPI.LinkCustomID(request, OnLinkResult, OnLinkError);
        }

        /// <summary>
        /// Reports success once and forgets the callback, so a stray later result cannot reach the
        /// caller again.
        /// </summary>
        private void OnLinkResult(LinkCustomIDResult result)
        {
            if (_resultCallback != null)
            {
                _resultCallback(true, null);
                _resultCallback = null;
            }
        }

        /// <summary>
        /// Reports failure with the PlayFab error message, then forgets the callback like
        /// OnLinkResult.
        /// </summary>
        private void OnLinkError(PlayFabError error)
        {
            if (_resultCallback != null)
            {
                _resultCallback(false, error.ErrorMessage);
                _resultCallback = null;
            }
        }

        /// <summary>
        /// Registers the device push token with PlayFab as an Android device; both result handlers
        /// are empty, so success and failure have no local effect.
        /// </summary>
        public void RegisterForPushNotifications(string tokenID)
        {
            var androidRegisterParams = new AndroidDevicePushNotificationRegistrationRequest
            {
                DeviceToken = tokenID
            };
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(androidRegisterParams, OnPfAndroidReg, OnPfFail);
        }

        void OnPfAndroidReg(AndroidDevicePushNotificationRegistrationResult result)
        {
        }

        void OnPfFail(PlayFabError error)
        {
        }

        #region Purchase Validations

        /// <summary>
        /// Validates a Unity IAP product with PlayFab's Google Play validation. The product receipt
        /// is JSON whose "Payload" is a string holding more JSON with "json" and "signature"; both
        /// are forwarded. resultCallback is invoked with true on success, or false plus the error
        /// code name or a local message, and may be null.
        /// </summary>
        public void ValidateStorePurchase(Product product, Action<Product, bool, string> resultCallback)
        {
            var recepient = PlayFabSimpleJson.DeserializeObject<JsonObject>(product.receipt);

            object messageData;
            // The payload must be present and be a string; any other shape falls to the local
            // "Payload internal error" branch without contacting PlayFab.
            if (recepient.TryGetValue("Payload", out messageData) && (messageData is string))
            {
                var androidData = PlayFabSimpleJson.DeserializeObject<JsonObject>((string) messageData);
                if (androidData.ContainsKey("signature") && androidData.ContainsKey("json"))
                {
                    ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest()
                    {
                        ReceiptJson = (string) androidData["json"],
                        Signature = (string) androidData["signature"]
                    };
                    // On success the caller is told first, then the purchase is reported through
                    // the Facebook SDK.
                    PlayFabClientAPI.ValidateGooglePlayPurchase(request, result =>
                    {
                        if (resultCallback != null)
                        {
                            resultCallback(product, true, null);
                        }

                        LogPurchase(product);
                    }, playfabError =>
                    {
                        if (resultCallback != null)
                        {
                            resultCallback(product, false, playfabError.Error.ToString());
                        }

                        OnValideteStoreApiError(playfabError);
                    });
                }
                else
                {
                    // Payload present but missing "signature" or "json": the caller gets the
                    // "Signature internal error" message and nothing is sent.
                    Debug.LogError("Not valid Validation for store purchase");
                    if (resultCallback != null)
                    {
                        resultCallback(product, false, "ValidatesStorePurchase - Signature internal error");
                    }
                }
            }
            else
            {
                Debug.LogError("Not valid Validation for store purchase");
                if (resultCallback != null)
                {
                    resultCallback(product, false, "ValidatesStorePurchase - Payload internal error");
                }
            }
        }

        /// <summary>
        /// An InvalidReceipt answer triggers a full ResyncData so local data returns to the
        /// server's state; the skip flag is cleared first so the next resume from pause reconnects
        /// as well. Every other code goes to the generic error handler.
        /// </summary>
        private void OnValideteStoreApiError(PlayFabError error)
        {
            if (error.Error == PlayFabErrorCode.InvalidReceipt)
            {
                bPreventNextResyncOnUnpause = false;
                ResyncData();
                Debug.LogError("Not valid Validation for store purchase returned");
            }
            else
            {
                OnApiError(error);
            }
        }

        /// <summary>
        /// Sends the localized price, ISO currency code and the store-specific product ID as
        /// "itemName" to the Facebook SDK purchase log.
        /// </summary>
        private void LogPurchase(Product product)
        {
            var parameters = new Dictionary<string, object>();
            parameters["itemName"] = product.definition.storeSpecificId;
            FB.LogPurchase((float) product.metadata.localizedPrice, product.metadata.isoCurrencyCode, parameters);
        }

        #endregion

        #region IAP

        /// <summary>
        /// Called from SetCatalogItems after prices arrive; the purchase listeners are attached
        /// only while the IAP manager reports itself uninitialized, and the same condition guards
        /// starting its initialization.
        /// </summary>
        public void InitializePurchasing()
        {
            var IAPManager = Singleton<global::DorlaVia.Purchasing.IAPManager>.Instance;
            if (!IAPManager.Initialized)
            {
                IAPManager.OnInitiatingPurchase.AddListener(OnInitiatePurchase);
                IAPManager.OnPurchaseResult.AddListener(OnPurchaseResult);
                IAPManager.InitializePurchasing();
            }
        }

        /// <summary>
        /// Any purchase start marks the process as running, which also timestamps
        /// PurchaseInitializedAt.
        /// </summary>
        private void OnInitiatePurchase(string productID)
        {
            InPurchasingProcess = true;
        }

        /// <summary>
        /// The running flag is cleared only once the IAP manager has no current purchase ID, so a
        /// result that arrives while another purchase is active keeps the flag set.
        /// </summary>
        private void OnPurchaseResult(Product product, bool successful, PurchaseFailureReason reason)
        {
            if (Singleton<global::DorlaVia.Purchasing.IAPManager>.Instance.CurrentPurchaseID == null)
            {
                InPurchasingProcess = false;
            }
        }

        #endregion

        #region Resync data

        /// <summary>
        /// Resync the current currency values.
        /// </summary>
        public void ResyncCurrency()
        {
            GetUserInventory();
        }


        /// <summary>
        /// Only records the request; options defaults to null and is stored as given.
        /// </summary>
        public void RequestResync(List<string> options = null)
        {
            ResyncRequestedPurchasing = true;
            ResyncRequestPurchasingOptions = options;
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// Setting true stamps PurchaseInitializedAt with unscaled real time; setting false leaves
        /// the old stamp in place.
        /// </summary>
        public bool InPurchasingProcess
        {
            get { return _inPurchasingProcess; }
            set
            {
                _inPurchasingProcess = value;
                if (_inPurchasingProcess)
                {
                    PurchaseInitializedAt = Time.realtimeSinceStartup;
                }
            }
        }

        #region Subscriptions

        /// <summary>
        /// Asks the cloud function to claim the subscription with this ID; the result is routed to
        /// the checker method named "ClaimSubscription".
        /// </summary>
        public void ClaimSubscription(string subID)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimSubscription",
                FunctionParameter = new
                {
                    subID = subID,
                },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void CancelSubscription(string productId)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "CancelSubscription",
                FunctionParameter = new { subID = productId },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Sends purchaseTime unchanged as startTime, whereas SubscribeForSubscriptions divides its
        /// value by 1000 before sending.
        /// </summary>
        public void RenewSubscription(string productId, long purchaseTime)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "RenewSubscription",
                FunctionParameter = new { subID = productId, startTime = purchaseTime },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// A purchaseTime of -1 means no start time is sent; any other value is treated as
        /// milliseconds and divided by 1000, e.g. 123456789000 becomes startTime 123456789.
        /// </summary>
        public void SubscribeForSubscriptions(string subID, long purchaseTime)
        {
            object parameter;
            if (purchaseTime != -1)
            {
                long transDate = purchaseTime / 1000;
                parameter = new { subID = subID, startTime = transDate };
            }
            else
            {
                parameter = new { subID = subID };
            }

            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "SubscribeForSubscriptions",
                FunctionParameter = parameter,
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #endregion

        #endregion

        #region Basic properties

        /// <summary>
        /// Title ID configured in the PlayFab SDK settings; Login sends it with the device-ID
        /// request.
        /// </summary>
        public string TitleID
        {
            get { return PlayFabSettings.TitleId; }
        }

        public string PlayfabId
        {
            get { return _playfabId; }
        }


        /// <summary>
        /// Name and country are stored in MultiplayerData, so changes made here are visible to the
        /// multiplayer code and the reverse.
        /// </summary>
        public string PlayerName
        {
            get => MultiplayerData.PlayerName;

            set => MultiplayerData.PlayerName = value;
        }

        /// <summary>
        /// RandomizeUserName creates names of the form "Guest" plus seven digits, so a player still
        /// holding such a name reads as not having entered one; PlayerName must be non-null for
        /// this check.
        /// </summary>
        public bool bNameEntered => !PlayerName.StartsWith("Guest");

        public string PlayerCountry
        {
            get => MultiplayerData.PlayerCountry;

            set => MultiplayerData.PlayerCountry = value;
        }


        /// <summary>
        /// Null while no opponent has been loaded into MultiplayerData.
        /// </summary>
        public string OpponentName
        {
            get { return MultiplayerData.CurrentOpponent != null ? MultiplayerData.CurrentOpponent.Name : null; }
        }

        /// <summary>
        /// Lazily created on first read, so it is never null even before any profile data has been
        /// parsed.
        /// </summary>
        public PlayerProfile Player
        {
            get { return _player ?? (_player = new PlayerProfile()); }
            private set { _player = value; }
        }

        /// <summary>
        /// Same lazy creation as Player; ResetDailyTournamentMatchesIfReady reads the daily
        /// tournament version through it.
        /// </summary>
        public Leaderboards Leaderboards
        {
            get { return _leaderboards ?? (_leaderboards = new Leaderboards()); }
            private set { _leaderboards = value; }
        }

        /// <summary>
        /// Replaced wholesale by every inventory load; Currencies is static, so all instances and
        /// static readers share the last loaded balances.
        /// </summary>
        public List<ItemInstance> Inventory { get; private set; }
        public static Dictionary<string, Int32> Currencies { get; private set; }

        /// <summary>
        /// Number of crowns the player has
        /// </summary>
        public int Crowns
        {
            // Every assignment recomputes the league through Player.SetLeague and dispatches
            // SignalOnCrownsChanged, even when the value is unchanged.
            get { return _crowns; }
            set
            {
                _crowns = value;
                Player.SetLeague(_crowns);
                SignalOnCrownsChanged.Dispatch(value);
            }
        }

        /// <summary>
        /// Filled by ParseHistoryData from the "History" read-only record; stays as before when
        /// that record is missing.
        /// </summary>
        public Historyboard board { get; private set; }

        public Questboard Qboard { get; private set; }

        public int PlayerPosition { get; internal set; }

        /// <summary>
        /// -1 until some caller stores a position.
        /// </summary>
        public int LastPlayerPosition = -1;

        public MatchResults LastMatchResults
        {
            get { return _lastMatchResults; }
            // Assigning the results dispatches SignalOnMatchResultsReceived, so listeners read the
            // new value through this property.
            set
            {
                _lastMatchResults = value;
                SignalOnMatchResultsReceived.Dispatch();
            }
        }

        public bool IsLoggedIn
        {
            get { return PlayFabClientAPI.IsClientLoggedIn(); }
        }

        /// <summary>
        /// Reflects the static _bLoading flag, so it turns false once, when UpdateLoadingProgress
        /// first sees all counted flags true.
        /// </summary>
        public bool IsLoading
        {
            get { return _bLoading; }
        }

        public float LoadingProgress
        {
            get { return _loadingProgress; }
        }

        /// <summary>
        /// Built fresh on each read; asks PlayFab for locations, display name and the lifetime
        /// spend in USD, which SetPlayerInfoLoaded reads.
        /// </summary>
        private PlayerProfileViewConstraints _profileConstraints
        {
            get
            {
                return new PlayerProfileViewConstraints()
                {
                    ShowLocations = true,
                    ShowDisplayName = true,
                    ShowTotalValueToDateInUsd = true
                };
            }
        }

        /// <summary>
        /// Reading attaches fresh profile constraints before handing out the shared parameter
        /// object.
        /// </summary>
        public GetPlayerCombinedInfoRequestParams InfoRequestParam
        {
            get
            {
                _infoRequestParam.ProfileConstraints = _profileConstraints;
                return _infoRequestParam;
            }
            // Setting merges rather than replaces: only the four key lists of value are appended,
            // and null lists are skipped. Other fields of value, such as the Get flags, are
            // ignored, and appending the same key twice leaves a duplicate in the list.
            set
            {
                if (value.UserDataKeys != null)
                {
                    _infoRequestParam.UserDataKeys.AddRange(value.UserDataKeys);
                }

                if (value.TitleDataKeys != null)
                {
                    _infoRequestParam.TitleDataKeys.AddRange(value.TitleDataKeys);
                }

                if (value.UserReadOnlyDataKeys != null)
                {
                    _infoRequestParam.UserReadOnlyDataKeys.AddRange(value.UserReadOnlyDataKeys);
                }

                if (value.PlayerStatisticNames != null)
                {
                    _infoRequestParam.PlayerStatisticNames.AddRange(value.PlayerStatisticNames);
                }
            }
        }

        #endregion

        #region Signals

        /// <summary>
        /// Dispatched by Login just before the login request is sent, on every online login
        /// attempt.
        /// </summary>
        private readonly Signal _signalGetCombinedData = new Signal();

        public Signal SignalGetCombinedData
        {
            get { return _signalGetCombinedData; }
        }

        /// <summary>
        /// Receives the raw read-only data dictionary before SetUserReadOnlyData parses any key, so
        /// listeners can read records this class does not handle.
        /// </summary>
        private readonly Signal<Dictionary<string, UserDataRecord>> _signalParseData =
            new Signal<Dictionary<string, UserDataRecord>>();

        public Signal<Dictionary<string, UserDataRecord>> SignalParseData
        {
            get { return _signalParseData; }
        }

        /// <summary>
        /// Receives the raw title data dictionary at the start of SetTitleData, before any key is
        /// parsed.
        /// </summary>
        private readonly Signal<Dictionary<string, string>> _signalParseTitleData =
            new Signal<Dictionary<string, string>>();

        public Signal<Dictionary<string, string>> SignalParseTitleData
        {
            get { return _signalParseTitleData; }
        }

        /// <summary>
        /// Dispatched by ParseDataFromLoad after title data, inventory, statistics, read-only data
        /// and profile are applied, and before the campaign data is overwritten.
        /// </summary>
        private readonly Signal<GetPlayerCombinedInfoResultPayload> _signalTitleDataParseFinished =
            new Signal<GetPlayerCombinedInfoResultPayload>();

        public Signal<GetPlayerCombinedInfoResultPayload> SignalTitleDataParseFinished
        {
            get { return _signalTitleDataParseFinished; }
        }
        
        

        /// <summary>
        /// Receives the parsed "_appData" object before SetAppData reads its own keys.
        /// </summary>
        private readonly Signal<JsonObject> _signalSetAppData = new Signal<JsonObject>();

        public Signal<JsonObject> SignalSetAppData
        {
            get { return _signalSetAppData; }
        }

        /// <summary>
        /// Receives the parsed period object first thing in ParsePeriodData, before its version and
        /// keys are read.
        /// </summary>
        private readonly Signal<JsonObject> _signalParsePeriodData = new Signal<JsonObject>();

        public Signal<JsonObject> SignalParsePeriodData
        {
            get { return _signalParsePeriodData; }
        }

        /// <summary>
        /// Dispatched in OnLoginSuccess after the entity key is stored and the parallel loads have
        /// been requested, but before the combined payload is parsed.
        /// </summary>
        private readonly Signal _signalOnLoginSuccess = new Signal();

        public Signal SignalOnLoginSuccess
        {
            get { return _signalOnLoginSuccess; }
        }

        private readonly Signal _signalResyncData = new Signal();

        public Signal SignalResyncData
        {
            get { return _signalResyncData; }
        }

        private readonly Signal _signalTutorialCompleted = new Signal();

        public Signal SignalTutorialCompleted
        {
            get { return _signalTutorialCompleted; }
        }

        private readonly Signal _signalGetQuestboard = new Signal();

        public Signal SignalGetQuestboard
        {
            get { return _signalGetQuestboard; }
        }

        private readonly Signal<bool> _signalSupressPig = new Signal<bool>();

        public Signal<bool> SignalSupressPig
        {
            get { return _signalSupressPig; }
        }

        /// <summary>
        /// Carries the new crown count on every Crowns assignment, including the temporary reset to
        /// 0 in SetStatistics.
        /// </summary>
        private readonly Signal<int> _signalOnCrownsChanged = new Signal<int>();

        public Signal<int> SignalOnCrownsChanged
        {
            get { return _signalOnCrownsChanged; }
        }

        private readonly Signal _signalOnHistoryboardLoaded = new Signal();

        public Signal SignalOnHistoryboardLoaded
        {
            get { return _signalOnHistoryboardLoaded; }
        }

        private readonly Signal _signalOnQuestboardLoaded = new Signal();

        public Signal SignalOnQuestboardLoaded
        {
            get { return _signalOnQuestboardLoaded; }
        }

        private readonly Signal<bool, string> _signalOnQuestboardChanged = new Signal<bool, string>();

        public Signal<bool, string> SignalOnQuestboardChanged
        {
            get { return _signalOnQuestboardChanged; }
        }

        private readonly Signal _signalOnInventoryLoaded = new Signal();

        public Signal SignalOnInventoryLoaded
        {
            get { return _signalOnInventoryLoaded; }
        }

        private readonly Signal _signalOnMatchResultsReceived = new Signal();

        public Signal SignalOnMatchResultsReceived
        {
            get { return _signalOnMatchResultsReceived; }
        }

        /// <summary>
        /// Exposed as SignalOnPlayerInfoLoaded; dispatched when a display name is taken from the
        /// profile or accepted after a name change.
        /// </summary>
        private readonly Signal _signalOnPlayerNameLoaded = new Signal();

        public Signal SignalOnPlayerInfoLoaded
        {
            get { return _signalOnPlayerNameLoaded; }
        }

        /// <summary>
        /// Dispatched when a name update fails or when the server returns the same name the player
        /// already has.
        /// </summary>
        private readonly Signal _signalOnPlayerNameChangeFailed = new Signal();

        public Signal SignalOnPlayerNameChangeFailed
        {
            get { return _signalOnPlayerNameChangeFailed; }
        }

        /// <summary>
        /// Dispatched by UpdateLoadingProgress when all counted loader flags are true; OnApiError
        /// also uses it to close the connection-failed window opened during loading.
        /// </summary>
        private readonly Signal _signalOnEverythingLoaded = new Signal();

        public Signal SignalOnEverythingLoaded
        {
            get { return _signalOnEverythingLoaded; }
        }

        /// <summary>
        /// Dispatched at the end of ParseDataFromLoad and again when loading completes, so
        /// listeners can receive it more than once after login.
        /// </summary>
        private readonly Signal _signalOnDataSyncDone = new Signal();

        public Signal SignalOnDataSyncDone
        {
            get { return _signalOnDataSyncDone; }
        }

        /// <summary>
        /// True once SignalOnDataSyncDone has been dispatched, i.e. the first data sync after login is done.
        /// </summary>
        public bool FirstSyncDone { get; private set; }

        private readonly Signal _onFreeChestLoaded = new Signal();

        public Signal OnFreeChestLoaded
        {
            get { return _onFreeChestLoaded; }
        }

        private readonly Signal _onSkullChestLoaded = new Signal();

        public Signal OnSkullChestLoaded
        {
            get { return _onSkullChestLoaded; }
        }

        /// <summary>
        /// Dispatched by the two-argument UpgradeCardOnServer before the request is sent; the
        /// overloads that take callbacks do not dispatch it.
        /// </summary>
        private readonly Signal<ICard, long> _onCardUpgraded = new Signal<ICard, long>();

        public Signal<ICard, long> OnCardUpgraded
        {
            get { return _onCardUpgraded; }
        }

        private readonly Signal<CharacterCardID, long> _onCardEvolved = new Signal<CharacterCardID, long>();

        public Signal<CharacterCardID, long> OnCardEvolved
        {
            get { return _onCardEvolved; }
        }

        private readonly Signal<CurrencyAmount, CurrencyAmount> _onCurrencyExchanged = new Signal<CurrencyAmount, CurrencyAmount>();

        public Signal<CurrencyAmount, CurrencyAmount> OnCurrencyExchanged
        {
            get { return _onCurrencyExchanged; }
        }

        private readonly Signal<string, int> _onServerOfferBought = new Signal<string, int>();

        public Signal<string, int> OnServerOfferBought
        {
            get { return _onServerOfferBought; }
        }

        private readonly Signal<string, CurrencyID, long> _onPotionBought = new Signal<string, CurrencyID, long>();

        public Signal<string, CurrencyID, long> OnPotionBought
        {
            get { return _onPotionBought; }
        }

        private readonly Signal<ChestID, long> _onShopChestBought = new Signal<ChestID, long>();

        public Signal<ChestID, long> OnShopChestBought
        {
            get { return _onShopChestBought; }
        }

        private readonly Signal<ChestID, long> _onChestSkipped = new Signal<ChestID, long>();

        public Signal<ChestID, long> OnChestSkipped
        {
            get { return _onChestSkipped; }
        }

        private readonly Signal _onChestOpened = new Signal();

        public Signal OnChestOpened
        {
            get { return _onChestOpened; }
        }

        private readonly Signal<CharacterCardID, long> _onShopCardBought = new Signal<CharacterCardID, long>();

        public Signal<CharacterCardID, long> OnShopCardBought
        {
            get { return _onShopCardBought; }
        }

        private readonly Signal _onReviveOfferBought = new Signal();

        public Signal OnReviveOfferBought
        {
            get { return _onReviveOfferBought; }
        }

        private readonly Signal<JsonObject> _signalOnMatchResultReturn = new Signal<JsonObject>();

        public Signal<JsonObject> SignalOnMatchResultReturn
        {
            get { return _signalOnMatchResultReturn; }
        }

        private readonly Signal _onSwapBought = new Signal();

        public Signal OnSwapBought
        {
            get { return _onSwapBought; }
        }
        
        private readonly Signal<string> _onPurchaseMade = new Signal<string>();

        public Signal<string> OnPurchaseMade
        {
            get { return _onPurchaseMade; }
        }

        /// <summary>
        /// Dispatched by SaveEntityKey right after EntityKey is replaced.
        /// </summary>
        private readonly Signal _signalOnEntityTokenSet = new Signal();

        public Signal SignalOnEntityTokenSet
        {
            get { return _signalOnEntityTokenSet; }
        }

        private readonly Signal _signalOnCurrencySubtract = new Signal();

        public Signal SignalOnCurrencySubtract
        {
            get { return _signalOnCurrencySubtract; }
        }

        #endregion

        #region Core functionality

        /// <summary>
        /// Default of 2 until app data key "FrequnecyPeriodDataReset" replaces it;
        /// GetPeriodFrequence returns it.
        /// </summary>
        private int _frequnecyPeriodDataReset = 2;

        /// <summary>
        /// Unity calls this on pause and resume. Only a resume after loading has finished can
        /// reconnect, and a pending PreventNextResyncOnUnpause consumes exactly one resume instead.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!paused && !IsLoading)
            {
                if (bPreventNextResyncOnUnpause)
                {
                    bPreventNextResyncOnUnpause = false;
                }
                else
                {
                    Reconnect();
                }
            }
        }

        /// <summary>
        /// Waits half a second of unscaled time so the wait also passes while Time.timeScale is 0,
        /// then opens the offline window whose retry button runs Reconnect.
        /// </summary>
        private IEnumerator ShowErrorDelay()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                new NetworkErrorPopUpController.NetworkErrorPopUpContext
                {
                    Message = "NotConnected",
                    RetryAction = Reconnect
                });
        }

        /// <summary>
        /// Reconnecting is a full login, which repeats every load started from OnLoginSuccess.
        /// </summary>
        public void Reconnect()
        {
            Login();
        }

        /// <summary>
        /// With no network the offline window is scheduled and no request is made. Otherwise the
        /// device-ID login uses CreateAccount so a first launch makes an account, asks for the
        /// combined info in the same response, and requests the title player entity token that
        /// OnLoginSuccess converts.
        /// </summary>
        public void Login()
        {
            if (Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            {
                StartCoroutine(ShowErrorDelay());
            }
            else
            {
                SignalGetCombinedData.Dispatch();

                var loginRequest = new LoginWithAndroidDeviceIDRequest
                {
                    TitleId = TitleID,
                    CreateAccount = true,
                    AndroidDeviceId = PlayFabSettings.DeviceUniqueIdentifier,
                    InfoRequestParameters = InfoRequestParam,
                    LoginTitlePlayerAccountEntity = true,
                };

                PlayFabClientAPI.LoginWithAndroidDeviceID(loginRequest, OnLoginSuccess, OnApiError);
            }
        }

        #endregion

        #region Logout

        /// <summary>
        /// Reloads server state for an already logged-in session: the same requests as
        /// OnLoginSuccess except chest data and the campaign-stars leaderboard, followed by a fresh
        /// combined-info request that ends in ParseDataFromLoad.
        /// </summary>
        public void ResyncData()
        {
            CheckVersion();
            LoadPriceFromServer();
            GetOpponentTeam();
            GetPlayerSegments();
            Assets.Scripts.Playfab.Leaderboards.Instance.Global.UpdateFromServer();
            Assets.Scripts.Playfab.Leaderboards.Instance.Country.UpdateFromServer();

            GetPlayerCombinedData();
        }

        #endregion

        #region Currency

        /// <summary>
        /// The response replaces both Inventory and the static Currencies map.
        /// </summary>
        public void GetUserInventory()
        {
            var request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, OnGetUserInventoryCallback, OnApiError);
        }

        //This function should only handle change in number of cards.
        public void UpgradeCardOnServer(ICard card, long priceCard)
        {
            // Local listeners hear about the upgrade before the server answers; failures then go
            // to the generic error window.
            OnCardUpgraded.Dispatch(card, priceCard);
            UpgradeCardOnServer(card, priceCard, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Caller supplies the success handler, so the result does not reach the checker unless the
        /// caller forwards it.
        /// </summary>
        public void UpgradeCardOnServer(ICard card, long priceCard, Action<PlayFab.ClientModels.ExecuteCloudScriptResult> callbackFine)
        {
            UpgradeCardOnServer(card, priceCard, callbackFine, OnApiError);
        }

        /// <summary>
        /// Sends the card ID, the price, the card's current level and owned count, and the app
        /// version to the "UpgradeCard" cloud function.
        /// </summary>
        public void UpgradeCardOnServer(ICard card, long priceCard, Action<ExecuteCloudScriptResult> callbackFine, Action<PlayFabError> callbackError)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpgradeCard", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    name = card.StringID,
                    price = priceCard,
                    level = card.IData.Level,
                    cards = card.IData.NumOfCardsOwned,
                    ver = Application.version
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, callbackFine, callbackError);
        }

        #endregion

        #region Trade In

        /// <summary>
        /// Uses the singleton instance's revision, which is this object when only one manager
        /// exists; the caller's callback receives the result directly.
        /// </summary>
        public void TradeInCardOnServer(ICard card, Action<ExecuteCloudScriptResult> callbackFine)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "TradeInCard", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {name = card.StringID}, // The parameter provided to your function 
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, callbackFine, OnApiError);
        }

        public void TradeIn10CardOnServer(ICard card, Action<ExecuteCloudScriptResult> callbackFine)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "TradeIn10Card", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {name = card.StringID}, // The parameter provided to your function 
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, callbackFine, OnApiError);
        }


        #endregion

        /// <summary>
        /// Stores the key first so that listeners of SignalOnEntityTokenSet read the new value.
        /// </summary>
        private void SaveEntityKey(PlayFab.EntityModels.EntityKey key)
        {
            EntityKey = key;
            SignalOnEntityTokenSet.Dispatch();
        }

        private void GetPlayerSegments()
        {
            PlayFabClientAPI.GetPlayerSegments(new GetPlayerSegmentsRequest(), ParsePlayerSegmnets, OnApiError);
        }

        /// <summary>
        /// Flags start false each time so leaving a segment clears them. A segment named
        /// "BigPayers" sets IsBigPayer and "SomethingPayers" sets IsPremiumUser; a player in both
        /// gets both. A null result or empty list leaves both false, and remove-ads follows
        /// IsPremiumUser.
        /// </summary>
        private void ParsePlayerSegmnets(GetPlayerSegmentsResult result)
        {
            IsPremiumUser = false;
            IsBigPayer = false;
            if (result != null && result.Segments != null && result.Segments.Count > 0)
            {
                for (int i = 0; i < result.Segments.Count; i++)
                {
                    if (result.Segments[i].Name == "BigPayers")
                    {
                        IsBigPayer = true;
                    }
                    else if (result.Segments[i]
                             .Name ==
                             "SomethingPayers")
                    {
                        IsPremiumUser = true;
                    }
                }
            }

            Singleton<AAdsManager>.Instance.HasRemoveAds = IsPremiumUser;
        }

        #region Own ResultChecker

        /// <summary>
        /// Saves the specified match to the history of matches
        /// </summary>
        public void SetMatchesToHistory(string yourscore, string opponentscore, string yourcrowns, string opponentcrowns, string opponentname, string opponentID)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "SetHistory", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    yscore = yourscore,
                    oscore = opponentscore,
                    ycrowns = Convert.ToInt32(yourcrowns),
                    ocrowns = Convert.ToInt32(opponentcrowns),
                    yname = PlayerName,
                    oname = opponentname,
                    yID = _playfabId,
                    oID = opponentID,
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Called on every SetAppData; the answer to "GetTitleDataAB" with TitleKey "Testing" is
        /// handled by the checker method of that name.
        /// </summary>
        public void GetABTestingOverrideData()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetTitleDataAB", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    TitleKey = "Testing",
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        
        /// <summary>
        /// Arms the one-shot flag read by OnApplicationPause, so the next resume does not trigger a
        /// login.
        /// </summary>
        public void PreventNextResyncOnUnpause()
        {
            bPreventNextResyncOnUnpause = true;
        }
        
        /// <summary>
        /// Stores the session identity, starts version, price, chest, opponent, segment and
        /// leaderboard loads in parallel, then chooses how to obtain player data. An existing
        /// account with a non-empty inventory is parsed straight from the login payload; a new
        /// account, or one whose inventory came back empty, is flagged new and a second
        /// combined-info request is sent.
        /// </summary>
        private void OnLoginSuccess(LoginResult result)
        {
            _playfabId = result.PlayFabId;
            _playfabSessionTicket = result.SessionTicket;
            var entity = result.EntityToken.Entity;
            // The client and entity models use separate EntityKey types; the entity type enum is
            // converted by its numeric value and stays null when the token has no type.
            PlayFab.EntityModels.EntityKey k = new PlayFab.EntityModels.EntityKey
            {
                Id = entity.Id,
                Type = entity.Type.HasValue
                    ? (PlayFab.EntityModels.EntityTypes?) (PlayFab.EntityModels.EntityTypes) entity.Type.Value
                    : null,
                TypeString = entity.TypeString
            };
            SaveEntityKey(k);

            CheckVersion();
            LoadPriceFromServer();
            GetChestData();
            GetOpponentTeam();
            GetPlayerSegments();
            Assets.Scripts.Playfab.Leaderboards.Instance.Global.UpdateFromServer();
            Assets.Scripts.Playfab.Leaderboards.Instance.Country.UpdateFromServer();
            Assets.Scripts.Playfab.Leaderboards.Instance.CampaignStars.UpdateFromServer();
            SignalOnLoginSuccess.Dispatch();

            if (!result.NewlyCreated && result.InfoResultPayload.UserInventory != null &&
                result.InfoResultPayload.UserInventory.Count > 0)
            {
                _loadedData = result.InfoResultPayload;
                if (_loadedData != null)
                {
                    ParseDataFromLoad(_loadedData);
                }
            }
            else
            {
                NewlyCreated = true;
                timeRequest = DateTime.UtcNow;
                GetPlayerCombinedData();
            }
        }

        /// <summary>
        /// The result goes to GetChestDataResponse instead of the reflection checker.
        /// </summary>
        public void GetChestData()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "GetChestData", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
            }, GetChestDataResponse, OnApiError);
        }

        /// <summary>
        /// A cloud script error only logs; otherwise FunctionResult must be a JsonObject, since
        /// ParseChestData casts it directly.
        /// </summary>
        private void GetChestDataResponse(ExecuteCloudScriptResult result)
        {
            if (result.Error != null)
            {
                Debug.LogError("Error on chest data response");
            }
            else
            {
                ParseChestData(result.FunctionResult);
            }
        }

        /// <summary>
        /// Applies a combined payload in a fixed order: title data before read-only data, because
        /// the "LastPromo" check needs the promo code from title data, and statistics before
        /// read-only data, because the boss check reads Crowns.
        /// </summary>
        private void ParseDataFromLoad(GetPlayerCombinedInfoResultPayload loadedData)
        {
            SetTitleData(loadedData.TitleData);
            SetUserInventoryAndCurrencies(loadedData.UserInventory, loadedData.UserVirtualCurrency,
                loadedData.UserVirtualCurrencyRechargeTimes);
            SetStatistics(loadedData.PlayerStatistics);
            SetUserReadOnlyData(loadedData.UserReadOnlyData, loadedData.UserReadOnlyDataVersion);
            SetPlayerInfoLoaded(loadedData.PlayerProfile);
            SignalTitleDataParseFinished.Dispatch(loadedData);
            
            if (loadedData.TitleData.ContainsKey("MatchStarsPresets"))
            {
                ServerSeasonLoader.OverwriteMatchStarsPresets(loadedData.TitleData["MatchStarsPresets"]);
            }
            
            // CampaignDefinition is requested in _infoRequestParam and is read here without a key
            // check, so the payload must contain it.
            ServerSeasonLoader.OverwriteSeasonDefinitionsFromTitleData(loadedData.TitleData["CampaignDefinition"]);
            
            if (loadedData.TitleData.ContainsKey("CampaignRewards"))
            {
                ServerSeasonLoader.ParseCampaignRewards(loadedData.TitleData["CampaignRewards"]);
            }

            // Campaign progress is applied after the campaign definitions, so the progress is laid
            // over the newly loaded seasons.
            if (loadedData.UserReadOnlyData.ContainsKey("CampaignProgress"))
            {
                ServerSeasonLoader.OverwriteUserProgress(loadedData.UserReadOnlyData["CampaignProgress"].Value);
            }
            
            SubscriptionsManager.Instance.RenewIfPossible();

            // Offers are requested only for players with more than five total wins and more than
            // three multiplayer wins; e.g. 6 and 4 qualifies, 5 and 10 does not. The multiplayer
            // count was set moments earlier by ParseUserStats during SetUserReadOnlyData.
            if (GlobalData.StatsData.MatchesWonTotal > 5 && GlobalData.StatsData.MatchesWonMultiplayer > 3)
            {
                GetActualSpecialOffers();
            }

            // If the main screen is already active it may now show popups that depended on the
            // loaded data.
            if (ScreenMgr != null && ScreenMgr.ActiveSceneController != null)
            {
                if (ScreenMgr.ActiveSceneController is MainScreenController)
                {
                    MainScreenController msc = (MainScreenController)ScreenMgr.ActiveSceneController;
                    msc.ShowPopupIfReady();
                }
            }
            
            // Accounts flagged as new in OnLoginSuccess receive the first-purchase token after
            // their data is applied.
            if(NewlyCreated)
            {
                GrantFirstPurchaseToken();
            }

            // Marks the first sync done before dispatching, so listeners that query FirstSyncDone
            // see true.
            FirstSyncDone = true;
            _signalOnDataSyncDone.Dispatch();
        }

        #region Campaign

        /// <summary>
        /// Fetches only the "CampaignProgress" record for the logged-in player and overwrites local
        /// progress if it exists.
        /// </summary>
        public void GetUserCampaignProgress()
        {
            PlayFabClientAPI.GetUserReadOnlyData(
                new GetUserDataRequest
                {
                    PlayFabId = _playfabId,
                    Keys = new List<string> {"CampaignProgress"}
                }, OnGetUserCampaignProgress, OnApiError);
        }

        private void OnGetUserCampaignProgress(GetUserDataResult result)
        {
            if (result.Data.ContainsKey("CampaignProgress"))
            {
                ServerSeasonLoader.OverwriteUserProgress(result.Data["CampaignProgress"].Value);
            }
        }

        #endregion

        /// <summary>
        /// Requests the shared combined info; the answer runs the full ParseDataFromLoad sequence.
        /// </summary>
        public void GetPlayerCombinedData()
        {
            PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest() {InfoRequestParameters = InfoRequestParam},
                OnPlayerCombinedDataLoaded, OnApiError);
        }

        public void OnPlayerCombinedDataLoaded(GetPlayerCombinedInfoResult result)
        {
            ParseDataFromLoad(result.InfoResultPayload);
        }

        /// <summary>
        /// Sends a player ID and the app version to "GetPlayerInfo"; the caller's action receives
        /// the raw result.
        /// </summary>
        public void LoadPlayerROStats(string playfabID, Action<ExecuteCloudScriptResult> action)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetPlayerInfo", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {Id = playfabID, ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, action, OnApiError);
        }

        /// <summary>
        /// No success handler is passed, so the result is neither parsed nor checked; only errors
        /// reach OnApiError.
        /// </summary>
        public void FixDuplicityInInventory(List<string> duplicityCards)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "FixDuplicityInInventory",
                FunctionParameter = new {Cards = duplicityCards.ToArray()}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, null, OnApiError);
        }

        #region Inventory

        private void LoadPriceFromServer()
        {
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), SetCatalogItems, OnApiError);
        }

        /// <summary>
        /// Only catalog items that define a Bundle are handed to Currency. Prices count as loaded
        /// before IAP initialization starts, so the progress step does not wait for the store.
        /// </summary>
        private void SetCatalogItems(GetCatalogItemsResult result)
        {
            List<CatalogItem> itemsWithBundle = result.Catalog.FindAll(i => i.Bundle != null);
            Singleton<Currency>.Instance.LoadBundles(itemsWithBundle);
            bPricesLoaded = true;
            UpdateLoadingProgress();
            InitializePurchasing();
        }

        /// <summary>
        /// Both maps are assigned here and again inside SetUserInventoryAndCurrencies, which also
        /// applies them.
        /// </summary>
        private void OnGetUserInventoryCallback(GetUserInventoryResult result)
        {
            Inventory = result.Inventory;
            Currencies = result.VirtualCurrency;
            SetUserInventoryAndCurrencies(result.Inventory, result.VirtualCurrency, result.VirtualCurrencyRechargeTimes);
        }

        /// <summary>
        /// Applies a fresh inventory and currency map: items go to InventoryServer, coins deferred
        /// from the version check are added to "CN", known currency abbreviations are written into
        /// Currency, "AR" is handled by AviableReward, and the "EP" recharge maximum becomes the
        /// energy cap. Ends by marking inventory loaded.
        /// </summary>
        private void SetUserInventoryAndCurrencies(List<ItemInstance> invetory, Dictionary<string, int> currencies,
            Dictionary<string, VirtualCurrencyRechargeTime> rechargeTimes)
        {
            Inventory = invetory;
            Currencies = currencies;
            InventoryServer.Instance.SetItems(Inventory);
            foreach (var itemInstance in Inventory)
            {
                if (itemInstance.DisplayName == "Shield")
                {
                    Debug.LogError("Player use shields as items. Wrong");
                }
            }

            // The deferred version reward is added into the server map itself, so the Currency
            // values written below already include it; the map needs a "CN" entry here.
            if (_pendingRewardForUpdate > 0)
            {
                Currencies["CN"] += _pendingRewardForUpdate;
                _pendingRewardForUpdate = 0;
            }


            // The piggy bank is held suppressed while balances are rewritten and released
            // afterwards, so balance changes made during this loop pass while it is set.
            PiggyBankManager.Instance.IsSupressedSemaphor = true;
            foreach (var currency in Currencies)
            {
                if (currency.Key == "AR")
                {
                    AviableReward(currency.Value, rechargeTimes);
                }
                else if (Currency.Instance.AbbreviationToCurrencyID.ContainsKey(currency.Key))
                {
                    Currency.Instance.SetCurrency(Currency.Instance.AbbreviationToCurrencyID[currency.Key],
                        currency.Value);
                }
            }

            // Only the "EP" recharge entry is used; its RechargeMax replaces the loaded maximum
            // energy points.
            foreach (var rechargeTime in rechargeTimes)
            {
                if (rechargeTime.Key == "EP")
                {
                    GlobalData.ApplicationDataLoaded.MaxEnergyPoints = rechargeTime.Value.RechargeMax;
                }
            }

            PiggyBankManager.Instance.IsSupressedSemaphor = false;

            _signalOnInventoryLoaded.Dispatch();
            bInventoryLoaded = true;
            UpdateLoadingProgress();
        }

        /// <summary>
        /// Needs an "AR" recharge entry; without one it logs and returns. The seconds until
        /// recharge drive the offer period timer, and a positive "AR" balance asks the server to
        /// reset period data.
        /// </summary>
        private void AviableReward(int availableRewards, Dictionary<string, VirtualCurrencyRechargeTime> rechargeTimes)
        {
            if (rechargeTimes == null || !rechargeTimes.ContainsKey("AR"))
            {
                Debug.LogError("AviableReward recharge value not get.");
                return;
            }

            VirtualCurrencyRechargeTime virtualCurrencyRechargeTime =
                rechargeTimes["AR"];
            OfferManager.Instance.SetPeriodTimer(virtualCurrencyRechargeTime.SecondsToRecharge);
            if (availableRewards > 0)
            {
                ResetPlayerPeriodData();
            }
        }

        public void ResetPlayerPeriodData()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ResetPeriodData", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void AddCurrency(string currName, int addedAmount)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "addUserCurrency", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {currencyName = currName, currencyAmount = addedAmount}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        
        /// <summary>
        /// Zero amounts send nothing. The absolute value is sent, so -50 and 50 both request a
        /// subtraction of 50.
        /// </summary>
        public void SubtractCurrency(string currName, int subtractedAmount)
        {

            if(subtractedAmount == 0)
            {
                return;
            }
            
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "subtractUserCurrency", 
                FunctionParameter = new {currencyName = currName, currencyAmount = Math.Abs(subtractedAmount), ver = Application.version}, 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void AddItemUses(string ItemName, int ItemValue)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddUserItemUses", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {Name = ItemName, Value = ItemValue}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Keys are CardID.ToString(); two entries with the same card ID make Dictionary.Add throw
        /// before anything is sent.
        /// </summary>
        public void AddCard<TID, TCardAmount>(List<TCardAmount> cards) where TCardAmount: BaseCardAmount<TID>
        {
            Dictionary<string, int> cardsDic = new Dictionary<string, int>();
            foreach (var card in cards)
            {
                cardsDic.Add(card.CardID.ToString(), card.Value);
            }
            
            AddItemsUses(cardsDic);
        }

        /// <summary>
        /// Null or empty maps send nothing; otherwise each pair becomes an {ID, Amount} object and
        /// all are sent in one "AddUserItemsUses" call.
        /// </summary>
        public void AddItemsUses(Dictionary<string, int> items)
        {
            if (items == null || items.Count < 1)
            {
                return;
            }

            List<object> z = new List<object>();

            foreach (var itemKvp in items)
            {
                var y = new
                {
                    ID = itemKvp.Key,
                    Amount = itemKvp.Value
                };
                z.Add(y);
            }

            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddUserItemsUses", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {items = z.ToArray()}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        #endregion

        #region Chests

        public void GetChest(string chestType)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetChest", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ChestType = chestType}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Also sends how many values the HatID and AccessoryID enums declare; Time defaults to -1.
        /// </summary>
        public void AddChestToPlayer(ChestSlotID slotID, ChestID chestType, bool shop = false, bool free = false, bool skull = false, int time = -1)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddChestToPlayer",
                FunctionParameter = new
                {
                    ChestSlot = (int) slotID,
                    ChestType = chestType.ToString(),
                    Shop = shop,
                    Free = free,
                    Skull = skull,
                    Time = time,
                    KnownHats = Enum.GetValues(typeof(HatID)).Length,
                    KnownAccessories = Enum.GetValues(typeof(AccessoryID)).Length
                },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void SkipChest(int slotID, int price)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "SkipSlotChest", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ChestSlot = slotID, Price = price}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Serializes the locally held slot reward with JsonUtility and sends it; when the slot has
        /// no reward only an error is logged and no request is made.
        /// </summary>
        public void OpenChest(ChestSlotID slot, bool doTheTimeCheck)
        {
            var chest = ChestManager.Instance.GetSlotReward(slot);
            if (chest != null)
            {
                var serializedReward = JsonUtility.ToJson(chest);
                var request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "OpenChest", // Arbitrary function name (must exist on your uploaded cloud.js file)
                    FunctionParameter = new {ChestReward = serializedReward, DoTheTimeCheck = doTheTimeCheck}, // The parameter provided to your function 
                    RevisionSelection = CloudScriptRevision,
                    GeneratePlayStreamEvent = true,
                };

                PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
            }
            else
            {
                Debug.LogError("Cannot find opened chest in local data! Slot: " + slot);
            }
        }

        /// <summary>
        /// The local chest timer starts only for slots 0 to 3, matched by numeric SlotId; the
        /// server timestamp request is sent for any slot number.
        /// </summary>
        public void StartTimer(int slot)
        {
            if (slot < 4)
            {
                var chest = ChestManager.Instance.SlotRewards.Find(c => (int) c.SlotId == slot);
                if (chest != null)
                {
                    chest.StartTimer();
                }
            }

            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddChestTimestamp", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ChestSlot = slot}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void VideoCompletedTimestamp(int slot)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpdateVideoTimestamp", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ChestSlot = slot},
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        #endregion

        public void ResetPlayerDailyData()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ResetDailyData", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Acts only when the daily tournament leaderboard version is known and newer than the
        /// stored one. E.g. stored 4 and leaderboard 5: matches played becomes 0, the stored
        /// version becomes 5 and the server is told to reset; stored 5 and leaderboard 5 does
        /// nothing.
        /// </summary>
        public void ResetDailyTournamentMatchesIfReady()
        {
            int? ver = Leaderboards.TournamentDaily.Version;
            if (ver == null || GlobalData.CampaignGlobalData.DailyTournamentLeaderboardVersion >= ver.Value)
            {
                return;
            }

            GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = 0;
            GlobalData.CampaignGlobalData.DailyTournamentLeaderboardVersion = Leaderboards.TournamentDaily.Version.Value;

            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ResetDailyTournamentMatches", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void GetStatistics()
        {
            PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest()
            {
                StatisticNames = new List<string> {"MPPoints"}
            }, OnStatisticsReceived, OnApiError);
        }

        public void PayTournamentFee()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddTournamentFee", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    ver = Application.version
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void ClaimPiggyBank(int value)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ClaimPiggyBank", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    Value = value,
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Routes a direct statistics answer through the same parsing as the combined payload.
        /// </summary>
        private void OnStatisticsReceived(GetPlayerStatisticsResult result)
        {
            SetStatistics(result.Statistics);
        }

        /// <summary>
        /// Crowns is first set to 0 with _bLoading forced true, so code that checks IsLoading
        /// during that SetLeague call and signal dispatch sees a loading state; the old flag is
        /// then restored. With "MPPoints" = 250 listeners see 0, then 250; without that statistic
        /// Crowns stays 0.
        /// </summary>
        private void SetStatistics(List<StatisticValue> statistics)
        {
            bool wasLoading = _bLoading;
            _bLoading = true;
            Crowns = 0;
            _bLoading = wasLoading;

            foreach (var item in statistics)
            {
                if (item.StatisticName == "MPPoints")
                {
                    Crowns = item.Value;
                }
            }
            bPlayerStatisticsLoaded = true;
            UpdateLoadingProgress();
        }

        #region Analytics functions

        /// <summary>
        /// Called at the beginning of a match
        /// </summary>
        /// <param name="seasonID"></param>
        /// <param name="matchIndex"></param>
        /// <param name="playerID"></param>
        /// <param name="oponentID"></param>
        /// <param name="playerLevel"></param>
        /// <param name="playerQuality"></param>
        /// <param name="oponentQuality"></param>
        /// <param name="playerInc"></param>
        /// <param name="oponentInc"></param>
        public void OnMatchStarting(string seasonID, int matchIndex, string playerID, string oponentID,
            int playerLevel, int playerQuality, int oponentQuality, int[] playerInc, int[] oponentInc)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "onMatchStarting", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    seasonID = seasonID,
                    matchIndex = matchIndex,
                    playerID = playerID,
                    oponentID = oponentID,
                    playerLevel = playerLevel,
                    playerQuality = playerQuality,
                    oponentQuality = oponentQuality,
                    playerInc = playerInc,
                    oponentInc = oponentInc
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void BuyCardSpecialOfferServer(int index, int count, int[] freeIndexs)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "BuyCardSpecialOffer", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    index = index,
                    count = count,
                    freeIndexs = freeIndexs,
                    ver = Application.version
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Overload that takes CampaignLevelSettings class instead of a bunch of parameters.
        /// </summary>
        /// <param name="settings"></param>
        public void OnMatchStarting(CampaignLevelSettings settings)
        {
            var playerCard = CharacterCard.GetCachedCard(settings.PlayerCard.CharacterSettings.CardID);
            var oponentCard = CharacterCard.GetCachedCard(settings.OpponentCard.CharacterSettings.CardID);

            int[] oponentInc = new int[] {0};
            int[] playerInc = new int[] {0};
            var matchIndex = SoccerCampaignsManager.Instance.GetSoccerSeason(settings.SeasonID)
                                 .GetCampaignMatchIndex(settings.MatchID);

            OnMatchStarting(settings.SeasonID, matchIndex,
                settings.OpponentCard.CharacterSettings.CardID.ToString(),
                settings.PlayerCard.CharacterSettings.CardID.ToString(), settings.OpponentCard.CharacterSettings.CardLvl,
                settings.OpponentCard.OriginalQuality,
                settings.PlayerCard.OriginalQuality, oponentInc, playerInc);
        }

       
        /// <summary>
        /// Called when the match ends. WON, LOST, DRAW is must be determinated outside this script. From there we can submit tied match
        /// </summary>
        /// <param name="seasonID"></param>
        /// <param name="matchIndex">The index of the match within the campaign. Index from 0 to campaign.length - 1</param>
        /// <param name="scorePlayer"></param>
        /// <param name="scoreOpponent"></param>
        /// <param name="bWon"></param>
        /// <param name="difficulty">The index of difficulty</param>
        public void OnMatchFinished(string seasonID, int matchIndex, int levelNumber, int scorePlayer, int scoreOpponent, bool bWon, int difficulty)
        {
            var seaonIndex = SoccerCampaignsManager.Instance.GetSeasonIndex(seasonID); 
            FirebaseManager.LogCampaignMatchEnded(levelNumber, difficulty + 1, seaonIndex + 1, matchIndex + 1, bWon,
                scorePlayer - scoreOpponent);
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "onMatchFinished", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    seasonID = seasonID,
                    matchIndex = matchIndex,
                    scorePlayer = scorePlayer,
                    scoreOpp = scoreOpponent,
                    bWon = bWon,
                    difficulty = difficulty
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Reads the current opponent's name, so MultiplayerData.CurrentOpponent must be set before
        /// this is called.
        /// </summary>
        public void OnMultiplayerMatchCompleted(int scoreLeft, int scoreRight, bool bWon, bool bTute, bool bTournament = false)
        {
            string opName = MultiplayerData.CurrentOpponent.Name;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "TmpMatchResult", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    scoreLeft = scoreLeft,
                    scoreRight = scoreRight,
                    opponentName = opName,
                    PlayfabId = PlayfabId,
                    PlayerName = PlayerName,
                    bWon = bWon,
                    bTute = bTute,
                    bTournament = bTournament
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void OnMultiplayerBossMatchCompleted(int scoreLeft, int scoreRight, bool bWon, int index)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "BossMatchResult", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    scoreLeft = scoreLeft,
                    scoreRight = scoreRight,
                    index = index,
                    bWon = bWon
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }


 
        #endregion

        /// <summary>
        /// The local counter is raised before the server call, so the UI reflects the use at once;
        /// ParsePeriodData later overwrites it from "UVAD".
        /// </summary>
        public void UseVideoAdDouble()
        {
            GlobalData.ApplicationData.UsedVideoAdDouble++;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "UseVideoAdDouble", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void CountryTest()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "InitializeCountryEntry", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }


        /// <summary>
        /// Buys a catalog item with virtual currency, "DM" by default; PlayFab checks Price against
        /// the catalog price.
        /// </summary>
        public void PurchaseItem(string itemID, int expectedPrice, string currencyCode = "DM")
        {
            PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest()
            {
                ItemId = itemID,
                VirtualCurrency = currencyCode,
                Price = expectedPrice
            }, OnPurchaseItemSuccessful, OnPurchaseItemFailed);
        }

        private void OnPurchaseItemSuccessful(PurchaseItemResult result)
        {
        }

        /// <summary>
        /// A failed purchase reloads the inventory so local balances return to the server's values.
        /// </summary>
        private void OnPurchaseItemFailed(PlayFabError error)
        {
            Debug.LogError("Purchase failed. Reloading inventory from server. Error " + error.Error + ": " +
                           error.ErrorMessage);
            GetUserInventory();
        }

        #region PlayFab Error processing

        /// <summary>
        /// Callback method when some call with FUNCTION DYNAMICALY CHECK is succesfull
        /// </summary>
        /// <param name="result"></param>
        internal void CloudScriptOkResponse(ExecuteCloudScriptResult result)
        {
            OnExecuteCloudRequestHandler(result);
        }

        /// <summary>
        /// Returns true only when the cloud result has no error and no "Error"-level log, and a
        /// public method named like the cloud function exists on PlayFabResultChecker with exactly
        /// one parameter; that method is then invoked with FunctionResult. E.g. a "GetChest" result
        /// calls PlayFabResultChecker.GetChest(object). The checker component is added to this
        /// GameObject on first use.
        /// </summary>
        public bool OnExecuteCloudRequestHandler(ExecuteCloudScriptResult result)
        {
            bool errorDetected = false;

            if (result.Error != null)
            {
                Debug.LogErrorFormat("Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}", result.Error.Error,
                    result.Error.Message, result.Error.StackTrace);
                errorDetected = true;
            }

            // Cloud logs at "Error" level count as failures even when the script itself returned
            // normally.
            if (result.Logs != null && result.Logs.Count > 0)
            {
                foreach (var logStatement in result.Logs)
                {
                    if (logStatement.Level != "Error") continue;
                    if (logStatement.Level == "Error")
                    {
                        Debug.LogErrorFormat("Playfab: Error log with message: {0}", logStatement.Message);
                        errorDetected = true;
                    }
                }
            }

            if (!errorDetected)
            {
                var resultChecker = this.GetComponent<PlayFabResultChecker>() ??
                                    this.gameObject.AddComponent<PlayFabResultChecker>();
                var type = resultChecker.GetType();
                // Type.GetMethod(string) finds public methods only; two public overloads with this
                // name make it throw AmbiguousMatchException.
                var methodInfo = type.GetMethod(result.FunctionName);
                if (methodInfo == null)
                {
                    Debug.LogError("Cannot find suitable method in Playfab ResultChecker! " + result.FunctionName);
                    return false;
                }

                var parameters = methodInfo.GetParameters();
                if (parameters.Length != 1)
                {
                    Debug.LogErrorFormat(
                        "PlayFabResultChecker: method '{0}' has an incorrect signature (has {1} parameters, should have 1 parameter of type 'object')",
                        result.FunctionName, parameters.Length);
                    return false;
                }

                // An exception thrown by the checker method reaches the caller wrapped in
                // TargetInvocationException.
                methodInfo.Invoke(resultChecker, new object[] {result.FunctionResult});
                return true;
            }

            return false;
        }

        /// <summary>
        /// Logs the full error report, then chooses a window by code. ServiceUnavailable and code
        /// 1101 open a retryable connection window, closed automatically by
        /// SignalOnEverythingLoaded if loading is still running; 1199 opens a busy message that
        /// closes after 10; the listed group opens a plain server-error window. Any other code is
        /// only logged.
        /// </summary>
        internal void OnApiError(PlayFabError error)
        {
            Debug.LogError("API call error: " + error.Error + System.Environment.NewLine + error.GenerateErrorReport());
            var topWindow = Singleton<WindowManager>.Instance.GetTopWindow(null);
            switch (error.Error)
            {
                case PlayFabErrorCode.ServiceUnavailable:
                case (PlayFabErrorCode) 1101:
                    WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                        new NetworkErrorPopUpController.NetworkErrorPopUpContext
                        {
                            Message = "ConnectionFailed",
                            RetryAction = Reconnect,
                            CloseOnSignal = IsLoading ? SignalOnEverythingLoaded : null
                        });
                    break;
                case (PlayFabErrorCode) 1199:
                    WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                        new NetworkErrorPopUpController.NetworkErrorPopUpContext
                        {
                            Message = "ServerAreBusy",
                            DelayToClose = 10
                        });
                    break;
                //other errors
                case (PlayFabErrorCode) 1200:
                case (PlayFabErrorCode) 1201:
                case (PlayFabErrorCode) 1203:
                case (PlayFabErrorCode) 1204:
                case (PlayFabErrorCode) 1206:
                case (PlayFabErrorCode) 1208:
                case (PlayFabErrorCode) 1209:
                case (PlayFabErrorCode) 1211:
                case (PlayFabErrorCode) 1214:
                case (PlayFabErrorCode) 1218:
                case (PlayFabErrorCode) 1227:
                case (PlayFabErrorCode) 1228:
                case (PlayFabErrorCode) 1229:
                case (PlayFabErrorCode) 1231:
                case (PlayFabErrorCode) 1129:
                case (PlayFabErrorCode) 1130:
                case (PlayFabErrorCode) 1132:
                case (PlayFabErrorCode) 1145:
                case (PlayFabErrorCode) 1146:
                case (PlayFabErrorCode) 1147:
                case PlayFabErrorCode.BuildNotFound:
                case PlayFabErrorCode.InvalidDeveloper:
                case (PlayFabErrorCode) 1110:
                case (PlayFabErrorCode) 1113:
                case (PlayFabErrorCode) 1124:
                case (PlayFabErrorCode) 1247:
                case (PlayFabErrorCode) 1248:
                case PlayFabErrorCode.InvalidParams:
                case PlayFabErrorCode.FailedByPaymentProvider:
                case PlayFabErrorCode.GameNotFound:
                case PlayFabErrorCode.TitleNotActivated:
                case (PlayFabErrorCode) 1068:
                case (PlayFabErrorCode) 1085:
                case (PlayFabErrorCode) 1137:
                case (PlayFabErrorCode) 1186:
                case (PlayFabErrorCode) 1259:
                case (PlayFabErrorCode) 1287:
                case (PlayFabErrorCode) 1295:
                    WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
                        new NetworkErrorPopUpController.NetworkErrorPopUpContext
                        {
                            Message = "ServerError"
                        });
                    break;
            }
        }

        #endregion

        #region TitleData

        /// <summary>
        /// Loads only the three card keys; SetTitleData runs on them and sets bCardDataLoaded when
        /// the map is non-empty.
        /// </summary>
        public void LoadCardTileData()
        {
            var request = new GetTitleDataRequest();
            string[] keys =
            {
                "CardDefinition",
                "CardRarityStats",
                "PriceDefinition"
            };
            request.Keys = new List<string>(keys);
            PlayFabClientAPI.GetTitleData(request,
                SetCardData,
                OnApiError);
        }

        /// <summary>
        /// Parses the JSON string and hands the object to the other overload, which returns on
        /// null.
        /// </summary>
        public void ParseDailyRewardData(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            ParseDailyRewardData(jData);
        }

        /// <summary>
        /// "ActualReward" sets the current index; "Timer" is an epoch-seconds deadline converted to
        /// seconds from now, e.g. a deadline one hour ahead restarts the timer with 3600 and a past
        /// one gives a negative value. Without "AllTimeIndex" the all-time index copies the current
        /// index.
        /// </summary>
        public void ParseDailyRewardData(JsonObject jData)
        {
            if (jData == null)
            {
                return;
            }

            if (jData.ContainsKey("ActualReward"))
            {
                GlobalData.ApplicationData.DailyRewardIndex = Convert.ToInt32(jData["ActualReward"]);
            }

            if (jData.ContainsKey("Timer"))
            {
                DateTime timestamp =
                    TimerUtils.DateTimeFromTimestampInSeconds(Convert.ToInt64(jData["Timer"]));
                float time = (float) (timestamp - DateTime.UtcNow).TotalSeconds;
                DailyRewardsMgr.RestartTimer(time);
            }

            if (jData.ContainsKey("AllTimeIndex"))
            {
                GlobalData.ApplicationData.DailyRewardAllTimeIndex = Convert.ToInt32(jData["AllTimeIndex"]);
            }
            else
            {
                GlobalData.ApplicationData.DailyRewardAllTimeIndex =
                    GlobalData.ApplicationData.DailyRewardIndex;
            }
        }

        /// <summary>
        /// Applies the read-only player record key by key. Several keys reset their value when
        /// missing: stats and hints are parsed from null, the tournament version becomes 0, the
        /// piggy bank is emptied, the promo flag turns false and both boost timers are cut to 0. A
        /// null map skips all keys but still marks read-only data loaded.
        /// </summary>
        private void SetUserReadOnlyData(Dictionary<string, UserDataRecord> data, uint dataVersion)
        {
            if (data != null)
            {
                SignalParseData.Dispatch(data);

                if (data.ContainsKey("Developer"))
                {
                    IsDeveloper = Convert.ToBoolean(data["Developer"].Value);
                    Singleton<AAdsManager>.Instance.IsDeveloper = IsDeveloper;
                }

                if (data.ContainsKey("Character"))
                {
                    GlobalData.CampaignGlobalData.SelectedCharacter = CharacterSettings.FromJson(data["Character"].Value);
                }
                
                // A player without "DailyRew" has the daily reward initialized on the server
                // instead of parsed locally.
                if(!data.ContainsKey("DailyRew"))
                {
                    InitializeDailyReward();
                }
                else
                {
                    ParseDailyRewardData(data["DailyRew"].Value);
                }

                if (data.ContainsKey("DailyData"))
                {
                    string rawDailyData = data["DailyData"].Value;
                    ParseDailyData(rawDailyData);
                }

                // Period data is parsed before "Stats" because both set TimerMatchesPlayed;
                // ParsePeriodData resets it to 0 and ParseUserStats then writes the stored count.
                if (data.ContainsKey("PeriodData"))
                {
                    string rawPeriodData = data["PeriodData"].Value;
                    ParsePeriodData(rawPeriodData, dataVersion);
                }

                if (data.ContainsKey("Stats"))
                {
                    string rawStatsData = data["Stats"].Value;
                    ParseUserStats(rawStatsData);
                }
                else
                {
                    ParseUserStats((JsonObject) null);
                }

                if (data.ContainsKey("Hints"))
                {
                    string rawHints = data["Hints"].Value;
                    ParseUserHints(rawHints);
                }
                else
                {
                    ParseUserHints(null);
                }


                if (data.ContainsKey("TRews"))
                {
                    string rawData = data["TRews"].Value;
                    ParseTournamentData(rawData);
                }

                if (data.ContainsKey("TournamentDailyM"))
                {
                    GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = Convert.ToInt32(data["TournamentDailyM"].Value);
                }

                if (data.ContainsKey("TournamentLBVer"))
                {
                    GlobalData.CampaignGlobalData.DailyTournamentLeaderboardVersion = Convert.ToInt32(data["TournamentLBVer"].Value);
                }
                else
                {
                    GlobalData.CampaignGlobalData.DailyTournamentLeaderboardVersion = 0;
                }

                // The current "PiggyBank" record takes priority over the older "PIG" record; when
                // neither exists the balance and tier both become 0.
                if (data.ContainsKey("PiggyBank"))
                {
                    var rawData = data["PiggyBank"].Value;
                    ParsePiggyBankData(rawData, dataVersion);
                }
                else if (data.ContainsKey("PIG"))
                {
                    var rawData = data["PIG"].Value;
                    ParsePigDataLegacy(rawData);
                }
                else
                {
                    PiggyBankManager.Instance.Balance = 0;
                    PiggyBankManager.Instance.CurrentTier = 0;
                }

                if (data.ContainsKey("PromoRews"))
                {
                    string rawData = data["PromoRews"].Value;
                    ParsePromoRewsData(rawData);
                }

                if (data.ContainsKey("BossComplete"))
                {
                    string rawData = data["BossComplete"].Value;
                    ParseBossUserData(rawData);
                }
                else
                {
                    // A player without "BossComplete" and with more than 100 crowns gets the
                    // BossFix call and a locally derived last killed boss.
                    if (Crowns > 100)
                    {
                        FixBosses();
                    }
                }

                if (data.ContainsKey("LastPromo"))
                {
                    string actPromoUsed = data["LastPromo"].Value;
                    // Compared with the lower-case promo code from title data, so the promo code
                    // must already be loaded.
                    if (actPromoUsed == _actualPromoCode.ToLower())
                    {
                        GlobalData.ApplicationData.PromoCodeInserted = true;
                    }
                    else
                    {
                        GlobalData.ApplicationData.PromoCodeInserted = false;
                    }
                }
                else
                {
                    GlobalData.ApplicationData.PromoCodeInserted = false;
                }

                if (data.ContainsKey("NoChestTimers"))
                {
                    string rawData = data["NoChestTimers"].Value;
                    ParseNoChestTimers(rawData, dataVersion);
                }
                else
                {
                    // Without a "NoChestTimers" record, a running instant-chest timer has its
                    // duration cut to 0.
                    TimerManager.Instance.tm.ChangeTimerDurationIfRunning(ChestManager.InstantChestsTimerID, 0);
                }

                if (data.ContainsKey("CoinMultiplier"))
                {
                    string rawData = data["CoinMultiplier"].Value;
                    ParseIncomeMultiplier(rawData);
                }
                else
                {
                    TimerManager.Instance.tm.ChangeTimerDurationIfRunning(SoccerCurrency.CoinMultiplierTimerID, 0);
                }
                
                if (data.ContainsKey("SubscribedSubscriptions"))
                {
                    var record = data["SubscribedSubscriptions"];
                    string rawData = record.Value;
                    ParseSubscribedSubscriptions(rawData, dataVersion);
                }
            }

            bUserRODLoaded = true;
            UpdateLoadingProgress();
        }

        /// <summary>
        /// Parses the JSON string; the object overload returns early only on the version check, so
        /// jData must not be null once a newer version passes.
        /// </summary>
        public void ParseSubscribedSubscriptions(string rawData, uint version = 0)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            ParseSubscribedSubscriptions(jData, version);
        }

        /// <summary>
        /// Applied only when version is greater than the stored subscription version, e.g. stored 7
        /// accepts 8 and ignores 7; the default 0 is applied only while the stored version is below
        /// 0. The version goes through Convert.ToInt32, which throws for values above int.MaxValue.
        /// Each entry is reserialized to text and parsed as SubscriptionUserData, and the whole map
        /// is replaced.
        /// </summary>
        public void ParseSubscribedSubscriptions(JsonObject jData, uint version = 0)
        {
            if ((long) version <= SubscriptionsManager.Instance.ActiveSubscriptionsVersion)
            {
                return;
            }

            SubscriptionsManager.Instance.ActiveSubscriptionsVersion = Convert.ToInt32(version);

            Dictionary<string, SubscriptionUserData> parsedSubs = new Dictionary<string, SubscriptionUserData>();
            foreach (var kvp in jData)
            {
                SubscriptionUserData subStat = PlayFabSimpleJson.DeserializeObject<SubscriptionUserData>(Convert.ToString(kvp.Value));
                parsedSubs.Add(kvp.Key, subStat);
            }

            SubscriptionsManager.Instance.ActiveSubscriptions = parsedSubs;
        }

        public void ParseSubscribtionDefs(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            ParseSubscribtionDefs(jData);
        }

        /// <summary>
        /// Replaces the definitions only when none are loaded or an incoming key is new or its
        /// definition differs by Equals. Removing keys alone does not count as a change: loaded {A,
        /// B} and incoming {A} unchanged keeps {A, B}.
        /// </summary>
        public void ParseSubscribtionDefs(JsonObject jData)
        {
            Dictionary<string, SubscriptionDefinition> parsedSubs = new Dictionary<string, SubscriptionDefinition>();
            foreach (var kvp in jData)
            {
                var subDef = PlayFabSimpleJson.DeserializeObject<SubscriptionDefinition>(Convert.ToString(kvp.Value));
                parsedSubs.Add(kvp.Key, subDef);
            }

            var alreadyloaded = SubscriptionsManager.Instance.SubscriptionDefs;
            bool defsChanged = alreadyloaded == null || alreadyloaded.Count < 1;
            if (!defsChanged)
            {
                // Ensure the loaded subscriptions are the same as previously loaded
                // We only allow no updates for subscriptions, and nothing new is allowed
                foreach (var kvp in parsedSubs)
                {
                    if (!alreadyloaded.ContainsKey(kvp.Key) || !alreadyloaded[kvp.Key].Equals(kvp.Value))
                    {
                        defsChanged = true;
                        break;
                    }
                }
            }

            if (defsChanged)
            {
                SubscriptionsManager.Instance.SubscriptionDefs = parsedSubs;
            }
        }

        /// <summary>
        /// Reads tier IDs and tier definitions from the piggy bank title data; a missing key leaves
        /// the previous value in the manager.
        /// </summary>
        public void ParsePiggyBankDefs(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            if (jData != null)
            {
                object val;
                if (jData.TryGetValue("tierIDs", out val))
                {
                    PiggyBankManager.Instance.TierIDs =
                        PlayFabSimpleJson.DeserializeObject<List<string>>(Convert.ToString(val));
                }

                if (jData.TryGetValue("tiers", out val))
                {
                    PiggyBankManager.Instance.TierDefinitions =
                        PlayFabSimpleJson.DeserializeObject<Dictionary<string, PiggyBankTierDefinition>>(
                            Convert.ToString(val));
                }
            }
        }

        /// <summary>
        /// A null string parse result is handled by the object overload, which returns on null.
        /// </summary>
        public void ParseNoChestTimers(string rawData, uint version = 0)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            ParseNoChestTimers(jData, version);
        }

        /// <summary>
        /// When no version is passed, the record's own "version" field is used. Versions lower than
        /// the stored one are ignored, equal ones are accepted. The expiry is StartTime plus
        /// Duration in epoch seconds: start 1000, duration 600 and now 1300 give a 300-second
        /// timer, and an expired record starts nothing.
        /// </summary>
        public void ParseNoChestTimers(JsonObject jData, uint version = 0)
        {
            if (jData == null)
            {
                return;
            }

            object val;
            if (version == 0 && jData.TryGetValue("version", out val))
            {
                version = Convert.ToUInt32(val);
            }

            if (version < ChestManager.Instance.InstantChestsTimerVersion)
            {
                return;
            }

            ChestManager.Instance.InstantChestsTimerVersion = version;

            object durationVal;
            if (jData.TryGetValue("StartTime", out val) && jData.TryGetValue("Duration", out durationVal))
            {
                long timestampWhenExpires = Convert.ToInt32(val) + Convert.ToInt32(durationVal);
                DateTime timestamp =
                    TimerUtils.DateTimeFromTimestampInSeconds(timestampWhenExpires);
                float timeInSeconds = (float) (timestamp - DateTime.UtcNow).TotalSeconds;

                if (timeInSeconds > 0)
                {
                    ChestManager.Instance.InstantChestsTimer.SetTimerID(ChestManager.InstantChestsTimerID);
                    ChestManager.Instance.InstantChestsTimer.StartTimer(timeInSeconds);
                }
            }
        }

        public void ParseIncomeMultiplier(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            ParseIncomeMultiplier(jData);
        }

        /// <summary>
        /// Needs "StartTime", "Duration" and "multiplier" all present; the coin multiplier timer is
        /// then started for the seconds left until StartTime plus Duration, and an expired record
        /// starts nothing.
        /// </summary>
        public void ParseIncomeMultiplier(JsonObject jData)
        {
            if (jData == null)
            {
                return;
            }

            object startTimeVal;
            if (jData.TryGetValue("StartTime", out startTimeVal))
            {
                object durationVal;
                if(jData.TryGetValue("Duration", out durationVal))
                {
                    object multiplicationVal;
                    if (jData.TryGetValue("multiplier", out multiplicationVal))
                    {
                        long timestampWhenExpires = Convert.ToInt32(startTimeVal) + Convert.ToInt32(durationVal);
                        DateTime timestamp =
                            TimerUtils.DateTimeFromTimestampInSeconds(timestampWhenExpires);
                        float timeInSeconds = (float)(timestamp - DateTime.UtcNow).TotalSeconds;

                        if (timeInSeconds > 0)
                        {
                            SoccerCurrency.SoccerInstance.CoinMultiplierTimer.SetTimerID(SoccerCurrency.CoinMultiplierTimerID);
                            SoccerCurrency.SoccerInstance.CoinMultiplierTimer.StartTimer(timeInSeconds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server to run "BossFix" and sets the last killed boss locally to two leagues
        /// below the crown league, never below -1: league index 5 gives 3, index 1 gives -1.
        /// </summary>
        private void FixBosses()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "BossFix", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);

            Singleton<PlayfabManager>.Instance.Player.LastKilledBoss =
                Mathf.Max(MultiplayerLeaguesManager.Instance.GetSeasonIndex(Crowns) - 2, -1);
        }

        /// <summary>
        /// A non-object payload or a missing "lastComplete" leaves the last killed boss unchanged.
        /// </summary>
        private void ParseBossUserData(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject(rawData) as JsonObject;
            if (jData != null)
            {
                if (jData.ContainsKey("lastComplete"))
                {
                    var killedBoss = Convert.ToInt32(jData["lastComplete"]);
                    Player.LastKilledBoss = killedBoss;
                }
            }
        }

        #region Truhly

        /// <summary>
        /// Applies chest data from GetChestData; rawData must be a JsonObject since it is cast
        /// directly. Slot rewards arrive as a JSON string under ChestSlotRewards.Value; timers
        /// arrive under CHT.Value as an array of {SlotId, StartTime, Duration}.
        /// </summary>
        public void ParseChestData(object rawData)
        {
            JsonObject chestsData = (JsonObject) rawData;

            if (chestsData.ContainsKey("ChestSlotRewards"))
            {
                JsonObject slotRewardsData = (JsonObject) chestsData["ChestSlotRewards"];
                if (slotRewardsData.ContainsKey("Value"))
                {
                    string rawSlotsData = Convert.ToString(slotRewardsData["Value"]);
                    ChestsData slots = JsonUtility.FromJson<ChestsData>(rawSlotsData);
                    var oldSlods = ChestManager.Instance.SlotRewards;
                    ChestManager.Instance.SetSlotRewards(slots.SlotRewards);

                    // New slot rewards keep the start time and duration of the chest that held the
                    // same slot before, so a refresh does not restart running timers.
                    if (oldSlods != null && oldSlods.Count > 0)
                    {
                        foreach (var newChest in ChestManager.Instance.SlotRewards)
                        {
                            var oldChest = oldSlods.Find(c => c.SlotId == newChest.SlotId);
                            if (oldChest != null)
                            {
                                newChest.StartTime = oldChest.StartTime;
                                newChest.Duration = oldChest.Duration;
                            }
                        }
                    }

                    ChestManager.Instance.AddChestsToSlots(false);
                    SetTruhlyDataFromChestData();
                }
            }

            if (chestsData.ContainsKey("CHT"))
            {
                uint? version = null;
                if (chestsData.ContainsKey("timersVersion"))
                {
                    version = Convert.ToUInt32(chestsData["timersVersion"]);
                }

                // Timers without a "timersVersion" are always applied; versioned ones only when
                // newer than the stored version, which is then raised.
                if (!version.HasValue || version.Value > ChestManager.Instance.ChestTimersVersion)
                {
                    if (version.HasValue)
                    {
                        ChestManager.Instance.ChestTimersVersion = version.Value;
                    }

                    JsonObject slotRewardsData = (JsonObject) chestsData["CHT"];
                    if (slotRewardsData.ContainsKey("Value"))
                    {
                        string rawTimersData = Convert.ToString(slotRewardsData["Value"]);
                        JsonArray timersJarr = PlayFabSimpleJson.DeserializeObject<JsonArray>(rawTimersData);

                        for (int i = 0; i < timersJarr.Count; i++)
                        {
                            var time = JsonUtility.FromJson<Timer>(Convert.ToString(timersJarr[i]));
                            var chest = ChestManager.Instance.SlotRewards.Find(c => (int) c.SlotId == time.SlotId);
                            if (chest != null)
                            {
                                chest.Duration = time.Duration;
                                chest.StartTime = time.StartTime;
                                // Only slots 0 to 3 get a timer; a chest that is running or
                                // claimable has its named timer created from the server times.
                                if (chest.IsRunning() && (int) chest.SlotId < 4)
                                {
                                    StartChestTimer(chest);
                                }

                                if (chest.IsClaimable() && (int) chest.SlotId < 4)
                                {
                                    StartChestTimer(chest);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recreates the named timers of running chests in slots 0 to 3 from their stored start
        /// time and duration.
        /// </summary>
        public void ResetChestTimers()
        {
            foreach (var chest in ChestManager.Instance.SlotRewards)
            {
                if (chest != null && chest.IsRunning() && (int) chest.SlotId < 4)
                {
                    StartChestTimer(chest);
                }
            }
        }

        /// <summary>
        /// Copies each chest ID of slots below 4 into the matching TruhlyData entry; slots without
        /// a reward or entry are skipped.
        /// </summary>
        private void SetTruhlyDataFromChestData()
        {
            for (ChestSlotID i = ChestSlotID.Slot1; (int) i < 4; i++)
            {
                var chest = ChestManager.Instance.GetSlotReward(i);
                if (chest != null)
                {
                    var truhla = GlobalData.TruhlyData.GetTruhlaBySlotID(i);
                    if (truhla != null)
                    {
                        truhla.ChestID = chest.ChestId;
                    }
                }
            }
        }

        /// <summary>
        /// JsonUtility reads only public fields of a Serializable class, so the field names must
        /// match the keys of each timer in the CHT array.
        /// </summary>
        [Serializable]
        public class Timer
        {
            public int SlotId;
            public int StartTime;
            public int Duration;
        }

        /// <summary>
        /// Removes the timers "slot1" to "slot4", the names StartChestTimer gives to slot IDs 0 to
        /// 3.
        /// </summary>
        private void RemoveAllSlotTimers()
        {
            ITimerManager timerManager = TimerManager.Instance.tm;

            for (int i = 1; i < 5; i++)
                timerManager.RemoveTimer("slot" + i);
        }

        /// <summary>
        /// The remaining time is the deadline minus the current UTC timestamp: start 1000, duration
        /// 3600 and now 2000 give 2600 seconds. Slot ID 0 produces timer name "slot1".
        /// </summary>
        private void StartChestTimer(ChestSlotReward chest)
        {
            ITimerManager timerManager = TimerManager.Instance.tm;
            // subtract the time the timer has been off
            timerManager.CreateTimer("_openBRFC", chest.Duration + chest.StartTime - TimerUtils.GetTimeStampUTCForNow(), "slot" + ((int) chest.SlotId + 1));
        }

        #endregion

        #region Promo

        /// <summary>
        /// Any present promo entry marks its button as clicked. An entry that is requested but not
        /// claimed sends its claim call and queues the coin amount from app data for display at
        /// once, without waiting for the server answer.
        /// </summary>
        public void ParsePromoRewsData(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<PromoRewards>(rawData);
            if (jData != null)
            {
                if (jData.InstagramPromo != null)
                {
                    GlobalData.ApplicationData.InstagramPromoRewardClicked = true;
                    if (!jData.InstagramPromo.claimed && jData.InstagramPromo.requested)
                    {
                        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                        {
                            FunctionName =
                                "ClaimInstagramPromoReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                            RevisionSelection = CloudScriptRevision,
                            GeneratePlayStreamEvent = true,
                        }, CloudScriptOkResponse, OnApiError);
                        PendingRewardsToDisplay.Enqueue(
                            new System.Collections.Generic.List<CurrencyAmount>
                            {
                                new CurrencyAmount(CurrencyID.Coins,
                                    GlobalData.ApplicationData.InstagramReward)
                            });
                    }
                }

                if (jData.FBPromo != null)
                {
                    GlobalData.ApplicationData.FBPromoRewardClicked = true;
                    if (!jData.FBPromo.claimed && jData.FBPromo.requested)
                    {
                        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                        {
                            FunctionName =
                                "ClaimFBPromoReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                            RevisionSelection = CloudScriptRevision,
                            GeneratePlayStreamEvent = true,
                        }, CloudScriptOkResponse, OnApiError);
                        PendingRewardsToDisplay.Enqueue(
                            new System.Collections.Generic.List<CurrencyAmount>
                                {new CurrencyAmount(CurrencyID.Coins, GlobalData.ApplicationData.FBReward)});
                    }
                }
            }
        }

        /// <summary>
        /// PlayFabSimpleJson maps the record's "FBPromo" and "InstagramPromo" objects to these
        /// fields by name; a missing object stays null.
        /// </summary>
        [Serializable]
        public class PromoRewards
        {
            public PromoReward FBPromo;
            public PromoReward InstagramPromo;
        }

        [Serializable]
        public class PromoReward
        {
            public bool requested;
            public bool claimed;
        }

        #endregion

        #region Tournament

        /// <summary>
        /// A non-null parse replaces the stored tournament histories as a whole.
        /// </summary>
        public void ParseTournamentData(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<TournamentsHistory>(rawData);
            if (jData != null)
            {
                GlobalData.StatsData.TournamentHistories = jData;
            }
        }

        [Serializable]
        public class TournamentsHistory
        {
            public TournamentHistory[] Histories { get; set; }
        }

        [Serializable]
        public class TournamentHistory
        {
            /// <summary>
            /// Declared order gives daily, weekly and monthly the values 0, 1 and 2.
            /// </summary>
            public enum TournamentType
            {
                daily,
                weekly,
                monthly
            }

            public TournamentType type;
            public int rank;
            public int reward;
        }

        #endregion

        #region Piggy Bank

        /// <summary>
        /// Records that fail to parse are ignored; parsed ones go through the version check below.
        /// </summary>
        public void ParsePiggyBankData(string rawData, uint version)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            if (jData != null)
            {
                ParsePiggyBankData(jData, version);
            }
        }

        /// <summary>
        /// Applied only when the version is greater than the stored one, which is then raised. Tier
        /// is set before "FullSince" is checked because the downgrade rule reads the current tier's
        /// definition. With daysUntilLowerTier 3, a bank full for 4 days is downgraded; 0 or less
        /// disables the rule.
        /// </summary>
        public void ParsePiggyBankData(JsonObject jData, uint version)
        {
            if (version <= PiggyBankManager.Instance.DataVersion)
            {
                return;
            }

            PiggyBankManager.Instance.DataVersion = version;

            object val;
            if (jData.TryGetValue("Tier", out val))
            {
                int tier = Convert.ToInt32(val);
                PiggyBankManager.Instance.CurrentTier = tier;
            }

            if (jData.ContainsKey("Coins"))
            {
                var balance = Convert.ToInt32(jData["Coins"]);
                PiggyBankManager.Instance.Balance = balance;
            }

            if (jData.ContainsKey("Created"))
            {
                DateTime timestamp =
                    TimerUtils.DateTimeFromTimestampInSeconds(Convert.ToInt64(jData["Created"]));
                PiggyBankManager.Instance.CreationTime = timestamp;
            }

            if (jData.ContainsKey("FullSince"))
            {
                DateTime timestamp =
                    TimerUtils.DateTimeFromTimestampInSeconds(Convert.ToInt64(jData["FullSince"]));
                int daysUntilLowerTier = PiggyBankManager.Instance.CurrentTierDefinition.daysUntilLowerTier;
                if (daysUntilLowerTier > 0)
                {
                    if (DateTime.UtcNow - timestamp > TimeSpan.FromDays(daysUntilLowerTier))
                    {
                        DowngradePiggyBank();
                    }
                }
            }
        }

        /// <summary>
        /// Tiers below 2 are never downgraded. The analytics event carries the tier ID before the
        /// change, then the tier drops by one locally and the server is told; tier 2 becomes 1.
        /// </summary>
        public void DowngradePiggyBank()
        {
            if (PiggyBankManager.Instance.CurrentTier < 2)
            {
                return;
            }

            FirebaseManager.LogPiggyBankDowngraded(PiggyBankManager.Instance.CurrentTierID);
            PiggyBankManager.Instance.CurrentTier--;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "DowngradePiggyBank", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Reads the older "PIG" format: "Coins" is the balance and "StartCapacity" true means tier
        /// 0, false tier 1. The piggy bank data version is not touched.
        /// </summary>
        public void ParsePigDataLegacy(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            if (jData != null)
            {
                if (jData.ContainsKey("Coins"))
                {
                    var balance = Convert.ToInt32(jData["Coins"]);
                    PiggyBankManager.Instance.Balance = balance;
                }

                if (jData.ContainsKey("StartCapacity"))
                {
                    var full = Convert.ToBoolean(jData["StartCapacity"]);
                    PiggyBankManager.Instance.CurrentTier = full ? 0 : 1;
                }
            }
        }

        #endregion

        /// <summary>
        /// Records that fail to parse are dropped; the object overload expects a non-null
        /// JsonObject.
        /// </summary>
        public void ParsePeriodData(string rawData, uint version = 0)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            if (jData != null)
            {
                ParsePeriodData(jData, version);
            }
        }


        /// <summary>
        /// Applies the current period record. A "Version" inside the record overrides the argument
        /// and is used only for the embedded subscriptions. A missing or rejected "Cards" entry
        /// asks the server to reset the card offer; "FreeChestReady" defaults to false and its
        /// signal fires either way; timer matches are reset to 0 on every call.
        /// </summary>
        public void ParsePeriodData(JsonObject jData, uint version = 0)
        {
            SignalParsePeriodData.Dispatch(jData);


            if (jData.ContainsKey("Version"))
            {
                version = Convert.ToUInt32(jData["Version"]);
            }


            if (jData.ContainsKey("UVAD"))
            {
                var usedVideoDouble = Convert.ToInt32(jData["UVAD"]);
                GlobalData.ApplicationData.UsedVideoAdDouble = usedVideoDouble;
            }

            if (jData.ContainsKey("ArenaIncome"))
            {
                var dailyIncome = Convert.ToInt32(jData["ArenaIncome"]);
                Assets.Scripts.Data.GlobalData.CampaignGlobalData.DailyIncome = dailyIncome;
            }

            if (jData.ContainsKey("RechardTimes"))
            {
                RechargTimeSet(jData["RechardTimes"]);
            }

            if (!jData.ContainsKey("Cards") || !SetCardOffer(jData["Cards"]))
            {
                    ResetOnlyCardsOffer();
            }

            if (jData.ContainsKey("SingleOfferVidsWatched"))
            {
                GlobalData.ApplicationData.SingleOfferVideosUsed =
                    Convert.ToInt32(jData["SingleOfferVidsWatched"]);
            }


            if (jData.ContainsKey("FreeChestReady"))
            {
                GlobalData.ApplicationDataLoaded.FreeChestReady =
                    Convert.ToBoolean(jData["FreeChestReady"]);
            }
            else
            {
                GlobalData.ApplicationDataLoaded.FreeChestReady = false;
            }

            GlobalData.ApplicationDataLoaded.SignalOnFreeChestReady.Dispatch();

            GlobalData.StatsData.TimerMatchesPlayed = 0;
            
            if (jData.ContainsKey("SubscribedSubscriptions"))
            {
                string rawData = Convert.ToString(jData["SubscribedSubscriptions"]);
                ParseSubscribedSubscriptions(rawData, version);
            }
        }

        public void ResetOnlyCardsOffer()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ResetOnlyCardsOffer", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Resturn true if card loaded is not null
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SetCardOffer(object data)
        {
            var offersBySlot = data as JsonObject;
            if (offersBySlot != null)
            {
                var cardssListOk = new List<CardOffer>();
                foreach (var slot in offersBySlot)
                {
                    int index = Int32.Parse(slot.Key);

                    var offer = slot.Value as JsonObject;
                    if (offer != null)
                    {
                        foreach (var data1 in offer)
                        {
                            string cardID = data1.Key;
                            int numBought = Convert.ToInt32(data1.Value);

                            CharacterCardID cID = CardIDUtils.ToEnum(cardID);
                            CardOffer tmpOffer = new CardOffer {cardID = cID, numBought = numBought};

                            if (cardssListOk.Count > index)
                            {
                                if (cardssListOk[index].cardID != CharacterCardID.Undefined)
                                {
                                    Debug.LogError("Try add item on same place");
                                    continue;
                                }
                            }

                            cardssListOk.Insert(index, tmpOffer);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                if (cardssListOk.Count > 0)
                {
                    OfferManager.Instance.SetCardOffer(cardssListOk);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The "AR" entry's string form is parsed by JsonUtility as a recharge time, and its
        /// seconds until recharge restart the offer period timer.
        /// </summary>
        public void RechargTimeSet(object dataFromRequest)
        {
            var returnTime = dataFromRequest as JsonObject;
            if (returnTime == null)
            {
                Debug.LogError("Is not JsonObject.");
                return;
            }
            
            if (returnTime.ContainsKey("AR"))
            {
                var periodTime = JsonUtility.FromJson<VirtualCurrencyRechargeTime>(returnTime["AR"].ToString());
                int periodTimer = periodTime.SecondsToRecharge;
                OfferManager.Instance.SetPeriodTimer(periodTimer);
            }
        }

        public void ParseDailyData(string data)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(data);
            if (jData != null)
            {
                ParseDailyData(jData);
            }
        }

        public void ParseDailyData(JsonObject jData)
        {
        }

        public void ParseUserStats(string data)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(data);
            ParseUserStats(jData);
        }

        /// <summary>
        /// Zeroes the counters first, so a null object gives 0 played, 0 won, 0 lost and 0 timer
        /// matches while XP and streaks keep their values. Losses never go negative: 10 played and
        /// 7 won gives 3, 3 played and 5 won gives 0. Missing XP or streak keys inside a present
        /// object load 0.
        /// </summary>
        public void ParseUserStats(JsonObject jData)
        {
            int MatchesPlayed = 0;
            int MatchesWon = 0;
            int timerMatchesPlayed = 0;
            if (jData != null)
            {
                if (jData.ContainsKey("MatchesPlayed"))
                {
                    MatchesPlayed = Convert.ToInt32(jData["MatchesPlayed"]);
                }

                if (jData.ContainsKey("MatchesWon"))
                {
                    MatchesWon = Convert.ToInt32(jData["MatchesWon"]);
                }

                if (jData.ContainsKey("XP"))
                {
                    Player.LoadXP(Convert.ToInt32(jData["XP"]));
                }
                else
                {
                    Player.LoadXP(0);
                }

                if (jData.ContainsKey("LosingStreak"))
                {
                    Player.LosingStreak = Convert.ToInt32(jData["LosingStreak"]);
                }
                else
                {
                    Player.LosingStreak = 0;
                }

                if (jData.ContainsKey("WinningStreak"))
                {
                    Player.WinningStreak = Convert.ToInt32(jData["WinningStreak"]);
                }
                else
                {
                    Player.WinningStreak = 0;
                }
                
                if (jData.ContainsKey("TimerMatchesPlayed"))
                {
                    timerMatchesPlayed = Convert.ToInt32(jData["TimerMatchesPlayed"]);
                }
            }

            GlobalData.StatsData.TimerMatchesPlayed = timerMatchesPlayed;
            GlobalData.StatsData.MatchesPlayedMultiplayer = MatchesPlayed;
            GlobalData.StatsData.MatchesWonMultiplayer = MatchesWon;
            GlobalData.StatsData.MatchesLostMultiplayer = Mathf.Max(MatchesPlayed - MatchesWon, 0);
        }

        /// <summary>
        /// The whole hint set is replaced by the parsed record, and this runs with null when the
        /// "Hints" key is missing.
        /// </summary>
        public void ParseUserHints(string data)
        {
            GlobalData.OverwriteHints(PlayFabSimpleJson.DeserializeObject<Assets.Scripts.Data.Hints.HintsSO>(data));
        }

        /// <summary>
        /// Static helper for any player's stats text; returns "Played" and "Won", each 0 when
        /// missing or when the text does not parse.
        /// </summary>
        public static Dictionary<string, int> ParseLadderUserStats(string data)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(data);
            int MatchesPlayed = 0;
            int MatchesWon = 0;
            if (jData != null)
            {
                if (jData.ContainsKey("MatchesPlayed"))
                {
                    MatchesPlayed = Convert.ToInt32(jData["MatchesPlayed"]);
                }

                if (jData.ContainsKey("MatchesWon"))
                {
                    MatchesWon = Convert.ToInt32(jData["MatchesWon"]);
                }
            }

            var dic = new Dictionary<string, int>();
            dic.Add("Played", MatchesPlayed);
            dic.Add("Won", MatchesWon);
            return dic;
        }

        private void SetCardData(GetTitleDataResult data)
        {
            SetTitleData(data.Data);
        }

        #endregion
        /// <summary>
        /// Parses a title data map. A null or empty map logs and returns before bCardDataLoaded is
        /// set, so loading cannot complete from such a call. Each key is handled on its own;
        /// missing optional keys are skipped and a few required ones are logged.
        /// </summary>
        public void SetTitleData(Dictionary<string, string> data)
        {
            if (data == null || data.Count < 1)
            {
                Debug.LogError("Title data not load.");
                return;
            }

            SignalParseTitleData.Dispatch(data);

            string rawData;
            if (data.ContainsKey("CardRarityStats"))
            {
                rawData = data["CardRarityStats"];
                CardsStats cardsStatsDefinition = JsonUtility.FromJson<CardsStats>(rawData);
                if (cardsStatsDefinition != null)
                {
                    cardsStatsDefinition.SetConstant();
                }
                else
                {
                    Debug.LogError("Card Rarity stats not load corectly.");
                }
            }
            else
            {
                Debug.LogError("Card Rarity stats not load.");
            }


            if (data.ContainsKey("CardDefinition"))
            {
                rawData = data["CardDefinition"];
                CardsDefinition cardsDefinition = JsonUtility.FromJson<CardsDefinition>(rawData);
                if (cardsDefinition != null)
                {
                    cardsDefinition.SetDef();
                }
                else
                {
                    Debug.LogError("Card Definition not load corectly.");
                }
            }
            else
            {
                Debug.LogError("Card Definition not load.");
            }
            
            // Each equipment list starts with an Undefined entry of Common rarity at index 0,
            // followed by the server entries, before replacing the static definitions.
            if(data.ContainsKey("EquipmentDefinition"))
            {
                rawData = data["EquipmentDefinition"];
                
                JsonObject jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
                List<HatDefinition> hats = new List<HatDefinition>
                {
                    new HatDefinition()
                    {
                        ID = HatID.Undefined,
                        Rarity = RarityTag.Common
                    }
                };
                List<AccessoryDefinition> accessories = new List<AccessoryDefinition>
                {
                    new AccessoryDefinition()
                    {
                        ID = AccessoryID.Undefined,
                        Rarity = RarityTag.Common
                    }
                };

                ParseEquipmentDefinitions(hats, jData, "Hats");
                ParseEquipmentDefinitions(accessories, jData, "Accessories");
                
                ABaseCardDefinition<HatID, HatDefinition>.SetNewDefinitions(hats.ToArray());
                ABaseCardDefinition<AccessoryID, AccessoryDefinition>.SetNewDefinitions(accessories.ToArray());
            }

            // The cross-promo data is set first because the follow-up request for the games
            // already shown writes into it.
            if (data.ContainsKey("CrossPromo"))
            {
                rawData = data["CrossPromo"];
                CrossPromo = JsonUtility.FromJson<CrossPromoManager>(rawData);

                GetUserPublisherCPData();
            }

            if (data.ContainsKey("BossOpponents"))
            {
                rawData = data["BossOpponents"];
                SetBosses(rawData);
            }
            else
            {
                Debug.LogError("Boss Opponents not load.");
            }

            if (data.ContainsKey("PriceDefinition"))
            {
                rawData = data["PriceDefinition"];
                if (rawData != null)
                {
                    Currency.Instance.SetPriceTitleData(rawData);
                }
                else
                {
                    Debug.LogError("Price Definition not load corectly.");
                }
            }
            else
            {
                Debug.LogError("Card Definition not load.");
            }

            if (data.ContainsKey("_appData"))
            {
                rawData = data["_appData"];
                SetAppData(rawData);
            }

            if (data.ContainsKey("ChestDefinition"))
            {
                ParseChestDefinitions(data["ChestDefinition"]);
            }

            if (data.ContainsKey("ActivePromoCode"))
            {
                _actualPromoCode = data["ActivePromoCode"];
            }

            if (data.ContainsKey("DailyRewards"))
            {
                rawData = data["DailyRewards"];
                SetDailyRewards(rawData);
            }

            if (data.ContainsKey("DailyQuestsDefinition"))
            {
                rawData = data["DailyQuestsDefinition"];
            } 
            
            if (data.ContainsKey("LatestVersion"))
            {
                rawData = data["LatestVersion"];
                SetLatestVersion(rawData);
            }

            if (data.ContainsKey("SubscriptionDefsV43"))
            {
                rawData = data["SubscriptionDefsV43"];
                ParseSubscribtionDefs(rawData);
            }

            if (data.ContainsKey("PiggyBank"))
            {
                rawData = data["PiggyBank"];
                ParsePiggyBankDefs(rawData);
            }

            if (data.ContainsKey("PotionsDefinition"))
            {
                rawData = data["PotionsDefinition"];
                ParsePotionsDefs(rawData);
            }


            bCardDataLoaded = true;
            UpdateLoadingProgress();
        }

        /// <summary>
        /// Each definition is parsed separately, so one malformed entry is logged and skipped
        /// without stopping the rest; a missing section leaves only the seeded Undefined entry.
        /// </summary>
        private void ParseEquipmentDefinitions<TDef>(List<TDef> outputList, JsonObject equipmentTitleData, string item)
        {
            object val;
            if(equipmentTitleData.TryGetValue(item, out val))
            {
                JsonArray defs = PlayFabSimpleJson.DeserializeObject<JsonArray>(Convert.ToString(val));
                foreach(var jdef in defs)
                {
                    try
                    {
                        TDef def = PlayFabSimpleJson.DeserializeObject<TDef>(Convert.ToString(jdef));
                        outputList.Add(def);
                    }
                    catch(Exception ex)
                    {
                        Debug.LogError("Unknown equipment definition - see details below");
                        Debug.LogError(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Merges server chest definitions into the local chest objects. Entries without "ID" or
        /// without a local chest are logged and skipped. "UT" sets the unlock seconds, and "CR"
        /// replaces the chest's reward with a new AND root containing one reward per entry that has
        /// "T"; values other than "Card" and "Curr" still add an entry carrying only its "P"
        /// probability.
        /// </summary>
        private void ParseChestDefinitions(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            foreach (var kvp in jData)
            {
                var chestKey = kvp.Key;
                var chestDefinition =
                    PlayFabSimpleJson.DeserializeObject<JsonObject>(Convert.ToString(kvp.Value));

                if (!chestDefinition.ContainsKey("ID"))
                {
                    Debug.LogError("TitleData Chest definition for " + chestKey + " has no ID!");
                    continue;
                }

                var chestID = (ChestID) Convert.ToInt32(chestDefinition["ID"]);
                var localChest = SoccerCurrency.SoccerInstance.GetChest(chestID);
                if (localChest == null)
                {
                    Debug.LogError("Local definition not found for chest " + chestKey);
                    continue;
                }

                if (chestDefinition.ContainsKey("UT"))
                {
                    localChest.UnlockSeconds = Convert.ToInt32(chestDefinition["UT"]);
                }

                if (chestDefinition.ContainsKey("CR"))
                {
                    var rewards =
                        PlayFabSimpleJson.DeserializeObject<JsonArray>(Convert.ToString(chestDefinition["CR"]));

                    localChest.ConditionalReward = new ConditionalReward.ConditionalRewardLevel3();
                    localChest.ConditionalReward.Type = ConditionalReward.ConditionalRewardType.AND;

                    foreach (var jReward in rewards)
                    {
                        var entry =
                            PlayFabSimpleJson.DeserializeObject<JsonObject>(Convert.ToString(jReward));
                        if (!entry.ContainsKey("T"))
                        {
                            continue;
                        }

                        ConditionalReward.ConditionalRewardLevel2 newReward =
                            new ConditionalReward.ConditionalRewardLevel2();
                        switch (Convert.ToString(entry["T"]))
                        {
                            case "Card":
                                newReward.Type = ConditionalReward.ConditionalRewardType.Card;
                                newReward.RandomCardAmount = new RandomCardAmount();
                                newReward.RandomCardAmount.IsRandom = true;
                                if (entry.ContainsKey("IgnoreLock"))
                                {
                                    newReward.RandomCardAmount.IncludeLockedCards =
                                        Convert.ToBoolean(entry["IgnoreLock"]);
                                }

                                // A numeric "RT" selects a random card of that rarity value, e.g.
                                // "2" casts to (RarityTag)2; any other text is read as one
                                // specific card ID.
                                if (entry.ContainsKey("RT"))
                                {
                                    string alt = Convert.ToString(entry["RT"]);
                                    if (int.TryParse(alt, out var rarity))
                                    {
                                        newReward.RandomCardAmount.Type = RandomCardAmount.RewardType.Random;
                                        newReward.RandomCardAmount.Rarity = (RarityTag) rarity;
                                    }
                                    else
                                    {
                                        newReward.RandomCardAmount.Type = RandomCardAmount.RewardType.Specific;
                                        newReward.RandomCardAmount.CardID = CardIDUtils.ToEnum(alt);
                                    }
                                }

                                if (entry.ContainsKey("Min"))
                                {
                                    newReward.RandomCardAmount.MinAmount = Convert.ToInt32(entry["Min"]);
                                }

                                if (entry.ContainsKey("Max"))
                                {
                                    newReward.RandomCardAmount.MaxAmount = Convert.ToInt32(entry["Max"]);
                                }

                                break;
                            case "Curr":
                                newReward.Type = ConditionalReward.ConditionalRewardType.Currency;
                                newReward.RandomCurrencyAmount = new RandomCurrencyAmount();
                                newReward.RandomCurrencyAmount.IsRandom = true;
                                if (entry.ContainsKey("CT"))
                                {
                                    string alt = Convert.ToString(entry["CT"]);
                                    if (Currency.Instance.Abbreviations.ContainsKey(alt))
                                    {
                                        newReward.RandomCurrencyAmount.CurrencyID =
                                            Currency.Instance.AbbreviationToCurrencyID[alt];
                                    }
                                }

                                if (entry.ContainsKey("Min"))
                                {
                                    newReward.RandomCurrencyAmount.MinAmount = Convert.ToInt64(entry["Min"]);
                                }

                                if (entry.ContainsKey("Max"))
                                {
                                    newReward.RandomCurrencyAmount.MaxAmount = Convert.ToInt64(entry["Max"]);
                                }

                                break;
                        }

                        if (entry.ContainsKey("P"))
                        {
                            newReward.Probability = Convert.ToSingle(entry["P"]);
                        }


                        localChest.ConditionalReward.Rewards.Add(newReward);
                    }
                }
            }
        }

        public void ParsePotionsDefs(string rawData)
        {
        }

        /// <summary>
        /// A "ver" value that is not a string is stored as null; "Rew" is the reward amount for
        /// updating.
        /// </summary>
        private void SetLatestVersion(string rawData)
        {
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            if (jData.ContainsKey("ver"))
            {
                var loadedVer = jData["ver"] as string;
                GlobalData.ApplicationDataLoaded.Ver =loadedVer;
            }
            
            if (jData.ContainsKey("Rew"))
            {
                var reward = Convert.ToInt32(jData["Rew"]);
                GlobalData.ApplicationDataLoaded.RewardUpdate = reward;
            }
            
        }

        /// <summary>
        /// A boss with fewer than 1 reward crowns gets the file-wide GeneralRewardCrowns, e.g. 0
        /// becomes that general value.
        /// </summary>
        private void SetBosses(string rawData)
        {
            Assets.Scripts.Data.AppData.BossDefinitionsWrapper bosses =
                PlayFabSimpleJson.DeserializeObject<Assets.Scripts.Data.AppData.BossDefinitionsWrapper>(rawData);
            foreach (var boss in bosses.Bosses)
            {
                if (boss.RewardCrowns < 1)
                {
                    boss.RewardCrowns = bosses.GeneralRewardCrowns;
                }
            }

            GlobalData.ApplicationDataLoaded.BossesForLeagues = bosses.Bosses;
            GlobalData.ApplicationDataLoaded.CrownsSpaceAfterLeagues = bosses.CrownsSpaceAfterLeagues;
        }

        /// <summary>
        /// Builds the daily reward list from the "Rewards" array; each Name is mapped through
        /// Currency.Abbreviations, falling back to the name itself, and the list replaces the old
        /// one only when the array exists.
        /// </summary>
        private void SetDailyRewards(string rawData)
        {
            object data;
            var jData = PlayFabSimpleJson.DeserializeObject<JsonObject>(rawData);
            jData.TryGetValue("Rewards", out data);

            List<CurrencyAmount> temp = new List<CurrencyAmount>();
            if (data is IEnumerable array)
            {
                foreach (var entry in array)
                {
                    object name;
                    object amount;
                    var item = (JsonObject) entry;
                    item.TryGetValue("Name", out name);
                    item.TryGetValue("Amount", out amount);
                    string abrev;
                    if (!Currency.Instance.Abbreviations.TryGetValue(name.ToString(), out abrev))
                    {
                        abrev = name.ToString();
                    }

                    temp.Add(new CurrencyAmount(CurrencyUtils.SaveIDtoID(abrev), Convert.ToInt64(amount)));
                }

                DailyRewardsMgr.DailyRewards = temp.ToArray();
            }
        }

        public void AfterMatchDailyQuest()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "AfterMatchDailyQuestUpdate", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Requests the A/B override data, then applies each app data key that is present; missing
        /// keys keep their earlier values.
        /// </summary>
        private void SetAppData(string rawData)
        {
            GetABTestingOverrideData();
            var jData = PlayFabSimpleJson.DeserializeObject(rawData) as JsonObject;
            if (jData != null)
            {
                SignalSetAppData.Dispatch(jData);

                object val;

                if (jData.TryGetValue("VART", out val))
                {
                    var timeOfVideoReady = Convert.ToInt32(val);
                    GlobalData.ApplicationData.VideoAdRemoveTime = timeOfVideoReady;
                }

                if (jData.TryGetValue("MUVART", out val))
                {
                    var maxUsesPerDay = Convert.ToInt32(val);
                    GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeSmall = maxUsesPerDay;
                }

                if (jData.TryGetValue("MUVARTB", out val))
                {
                    var maxUsesPerDay = Convert.ToInt32(val);
                    GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeBig = maxUsesPerDay;
                }

                if (jData.TryGetValue("FrequnecyPeriodDataReset", out val))
                {
                    _frequnecyPeriodDataReset = Convert.ToInt32(val);
                }

                // Sets the crowns needed to unlock the first match of each league, using only as
                // many entries as both the league list and the array hold; with 3 leagues and 5
                // values the last 2 values are ignored.
                if (jData.TryGetValue("LNMPP", out val))
                {
                    JsonArray arr =
                        PlayFabSimpleJson.DeserializeObject(Convert.ToString(val)) as JsonArray;
                    var seasons = MultiplayerLeaguesManager.Instance.Seasons;
                    for (int i = Mathf.Min(seasons.Count, arr.Count), index = 0; index < i; index++)
                    {
                        ASeasonMatch match = seasons[index].GetFirstMatch();
                        match.CrownsRequirement.CrownsToUnlock = Convert.ToInt32(arr[index]);
                    }
                }

                if (jData.TryGetValue("LMCN", out val))
                {
                    JsonArray arr =
                        PlayFabSimpleJson.DeserializeObject(Convert.ToString(val)) as JsonArray;
                    var seasons = MultiplayerLeaguesManager.Instance.Seasons;
                    for (int i = Mathf.Min(seasons.Count, arr.Count), index = 0; index < i; index++)
                    {
                        var season = seasons[index] as MultiplayerLeague;
                    }
                }

                // Replaces the static XP table with one entry per array value, so its length
                // follows the server array.
                if (jData.TryGetValue("XPNeededToLvl", out val))
                {
                    JsonArray arr =
                        PlayFabSimpleJson.DeserializeObject(Convert.ToString(val)) as JsonArray;
                    PlayerProfile.XPOnLevel = new int[arr.Count];
                    for (int i = 0; i < arr.Count; i++)
                    {
                        PlayerProfile.XPOnLevel[i] = Convert.ToInt32(arr[i]);
                    }
                }

                // One reward array per level: a level entry that is not an array becomes an empty
                // array, and an item that is not an object becomes null.
                if (jData.TryGetValue("RewardForLvl", out val))
                {
                    JsonArray arr =
                        PlayFabSimpleJson.DeserializeObject(Convert.ToString(val)) as JsonArray;
                    Player.LevelRewards = new List<CurrencyAmount[]>();
                    for (int i = 0; i < arr.Count; i++)
                    {
                        JsonArray tmp = arr[i] as JsonArray;
                        CurrencyAmount[] reward;
                        if (tmp != null)
                        {
                            reward = new CurrencyAmount[tmp.Count];
                            for (int j = 0; j < tmp.Count; j++)
                            {
                                JsonObject value = tmp[j] as JsonObject;
                                if (value != null)
                                {
                                    var currencyAmount = Currency.ParseCurrencyAmount(value);
                                    reward[j] = currencyAmount;
                                }
                                else
                                {
                                    reward[j] = null;
                                }
                            }
                        }
                        else
                        {
                            reward = new CurrencyAmount[0];
                        }

                        Player.LevelRewards.Add(reward);
                    }
                }

                if (jData.TryGetValue("FBRew", out val))
                {
                    int FBReward = Convert.ToInt32(val);
                    GlobalData.ApplicationData.FBReward = FBReward;
                }

                if (jData.TryGetValue("InstagramRew", out val))
                {
                    int FBReward = Convert.ToInt32(val);
                    GlobalData.ApplicationData.InstagramReward = FBReward;
                }
                
                if (jData.TryGetValue("PigFeedAmt", out val))
                {
                    var feedAmount = Convert.ToInt32(val);
                    PiggyBankManager.Instance.FeedAmount = feedAmount;
                }

                if (jData.TryGetValue("GSPE", out val))
                {
                    GoalShrinkPerElimination = Convert.ToSingle(val);
                }

                if (jData.TryGetValue("MaxSkipAds", out val))
                {
                    GlobalData.ApplicationDataLoaded.MaxSkippedAds = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("AddSkipAdOnWatch", out val))
                {
                    GlobalData.ApplicationDataLoaded.AddSkipAdOnWatch = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("MaxWinningStreak", out val))
                {
                    GlobalData.ApplicationDataLoaded.MaxWinningStreak = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("MaxLosingStreak", out val))
                {
                    GlobalData.ApplicationDataLoaded.MaxLosingStreak = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("BaseNumSwitch", out val))
                {
                    GlobalData.ApplicationDataLoaded.BaseSwitchesCount = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("BuyNumSwitch", out val))
                {
                    GlobalData.ApplicationDataLoaded.BuyNumSwitch = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("VideoBuyNumSwitch", out val))
                {
                    GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("MaxUsedVideoSwitch", out val))
                {
                    GlobalData.ApplicationDataLoaded.MaxUsedVideoSwitch = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("MaxNumOfFoodAds", out val))
                {
                    GlobalData.ApplicationDataLoaded.MaxNumOfFoodAds = Convert.ToInt32(val);
                }


                if (jData.TryGetValue("NumMatchesBeforeShowDouble", out val))
                {
                    GlobalData.ApplicationDataLoaded.NumMatchesBeforeShowDouble = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("MatchesPlayedForInterstitial", out val))
                {
                    Singleton<AAdsManager>.Instance.MatchesPlayedForInterstitial = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("NumOfFoodPerVideoAd", out val))
                {
                    GlobalData.ApplicationDataLoaded.NumOfFoodPerVideoAd = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("OfferTimeSpaceShow", out val))
                {
                    GlobalData.ApplicationDataLoaded.OfferTimeSpaceShow = Convert.ToInt32(val);
                }

                // The free offer is replaced only when the entry is an object that parses to a
                // non-null currency amount.
                if (jData.TryGetValue("FreeOffer", out val))
                {
                    var jAmount = val as JsonObject;
                    if (jAmount != null)
                    {
                        CurrencyAmount freeOffer = Currency.ParseCurrencyAmount(jAmount);
                        if (freeOffer != null)
                        {
                            GlobalData.ApplicationDataLoaded.FreeOffer = freeOffer;
                        }
                    }
                }

                if (jData.TryGetValue("CmpDifficultyReqTotalStars", out val))
                {
                    SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars =
                        PlayFabSimpleJson.DeserializeObject<int[]>(Convert.ToString(val));
                }

                if (jData.TryGetValue("CmpDifficultyMod", out val))
                {
                    SoccerCampaignsManager.Instance.DifficultyMod =
                        PlayFabSimpleJson.DeserializeObject<float[]>(Convert.ToString(val));
                }

                if (jData.TryGetValue("XPPerWin", out val))
                {
                    GlobalData.ApplicationDataLoaded.XPPerWin = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("MatchEnergyPriceCmp", out val))
                {
                    GlobalData.ApplicationDataLoaded.MatchEnergyPriceCmp = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("SuperpowerFromMatches", out val))
                {
                    GlobalData.ApplicationDataLoaded.SuperpowerFromMatches = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("SuperpowerOpponentFromMatches", out val))
                {
                    GlobalData.ApplicationDataLoaded.SuperpowerOpponentFromMatches = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("ShowLowKickFromMatches", out val))
                {
                    GlobalData.ApplicationDataLoaded.ShowLowKickFromMatches = Convert.ToInt32(val);
                }

                if (jData.TryGetValue("OnboardingChestsUntilMatchesWon", out val))
                {
                    GlobalData.ApplicationDataLoaded.OnboardingChestsUntilMatchesWon = Convert.ToInt32(val);
                }
            }
        }


        #region TitleData Cheks

        /// <summary>
        /// Editor context-menu helper that builds catalog JSON for every player avatar card through
        /// CreateItemsRecord.
        /// </summary>
        [ContextMenu("items")]
        private void CreateCardRecord()
        {
            StringBuilder stry = new StringBuilder();
            List<CatalogItem> items = new List<CatalogItem>();
            for (int i = 0; i < LeveledCardPresets.Instance.AvatarsDefinition.AvatarsForPlayers.Count; i++)
            {
                CharacterCardID cardId = LeveledCardPresets.Instance.AvatarsDefinition.AvatarsForPlayers[i].CardId;
                stry.Append(CreateItemsRecord(cardId.ToString(), new string[]{"cards"},"Card", "Basic catalog", true));
            }
        }

        /// <summary>
        /// Writes one catalog item as a JSON object followed by a comma, so records can be
        /// concatenated inside an array. Values are written unescaped. An empty itemClass writes
        /// the quoted text "null", and tags {"cards"} become "Tags": ["cards"].
        /// </summary>
        public string CreateItemsRecord(string ID, string[] tags, string itemClass="", string catalog = "Basic catalog", bool stackable = false)
        {
            StringBuilder bb = new StringBuilder();
            bb.Append("{\"ItemID\":\"");
            bb.Append(ID);
            bb.Append("\",\"ItemClass\":\"");
            bb.Append(itemClass == string.Empty ? "null" : itemClass);
            bb.Append("\",\"CatalogVersion\": \"");
            bb.Append(catalog);
            bb.Append("\",\"DisplayName\": null,\"Description\": null,\"VirtualCurrencyPrices\": { },"
                      + "\"RealCurrencyPrices\": null,\"Tags\": [");
            for (int i = 0; i < tags.Length; i++)
            {
                bb.Append("\"");
                bb.Append((tags[i]));
                bb.Append("\"");
                if (tags.Length - 1 != i)
                {
                    bb.Append(",");
                }
            }

            bb.Append(
                "],\"CustomData\": null,\"Consumable\": {\"UsageCount\": null,\"UsagePeriod\": null,\"UsagePeriodGroup\": null}," +
                "\"Container\": null,\"Bundle\": null,\"CanBecomeCharacter\": false,\"IsStackable\": ");
            bb.Append((stackable? "true":"false"));
            bb.Append(",\"IsTradable\": false,\"ItemImageUrl\": null,\"IsLimitedEdition\": false,\"InitialLimitedEditionCount\": 0},");
            
            return bb.ToString();
        }

        #endregion

        public void SimulatePauseGame(bool pause)
        {
            Debug.LogError("Call function for testing only in editor");
        }

        /// <summary>
        /// While loading, returns the share of the eight counted flags that are true, e.g. 6 of 8
        /// gives 0.75. When all are true it clears _bLoading, dispatches everything-loaded, sets
        /// remove-ads from IsPremiumUser and dispatches data-sync. Afterwards it returns 1 at once,
        /// so the completion step runs only once per process.
        /// </summary>
        public float UpdateLoadingProgress()
        {
            if (!_bLoading)
            {
                return 1;
            }

            List<bool> checks = new List<bool>()
            {
                bInventoryLoaded,
                bCardDataLoaded,
                bUserRODLoaded,
                bPricesLoaded,
                bPlayerProfileLoaded,
                bPlayerStatisticsLoaded,
                bOpponentLoaded,
                bVersionCheckOk
            };

            int totalNum = checks.Count;
            int numLoaded = checks.Count(c => c == true);
            bool loadingComplete = numLoaded == totalNum;

            if (!loadingComplete)
            {
                _loadingProgress = (float) numLoaded / totalNum;
                return _loadingProgress;
            }

            _bLoading = false;
            _signalOnEverythingLoaded.Dispatch();
            _loadingProgress = 1;
            
            Singleton<AAdsManager>.Instance.HasRemoveAds = IsPremiumUser;
            FirstSyncDone = true;
            SignalOnDataSyncDone.Dispatch();
            return 1;
        }

        /// <summary>
        /// Sends the app version; the answer drives the update prompt and the update reward in
        /// CheckVersionCallback.
        /// </summary>
        public void CheckVersion()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "CheckVersion", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CheckVersionCallback, OnApiError);
        }

        public void ClaimCrossPromo(string name, int reward)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ClaimCrossPromo", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {Name = name, Reward = reward}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Needs _playfabId and a CrossPromo object, which SetTitleData assigns right before
        /// calling this.
        /// </summary>
        private void GetUserPublisherCPData()
        {
            PlayFabClientAPI.GetUserPublisherData(
                new GetUserDataRequest
                {
                    PlayFabId = _playfabId,
                    Keys = new List<string> {"CrossPromoShowed"}
                }, OnGetShowedCrossPromoSuccess, OnApiError);
        }

        /// <summary>
        /// Replaces the list of shown cross-promo games with the stored "CrossPromoShowed" list; a
        /// missing record leaves it unchanged.
        /// </summary>
        private void OnGetShowedCrossPromoSuccess(GetUserDataResult result)
        {
            if (result == null || result.Data == null || !result.Data.ContainsKey("CrossPromoShowed"))
            {
                return;
            }

            UserDataRecord recordedCampaign;
            result.Data.TryGetValue("CrossPromoShowed", out recordedCampaign);
            var rawData = result.Data["CrossPromoShowed"].Value;
            CrossPromo.ShowedGames = PlayFabSimpleJson.DeserializeObject<List<string>>(rawData);
        }

        /// <summary>
        /// The cloud result is an integer. -1 opens the update window and returns before the
        /// version flag is set, so loading does not complete. A positive value queues the coins for
        /// display and adds them now if the inventory is loaded, or keeps them for
        /// SetUserInventoryAndCurrencies; the deferred value replaces any earlier one. 0 only marks
        /// the check done.
        /// </summary>
        private void CheckVersionCallback(ExecuteCloudScriptResult result)
        {
            int reward = Convert.ToInt32(result.FunctionResult);
            if(reward == -1)
            {
                WindowMgr.OpenWindowOnRoot(WindowID.UpdateVersion);
                return;
            }
            if (reward > 0)
            {
                PendingRewardsToDisplay.Enqueue(
                    new System.Collections.Generic.List<CurrencyAmount>
                        {new CurrencyAmount(CurrencyID.Coins, reward)});
                if (bInventoryLoaded)
                {
                    Currencies["CN"] += reward;
                    Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, reward);
                }
                else
                {
                    _pendingRewardForUpdate = reward;
                }
            }
            
            bVersionCheckOk = true;
            UpdateLoadingProgress();
        }

        public void RequestAppUpdateReward()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "RequestAppUpdateReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        internal void LogUseVideoReward()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "LogUseVideoReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Sent to the server by its name, e.g. "FreeCardsCountMismatch".
        /// </summary>
        public enum DataResyncContext
        {
            FreeCardsCountMismatch
        }

        /// <summary>
        /// A player's data record as a cloud function sends it back (named by the clan replies; no
        /// member is read yet).
        /// </summary>
        [Serializable]
        public class UserGenericData
        {
        }

        public void ReportDataResync(DataResyncContext dRcontext)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ReportDataResync", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {context = dRcontext.ToString()}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// The caller's action receives the raw result, so the checker is not used for promo codes.
        /// </summary>
        public void RequestPromoCodeReward(string textInput, Action<ExecuteCloudScriptResult> action)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "RequestPromoCodeReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {input = textInput}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, action, OnApiError);
        }

        /// <summary>
        /// The answer goes through the reflection checker under the name "CheckAvailableOffers".
        /// </summary>
        public void GetActualSpecialOffers()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "CheckAvailableOffers", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void BuySpecialOffer(string offerID)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "BuySpecialOffer", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {chosenOfferID = offerID}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #region PlayerData

        public void GetPlayerInfo()
        {
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest()
            {
                PlayFabId = _playfabId,
                ProfileConstraints = _profileConstraints
            }, OnPlayerInfoLoaded, OnApiError);
        }

        private void OnPlayerInfoLoaded(GetPlayerProfileResult result)
        {
            SetPlayerInfoLoaded(result.PlayerProfile);
        }

        /// <summary>
        /// A null profile starts another profile request and returns, so the flag is set only once
        /// a profile arrives. A blank display name is replaced by a random guest name; country
        /// comes from the first location if it has a country code; lifetime USD spend is stored
        /// when present.
        /// </summary>
        private void SetPlayerInfoLoaded(PlayerProfileModel profil)
        {
            if (profil == null)
            {
                GetPlayerInfo();
                return;
            }

            if (!string.IsNullOrEmpty(profil.DisplayName))
            {
                PlayerName = profil.DisplayName;
                _signalOnPlayerNameLoaded.Dispatch();
            }
            else
            {
                RandomizeUserName();
            }

            if (profil.Locations != null && profil.Locations.Count > 0 && profil.Locations[0].CountryCode.HasValue)
            {
                PlayerCountry = profil.Locations[0].CountryCode.Value.ToString();
            }

            if (profil.TotalValueToDateInUSD.HasValue)
            {
                Player.ValueToDateInUSD = profil.TotalValueToDateInUSD.Value;
            }

            bPlayerProfileLoaded = true;
            UpdateLoadingProgress();
        }

        public void SetUserName(string name)
        {
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
            {
                DisplayName = name
            }, OnPlayerNameChanged, OnPlayerNameChangeFailed);
        }

        /// <summary>
        /// Random.Range with integers excludes the upper bound, so names run from "Guest1000000" to
        /// "Guest9999998" and bNameEntered reads false for them.
        /// </summary>
        private void RandomizeUserName()
        {
            var name = "Guest" + UnityEngine.Random.Range(1000000, 9999999);
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
            {
                DisplayName = name
            }, OnPlayerNameChanged, OnApiError);
        }

        /// <summary>
        /// A blank answer draws another guest name. A name equal to the current one counts as a
        /// failed change; a different name is stored and announced.
        /// </summary>
        private void OnPlayerNameChanged(UpdateUserTitleDisplayNameResult result)
        {
            if (string.IsNullOrEmpty(result.DisplayName))
            {
                RandomizeUserName();
                return;
            }

            bool nameEqual = result.DisplayName == PlayerName;
            if (nameEqual)
            {
                _signalOnPlayerNameChangeFailed.Dispatch();
            }
            else
            {
                PlayerName = result.DisplayName;
                _signalOnPlayerNameLoaded.Dispatch();
            }
        }

        /// <summary>
        /// Tells name listeners first, then shows the usual error window.
        /// </summary>
        private void OnPlayerNameChangeFailed(PlayFabError error)
        {
            _signalOnPlayerNameChangeFailed.Dispatch();
            OnApiError(error);
        }

        #endregion

        #region Opponent

        /// <summary>
        /// Parameterless form used as a signal listener: it removes itself so it runs once, then
        /// requests an opponent without a player ID.
        /// </summary>
        public void GetOpponentTeam()
        {
            MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(GetOpponentTeam);
            GetOpponentTeam(null);
        }


        /// <summary>
        /// A request already in flight blocks new ones. The flag is set before sending and cleared
        /// here only on error; the success callback belongs to MultiplayerData.
        /// </summary>
        public void GetOpponentTeam(string playerID = null)
        {
            if (!MultiplayerData.IsCurrentlyGettingOpponent)
            {
                MultiplayerData.IsCurrentlyGettingOpponent = true;

                var getOpponent = new ExecuteCloudScriptRequest
                {
                    FunctionName = "GetOpponent", // Arbitrary function name (must exist on your uploaded cloud.js file)
                    FunctionParameter = new {ID = playerID, ver = Application.version}, // The parameter provided to your function 
                    RevisionSelection = CloudScriptRevision,
                    GeneratePlayStreamEvent = true,
                };

                PlayFabClientAPI.ExecuteCloudScript(getOpponent, MultiplayerData.OnOpponentTeamReceivedCallback,
                    error =>
                    {
                        MultiplayerData.IsCurrentlyGettingOpponent = false;
                        OnApiError(error);
                    });
            }
        }

        /// <summary>
        /// Same in-flight guard as GetOpponentTeam, but asks the tournament cloud function with the
        /// app version.
        /// </summary>
        public void GetTournamentOpponent()
        {
            if (!MultiplayerData.IsCurrentlyGettingOpponent)
            {
                MultiplayerData.IsCurrentlyGettingOpponent = true;
                var getOpponent = new ExecuteCloudScriptRequest
                {
                    FunctionName =
                        "GetTournamentOpponent", // Arbitrary function name (must exist on your uploaded cloud.js file)
                    FunctionParameter = new {ver = Application.version}, // The parameter provided to your function 
                    RevisionSelection = CloudScriptRevision,
                    GeneratePlayStreamEvent = true,
                };

                PlayFabClientAPI.ExecuteCloudScript(getOpponent,
                    MultiplayerData.OnTournamentOpponentReceivedCallback,
                    error =>
                    {
                        MultiplayerData.IsCurrentlyGettingOpponent = false;
                        OnApiError(error);
                    });
            }
        }

        public void EvolveCard(CharacterCardID card, int UsedLevels)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "EvolveCard", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    ID = card.ToString(), Count = UsedLevels, ver = Application.version
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Same cloud function as the two-argument form, additionally sending the new name and the
        /// chosen ability index.
        /// </summary>
        internal void EvolveCard(CharacterCardID cardID, int UsedLevels, string Name, int SelectedAbility)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "EvolveCard", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    ID = cardID.ToString(),
                    Count = UsedLevels,
                    Name = Name,
                    Ability = SelectedAbility,
                    ver = Application.version
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }
        
        /// <summary>
        /// One-shot listener: removes itself, then requests a tournament opponent unless the loaded
        /// one already is one.
        /// </summary>
        private void EnsureTournamentOpponent()
        {
            MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(EnsureTournamentOpponent);
            if (!MultiplayerData.IsTournament)
            {
                GetTournamentOpponent();
            }
        }

        public void DeleteTournamentReward()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "DeleteTournamentReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// One-shot listener mirroring EnsureTournamentOpponent: a tournament opponent is replaced
        /// by a regular one.
        /// </summary>
        private void EnsureNonTournamentOpponent()
        {
            MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(EnsureNonTournamentOpponent);
            if (MultiplayerData.IsTournament)
            {
                GetOpponentTeam();
            }
        }

        /// <summary>
        /// Clears the in-flight flag first so the immediate retry is not blocked, then reports the
        /// error.
        /// </summary>
        private void OnGetOpponentTeamFailed(PlayFabError error)
        {
            MultiplayerData.IsCurrentlyGettingOpponent = false;
            GetOpponentTeam();
            OnApiError(error);
        }

        #endregion

        #region History

        public void GetHistoryboard()
        {
            PlayFabClientAPI.GetUserReadOnlyData(
                new GetUserDataRequest
                {
                    PlayFabId = _playfabId,
                    Keys = new List<string> {"History"}
                }, OnGetHistoryboardSuccess, OnApiError);
        }

        /// <summary>
        /// The loaded signal fires even when no "History" record exists and the board stays
        /// unchanged.
        /// </summary>
        private void OnGetHistoryboardSuccess(GetUserDataResult result)
        {
            ParseHistoryData(result);
            _signalOnHistoryboardLoaded.Dispatch();
        }

        public void ParseHistoryData(GetUserDataResult result)
        {
            if (result == null || result.Data == null || !result.Data.ContainsKey("History"))
            {
                return;
            }

            var rawData = result.Data["History"].Value;
            board = PlayFabSimpleJson.DeserializeObject<Historyboard>(rawData);
        }

        /// <summary>
        /// Properties rather than fields, read by PlayFabSimpleJson from the "History" record.
        /// </summary>
        [Serializable]
        public class Historyboard
        {
            public Match[] Matches { get; set; }
        }

        [Serializable]
        public class Match
        {
            public int Yscore { get; set; }
            public int Oscore { get; set; }
            public int Crowns { get; set; }
            public string Oname { get; set; }
            public string OID { get; set; }
            public bool Initiator { get; set; }
            public bool Revenge { get; set; }
            public int ID { get; set; }
            public string Country { get; set; }
        }

        #endregion

        #region Tutorial

        public void TutorialCompleted(List<string> tutorial)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "TutorialFinished", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {tutorials = tutorial.ToArray()}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void TutorialSkipped()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "TutorialSkip", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #endregion

        #region Revenge

        public void updateRevenge(int ID, string OID)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "updateRevenge", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ID = ID, OID = OID, ver = Application.version},
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #endregion

        #region Questboard

        public void GetQuestboard()
        {
            PlayFabClientAPI.GetUserReadOnlyData(
                new GetUserDataRequest
                {
                    PlayFabId = _playfabId,
                    Keys = new List<string> {"DQuests"}
                }, OnGetQuestboardSuccess, OnApiError);
        }

        /// <summary>
        /// Like the history handler, the loaded signal fires even when "DQuests" is missing.
        /// </summary>
        private void OnGetQuestboardSuccess(GetUserDataResult result)
        {
            ParseQuestData(result);
            _signalOnQuestboardLoaded.Dispatch();
        }

        public void ParseQuestData(GetUserDataResult result)
        {
            if (result == null || result.Data == null || !result.Data.ContainsKey("DQuests"))
            {
                return;
            }

            var rawData = result.Data["DQuests"].Value;

            SetQuestboard(rawData);
        }

        [ContextMenu("TestSubscriptionFunc")]
        void TestSubscriptionFunc()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "TestLastMidnightFunc", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Replaces the whole quest board with the parsed record.
        /// </summary>
        public void SetQuestboard(string data)
        {
            Qboard = PlayFabSimpleJson.DeserializeObject<Questboard>(data);
        }

        [Serializable]
        public class Questboard
        {
            public Quest[] QuestsData { get; set; }
        }

        [Serializable]
        public class Quest
        {
            public string id { get; set; }
            public int value { get; set; }
            public int threshold_value { get; set; }
            public int reward { get; set; }
            public bool claimed { get; set; }
        }

        /// <summary>
        /// Editor context-menu entry that adds 10 uses to a test item.
        /// </summary>
        [ContextMenu("test AddItems")]
        void TestAddCardCat()
        {
            AddItemUses("TestingProblemMaker",10);
        }

        [ContextMenu("Print match star requirements to log")]
        void PrintMatchStarReqsToLog()
        {
            var mastarDatas = SoccerCampaignsManager.Instance.Seasons.Cast<SoccerSeason>().Select(s => {
                                       return s.MatchStarsPreset.ToMatchStarsPresetData();
                                               }).ToList();
        }

        /// <summary>
        /// Editor helper that builds {"Cards": [...]} from every character card definition, with
        /// commas only between entries.
        /// </summary>
        [ContextMenu("(Debug) Export card definitions to log")]
        public void ExportCardDefinitions()
        {
            var sb = new StringBuilder();
            sb.Append("{\"Cards\": [");
            var defs = CharacterCardDefinition.Definitions;
            for(int i = 0; i < defs.Length; i++)
            {
                string cardDefJson = JsonUtility.ToJson(CardDef.CardDefFromCardDefinition(defs[i]));
                sb.Append(cardDefJson);
                if(i < defs.Length - 1)
                    sb.Append(",");
            }
            sb.Append("]}");
        }

        [ContextMenu("(Debug) latest season, match")]
        public void LogLatestMatch()
        {
            string sID;
            string mID;
            MultiplayerLeaguesManager.Instance.GetCurrentMatch(out sID, out mID);
        }

        /// <summary>
        /// Raises the local daily income before the server call, so GetRemainingDailyIncome shrinks
        /// at once.
        /// </summary>
        public void AddDailyIncome(int coins)
        {
            GlobalData.CampaignGlobalData.DailyIncome += coins;

            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "TmpMatchCoins", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {AddCoins = coins}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// League maximum minus income so far, e.g. 500 and 320 give 180; the result goes negative
        /// when income exceeds the maximum. The current season must be a MultiplayerLeague.
        /// </summary>
        public int GetRemainingDailyIncome()
        {
            string seasonID;
            string matchID;
            MultiplayerLeaguesManager.Instance.GetCurrentMatch(out seasonID, out matchID);
            MultiplayerLeague mpLeague = MultiplayerLeaguesManager.Instance.GetSeason(seasonID) as MultiplayerLeague;
            int leagueMaxIncome = mpLeague.MaxPeriodCoins;
            return leagueMaxIncome - GlobalData.CampaignGlobalData.DailyIncome;
        }

        public int GetPeriodFrequence()
        {
            return _frequnecyPeriodDataReset;
        }
        #endregion

        #region Continue Reward

        public void RequestFBPromoReward()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "RequestFBPromoReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void RequestInstagramPromoReward()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "RequestInstagramPromoReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #endregion


        /// <summary>
        /// Writes a "LoadingTimeoutError" event listing every loader flag and the loading state;
        /// the UserData slot always holds "ignored".
        /// </summary>
        public void LogLoadingTimeoutError()
        {
            var body = new Dictionary<string, object>();
            body.Add("progress", string.Format(
                    "Inventory: {0}\nCardData: {1}\nUserData: {2}\nUserROD: {3}\nPrices: {4}\nPlayerProfile: {5}\nPlayerStats: {6}\nOpponent: {7}\nVersionCheck: {8}\n\nLoading (before setting to false): {9}",
                    bInventoryLoaded, bCardDataLoaded, "ignored", bUserRODLoaded, bPricesLoaded, bPlayerProfileLoaded,
                    bPlayerStatisticsLoaded, bOpponentLoaded,bVersionCheckOk, _bLoading));
            PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest()
            {
                EventName = "LoadingTimeoutError",
                Body = body
            }, WritePlayerEventCallback, OnApiError);
        }

        #region ClientErrors

        /// <summary>
        /// Error logs are forwarded only while this component is enabled.
        /// </summary>
        private void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Only LogType.Error is forwarded, not exceptions or asserts; message and stack are cut to
        /// 400 characters. The empty error handler matters: OnApiError logs with Debug.LogError,
        /// which would come back here and send another event for each failure.
        /// </summary>
        private void HandleLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Error)
            {
                var body = new Dictionary<string, object>();
                body.Add("message", message.Substring(0, Mathf.Min(400, message.Length)));
                body.Add("stackTrace", stackTrace.Substring(0, Mathf.Min(400, stackTrace.Length)));
                PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest()
                {
                    EventName = "ClientError",
                    Body = body
                }, WritePlayerEventCallback, error => { });
            }
        }

        private void WritePlayerEventCallback(WriteEventResponse result)
        {
        }

        #endregion

        public void PigVideoCompleted()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "PigVideoCompleted", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {ver = Application.version},
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void ClaimQuest(string id, int reward, bool video)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimDailyQuest",
                FunctionParameter = new {ID = id, Reward = reward, Video = video}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #region Daily rewards

        public void InitializeDailyReward()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "InitializeDailyReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #endregion


        /// <summary>
        /// Repeats the price Multiplier times, clamped to at least 1: 3 sends [p, p, p], while 0 or
        /// a negative value sends one.
        /// </summary>
        public void PayFromPriceTable(PriceNames price, int Multiplier = 1)
        {
            Multiplier = Mathf.Max(Multiplier, 1);
            PriceNames[] arr = new PriceNames[Multiplier];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = price;
            }

            PayFromPriceTable(arr);
        }

        /// <summary>
        /// Every price must map to an abbreviation; the first unknown one logs and cancels the
        /// whole payment, so nothing is sent.
        /// </summary>
        public void PayFromPriceTable(PriceNames[] prices)
        {
            string[] arr = new string[prices.Length];
            for (int i = 0; i < prices.Length; i++)
            {
                string priceAbbreviations = Currency.GetPriceNameAbbreviations(prices[i]);
                if (priceAbbreviations != null)
                {
                    arr[i] = priceAbbreviations;
                }
                else
                {
                    Debug.LogError("Unknow PriceAbbreviations: " + prices[i]);
                    return;
                }
            }

            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "PayFromPriceTable", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {PricesID = arr}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void BuyInstantChests(string bundleID)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "BuyInstantChests", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new {itemID = bundleID}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// The currency ID becomes its save ID, which is mapped through AbbreviationsRev when
        /// present and otherwise sent as is.
        /// </summary>
        public void ClaimDailyReward(int index, CurrencyID id, int value, bool bDoubleAmount)
        {
            string priceIDAbbrev = CurrencyUtils.IDToSaveID(id);
            string abbrev;
            if (!Currency.Instance.AbbreviationsRev.TryGetValue(priceIDAbbrev, out abbrev))
            {
                abbrev = priceIDAbbrev.ToString();
            }
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ClaimDailyReward", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter =
                    new {Index = index, ID = abbrev, Value = value, bDouble = bDoubleAmount}, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void ClaimCampaignChest(int seasonIndex, int chestIndex, int difficulty)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "ClaimCampaignChest", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    seasonIndex = seasonIndex, chestIndex = chestIndex, difficulty = difficulty
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void SavePlayerQuality(int seasonIndex, float quality, int difficulty)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "SavePlayerTeamQuality", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    seasonIndex = seasonIndex, quality = quality, difficulty = difficulty
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void BuyVCSingleOffer(int boughtAmount, int diamondsPaid, bool videoWatched)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "BuyVCSingleOffer", // Arbitrary function name (must exist on your uploaded cloud.js file)
                FunctionParameter = new
                {
                    BoughtAmount = boughtAmount, DiamondsPaid = diamondsPaid, VideoWatched = videoWatched
                }, // The parameter provided to your function 
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        #region New Player Offer

        /// <summary>
        /// Also runs from ParseDataFromLoad for accounts flagged new at login.
        /// </summary>
        [ContextMenu("(Debug) GrantFirstPurchaseToken")]
        public void GrantFirstPurchaseToken()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName =
                    "GrantFirstPurchaseToken", // Arbitrary function name (must exist on your uploaded cloud.js file)
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Runs the "LogPurchase" cloud function, unlike LogPurchase(Product), which reports to the
        /// Facebook SDK.
        /// </summary>
        [ContextMenu("(Debug) Log Purchase")]
        public void LogPurchase()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "LogPurchase",
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        #endregion

        #endregion
    }
}
