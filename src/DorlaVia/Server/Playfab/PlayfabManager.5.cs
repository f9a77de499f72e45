/*
 * Sends the client's requests to PlayFab and applies the replies to local game state. A successful
 * login stores the player and entity identifiers, starts the catalog, chest, segment and
 * leaderboard requests, and then parses the combined player info. That info comes either from the
 * login payload or from a follow-up GetPlayerCombinedInfo call. ParseDataFromLoad pushes title
 * data, inventory, currencies, statistics and campaign data into their managers, then dispatches
 * the sync-done signal. Most gameplay actions are ExecuteCloudScript calls that pass a function
 * name, an anonymous parameter object and CloudScriptRevision. The inventory and catalog handlers
 * raise loading flags and call UpdateLoadingProgress.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.EventManagement;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Data.UserProfile;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.MainScreen;
using DorlaVia.Adverts;
using DorlaVia.AndroidGoogleMgr;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using strange.extensions.signal.impl;
using System;

using System.Collections.Generic;

using UnityEngine;

using EntityKey = PlayFab.EntityModels.EntityKey;
using EntityTypes = PlayFab.EntityModels.EntityTypes;

namespace DorlaVia.Server.Playfab
{
    public partial class PlayfabManager : Singleton<PlayfabManager>, IServerLoginInterface
    {
        /// <summary>
        /// Fetches inventory and currencies outside of login. The reply goes through
        /// OnGetUserInventoryCallback into SetUserInventoryAndCurrencies, the same path the login
        /// payload takes.
        /// </summary>
        public void GetUserInventory()
        {
            GetUserInventoryRequest request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, OnGetUserInventoryCallback, OnApiError);
        }

        public void UpgradeCardOnServer(ICard card, long priceCard)
        {
            // Dispatched before the request is even built, so listeners react at once whatever the
            // server later answers.
            OnCardUpgraded.Dispatch(card, priceCard);

            UpgradeCardOnServer(card, priceCard, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Uses the caller's success callback with the default error handler. Unlike the
        /// two-argument overload, it does not dispatch OnCardUpgraded.
        /// </summary>
        public void UpgradeCardOnServer(ICard card, long priceCard, Action<ExecuteCloudScriptResult> callbackFine)
        {
            UpgradeCardOnServer(card, priceCard, callbackFine, OnApiError);
        }

        /// <summary>
        /// Level and owned count are read from card.IData at the moment of the call, so running
        /// this before or after a local change to IData decides which values the UpgradeCard script
        /// receives.
        /// </summary>
        public void UpgradeCardOnServer(ICard card, long priceCard, Action<ExecuteCloudScriptResult> callbackFine, Action<PlayFabError> callbackError)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpgradeCard",
                FunctionParameter = new { cardId = card.StringID, cardPrice = priceCard, level = card.IData.Level, cardsOwned = card.IData.NumOfCardsOwned, appVersion = Application.version },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callbackFine, callbackError);
        }

        /// <summary>
        /// Sends only the card's string ID to TradeInCard. Success goes to the caller and errors go
        /// to OnApiError.
        /// </summary>
        public void TradeInCardOnServer(ICard card, Action<ExecuteCloudScriptResult> callbackFine)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "TradeInCard",
                FunctionParameter = new { cardId = card.StringID },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callbackFine, OnApiError);
        }

        /// <summary>
        /// Same shape as TradeInCardOnServer, but calls the TradeIn10Card script.
        /// </summary>
        public void TradeIn10CardOnServer(ICard card, Action<ExecuteCloudScriptResult> callbackFine)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "TradeIn10Card",
                FunctionParameter = new { cardId = card.StringID },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callbackFine, OnApiError);
        }


        /// <summary>
        /// Called from OnLoginSuccess before any of the follow-up requests, so listeners of
        /// SignalOnEntityTokenSet see the key already stored.
        /// </summary>
        private void SaveEntityKey(EntityKey key)
        {
            EntityKey = key;
            SignalOnEntityTokenSet.Dispatch();
        }

        private void GetPlayerSegments()
        {
            PlayFabClientAPI.GetPlayerSegments(new GetPlayerSegmentsRequest(), ParsePlayerSegmnets, OnApiError);
        }

        /// <summary>
        /// Both flags are cleared first, so a fresh fetch drops a segment the player has left; a
        /// null or empty result leaves both false.
        /// </summary>
        void ParsePlayerSegmnets(GetPlayerSegmentsResult result)
        {
            IsPremiumUser = false;
            IsBigPayer = false;

            if (result != null && result.Segments != null && result.Segments.Count > 0)
            {
                for (int i = 0; i < result.Segments.Count; i++)
                {
                    // Names are compared with exact, case-sensitive equality, and a player in both
                    // segments gets both flags.
                    if (result.Segments[i].Name == "BigPayers")
                    {
                        IsBigPayer = true;
                    }

                    if (result.Segments[i].Name == "SomethingPayers")
                    {
                        IsPremiumUser = true;
                    }
                }
            }

            // Ad removal follows IsPremiumUser only, so being in "BigPayers" alone does not set
            // HasRemoveAds.
            AAdsManager.Instance.HasRemoveAds = IsPremiumUser;
        }


        /// <summary>
        /// Scores are forwarded as strings, while crowns go through Convert.ToInt32, which gives 0
        /// for null and throws FormatException for non-numeric text. The player's own name and
        /// PlayFab id come from local state.
        /// </summary>
        public void SetMatchesToHistory(string yourscore, string opponentscore, string yourcrowns, string opponentcrowns, string opponentname, string opponentID)
        {


            // The anonymous property names, such as yourscore and opponentID, become the parameter
            // keys the SetHistory script receives.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "SetHistory",
                FunctionParameter = new
                {
                    yourscore,
                    opponentscore,
                    yourcrowns = Convert.ToInt32(yourcrowns),
                    opponentcrowns = Convert.ToInt32(opponentcrowns),
                    yourname = MultiplayerData.PlayerName,
                    opponentname,
                    playfabid = _playfabId,
                    opponentID
                },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true

            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Requests GetTitleDataAB with the key "Testing"; the reply is handed only to
        /// CloudScriptOkResponse.
        /// </summary>
        public void GetABTestingOverrideData()
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetTitleDataAB",
                FunctionParameter = new { testingKey = "Testing" },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// Only raises the bPreventNextResyncOnUnpause flag.
        /// </summary>
        public void PreventNextResyncOnUnpause()
        {
            bPreventNextResyncOnUnpause = true;
        }

        /// <summary>
        /// Identifiers and the entity key are stored first, because the requests below run under
        /// this session. PlayFab calls are asynchronous, so SignalOnLoginSuccess fires before any
        /// of those requests has answered.
        /// </summary>
        void OnLoginSuccess(LoginResult result)
        {
            _playfabId = result.PlayFabId;
            _playfabSessionTicket = result.SessionTicket;

            // Expects the login reply to carry an EntityToken. The client-model key is copied into
            // the EntityModels type, with its Type cast through the nullable enum.
            var entityKey = result.EntityToken.Entity;

            var playfabEntityKey = new EntityKey
            {
                Id = entityKey.Id,
                Type = (EntityTypes?)entityKey.Type,
                TypeString = entityKey.TypeString
            };

            SaveEntityKey(playfabEntityKey);

            CheckVersion();
            LoadPriceFromServer();
            GetChestData();
            GetOpponentTeam();
            GetPlayerSegments();
            Leaderboards.Instance.Global.UpdateFromServer();

            SignalOnLoginSuccess.Dispatch();

            // An existing account with at least one inventory item is parsed straight from the
            // login payload. A new account, or a returning one with an empty inventory, takes the
            // else branch and gets NewlyCreated = true. For example, a returning player with 0
            // items refetches combined info and later reaches GrantFirstPurchaseToken.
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
                // Records the UTC time the combined-info request was started.
                timeRequest = DateTime.UtcNow;

                GetPlayerCombinedData();
            }
        }

        public void GetChestData()
        {
            // Sends no parameters and, unlike most calls here, no PlayStream event.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "GetChestData",
                RevisionSelection = CloudScriptRevision
            },
            GetChestDataResponse, OnApiError);
        }

        void GetChestDataResponse(ExecuteCloudScriptResult result)
        {
            // result.Error holds a script-side failure; transport failures go to OnApiError
            // instead. On a script error the chest data is left unparsed.
            if (result.Error != null)
            {
                Debug.LogError("Error on chest data response");
                return;
            }

            ParseChestData(result.FunctionResult);
        }


        /// <summary>
        /// The core setters run first and SignalTitleDataParseFinished fires after them, before the
        /// campaign overrides, subscription renewal and popups.
        /// </summary>
        void ParseDataFromLoad(GetPlayerCombinedInfoResultPayload loadedData)
        {
            SetTitleData(loadedData.TitleData);
            SetUserInventoryAndCurrencies(loadedData.UserInventory, loadedData.UserVirtualCurrency, loadedData.UserVirtualCurrencyRechargeTimes);
            SetStatistics(loadedData.PlayerStatistics);
            SetUserReadOnlyData(loadedData.UserReadOnlyData, loadedData.UserReadOnlyDataVersion);
            SetPlayerInfoLoaded(loadedData.PlayerProfile);
            SignalTitleDataParseFinished.Dispatch(loadedData);

            if (loadedData.TitleData.ContainsKey("MatchStarsPresets"))
            {
                Assets.Scripts.Playfab.ServerSeasonLoader.OverwriteMatchStarsPresets(loadedData.TitleData["MatchStarsPresets"]);
            }

            // Title data must contain CampaignDefinition: this indexer throws KeyNotFoundException
            // if the key is absent, whereas MatchStarsPresets and CampaignRewards are optional.
            ServerSeasonLoader.OverwriteSeasonDefinitionsFromTitleData(loadedData.TitleData["CampaignDefinition"]);

            if (loadedData.TitleData.ContainsKey("CampaignRewards"))
            {
                ServerSeasonLoader.ParseCampaignRewards(loadedData.TitleData["CampaignRewards"]);
            }
            // Campaign progress is taken from read-only user data when present; otherwise local
            // progress is left as is.
            if (loadedData.UserReadOnlyData.ContainsKey("CampaignProgress"))
            {
                ServerSeasonLoader.OverwriteUserProgress(loadedData.UserReadOnlyData["CampaignProgress"].Value);
            }

            // Runs after inventory and currencies are set, so renewal sees the loaded values.
            SubscriptionsManager.Instance.RenewIfPossible();

            // Both thresholds are strict. For example, 6 total wins with 4 multiplayer wins
            // qualifies, but 5 total wins does not, whatever the multiplayer count.
            if (GlobalData.StatsData.MatchesWonTotal > 5 && GlobalData.StatsData.MatchesWonMultiplayer > 3)
            {
                GetActualSpecialOffers();
            }

            // The popup is offered only while the main screen's controller is the active scene
            // controller.
            if(Game.ScreenMgr != null && Game.ScreenMgr.ActiveSceneController != null && Game.ScreenMgr.ActiveSceneController is MainScreenController)
            {
                MainScreenController mainScreenController = (MainScreenController)Game.ScreenMgr.ActiveSceneController;
                mainScreenController.ShowPopupIfReady();
            }
            
            
            // NewlyCreated is set only in OnLoginSuccess's else branch, so only that path grants
            // the token.
            if (NewlyCreated)
            {
                GrantFirstPurchaseToken();
            }

            // Dispatched last, after every setter and follow-up call above has run.
            _signalOnDataSyncDone.Dispatch();
        }

        public void GetUserCampaignProgress()
        {
            // Refreshes only the CampaignProgress key, not the full combined info.
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest
            {
                PlayFabId = _playfabId,
                Keys = new List<string>() { "CampaignProgress" },
            },
            (result) =>
            {
                OnGetUserCampaignProgress(result);
            },
            OnApiError);
        }

        void OnGetUserCampaignProgress(GetUserDataResult result)
        {
            // If the key is missing, local campaign progress stays unchanged.
            if (result.Data.ContainsKey("CampaignProgress"))
            {
                ServerSeasonLoader.OverwriteUserProgress(result.Data["CampaignProgress"].Value);
            }
        }

        public void GetPlayerCombinedData()
        {
            // InfoRequestParam decides which sections come back. The reply goes through
            // ParseDataFromLoad, the same parser as the login payload.
            PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest
            {
                InfoRequestParameters = InfoRequestParam
            },
            OnPlayerCombinedDataLoaded, OnApiError);
        }

        public void OnPlayerCombinedDataLoaded(GetPlayerCombinedInfoResult result)
        {

            ParseDataFromLoad(result.InfoResultPayload);

        }


        /// <summary>
        /// Loads another player's info by id. The caller's action receives the script result, and
        /// errors go to OnApiError.
        /// </summary>
        public void LoadPlayerROStats(string playfabID, Action<ExecuteCloudScriptResult> action)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetPlayerInfo",
                FunctionParameter = new { playfabid = playfabID, appVersion = Application.version },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, action, OnApiError);
        }

        public void FixDuplicityInInventory(List<string> duplicityCards)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "FixDuplicityInInventory",
                FunctionParameter = new { cardsIDs = duplicityCards.ToArray() },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            // The success callback is null, so nothing runs locally when the script succeeds; only
            // errors are reported.
            PlayFabClientAPI.ExecuteCloudScript(request, null, OnApiError);
        }

        void LoadPriceFromServer()
        {
            GetCatalogItemsRequest request = new GetCatalogItemsRequest();
            PlayFabClientAPI.GetCatalogItems(request, SetCatalogItems, OnApiError);
        }

        void SetCatalogItems(GetCatalogItemsResult result)
        {
            // Only catalog entries with a non-null Bundle are passed to Currency; plain items are
            // dropped here.
            List<CatalogItem> receivedBundles = result.Catalog.FindAll((i) => i.Bundle != null);
            Currency.Instance.LoadBundles(receivedBundles);
            // The prices-loaded flag is set before UpdateLoadingProgress so the progress check
            // counts it. Purchasing is initialised only after the bundles are known.
            bPricesLoaded = true;
            UpdateLoadingProgress();

            InitializePurchasing();
        }

        #region INVENTORY / SHOP
        void OnGetUserInventoryCallback(GetUserInventoryResult result)
        {
            // Both fields are assigned again with the same values inside
            // SetUserInventoryAndCurrencies.
            Inventory = result.Inventory;
            Currencies = result.VirtualCurrency;
            SetUserInventoryAndCurrencies(result.Inventory, result.VirtualCurrency, result.VirtualCurrencyRechargeTimes);
        }

        /// <summary>
        /// Shared by the login payload and the inventory refresh. The inventory list is iterated
        /// without a null check, so it must be non-null.
        /// </summary>
        void SetUserInventoryAndCurrencies(List<ItemInstance> invetory, Dictionary<string, int> currencies, Dictionary<string, VirtualCurrencyRechargeTime> rechargeTimes)
        {
            Inventory = invetory;
            Currencies = currencies;
            InventoryServer.Instance.SetItems(Inventory);

            foreach (ItemInstance item in Inventory)
            {
                if(item.DisplayName == "Shield")
                {
                    Debug.LogError("Player use shields as items. Wrong");
                }
            }

            // A pending reward is added to the local "CN" entry before currencies are applied. For
            // example, server CN 100 with 20 pending gives 120 locally and resets pending to 0.
            // The server value is not changed here, and a missing "CN" key throws
            // KeyNotFoundException.
            if(_pendingRewardForUpdate > 0)
            {
                Currencies["CN"] += _pendingRewardForUpdate;
                _pendingRewardForUpdate = 0;
            }

            // The piggy bank is suppressed while the currencies are set in bulk, then released
            // after the perk update.
            PiggyBankManager.Instance.IsSupressedSemaphor = true;

            foreach (KeyValuePair<string, int> item in Currencies)
            {
                // "AR" is treated as a reward counter rather than a currency. Abbreviations not in
                // AbbreviationToCurrencyID are ignored.
                if (item.Key == "AR")
                {
                    AviableReward(item.Value, rechargeTimes);
                }
                else if (Currency.Instance.AbbreviationToCurrencyID.ContainsKey(item.Key))
                {
                    Currency.Instance.SetCurrency(Currency.Instance.AbbreviationToCurrencyID[item.Key], item.Value);
                }
            }

            // Only the "EP" recharge entry is used; its RechargeMax becomes the local maximum of
            // energy points.
            foreach (KeyValuePair<string, VirtualCurrencyRechargeTime> item in rechargeTimes)
            {
                if (item.Key == "EP")
                {
                    GlobalData.ApplicationDataLoaded.MaxEnergyPoints = item.Value.RechargeMax;
                }
            }

            LeveledCardPresets.Instance.UpdateNumPerkUpgradesBought();
            PiggyBankManager.Instance.IsSupressedSemaphor = false;
            _signalOnInventoryLoaded.Dispatch();

            // Set after _signalOnInventoryLoaded has fired, then UpdateLoadingProgress reads it.
            bInventoryLoaded = true;
            UpdateLoadingProgress();
        }

        /// <summary>
        /// Needs the "AR" recharge entry; without it the method logs and returns, so the timer is
        /// not set. SecondsToRecharge drives the offer period timer, and any positive reward count
        /// triggers ResetPeriodData on the server.
        /// </summary>
        void AviableReward(int availableRewards,Dictionary<string, VirtualCurrencyRechargeTime> rechargeTimes)
        {
            if (rechargeTimes == null || !rechargeTimes.ContainsKey("AR"))
            {
                Debug.LogError("AviableReward recharge value not get.");
                return;
            }

            VirtualCurrencyRechargeTime rechargeTime = rechargeTimes["AR"];
            OfferManager.Instance.SetPeriodTimer(rechargeTime.SecondsToRecharge);

            if (availableRewards>0)
            { 
                ResetPlayerPeriodData();
            }
        }

        public void ResetPlayerPeriodData()
        {
            // Only the app version is sent; the ResetPeriodData script works out what to reset.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ResetPeriodData",
                FunctionParameter = new { appVersion = Application.version },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// The amount is sent as given, with no zero check, unlike SubtractCurrency.
        /// </summary>
        public void AddCurrency(string currName, int addedAmount)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "addUserCurrency",
                FunctionParameter = new { currencyToChange = currName, amountToChange = addedAmount },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void SubtractCurrency(string currName, int subtractedAmount)
        {
            // A zero amount sends no request at all.
            if (subtractedAmount == 0)
            {
                return;
            }

            // Math.Abs makes the sign irrelevant: -5 and 5 both ask the script to subtract 5.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "subtractUserCurrency",
                FunctionParameter = new { currencyToChange = currName, amountToChange = Math.Abs(subtractedAmount), appVersion = Application.version },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void AddItemUses(string ItemName, int ItemValue)
        {
            // The anonymous properties ItemName and ItemValue become the parameter names the
            // AddUserItemUses script receives.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddUserItemUses",
                FunctionParameter = new { ItemName, ItemValue },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        public void AddCard<TID, TCardAmount>(List<TCardAmount> cards)
            where TCardAmount : BaseCardAmount<TID>
        { 
            // unfortunately, on PlayFab we cannot work with IDs, but only with strings and ints, so we have to convert our IDs to string
            Dictionary<string, int> dict = new Dictionary<string, int>();
            foreach (var card in cards)
            {
                // Dictionary.Add throws ArgumentException if two entries share a CardID string. An
                // empty list reaches AddItemsUses, which then sends nothing.
                dict.Add(card.CardID.ToString(), card.Value);
            }
            AddItemsUses(dict);
        }
        
        public void AddItemsUses(Dictionary<string, int> items)
        {
            // A null or empty dictionary returns without a server call.
            if(items == null || items.Count < 1)
            {
                return;
            }

            List<object> parametersToSend = new List<object>();

            foreach (KeyValuePair<string, int> item in items)
            {
                // Each entry becomes an object with ItemName and ItemValue, so the script receives
                // an array of these objects, one per item, in a single call.
                object itemCreated = new
                {
                    ItemName = item.Key,
                    ItemValue = item.Value
                };
                parametersToSend.Add(itemCreated);
            }

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "AddUserItemsUses",
                FunctionParameter = new { itemsList = parametersToSend.ToArray()},
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void GetChest(string chestType)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetChest",
                FunctionParameter = new { chestType },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        /// <summary>
        /// The slot is sent as its int value and the chest type as its enum name. The sizes are
        /// enum value counts, with perksSize one less than the count, so 10 PerkID values would
        /// give 9.
        /// </summary>
        public void AddChestToPlayer(ChestSlotID slotID, ChestID chestType, bool shop, bool free, bool skull, int time)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "AddChestToPlayer",
                FunctionParameter = new
                {
                    slotID = (int)slotID,
                    chestType = chestType.ToString(),
                    shop = shop,
                    free = free,
                    skull = skull,
                    timeStamp = time,
                    hatsSize = Enum.GetValues(typeof(HatID)).Length,
                    accessoriesSize = Enum.GetValues(typeof(AccessoryID)).Length,
                    perksSize = Enum.GetValues(typeof(PerkID)).Length-1
                },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void SkipChest(int slotID, int price)
        {
            // Sends the slot and the skip price as given; any price check is left to the
            // SkipSlotChest script.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "SkipSlotChest",
                FunctionParameter = new { slot = slotID, priceToSkip = price },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void OpenChest(ChestSlotID slot, bool doTheTimeCheck)
        {
            // The reward must already exist locally; it is sent to the server as a JsonUtility
            // JSON string.
            ChestSlotReward slotReward = ChestManager.Instance.GetSlotReward(slot);
            if (slotReward != null)
            {
                string json = JsonUtility.ToJson(slotReward);
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "OpenChest",
                    FunctionParameter = new { chestReward = json, timeCheck = doTheTimeCheck },
                    RevisionSelection = CloudScriptRevision,
                    GeneratePlayStreamEvent = true
                };
                PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
            }
            else
            {
                // When no local reward is found, only this log runs and no request is sent.
                Debug.LogError("Cannot find opened chest in local data! Slot: " + slot);
            }
        }

        public void StartTimer(int slot)
        {

            // Only slots below 4 start a local timer, yet every slot still sends
            // AddChestTimestamp. For example, slot 2 updates both, while slot 5, or a slot with no
            // matching reward, updates only the server.
            if (slot < 4)
            {
                ChestSlotReward myChest =
                    ChestManager.Instance.SlotRewards.Find((ChestSlotReward c) => (int)c.SlotId == slot);
                if (myChest != null)
                {
                    myChest.StartTimer();
                }

            }
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "AddChestTimestamp",
                FunctionParameter = new { slotID = slot },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        public void VideoCompletedTimestamp(int slot)
        {
            // Sends only the slot id to UpdateVideoTimestamp.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "UpdateVideoTimestamp",
                FunctionParameter = new { slotID = slot },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        #endregion

        #region Commands

        public void ResetPlayerDailyData()
        {
            // Like ResetPeriodData, passes only the app version to ResetDailyData.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ResetDailyData",
                FunctionParameter = new { appVersion = Application.version },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        #endregion
    }
}
