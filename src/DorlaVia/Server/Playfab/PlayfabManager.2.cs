using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using DorlaVia.Adverts;
using UnityEngine.Analytics;
using Assets.Scripts.Data.CardsCollection;
using Assets.Scripts.Data.CurrencyDistributor;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.ItemsManagement;
using Assets.Scripts.Data.Managers;
using Assets.Scripts.Data.Missions;
using Assets.Scripts.Data.Rewards;
using Assets.Scripts.Data.Shop;
using Assets.Scripts.Data.Subscriptions;
using DorlaVia.Data.Tutorial;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.CooperativeCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Mission;
using Assets.Scripts.Objects.Mission.Player;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Playfab.EventDefinitions;
using Assets.Scripts.Playfab.Multiplayer;
using Assets.Scripts.Scoreboard_v2_bis;
using Assets.Scripts.Signals;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.View.Card.Cooperative;
using Assets.Scripts.View.Mission;
using Assets.Scripts.VIew.BuyableItem;
using Assets.Scripts.Windows;
using FacebookScripts;
using DorlaVia;
using DorlaVia.Presenter.MVC;
using DorlaVia.Signal;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Notification;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.SharedModels;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using UI;
using UnityEngine;
using UnityEngine.UI;
using DeviceType = UnityEngine.DeviceType;
using Leaderboards = Assets.Scripts.Playfab.Leaderboards;
using PlayFabSettings = PlayFab.PlayFabSettings;
using Random = UnityEngine.Random;
using CharacterSettings = Assets.Scripts.Data.Character.CharacterSettings;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Playfab;
using PlayFab.Json;
#if !DISABLE_PLAYFABCLIENT_API
namespace DorlaVia.Server.Playfab
{
    public partial class PlayfabManager : Singleton<PlayfabManager>, IServerLoginInterface
    {
        #region Server

        

        /*
         *  ============================================
         *
         *  SERVER COMMANDS
         *
         * ============================================
         */
        public void ResetDailyTournamentMatchesIfReady()
        {
            var tournamentVersion = Leaderboards.TournamentDaily.Version;
            if (!tournamentVersion.HasValue) return;
            
            if (CampaignGlobalData.DailyTournamentLeaderboardVersion >= tournamentVersion.Value) return;

            CampaignGlobalData.DailyTournamentMatchesPlayed = 0;
            CampaignGlobalData.DailyTournamentLeaderboardVersion = tournamentVersion.Value;
            
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ResetDailyTournamentMatches",
                FunctionParameter = new {Version = Application.version},
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        
        public void GetStatistics()
        {
            var request = new GetPlayerStatisticsRequest
            {
                StatisticNames = new List<string>
                {
                    "MPPoints",
                }
            };
            PlayFabClientAPI.GetPlayerStatistics(request, OnStatisticsReceived, OnApiError);
        }

        public void PayTournamentFee()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AddTournamentFee",
                FunctionParameter = new { Version = Application.version },
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }
        
        public void ClaimPiggyBank(int value)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimPiggyBank",
                FunctionParameter = new {Value = value},
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
        }

        private void OnStatisticsReceived(GetPlayerStatisticsResult result)
        {
            SetStatistics(result.Statistics);
        }

