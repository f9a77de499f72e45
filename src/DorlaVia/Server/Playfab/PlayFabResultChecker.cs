/*
 * Applies the results of the cloud functions that PlayfabManager sends through
 * CloudScriptOkResponse. OnExecuteCloudRequestHandler calls the public method named after the
 * function with the function's result (FunctionResult). The server answers with what it changed:
 * the player's currency balances ("VirtualCurrency", server code to balance), the read-only data
 * keys it wrote (each under its own key, with "DataVersion", the data version after the write),
 * the chest slots ("ChestSlotRewards", "CHT") and the function's own values. ApplyServerData takes
 * every part it finds the way the login parses the same keys; each method then does what is
 * particular to its function (signals, match results, offers). A function whose result changes
 * nothing on the device has an empty method, so its answer is not reported as unknown.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace DorlaVia.Server.Playfab
{
    public class PlayFabResultChecker : MonoBehaviour
    {
        private PlayfabManager Manager
        {
            get { return GetComponent<PlayfabManager>() ?? Singleton<PlayfabManager>.Instance; }
        }

        #region Session

        /// <summary>
        /// Title data overrides of the player's A/B test group (title key to value). The title
        /// data listeners get them as they get the title data; an "_appData" override goes to the
        /// app data listeners.
        /// </summary>
        public void GetTitleDataAB(object result)
        {
            var overrides = result as JsonObject;
            if (overrides == null || overrides.Count == 0)
            {
                return;
            }

            var titleData = new Dictionary<string, string>();
            foreach (var pair in overrides)
            {
                titleData[pair.Key] = pair.Value as string ?? JsonWrapper.SerializeObject(pair.Value);
            }

            Manager.SignalParseTitleData.Dispatch(titleData);

            object appData;
            if (overrides.TryGetValue("_appData", out appData))
            {
                var appDataObject = appData as JsonObject ?? PlayFabSimpleJson.DeserializeObject(Convert.ToString(appData)) as JsonObject;
                if (appDataObject != null)
                {
                    Manager.SignalSetAppData.Dispatch(appDataObject);
                }
            }
        }

        /// <summary>
        /// The coins of the update reward (0 when there is none), which the server has booked.
        /// </summary>
        public void RequestAppUpdateReward(object result)
        {
            int reward = result == null ? 0 : Convert.ToInt32(result);
            if (reward > 0)
            {
                Manager.PendingRewardsToDisplay.Enqueue(new List<CurrencyAmount> { new CurrencyAmount(CurrencyID.Coins, reward) });
                Currency.Instance.AddCurrencyLocal(CurrencyID.Coins, reward);
            }
        }

        public void InitializeCountryEntry(object result)
        {
        }

        public void ReportDataResync(object result)
        {
        }

        public void LogUseVideoReward(object result)
        {
        }

        public void LogPurchase(object result)
        {
        }

        public void TestLastMidnightFunc(object result)
        {
        }

        /// <summary>
        /// The first-purchase offer is kept on the server; nothing changes on the device.
        /// </summary>
        public void GrantFirstPurchaseToken(object result)
        {
        }

        #endregion

        #region Currency and items

        public void addUserCurrency(object result)
        {
            ApplyServerData(result);
        }

        public void subtractUserCurrency(object result)
        {
            ApplyServerData(result);
            Manager.SignalOnCurrencySubtract.Dispatch();
        }

        /// <summary>
        /// The cards were added on the device when they were won; only the balances are taken.
        /// </summary>
        public void AddUserItemUses(object result)
        {
            ApplyServerData(result);
        }

        public void AddUserItemsUses(object result)
        {
            ApplyServerData(result);
        }

        public void UpgradeCard(object result)
        {
            ApplyServerData(result);
        }

        public void EvolveCard(object result)
        {
            ApplyServerData(result);
        }

        public void PayFromPriceTable(object result)
        {
            ApplyServerData(result);
        }

        public void BuyVCSingleOffer(object result)
        {
            ApplyServerData(result);
        }

        public void BuyCardSpecialOffer(object result)
        {
            ApplyServerData(result);
        }

        /// <summary>
        /// Nothing is taken: the result window adds the match's coins on the device when its
        /// rewards animation ends (DoAfterAnimation), so the server's balances would count them twice.
        /// </summary>
        public void TmpMatchCoins(object result)
        {
        }

        public void UseVideoAdDouble(object result)
        {
            ApplyServerData(result);
        }

        #endregion

        #region Chests

        /// <summary>
        /// The chest slots after the change; a chest put in the skull slot is announced.
        /// </summary>
        public void AddChestToPlayer(object result)
        {
            ApplyServerData(result);
            var data = result as JsonObject;
            object slot;
            if (data != null && data.TryGetValue("ChestSlot", out slot) && slot != null &&
                Convert.ToInt32(slot) == (int) Assets.Scripts.Playfab.Data.ChestSlotID.SkullSlot)
            {
                Manager.OnSkullChestLoaded.Dispatch();
            }
        }

        public void GetChest(object result)
        {
            ApplyServerData(result);
        }

        public void AddChestTimestamp(object result)
        {
            ApplyServerData(result);
        }

        public void UpdateVideoTimestamp(object result)
        {
            ApplyServerData(result);
        }

        public void SkipSlotChest(object result)
        {
            ApplyServerData(result);
        }

        /// <summary>
        /// Only the emptied slot is taken: the claim window adds the chest's currencies and cards on
        /// the device when its reveal ends, so the server's balances would count them twice.
        /// </summary>
        public void OpenChest(object result)
        {
            var data = result as JsonObject;
            if (data != null && data.ContainsKey("ChestSlotRewards"))
            {
                Manager.ParseChestData(data);
            }
            Manager.OnChestOpened.Dispatch();
        }

        public void BuyInstantChests(object result)
        {
            ApplyServerData(result);
        }

        public void ClaimCampaignChest(object result)
        {
            ApplyServerData(result);
        }

        #endregion

        #region Daily and period data

        public void InitializeDailyReward(object result)
        {
            ApplyServerData(result);
        }

        public void ClaimDailyReward(object result)
        {
            ApplyServerData(result);
        }

        public void ResetDailyData(object result)
        {
        }

        /// <summary>
        /// When the server started a new period it sends the new PeriodData (applied by
        /// ApplyServerData); otherwise nothing changed.
        /// </summary>
        public void ResetPeriodData(object result)
        {
            ApplyServerData(result);
        }

        /// <summary>
        /// The new card offers of the shop ("Cards", slot to card to number bought).
        /// </summary>
        public void ResetOnlyCardsOffer(object result)
        {
            var data = result as JsonObject;
            object cards;
            if (data != null && data.TryGetValue("Cards", out cards))
            {
                if (!Manager.SetCardOffer(cards))
                {
                    Debug.LogWarning("[PlayFabResultChecker] The server sent no card offers.");
                }
            }
            ApplyServerData(result);
        }

        public void AfterMatchDailyQuestUpdate(object result)
        {
            ApplyServerData(result);
        }

        /// <summary>
        /// The questboard after the claim; the quest's displays learn whether a new quest took the
        /// claimed one's place (true) or it stays claimed (false).
        /// </summary>
        public void ClaimDailyQuest(object result)
        {
            ApplyServerData(result);
            var data = result as JsonObject;
            object id;
            if (data == null || !data.TryGetValue("ID", out id) || id == null)
            {
                return;
            }

            string questID = Convert.ToString(id);
            bool renewed = false;
            if (Manager.Qboard != null && Manager.Qboard.QuestsData != null)
            {
                var quest = Array.Find(Manager.Qboard.QuestsData, q => q.id == questID);
                renewed = quest != null && !quest.claimed;
            }

            Manager.SignalOnQuestboardChanged.Dispatch(renewed, questID);
        }

        #endregion

        #region Offers

        /// <summary>
        /// The server special offers on sale now ("Offers"), which replace the ones known; each
        /// offer's countdown starts.
        /// </summary>
        public void CheckAvailableOffers(object result)
        {
            var data = result as JsonObject;
            object offersValue;
            if (data == null || !data.TryGetValue("Offers", out offersValue) || !(offersValue is JsonArray))
            {
                return;
            }

            var manager = ServerSpecialOfferManager.Instance;
            manager.AvailableOffers.Clear();
            foreach (var entry in (JsonArray) offersValue)
            {
                var offer = entry as JsonObject;
                if (offer == null)
                {
                    continue;
                }

                try
                {
                    manager.AvailableOffers.Add(new ServerSpecialOfferManager.ServerSpecialOffer(
                        Convert.ToString(Value(offer, "id")),
                        Convert.ToString(Value(offer, "type")),
                        Value(offer, "content"),
                        Convert.ToInt32(Value(offer, "timeRemaining") ?? 0),
                        Value(offer, "price"),
                        Convert.ToInt32(Value(offer, "effectDur") ?? 0),
                        Convert.ToInt32(Value(offer, "coinMultiplier") ?? 0),
                        Convert.ToInt32(Value(offer, "discount") ?? 0)));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[PlayFabResultChecker] Skipping a special offer the game cannot read: " + e.Message);
                }
            }

            manager.StartSpecialOfferTimers();
        }

        /// <summary>
        /// The bought offer's content (a coin multiplier or no chest timers, applied by
        /// ApplyServerData) and the balances.
        /// </summary>
        public void BuySpecialOffer(object result)
        {
            ApplyServerData(result);
        }

        #endregion

        #region Piggy bank, promotions, subscriptions

        public void ClaimPiggyBank(object result)
        {
            ApplyServerData(result);
        }

        public void PigVideoCompleted(object result)
        {
            ApplyServerData(result);
        }

        public void DowngradePiggyBank(object result)
        {
            ApplyServerData(result);
        }

        public void RequestFBPromoReward(object result)
        {
        }

        public void RequestInstagramPromoReward(object result)
        {
        }

        public void ClaimFBPromoReward(object result)
        {
            ApplyServerData(result);
        }

        public void ClaimInstagramPromoReward(object result)
        {
            ApplyServerData(result);
        }

        /// <summary>
        /// The balances and the promoted games whose reward the player has claimed.
        /// </summary>
        public void ClaimCrossPromo(object result)
        {
            ApplyServerData(result);
            var data = result as JsonObject;
            object showed;
            if (data != null && data.TryGetValue("CrossPromoShowed", out showed) && showed is JsonArray && Manager.CrossPromo != null)
            {
                Manager.CrossPromo.ShowedGames = ((JsonArray) showed).ConvertAll(Convert.ToString);
            }
        }

        public void SubscribeForSubscriptions(object result)
        {
            ApplyServerData(result);
        }

        public void ClaimSubscription(object result)
        {
            ApplyServerData(result);
        }

        public void CancelSubscription(object result)
        {
            ApplyServerData(result);
        }

        public void RenewSubscription(object result)
        {
            ApplyServerData(result);
        }

        #endregion

        #region Matches, tournaments, bosses

        /// <summary>
        /// Who started the campaign match is only logged by the server.
        /// </summary>
        public void onMatchStarting(object result)
        {
        }

        /// <summary>
        /// The stars the server counted for the campaign match, checked against the device's.
        /// </summary>
        public void onMatchFinished(object result)
        {
            ApplyServerData(result);
            var data = result as JsonObject;
            object stars;
            if (data != null && data.TryGetValue("stars", out stars) && Value(data, "seasonID") != null)
            {
                MatchStarsChecker.SetMatchStarsForCheck(Convert.ToString(Value(data, "seasonID")),
                    Convert.ToInt32(Value(data, "matchIndex") ?? 0), Convert.ToInt32(stars));
            }
        }

        public void SavePlayerTeamQuality(object result)
        {
        }

        /// <summary>
        /// The result of a multiplayer match: the crowns before and after for both players. It
        /// becomes LastMatchResults and the player's crowns, and goes to the match result
        /// listeners as it came.
        /// </summary>
        public void TmpMatchResult(object result)
        {
            var data = result as JsonObject;
            if (data == null)
            {
                return;
            }

            ApplyServerData(result);
            var manager = Manager;
            if (data.ContainsKey("MPPoints"))
            {
                int ptsDiff = Convert.ToInt32(Value(data, "PtsDiff") ?? 0);
                manager.LastTimeAddedCrowns = ptsDiff;
                manager.LastMatchResults = new MatchResults(
                    Convert.ToInt32(Value(data, "OrigOwnPts") ?? 0),
                    Convert.ToInt32(Value(data, "OrigOppPts") ?? 0),
                    ptsDiff,
                    Convert.ToBoolean(Value(data, "Won") ?? false),
                    Convert.ToInt32(Value(data, "WinnerP") ?? 0),
                    Convert.ToInt32(Value(data, "LoserP") ?? 0));
                manager.Crowns = Convert.ToInt32(data["MPPoints"]);
            }

            manager.SignalOnMatchResultReturn.Dispatch(data);
        }

        /// <summary>
        /// A boss match: the crowns after it (a won boss gives its reward) and the last boss beaten.
        /// </summary>
        public void BossMatchResult(object result)
        {
            var data = result as JsonObject;
            if (data == null)
            {
                return;
            }

            ApplyServerData(result);
            object value;
            if (data.TryGetValue("MPPoints", out value))
            {
                int crowns = Convert.ToInt32(value);
                Manager.LastTimeAddedCrowns = crowns - Manager.Crowns;
                Manager.Crowns = crowns;
            }
        }

        public void BossFix(object result)
        {
            ApplyServerData(result);
        }

        public void SetHistory(object result)
        {
            ApplyServerData(result);
        }

        public void updateRevenge(object result)
        {
            ApplyServerData(result);
        }

        public void AddTournamentFee(object result)
        {
            ApplyServerData(result);
            var data = result as JsonObject;
            object played;
            if (data != null && data.TryGetValue("TournamentDailyM", out played))
            {
                GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = Convert.ToInt32(played);
            }
        }

        public void ResetDailyTournamentMatches(object result)
        {
        }

        /// <summary>
        /// The tournament rewards were shown; the device forgets them as the server did.
        /// </summary>
        public void DeleteTournamentReward(object result)
        {
            GlobalData.StatsData.TournamentHistories = new PlayfabManager.TournamentsHistory
            {
                Histories = new PlayfabManager.TournamentHistory[0]
            };
        }

        #endregion

        #region Tutorial

        public void TutorialFinished(object result)
        {
            Manager.SignalTutorialCompleted.Dispatch();
        }

        public void TutorialSkip(object result)
        {
            Manager.SignalTutorialCompleted.Dispatch();
        }

        #endregion

        #region Server data

        /// <summary>
        /// Takes every part of a result the server sends back for what it changed: balances,
        /// read-only data keys (parsed as at login, with the data version the server sent) and
        /// chest slots. Parts that are absent change nothing.
        /// </summary>
        private void ApplyServerData(object result)
        {
            var data = result as JsonObject;
            if (data == null)
            {
                return;
            }

            var manager = Manager;
            uint version = 0;
            object value;
            if (data.TryGetValue("DataVersion", out value) && value != null)
            {
                version = Convert.ToUInt32(value);
            }

            if (data.TryGetValue("VirtualCurrency", out value) && value is JsonObject)
            {
                ApplyBalances((JsonObject) value);
            }

            if (data.ContainsKey("ChestSlotRewards") || data.ContainsKey("CHT"))
            {
                manager.ParseChestData(data);
            }

            JsonObject record;
            if ((record = ObjectValue(data, "DailyRew")) != null)
            {
                manager.ParseDailyRewardData(record);
            }

            if ((record = ObjectValue(data, "PeriodData")) != null)
            {
                manager.ParsePeriodData(record, version);
            }

            if ((record = ObjectValue(data, "PiggyBank")) != null)
            {
                manager.ParsePiggyBankData(record, version);
            }

            if ((record = ObjectValue(data, "NoChestTimers")) != null)
            {
                manager.ParseNoChestTimers(record, version);
            }

            if ((record = ObjectValue(data, "CoinMultiplier")) != null)
            {
                manager.ParseIncomeMultiplier(record);
            }

            if ((record = ObjectValue(data, "SubscribedSubscriptions")) != null)
            {
                manager.ParseSubscribedSubscriptions(record, version);
            }

            if ((record = ObjectValue(data, "Stats")) != null)
            {
                manager.ParseUserStats(record);
            }

            if ((record = ObjectValue(data, "BossComplete")) != null && record.TryGetValue("lastComplete", out value))
            {
                manager.Player.LastKilledBoss = Convert.ToInt32(value);
            }

            if (data.TryGetValue("DQuests", out value) && value != null)
            {
                manager.SetQuestboard(value as string ?? JsonWrapper.SerializeObject(value));
                manager.SignalOnQuestboardLoaded.Dispatch();
            }

            if (data.TryGetValue("History", out value) && value != null)
            {
                manager.ParseHistoryData(new GetUserDataResult
                {
                    Data = new Dictionary<string, UserDataRecord>
                    {
                        { "History", new UserDataRecord { Value = value as string ?? JsonWrapper.SerializeObject(value) } }
                    }
                });
                manager.SignalOnHistoryboardLoaded.Dispatch();
            }
        }

        /// <summary>
        /// The server's balances (code to balance) replace the device's, for the currencies the
        /// game knows by code; AR only restarts the period countdown, as at login.
        /// </summary>
        private static void ApplyBalances(JsonObject balances)
        {
            var currency = Currency.Instance;
            foreach (var pair in balances)
            {
                int balance = Convert.ToInt32(pair.Value);
                if (PlayfabManager.Currencies != null)
                {
                    PlayfabManager.Currencies[pair.Key] = balance;
                }

                CurrencyID id;
                if (currency.AbbreviationToCurrencyID.TryGetValue(pair.Key, out id))
                {
                    currency.SetCurrency(id, balance);
                }
            }
        }

        private static object Value(JsonObject data, string key)
        {
            object value;
            return data.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// A value that is a JSON object, or the JSON text of one; null otherwise.
        /// </summary>
        private static JsonObject ObjectValue(JsonObject data, string key)
        {
            object value;
            if (!data.TryGetValue(key, out value) || value == null)
            {
                return null;
            }

            return value as JsonObject ?? (value is string ? PlayFabSimpleJson.DeserializeObject((string) value) as JsonObject : null);
        }

        #endregion
    }
}
