using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.AppData;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Inventory;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.ExternalAssets.DorlaVia.InAppPurchasingSystem;
using Assets.Scripts.ExternalAssets.DorlaVia.InAppPurchasingSystem.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using static Assets.Scripts.Playfab.MultiplayerData;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Adverts;
using DorlaVia.Server.Interface;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DorlaVia.Server.Playfab
{
	public partial class PlayfabManager : Singleton<PlayfabManager>, IServerLoginInterface
	{
		private void SetAppData(string rawData)
		{
			GetABTestingOverrideData();
			// Any payload that is not a JSON object is skipped entirely, and every setting keeps
			// its current value.
			JsonObject js = JsonWrapper.DeserializeObject(rawData) as JsonObject;
			if (js != null) {
				// Listeners get the raw object before any of the fields below are applied, so
				// ApplicationData still holds the previous values when they run.
				SignalSetAppData.Dispatch(js);

				object MaxFreeCCards;
				if (js.TryGetValue("MaxFreeCCards", out MaxFreeCCards)) {
					ApplicationData.MaxFreeCCards = Convert.ToInt32(MaxFreeCCards);
				}

				object MaxFreeRCards;
				if (js.TryGetValue("MaxFreeRCards", out MaxFreeRCards)) {
					ApplicationData.MaxFreeRCards = Convert.ToInt32(MaxFreeRCards);
				}

				object VART;
				if (js.TryGetValue("VART", out VART)) {
					int vART = Convert.ToInt32(VART);
					ApplicationData.VideoAdRemoveTime = vART;
				}

				object MUVART;
				if (js.TryGetValue("MUVART", out MUVART)) {
					int mUVART = Convert.ToInt32(MUVART);
					ApplicationData.MaxUsesVideoAdRemoveTimeSmall = mUVART;
				}
			
				object MUVARTB;
				if (js.TryGetValue("MUVARTB", out MUVARTB)) {
					int mUVARTB = Convert.ToInt32(MUVARTB);
					ApplicationData.MaxUsesVideoAdRemoveTimeBig = mUVARTB;
				}

				object FrequnecyPeriodDataReset;
				if (js.TryGetValue("FrequnecyPeriodDataReset", out FrequnecyPeriodDataReset)) {
					_frequnecyPeriodDataReset = Convert.ToInt32(FrequnecyPeriodDataReset);
				}

				object LNMPP;
				if (js.TryGetValue("LNMPP", out LNMPP)) {
					JsonArray LevelsNeededForMultiPlayerPo = JsonWrapper.DeserializeObject(Convert.ToString(LNMPP)) as JsonArray;
					List<ASeason> multiLeagues = MultiplayerLeaguesManager.Instance.Seasons;
					// Only the first min(leagues, entries) seasons are updated. Extra entries are
					// ignored, and seasons without an entry keep their current requirement. The
					// value must parse as a JSON array, or the Count read fails.
					int countMin = Mathf.Min(multiLeagues.Count, LevelsNeededForMultiPlayerPo.Count );
					for (int i = 0; i < countMin; i++) {
						var firstMatchObj = multiLeagues[i].GetFirstMatch();
						firstMatchObj.CrownsRequirement.CrownsToUnlock = Convert.ToInt32(LevelsNeededForMultiPlayerPo[i]);
					}
				}
				
				object MatchTimeByLeague;
				if (js.TryGetValue("MatchTimeByLeague", out MatchTimeByLeague)) {        
					JsonArray matchTimes = JsonWrapper.DeserializeObject<JsonArray>(Convert.ToString(MatchTimeByLeague));
					List<ASeason> multiLeagues = MultiplayerLeaguesManager.Instance.Seasons;
					for (int i = 0; i < multiLeagues.Count; i++) {
						// Every season in the list must be a MultiplayerLeague, or this cast
						// throws.
						MultiplayerLeague team = (MultiplayerLeague)(object)multiLeagues[i];
						// Clamp repeats the last entry for leagues beyond the array. With 3 values
						// and 5 leagues, leagues 3 and 4 both get matchTimes[2]. The array needs
						// at least one entry, since an empty one clamps to index -1.
						team.MatchTime = Convert.ToInt32(matchTimes[Mathf.Clamp(i, 0, matchTimes.Count - 1)]);
					}
				}

				object GoalHeightByLeague;
				if (js.TryGetValue("GoalHeightByLeague", out GoalHeightByLeague)) {        
					JsonArray goalHeight = JsonWrapper.DeserializeObject<JsonArray>(Convert.ToString(GoalHeightByLeague));
					List<ASeason> multiLeagues = MultiplayerLeaguesManager.Instance.Seasons;
					for (int i = 0; i < multiLeagues.Count; i++) {
						var team = (MultiplayerLeague)(object)multiLeagues[i];
						// Same clamping as MatchTimeByLeague. A short GoalHeightByLeague array
						// repeats its last height for the remaining leagues.
						team.GoalHeight = Convert.ToSingle(goalHeight[Mathf.Clamp(i, 0, goalHeight.Count - 1)]);
					}
				}

				object XPNeededToLvl;
				if (js.TryGetValue("XPNeededToLvl", out XPNeededToLvl)) {
					JsonArray XpLevels = JsonWrapper.DeserializeObject(Convert.ToString(XPNeededToLvl)) as JsonArray;

					// The level table is replaced as a whole, and its length follows the server
					// array, not any earlier table.
					PlayerProfile.XPOnLevel = new int[XpLevels.Count];
					for (int i = 0; i < XpLevels.Count; i++) {
						PlayerProfile.XPOnLevel[i] = Convert.ToInt32(XpLevels[i]);
					}
				}
				
				object ProfileLvlUpRew;
				if (js.TryGetValue("ProfileLvlUpRew", out ProfileLvlUpRew)) {
					Player.LevelUpReward = JsonWrapper.DeserializeObject<ProfileLvlUpRew[]>(Convert.ToString(ProfileLvlUpRew));
				}
				
				object FBRew;
				if (js.TryGetValue("FBRew", out FBRew)) {
					int FBReward = Convert.ToInt32(FBRew);
					ApplicationData.FBReward = FBReward;
				}
				
				object InstagramRew;
				if (js.TryGetValue("InstagramRew", out InstagramRew)) {
					int InstagramReward = Convert.ToInt32(InstagramRew);
					ApplicationData.InstagramReward = InstagramReward;
				}

				// FBRew is reused as the out variable for every key below. Each TryGetValue
				// overwrites it, so it only holds the value of the key just tested.
				if (js.TryGetValue("PigFeedAmt", out FBRew)) {
					int amt = Convert.ToInt32(FBRew);
					Singleton<PiggyBankManager>.Instance.FeedAmount = amt;
				}

				if (js.TryGetValue("GSPE", out FBRew)) {
					GoalShrinkPerElimination = Convert.ToSingle(FBRew);
				}
				
				if (js.TryGetValue("MaxSkipAds", out FBRew)) {
					ApplicationDataLoaded.MaxSkippedAds = Convert.ToInt32(FBRew);
				}
				
				if (js.TryGetValue("AddSkipAdOnWatch", out FBRew)) {
					ApplicationDataLoaded.AddSkipAdOnWatch = Convert.ToInt32(FBRew);
				}
				
				if (js.TryGetValue("MaxWinningStreak", out FBRew)) {
					ApplicationDataLoaded.MaxWinningStreak = Convert.ToInt32(FBRew);
				}
				
				if (js.TryGetValue("MaxLosingStreak", out FBRew)) {
					ApplicationDataLoaded.MaxLosingStreak = Convert.ToInt32(FBRew);
				}
				
				if (js.TryGetValue("BaseNumSwitch", out FBRew)) {
					ApplicationDataLoaded.BaseSwitchesCount = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("BuyNumSwitch", out FBRew)) {
					ApplicationDataLoaded.BuyNumSwitch = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("VideoBuyNumSwitch", out FBRew)) {
					ApplicationDataLoaded.VideoBuyNumSwitch = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("MaxUsedVideoSwitch", out FBRew)) {
					ApplicationDataLoaded.MaxUsedVideoSwitch = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("MaxNumOfFoodAds", out FBRew)) {
					ApplicationDataLoaded.MaxNumOfFoodAds = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("NumMatchesBeforeShowDouble", out FBRew)) {
					ApplicationDataLoaded.NumMatchesBeforeShowDouble = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("MatchesPlayedForInterstitial", out FBRew)) {
					Singleton<AAdsManager>.Instance.MatchesPlayedForInterstitial = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("NumOfFoodPerVideoAd", out FBRew)) {
					ApplicationDataLoaded.NumOfFoodPerVideoAd = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("OfferTimeSpaceShow", out FBRew)) {
					ApplicationDataLoaded.OfferTimeSpaceShow = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("FreeOffer", out FBRew)) {
					JsonObject t = JsonWrapper.DeserializeObject<JsonObject>(Convert.ToString(FBRew));
					// A missing object or an unparsable amount leaves the previous FreeOffer in
					// place.
					if (t != null) {
						CurrencyAmount amount = Currency.ParseCurrencyAmount(t);
						if (amount != null) {
							ApplicationDataLoaded.FreeOffer = amount;
						}
					}
				}

				if (js.TryGetValue("CmpDifficultyReqTotalStars", out FBRew)) {
					SoccerCampaignsManager.Instance.DifficultyUnlockTotalStars = JsonWrapper.DeserializeObject<int[]>(Convert.ToString(FBRew));
				}
				
				if (js.TryGetValue("CmpDifficultyMod", out FBRew)) {
					SoccerCampaignsManager.Instance.DifficultyMod = JsonWrapper.DeserializeObject<float[]>(Convert.ToString(FBRew));
				}

				if (js.TryGetValue("XPPerWin", out FBRew)) {
					ApplicationDataLoaded.XPPerWin = Convert.ToInt32(FBRew);
				}
				
				if (js.TryGetValue("XPPerLoss", out FBRew)) {
					ApplicationDataLoaded.XPPerLoss = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("SuperpowerFromMatches", out FBRew)) {
					ApplicationDataLoaded.SuperpowerFromMatches = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("SuperpowerOpponentFromMatches", out FBRew)) {
					ApplicationDataLoaded.SuperpowerOpponentFromMatches = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("ShowLowKickFromMatches", out FBRew)) {
					ApplicationDataLoaded.ShowLowKickFromMatches =
						Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("OnboardingChestsUntilMatchesWon", out FBRew)) {
					ApplicationDataLoaded.OnboardingChestsUntilMatchesWon = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("MatchEnergyPrice", out FBRew)) {
					ApplicationDataLoaded.MatchEnergyPrice = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("EnergyPerOffer", out FBRew)) {
					ApplicationDataLoaded.EnergyPerOffer = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("BossFightMatchTimeMult", out FBRew)) {
					ApplicationDataLoaded.BossFightMatchTimeMult = Convert.ToSingle(FBRew);
				}

				// The || short-circuits, so "AdaptiveDifficultyV2" wins when both keys exist. The
				// older key is read only if V2 is absent.
				if (js.TryGetValue("AdaptiveDifficultyV2", out FBRew) || js.TryGetValue("AdaptiveDifficulty", out FBRew)) {
					ApplicationDataLoaded.AdaptiveDifficulty = JsonWrapper.DeserializeObject<AdaptiveDifficultySettings>(Convert.ToString(FBRew));
				}

				if (js.TryGetValue("MaxFreePerks", out FBRew)) {
					ApplicationDataLoaded.MaxFreePerks = Convert.ToInt32(FBRew);
				}

				if (js.TryGetValue("MaxPromoShow", out FBRew)) {
					StatsData.MAX_PROMO_SHOW = Convert.ToInt32(FBRew);
				}
				if (js.TryGetValue("ShopPromoShowChanceNew", out FBRew)) {
					StatsData.SHOP_CHANCE = Convert.ToInt32(FBRew);
				}
				if (js.TryGetValue("AfterLevelPromoShowChanceNew", out FBRew)) {
					StatsData.AFTERLEVEL_CHANCE = Convert.ToInt32(FBRew);
				}
			}        
		}

		#region CreationID
        
		/// <summary>
		/// ContextMenu lets this be run from the component's menu in the Unity editor.
		/// </summary>
		[ContextMenu("items")]
		private void CreateCardRecord()
		{
			StringBuilder str = new StringBuilder();
			for (int i = 0; i < Singleton<LeveledCardPresets>.Instance.AvatarsDefinition.AvatarsForPlayers.Count; i++) {
				CharacterCardID c = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition.AvatarsForPlayers[i].CardId;
				string[] tags = new string[] {"cards" };
				str.Append(CreateItemsRecord(c.ToString(), tags, "Card", "Basic catalog", true));
			}
		}

		/// <summary>
		/// Builds one catalog item entry ending in a comma, so records can be concatenated inside a
		/// JSON array. ID and tags are inserted unescaped and must not contain quotes or
		/// backslashes.
		/// </summary>
		public string CreateItemsRecord(string ID, string[] tags, string itemClass = "",
			string catalog = "Basic catalog", bool stackable = false)
        {
            StringBuilder str = new StringBuilder();
            str.Append("{\"ItemID\":\"");
            str.Append(ID);
            str.Append("\",\"ItemClass\":\"");
            // An empty itemClass is written as the quoted string "null", not as a JSON null.
            str.Append(itemClass == String.Empty ? "null" : itemClass);
            str.Append("\",\"CatalogVersion\": \"");
            str.Append(catalog);
            str.Append("\",\"DisplayName\": null,\"Description\": null,\"VirtualCurrencyPrices\": { },\"RealCurrencyPrices\": null,\"Tags\": [");
            // An empty tags array yields "Tags": [].
            for (int i = 0; i < tags.Length; i++) {
                str.Append("\"");
                str.Append(tags[i]);
                str.Append("\"");
                if (tags.Length - 1 != i) {
                    str.Append(",");
                }
            }
            str.Append("],\"CustomData\": null,\"Consumable\": {\"UsageCount\": null,\"UsagePeriod\": null,\"UsagePeriodGroup\": null},\"Container\": null,\"Bundle\": null,\"CanBecomeCharacter\": false,\"IsStackable\": ");
            str.Append(stackable ? "true" : "false");
            str.Append(",\"IsTradable\": false,\"ItemImageUrl\": null,\"IsLimitedEdition\": false,\"InitialLimitedEditionCount\": 0},");
            return str.ToString();
        }

		#endregion

		#region Loading
		public void SimulatePauseGame(bool pause)
		{
			Debug.LogError("Call function for testing only in editor");
			return;
		}

		public float UpdateLoadingProgress()
		{
			if (!_bLoading) {
				return 1;
			}
			
			var checks = new List<bool>() {
				bInventoryLoaded, 
				bCardDataLoaded, 
				bUserRODLoaded, 
				bPricesLoaded, 
				bPlayerProfileLoaded, 
				bPlayerStatisticsLoaded, 
				bOpponentLoaded,
				bVersionCheckOk,
				bSeasonReady
			};

			// Progress is the fraction of flags set. With 6 of 9 loaded it returns 0.667.
			int all = checks.Count;
			int loaded = checks.Count(c => c == true);
			bool everythingLoaded = (loaded == all);

			if (!everythingLoaded) {
				_loadingProgress = (float) loaded / (float) all;
				return _loadingProgress;
			}

			// Clearing _bLoading first makes later calls return 1 at the top. The completion
			// signals therefore fire only once, even though every loader callback calls this
			// method.
			_bLoading = false;
			_signalOnEverythingLoaded.Dispatch();   
			_loadingProgress = 1f;
			// HasRemoveAds is set after _signalOnEverythingLoaded but before SignalOnDataSyncDone.
			// Only listeners of the second signal see the updated ad flag.
			Singleton<AAdsManager>.Instance.HasRemoveAds = IsPremiumUser;
			SignalOnDataSyncDone.Dispatch();
			return 1f;
		}

		#endregion

		#region VersionCheck

		public void CheckVersion()
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "CheckVersion",
				FunctionParameter = new {ver = Application.version},
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true,
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CheckVersionCallback, OnApiError);
		}

		public void ClaimCrossPromo(string name, int reward)
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "ClaimCrossPromo",
				FunctionParameter = new {Name = name, Reward = reward},
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true,
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
		}
		
		private void GetUserPublisherCPData()
		{
			var request = new GetUserDataRequest {
				PlayFabId = _playfabId,
				Keys = new List<string>() {
					"CrossPromoShowed"
				}
			};
			PlayFabClientAPI.GetUserPublisherData(request, OnGetShowedCrossPromoSuccess, OnApiError);
		}

		private void OnGetShowedCrossPromoSuccess(GetUserDataResult result)
		{
			// When the key is absent, ShowedGames keeps whatever it held before.
			if(result == null || result.Data == null || !result.Data.ContainsKey("CrossPromoShowed"))
			{
				return;
			}
			
			string json = result.Data["CrossPromoShowed"].Value;
			CrossPromo.ShowedGames = JsonWrapper.DeserializeObject<List<string>>(json);
		}

		private void CheckVersionCallback(ExecuteCloudScriptResult result)
		{
			// A null FunctionResult converts to 0, so it counts as a passed check with no reward.
			int coinsReward = Convert.ToInt32(result.FunctionResult);
			// On -1, bVersionCheckOk stays false, so loading progress never reaches 1.
			if (coinsReward == -1) {
				WindowMgr.OpenWindowOnRoot(WindowID.UpdateVersion);
				return;
			}
			if (coinsReward > 0) {
				PendingRewardsToDisplay.Enqueue(new List<CurrencyAmount>() {
					new CurrencyAmount(CurrencyID.Coins, coinsReward)
				});

				// The reward is credited now only if the inventory has loaded. Otherwise it is
				// held in _pendingRewardForUpdate, so a later inventory load does not overwrite
				// it.
				if (bInventoryLoaded) {
					Currencies["CN"] += coinsReward;
					Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, coinsReward);
				} else {
					_pendingRewardForUpdate = coinsReward;
				}
			}
			bVersionCheckOk = true;
			UpdateLoadingProgress();
		}

		public void RequestAppUpdateReward()
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "RequestAppUpdateReward",
				FunctionParameter = new {ver = Application.version},
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true,
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
		}

		internal void LogUseVideoReward()
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "LogUseVideoReward",
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true,
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
		}

		#endregion

		#region MoneyAndStatistics

		public void ReportDataResync(DataResyncContext dRcontext)
		{
			var request = new ExecuteCloudScriptRequest() {
				FunctionName = "ReportDataResync",
				FunctionParameter = new {context = dRcontext.ToString()},
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
		}

		/// <summary>
		/// The caller's action runs only on success. Errors go to OnApiError alone, so the action
		/// is never called for them.
		/// </summary>
		public void RequestPromoCodeReward(string textInput, Action<ExecuteCloudScriptResult> action)
		{
			var request = new ExecuteCloudScriptRequest() {
				FunctionName = "RequestPromoCodeReward",
				FunctionParameter = new {input = textInput},
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true
			};
			PlayFabClientAPI.ExecuteCloudScript(request, action, OnApiError);
		}

		public void GetActualSpecialOffers()
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "CheckAvailableOffers",
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true,
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
		}

		public void BuySpecialOffer(string offerID)
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "BuySpecialOffer",
				FunctionParameter = new {chosenOfferID = offerID},
				RevisionSelection = CloudScriptRevision,
				GeneratePlayStreamEvent = true,
			};
			PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponse, OnApiError);
		}

        #endregion

		#region PlayerInfo
		
		public void GetPlayerInfo()
		{
			var requestProfile = new GetPlayerProfileRequest()
			{
				PlayFabId = _playfabId,
				ProfileConstraints = _profileConstraints
			};
			PlayFabClientAPI.GetPlayerProfile(requestProfile, OnPlayerInfoLoaded, OnApiError);
		}
		
		private void OnPlayerInfoLoaded(GetPlayerProfileResult result)
		{
			SetPlayerInfoLoaded(result.PlayerProfile);
		}

		private void SetPlayerInfoLoaded(PlayerProfileModel profil)
		{
			// A missing profile is requested again right away. This repeats with no
			// delay or limit until one arrives. PlayerCountry below is set only when a location
			// is present, and then needs Locations[0].CountryCode to be non-null.
			if(profil == null)
			{
				GetPlayerInfo();
				return;
			}
			
			if (!String.IsNullOrEmpty(profil.DisplayName)) {
				PlayerName = profil.DisplayName;
				_signalOnPlayerNameLoaded.Dispatch();
			} else {
				RandomizeUserName();
			}

			if (profil.Locations != null && profil.Locations.Count > 0 && profil.Locations[0].CountryCode.HasValue) {
				PlayerCountry = profil.Locations[0].CountryCode.Value.ToString();
			}
			if (profil.TotalValueToDateInUSD != null) {
				Player.ValueToDateInUSD = profil.TotalValueToDateInUSD.Value;
			}
			bPlayerProfileLoaded = true;
			UpdateLoadingProgress();
		}


		#endregion

		#region UserName
		
		public void SetUserName(string name)
		{
			var request = new UpdateUserTitleDisplayNameRequest {DisplayName = name};
			PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnPlayerNameChanged, OnPlayerNameChangeFailed);
		}

		private void RandomizeUserName()
		{
			// Random.Range with int bounds excludes the maximum, so the suffix is always 7 digits
			// (1000000 to 9999998), for example "Guest4821937".
			string name = "Guest" + UnityEngine.Random.Range(1000000, 9999999);
			var request = new UpdateUserTitleDisplayNameRequest {DisplayName = name};
			PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnPlayerNameChanged, OnApiError);
		}

		private void OnPlayerNameChanged(UpdateUserTitleDisplayNameResult result)
		{
			// An empty name from the server triggers another random guest name.
			if (string.IsNullOrEmpty(result.DisplayName)) {
				RandomizeUserName();
				return;
			}
			
			// A result equal to the current name is reported as a failed change, not as a new
			// name.
			var changed = result.DisplayName != PlayerName;
			if (!changed) {
				_signalOnPlayerNameChangeFailed.Dispatch();
			} else {
				PlayerName = result.DisplayName;
				_signalOnPlayerNameLoaded.Dispatch();
			}
		}

		private void OnPlayerNameChangeFailed(PlayFabError error)
		{
			_signalOnPlayerNameChangeFailed.Dispatch();
			OnApiError(error);
		}

		#endregion
		
		#region MultiplayerOpponent

		public void GetOpponentTeam()
		{
			// The parameterless overload unsubscribes itself, so one AddListener yields exactly
			// one request. GetOpponentTeam(null) then binds to the string overload.
			OnOpponentTeamLoadedSignal.RemoveListener(GetOpponentTeam);
			GetOpponentTeam(null);
		}

		public void GetOpponentTeam(string playerID = null)
		{
			// Requests that arrive while one is in flight are dropped rather than queued.
			if (IsCurrentlyGettingOpponent) {
				return;
			}
			IsCurrentlyGettingOpponent = true;
			// On error the same callback receives null, so it handles both success and failure.
			CloudScript.Execute("FindOpponent", new {ID = playerID, ver = Application.version}, OnOpponentTeamReceivedCallback, (PlayFabError error) => {
				OnOpponentTeamReceivedCallback(null);
			});
		}
		#endregion

	}
}