        private void SetStatistics(List<StatisticValue> statistics)
        {
            var dataLoadingStatus = _bLoading;
            _bLoading = true;

            Crowns = 0;
            
            _bLoading = dataLoadingStatus;

            foreach (var stat in statistics)
            {
                if (stat.StatisticName == "MPPoints")
                {
                    Crowns = stat.Value;

                }
            }

            bPlayerStatisticsLoaded = true;
            UpdateLoadingProgress();
        }
        
        
        public void OnMatchStarting(string seasonID, int matchIndex, string playerID, string oponentID, int playerLevel, int playerQuality, int oponentQuality,
            int[] playerInc, int[] oponentInc)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "onMatchStarting",
                FunctionParameter = new
                {
                    SeasonID = seasonID,
                    MatchIndex = matchIndex,

                    PlayerID = playerID,
                    OponentID = oponentID,

                    PlayerLevel = playerLevel,
                    PlayerQuality = playerQuality,
                    OponentQuality = oponentQuality,

                    PlayerInc = playerInc,
                    OponentInc = oponentInc,
                },

                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true,
            }, CloudScriptOkResponse, OnApiError);
        }

        public void BuyCardSpecialOfferServer(int index, int count, int[] freeIndexs)
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                                                {
                                                    FunctionName = "BuyCardSpecialOffer",
                                                    FunctionParameter = new
                                                    {
                                                        Index = index,
                                                        Count = count,
                                                        FreeIndexs = freeIndexs,
                                                        Version = Application.version
                                                    },
                                                    RevisionSelection = CloudScriptRevision,
                                                    GeneratePlayStreamEvent = true
                                                }, CloudScriptOkResponse, OnApiError);
        }

        public void OnMatchStarting(CampaignLevelSettings settings)
        {
            CharacterCard playerCard = CharacterCard.GetCachedCard(settings.PlayerCard.CharacterSettings.CardID);
            CharacterCard oponentCard = CharacterCard.GetCachedCard(settings.OpponentCard.CharacterSettings.CardID);
            int[] empty = new int[1];

            int matchNumber = SoccerCampaignsManager.Instance.GetSoccerSeason(settings.SeasonID)
                                                    .GetCampaignMatchIndex(settings.MatchID);
            OnMatchStarting(settings.SeasonID, matchNumber, settings.OpponentCard.CharacterSettings.CardID.ToString(), settings.PlayerCard.CharacterSettings.CardID.ToString(),
                settings.OpponentCard.CharacterSettings.CardLvl, settings.OpponentCard.OriginalQuality,
                settings.PlayerCard.OriginalQuality, empty, empty);
        }
        
        public void OnMatchFinished(string seasonID, int matchIndex, int levelNumber, int scorePlayer, int scoreOpponent, bool bWon, int difficulty)
        {
            var seasonIndex = SoccerCampaignsManager.Instance.GetSeasonIndex(seasonID);
            FirebaseManager.LogCampaignMatchEnded(levelNumber, difficulty + 1, seasonIndex + 1, matchIndex + 1, bWon, scorePlayer - scoreOpponent);
                
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                                                {
                                                    FunctionName = "onMatchFinished",
                                                    FunctionParameter = new
                                                                        {
                                                                            SeasonID = seasonID,
                                                                            MatchIndex = matchIndex,

                                                                            ScorePlayer = scorePlayer,
                                                                            ScoreOponent = scoreOpponent,
                                                                            bWon = bWon,
                                                                            Difficulty = difficulty
                                                                        },

                                                    RevisionSelection = CloudScriptRevision,
                                                    GeneratePlayStreamEvent = true,
                                                }, CloudScriptOkResponse, OnApiError);
        }

	    public void OnMultiplayerMatchCompleted(int scoreLeft, int scoreRight, bool bWon, bool bTute, bool bTournament=false)
	    {
		    var name = MultiplayerData.CurrentOpponent.Name;
		    CloudScript.Execute("MatchResult", new 
		    {
			    ScoreLeft = scoreLeft,
			    ScoreRight = scoreRight,
			    OponentName = name,
			    PlayFabIdLeft = PlayfabId,
			    PlayerName = PlayerName,
			    PlayerWon = bWon,
			    IsTUTE = bTute,
			    Tournament = bTournament,
			    OponentID = MultiplayerData.CurrentOpponent.PlayfabID,

		    }, Checker.MatchResult, Checker.MatchResultFailed);
	    }
        
        public void OnMultiplayerBossMatchCompleted(int scoreLeft, int scoreRight, bool bWon, int index)
        {
            CloudScript.Execute("BossMatchResult", new
                                        {
                                            ScoreLeft = scoreLeft,
                                            ScoreRight = scoreRight,
                                            Index = index,
                                            PlayerWon = bWon
                                        }, Checker.BossMatchResult, Checker.MatchResultFailed);
        }

        public void UseVideoAdDouble()
        {
            ApplicationData.UsedVideoAdDouble++;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                                                {
                                                    FunctionName = "UseVideoAdDouble",
                                                    RevisionSelection = CloudScriptRevision,
                                                    GeneratePlayStreamEvent = true,
                                                }, CloudScriptOkResponse, OnApiError);
        }

        public void CountryTest()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
                                                {
                                                    FunctionName = "InitializeCountryEntry",
                                                    RevisionSelection = CloudScriptRevision,
                                                    GeneratePlayStreamEvent = true,
                                                }, CloudScriptOkResponse, OnApiError);
        }
        
        public void PurchaseItem(string itemID, int expectedPrice, string currencyCode="DM")
        {
            PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest()
                                          {
                                              ItemId = itemID,
                                              VirtualCurrency = currencyCode,
                                              Price = expectedPrice,
                                          },
                                          OnPurchaseItemSuccessful,
                                          OnPurchaseItemFailed);
        }
        
        
        private void OnPurchaseItemSuccessful(PurchaseItemResult result)
        {
        }
       
        private void OnPurchaseItemFailed(PlayFabError error)
        {
            Debug.LogError($"Purchase failed. Reloading inventory from server. Error {error.Error}: {error.ErrorMessage}");
            GetUserInventory();
        }

        #endregion
        
        
        #region Events

        internal void CloudScriptOkResponse(ExecuteCloudScriptResult result)
        {
            OnExecuteCloudRequestHandler(result);
        }
        
        public bool OnExecuteCloudRequestHandler(ExecuteCloudScriptResult result)
        {
            var noErrors = true;
            if (result.Error != null)
            {
                Debug.LogErrorFormat("Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}", result.Error.Error, result.Error.Message, result.Error.StackTrace );
                noErrors = false;
            }
            if (result.Logs != null && result.Logs.Count > 0)
            {
                foreach (var logMessage in result.Logs)
                {
                    if (logMessage.Level != "Error")
                        continue;
                        
                    Debug.LogErrorFormat("Playfab: Error log with message: {0}", logMessage.Message);
                    noErrors = false;
                }
            }

            if (noErrors)
            {
                var checkerType = Checker.GetType();
                var method = checkerType.GetMethod(result.FunctionName);
                if (method == null)
                {
                    Debug.LogError("Cannot find suitable method in Playfab ResultChecker! " + result.FunctionName);
                    return false;
                }

                var parameters = method.GetParameters();
                if (parameters.Length != 1)
                {
                    Debug.LogErrorFormat(
                        "PlayFabResultChecker: method '{0}' has an incorrect signature (has {1} parameters, should have 1 parameter of type 'object')", 
                        result.FunctionName, parameters.Length);

                    return false;
                }

                method.Invoke(Checker, new object[1]
                {
                    result.FunctionResult
                });

                return true;
            }

            return false;
        }

        internal void OnApiError(PlayFabError error)
        {
            Debug.LogError("API call error: " + error.Error + Environment.NewLine + error.GenerateErrorReport());

            
            var topWindow = WindowManager.Instance.GetTopWindow(null);
            switch (error.Error)
            {
	            case PlayFabErrorCode.ServiceUnavailable:
	            case PlayFabErrorCode.UnableToConnectToDatabase:
		            WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
						 new NetworkErrorPopUpController.NetworkErrorPopUpContext() {
							 Message = "ConnectionFailed",
							 RetryAction = Reconnect,
							 CloseOnSignal = IsLoading ? SignalOnEverythingLoaded : null
						 },
						 null, null);
		            break;
	            case PlayFabErrorCode.APIClientRequestRateLimitExceeded:
		            WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
						 new NetworkErrorPopUpController.NetworkErrorPopUpContext() {
							 Message = "ServerAreBusy",
							 DelayToClose = 10
						 },
						 null, null);
		            break;
	            case PlayFabErrorCode.InvalidJSONContent:
	            case PlayFabErrorCode.InvalidDropTable:
	            case PlayFabErrorCode.StatisticCountLimitExceeded:
	            case PlayFabErrorCode.StatisticVersionIncrementRateExceeded:
	            case PlayFabErrorCode.CloudScriptExecutionTimeLimitExceeded:
	            case PlayFabErrorCode.CloudScriptFunctionArgumentSizeExceeded:
	            case PlayFabErrorCode.CloudScriptAPIRequestCountExceeded:
	            case PlayFabErrorCode.CloudScriptHTTPRequestError:
	            case PlayFabErrorCode.OverLimit:
	            case PlayFabErrorCode.CatalogNotConfigured:
	            case PlayFabErrorCode.GameServerBuildSizeLimitExceeded:
	            case PlayFabErrorCode.GameServerBuildCountLimitExceeded:
	            case PlayFabErrorCode.VirtualCurrencyCountLimitExceeded:
	            case PlayFabErrorCode.TitleNewsItemCountLimitExceeded:
	            case PlayFabErrorCode.DAULimitExceeded:
	            case PlayFabErrorCode.APIRequestLimitExceeded:
	            case PlayFabErrorCode.BuildNotAvailable:
	            case PlayFabErrorCode.KeyLengthExceeded:
	            case PlayFabErrorCode.DataLengthExceeded:
	            case PlayFabErrorCode.TooManyKeys:
	            case PlayFabErrorCode.BuildNotFound:
	            case PlayFabErrorCode.InvalidDeveloper:
	            case PlayFabErrorCode.InternalServerError:
	            case PlayFabErrorCode.DatabaseThroughputExceeded:
	            case PlayFabErrorCode.VersionNotFound:
	            case PlayFabErrorCode.GameServerHostCountLimitExceeded:
	            case PlayFabErrorCode.PlayerTagCountLimitExceeded:
	            case PlayFabErrorCode.InvalidParams:
	            case PlayFabErrorCode.FailedByPaymentProvider:
	            case PlayFabErrorCode.GameNotFound:
	            case PlayFabErrorCode.TitleNotActivated:
	            case PlayFabErrorCode.BodyTooLarge:
	            case PlayFabErrorCode.BuildPackageDoesNotExist:
	            case PlayFabErrorCode.ContentQuotaExceeded:
	            case PlayFabErrorCode.TotalDataSizeExceeded:
	            case PlayFabErrorCode.LimitNotAnUpgradeOption:
	            case PlayFabErrorCode.DataUpdateRateExceeded:
	            case PlayFabErrorCode.APIRequestsDisabledForTitle:
		            WindowMgr.OpenWindowOnRoot(WindowID.NetworkError,
						 new NetworkErrorPopUpController.NetworkErrorPopUpContext() {
							 Message = "ServerError",
							 RetryAction = null,
							 CloseOnSignal = null,
						 },
						 null, null);
		            break;
            }
        }
        #endregion
        #region Data
        

        public void LoadCardTileData()
        {   
            var gdRequest = new GetTitleDataRequest();
            var keys = new[] {"CardDefinition", "CardRarityStats", "PriceDefinition"};
            gdRequest.Keys = new List<string>(keys);
            PlayFabClientAPI.GetTitleData(gdRequest, SetCardData, OnApiError);
        }
        
        public void ParseDailyRewardData(string rawData)
        {
            var data = JsonWrapper.DeserializeObject<JsonObject>(rawData);
            ParseDailyRewardData(data);
        }
        
        public void ParseDailyRewardData(JsonObject jData)
        {
            if(jData == null)
            {
                return;
            }
            
            if (jData.ContainsKey("ActualReward"))
            {
                ApplicationData.DailyRewardIndex = Convert.ToInt32(jData["ActualReward"]);
            }

            if (jData.ContainsKey("Timer"))
            {
                var time = DorlaVia.Timer.TimerUtils.DateTimeFromTimestampInSeconds( Convert.ToInt64(jData["Timer"]));
                var startTime = (float) (time - DateTime.UtcNow).TotalSeconds;
                DailyRewardsMgr.RestartTimer(startTime);
            }

            if (jData.ContainsKey("AllTimeIndex"))
            {
                ApplicationData.DailyRewardAllTimeIndex = Convert.ToInt32(jData["AllTimeIndex"]);
            }
            else
            {
                ApplicationData.DailyRewardAllTimeIndex = ApplicationData.DailyRewardIndex;
            }
        }

        private void SetUserReadOnlyData(Dictionary<string, UserDataRecord> data, uint dataVersion)
        {
            if (data != null)
            {
                SignalParseData.Dispatch(data);
                if (data.ContainsKey("Developer"))
                {
                    IsDeveloper = Convert.ToBoolean(data["Developer"].Value);
                    AAdsManager.Instance.IsDeveloper = IsDeveloper;
                }

                if (data.ContainsKey("Character"))
                {
                    CampaignGlobalData.SelectedCharacter = CharacterSettings.FromJson(data["Character"].Value);
                }


                if (data.ContainsKey("DailyRew"))
                {
                    var jsonRaw = data["DailyRew"].Value;
                    ParseDailyRewardData(jsonRaw);
                }
                else
                {
                    InitializeDailyReward();
                }
                

                if (data.ContainsKey("DailyData"))
                {
                    var jsonRaw = data["DailyData"].Value;
                    ParseDailyData(jsonRaw);
                }

                if (data.ContainsKey("PeriodData"))
                {
                    var jsonRaw = data["PeriodData"].Value;
                    ParsePeriodData(jsonRaw, dataVersion);
                }

                if (data.ContainsKey("Stats"))
                {
                    var jsonRaw = data["Stats"].Value;
                    ParseUserStats(jsonRaw);
                }
                else
                {
                    ParseUserStats((JsonObject)null);
                }
                
                if (data.ContainsKey("Hints"))
                {
                    var jsonRaw = data["Hints"].Value;
                    ParseUserHints(jsonRaw);
                }
                else
                {
                    ParseUserHints(null);
                }
                
                if (data.ContainsKey("TRews"))
                {
	                var jsonRaw = data["TRews"].Value;
	                ParseTournamentData(jsonRaw);
                }
                
                if (data.ContainsKey("TournamentDailyM"))
                {
                    CampaignGlobalData.DailyTournamentMatchesPlayed = Convert.ToInt32(data["TournamentDailyM"].Value);
                }
                
                if (data.ContainsKey("TournamentLBVer"))
                {
                    CampaignGlobalData.DailyTournamentLeaderboardVersion = Convert.ToInt32(data["TournamentLBVer"].Value);
                }
                else
                {
                    CampaignGlobalData.DailyTournamentLeaderboardVersion = 0;
                }

                if (data.ContainsKey("PiggyBank"))
                {
                    var jsonRaw = data["PiggyBank"].Value;
                    ParsePiggyBankData(jsonRaw, dataVersion);
                }
                else if (data.ContainsKey("PIG"))
                {
                    var jsonRaw = data["PIG"].Value;
                    ParsePigDataLegacy(jsonRaw);
                }
                else
                {
                    PiggyBankManager.Instance.Balance = 0;
                    PiggyBankManager.Instance.CurrentTier = 0;
                }

                if (data.ContainsKey("PromoRews"))
                {
                    var jsonRaw = data["PromoRews"].Value;
                    ParsePromoRewsData(jsonRaw);
                }

                if (data.ContainsKey("BossComplete"))
                {
                    var jsonRaw = data["BossComplete"].Value;
                    ParseBossUserData(jsonRaw);
                }
                else if (Crowns > 100)
                {
                    FixBosses();
                }

                if (data.ContainsKey("LastPromo"))
                {
                    var v = data["LastPromo"].Value;
                    if (v == _actualPromoCode.ToLower())
                    {
                        ApplicationData.PromoCodeInserted = true;
                    }
                    else
                    {
                        ApplicationData.PromoCodeInserted = false;
                    }
                }
                else
                {
                    ApplicationData.PromoCodeInserted = false;
                }

                if (data.ContainsKey("NoChestTimers"))
                {
                    var jsonRaw = data["NoChestTimers"].Value;
                    ParseNoChestTimers(jsonRaw, dataVersion);
                }
                else
                {
                    TimerManager.Instance.tm.ChangeTimerDurationIfRunning(ChestManager.InstantChestsTimerID, 0);
                }

                if(data.ContainsKey("CoinMultiplier"))
                {
                    var jsonRaw = data["CoinMultiplier"].Value;
                    ParseIncomeMultiplier(jsonRaw);
                }
                else
                {
                    TimerManager.Instance.tm.ChangeTimerDurationIfRunning(SoccerCurrency.CoinMultiplierTimerID, 0);
                }
                
                if (data.ContainsKey("SubscribedSubscriptions"))
                {
                    var jsonRaw = data["SubscribedSubscriptions"];
                    ParseSubscribedSubscriptions(jsonRaw.Value, dataVersion);
                }
                
                if (data.ContainsKey("Perks"))
                {
                    var perks = JsonWrapper.DeserializeObject<PerkID[]>(data["Perks"].Value);
                    CampaignGlobalData.OverridePerkSlotIDArray(perks);
                }
            }



            bUserRODLoaded = true;
            UpdateLoadingProgress();
        }

        
        
        public void ParseSubscribedSubscriptions(string rawData, uint version = 0)
        {
            var jsonObject = JsonWrapper.DeserializeObject<JsonObject>(rawData);
            ParseSubscribedSubscriptions(jsonObject, version);
        }
        
        public void ParseSubscribedSubscriptions(JsonObject jData, uint version = 0)
        {
            if (version <= SubscriptionsManager.Instance.ActiveSubscriptionsVersion)
            {
                return;
            }
            SubscriptionsManager.Instance.ActiveSubscriptionsVersion = Convert.ToInt32(version);
            
            var dict = new Dictionary<string, SubscriptionUserData>();
            foreach (var eventValue in jData)
            {
                var eventData =
                    JsonWrapper.DeserializeObject<SubscriptionUserData>(Convert.ToString(eventValue.Value));
                dict.Add(eventValue.Key, eventData);
            }

            SubscriptionsManager.Instance.ActiveSubscriptions = dict;
        }
        
        public void ParseSubscribtionDefs(string rawData)
        {
            var data = JsonWrapper.DeserializeObject<JsonObject>(rawData);
            ParseSubscribtionDefs(data);
        }
        
        public void ParseSubscribtionDefs(JsonObject jData)
        {
            var newDefs = new Dictionary<string, SubscriptionDefinition>();
            foreach (var eventValue in jData)
            {
                var eventData =
                    JsonWrapper.DeserializeObject<SubscriptionDefinition>(Convert.ToString(eventValue.Value));
                newDefs.Add(eventValue.Key, eventData);
            }

            var oldDefs = SubscriptionsManager.Instance.SubscriptionDefs;
            var isDirty = oldDefs == null || oldDefs.Count < 1;
            if (!isDirty)
            {
                foreach (var newDef in newDefs)
                {
                    if (!oldDefs.ContainsKey(newDef.Key) || !oldDefs[newDef.Key].Equals(newDef.Value))
                    {
                        isDirty = true;
                        break;
                    }
                }
            }
            

            if (isDirty)
            {
                SubscriptionsManager.Instance.SubscriptionDefs = newDefs;    
            }
        }
        
        public void ParsePiggyBankDefs(string rawData)
        {
            var jsonObject = JsonWrapper.DeserializeObject<JsonObject>(rawData);
            if (jsonObject != null)
            {
                if (jsonObject.TryGetValue("tierIDs", out var tierIds))
                {
                    PiggyBankManager.Instance.TierIDs = JsonWrapper.DeserializeObject<List<string>>(Convert.ToString(tierIds));
                }
                if (jsonObject.TryGetValue("tiers", out var tierDefs))
                {
                    PiggyBankManager.Instance.TierDefinitions = JsonWrapper.DeserializeObject<Dictionary<string, PiggyBankTierDefinition>>(Convert.ToString(tierDefs));
                }
            }
        }
        
        public void ParseNoChestTimers(string rawData, uint version = 0)
        {
            var jsonObj = JsonWrapper.DeserializeObject<JsonObject>(rawData);
            ParseNoChestTimers(jsonObj, version);
        }
        
        public void ParseNoChestTimers(JsonObject jData, uint version = 0)
        {
            if (jData == null)
            {
                return;
            }

            if (version == 0 && jData.TryGetValue("version", out var versionObject))
            {
                version = Convert.ToUInt32(versionObject);
            }

            if (version < ChestManager.Instance.InstantChestsTimerVersion)
            {
                return;
            }

            ChestManager.Instance.InstantChestsTimerVersion = version;
            
            if (jData.TryGetValue("StartTime", out var startTimeValue) && jData.TryGetValue("Duration", out var durationValue))
            {
                var epoch = Convert.ToInt32(startTimeValue) + Convert.ToInt32(durationValue);
                var time = DorlaVia.Timer.TimerUtils.DateTimeFromTimestampInSeconds(epoch);
                var startTime = (float) (time - DateTime.UtcNow).TotalSeconds;
                if (startTime > 0)
                {
                    ChestManager.Instance.InstantChestsTimer.SetTimerID(ChestManager.InstantChestsTimerID);
                    ChestManager.Instance.InstantChestsTimer.StartTimer(startTime);
                }
            }
        }
        
        #endregion
    }
}
#endif
