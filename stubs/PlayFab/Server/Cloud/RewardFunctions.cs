// Stand-in internals (not a PlayFab API): cloud functions of the player's rewards - the daily reward,
// the daily quests, the social and code promotions, the cross promotion, the piggy bank, the
// subscriptions and the tutorial flags. Each answers what it changed (CloudContext.Changed).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class RewardFunctions
    {
        #region Daily reward

        /// <summary>
        /// {Index, ID (currency code), Value, bDouble}: grants the day's reward (coins times an
        /// active coin multiplier, everything doubled when asked) when the daily timer has run
        /// out, and starts the next day's timer.
        /// </summary>
        [CloudFunction("ClaimDailyReward")]
        public static object ClaimDailyReward(CloudContext c)
        {
            JsonObject daily = c.ReadOnlyObject("DailyRew") ?? CloudContext.Object("ActualReward", 0, "AllTimeIndex", 0);
            if (PeriodFunctions.Number(daily, "Timer") > c.UnixNow)
            {
                throw c.Fail("The daily reward is not ready");
            }
            string code = c.RequiredString("ID");
            long amount = c.Int("Value");
            if (code == "CN")
            {
                amount *= Math.Max(1, CoinMultiplier(c));
            }
            if (c.Bool("bDouble"))
            {
                amount *= 2;
            }
            if (PlayFabServer.Title.FindCurrency(code) != null && amount > 0)
            {
                Accounts.AddCurrency(c.Player, code, (int) amount);
            }

            JsonArray rewards = DailyRewards(c);
            int count = Math.Max(1, rewards.Count);
            daily["ActualReward"] = (c.Int("Index") + 1) % count;
            daily["AllTimeIndex"] = PeriodFunctions.Number(daily, "AllTimeIndex") + 1;
            daily["Timer"] = c.UnixNow + 24 * 3600;
            c.SetReadOnly("DailyRew", daily);
            return c.Changed("DailyRew", daily);
        }

        private static JsonArray DailyRewards(CloudContext c)
        {
            JsonObject definition = c.TitleObject("DailyRewards");
            object rewards;
            return definition != null && definition.TryGetValue("Rewards", out rewards) ? rewards as JsonArray ?? new JsonArray() : new JsonArray();
        }

        /// <summary>The multiplier of a running coin multiplier (RO CoinMultiplier), or 1.</summary>
        public static int CoinMultiplier(CloudContext c)
        {
            JsonObject record = c.ReadOnlyObject("CoinMultiplier");
            if (record == null || PeriodFunctions.Number(record, "StartTime") + (long) PeriodFunctions.Number(record, "Duration") <= c.UnixNow)
            {
                return 1;
            }
            return Math.Max(1, PeriodFunctions.Number(record, "multiplier"));
        }

        #endregion

        #region Daily quests

        /// <summary>
        /// Counts a played match for each unclaimed quest of today's questboard (DQuests), which is
        /// dealt anew from DailyQuestsDefinition on a new day.
        /// </summary>
        [CloudFunction("AfterMatchDailyQuestUpdate")]
        public static object AfterMatchDailyQuestUpdate(CloudContext c)
        {
            JsonObject board = Questboard(c);
            foreach (JsonObject quest in Quests(board))
            {
                if (!Convert.ToBoolean(quest["claimed"]))
                {
                    quest["value"] = Math.Min(PeriodFunctions.Number(quest, "value") + 1, PeriodFunctions.Number(quest, "threshold_value"));
                }
            }
            c.SetReadOnly("DQuests", board);
            return c.Changed("DQuests", board);
        }

        /// <summary>{ID, Reward, Video}: grants a finished quest's diamonds (twice with a video) once.</summary>
        [CloudFunction("ClaimDailyQuest")]
        public static object ClaimDailyQuest(CloudContext c)
        {
            string id = c.RequiredString("ID");
            JsonObject board = Questboard(c);
            JsonObject quest = Quests(board).FirstOrDefault(q => Convert.ToString(q["id"]) == id);
            if (quest == null || Convert.ToBoolean(quest["claimed"]) || PeriodFunctions.Number(quest, "value") < PeriodFunctions.Number(quest, "threshold_value"))
            {
                throw c.Fail("Quest " + id + " cannot be claimed");
            }
            int reward = PeriodFunctions.Number(quest, "reward") * (c.Bool("Video") ? 2 : 1);
            Accounts.AddCurrency(c.Player, "DM", reward);
            quest["claimed"] = true;
            c.SetReadOnly("DQuests", board);
            return c.Changed("ID", id, "DQuests", board);
        }

        /// <summary>
        /// Keeps the player's questboard (RO DQuests) that of today: at login a board of an earlier
        /// day, or none, is dealt anew, as the title's daily reset would.
        /// </summary>
        public static void KeepTodaysQuestboard(PlayerRecord player)
        {
            var c = new CloudContext(player, new JsonObject(), new List<LogStatement>());
            JsonObject stored = c.ReadOnlyObject("DQuests");
            if (stored == null || PeriodFunctions.Number(stored, "Day") != GameData.Unix(c.Now.Date))
            {
                c.SetReadOnly("DQuests", Questboard(c));
            }
        }

        private static JsonObject Questboard(CloudContext c)
        {
            JsonObject board = c.ReadOnlyObject("DQuests");
            long today = GameData.Unix(c.Now.Date);
            if (board != null && PeriodFunctions.Number(board, "Day") == today)
            {
                return board;
            }
            var quests = (JsonArray) c.TitleObject("DailyQuestsDefinition")["Quests"];
            var dealt = new JsonArray();
            foreach (JsonObject quest in quests.OfType<JsonObject>())
            {
                dealt.Add(CloudContext.Object("id", quest["id"], "value", 0, "threshold_value", quest["threshold_value"], "reward", quest["reward"], "claimed", false));
            }
            return CloudContext.Object("Day", today, "QuestsData", dealt);
        }

        private static IEnumerable<JsonObject> Quests(JsonObject board)
        {
            object quests;
            return board.TryGetValue("QuestsData", out quests) && quests is JsonArray ? ((JsonArray) quests).OfType<JsonObject>() : Enumerable.Empty<JsonObject>();
        }

        #endregion

        #region Promotions

        [CloudFunction("RequestFBPromoReward")]
        public static object RequestFBPromoReward(CloudContext c)
        {
            return RequestPromo(c, "FBPromo");
        }

        [CloudFunction("RequestInstagramPromoReward")]
        public static object RequestInstagramPromoReward(CloudContext c)
        {
            return RequestPromo(c, "InstagramPromo");
        }

        [CloudFunction("ClaimFBPromoReward")]
        public static object ClaimFBPromoReward(CloudContext c)
        {
            return ClaimPromo(c, "FBPromo", "FBRew");
        }

        [CloudFunction("ClaimInstagramPromoReward")]
        public static object ClaimInstagramPromoReward(CloudContext c)
        {
            return ClaimPromo(c, "InstagramPromo", "InstagramRew");
        }

        /// <summary>Marks the social promotion as followed (PromoRews); the reward is claimed at the next login.</summary>
        private static object RequestPromo(CloudContext c, string promo)
        {
            JsonObject rewards = c.ReadOnlyObject("PromoRews") ?? new JsonObject();
            object existing;
            if (!rewards.TryGetValue(promo, out existing) || !(existing is JsonObject))
            {
                rewards[promo] = CloudContext.Object("requested", true, "claimed", false);
                c.SetReadOnly("PromoRews", rewards);
            }
            return c.Changed();
        }

        /// <summary>Grants a followed social promotion's coins (_appData rewardKey) once.</summary>
        private static object ClaimPromo(CloudContext c, string promo, string rewardKey)
        {
            JsonObject rewards = c.ReadOnlyObject("PromoRews") ?? new JsonObject();
            object value;
            var state = rewards.TryGetValue(promo, out value) ? value as JsonObject : null;
            if (state == null || !Convert.ToBoolean(state["requested"]) || Convert.ToBoolean(state["claimed"]))
            {
                throw c.Fail(promo + " cannot be claimed");
            }
            JsonObject appData = c.TitleObject("_appData");
            int coins = appData != null && appData.ContainsKey(rewardKey) ? Convert.ToInt32(appData[rewardKey]) : 0;
            Accounts.AddCurrency(c.Player, "CN", coins);
            state["claimed"] = true;
            c.SetReadOnly("PromoRews", rewards);
            return c.Changed("Reward", coins);
        }

        /// <summary>
        /// {input}: the promo code reward. A code equal to title data ActivePromoCode (any case)
        /// that the player has not used gives PromoCodeCoins once; the answer tells {Valid, Reward}.
        /// </summary>
        [CloudFunction("RequestPromoCodeReward")]
        public static object RequestPromoCodeReward(CloudContext c)
        {
            string active;
            PlayFabServer.Title.TitleData.TryGetValue("ActivePromoCode", out active);
            string input = c.String("input", string.Empty).Trim();
            string used = c.ReadOnly("LastPromo");
            if (string.IsNullOrEmpty(active) || !string.Equals(input, active, StringComparison.OrdinalIgnoreCase) || used == active.ToLower())
            {
                return c.Changed("Valid", false, "Reward", 0);
            }
            Accounts.AddCurrency(c.Player, "CN", PromoCodeCoins);
            c.SetReadOnly("LastPromo", active.ToLower());
            return c.Changed("Valid", true, "Reward", PromoCodeCoins);
        }

        public const int PromoCodeCoins = 100;

        /// <summary>{Name, Reward}: the cross promotion's coins, once per promoted game (publisher data CrossPromoShowed).</summary>
        [CloudFunction("ClaimCrossPromo")]
        public static object ClaimCrossPromo(CloudContext c)
        {
            string name = c.RequiredString("Name");
            UserDataRecord record;
            List<string> showed = c.Player.PublisherData.TryGetValue("CrossPromoShowed", out record) && !string.IsNullOrEmpty(record.Value)
                ? PlainJson.Convert<List<string>>(PlainJson.Parse(record.Value)) ?? new List<string>()
                : new List<string>();
            if (!showed.Contains(name))
            {
                Accounts.AddCurrency(c.Player, "CN", Math.Max(0, c.Int("Reward")));
                showed.Add(name);
                c.Player.PublisherData["CrossPromoShowed"] = new UserDataRecord
                {
                    Value = PlainJson.Serialize(showed),
                    LastUpdated = c.Now,
                    Permission = UserDataPermission.Private
                };
                c.Player.PublisherDataVersion++;
            }
            return c.Changed("CrossPromoShowed", new JsonArray(showed.Cast<object>()));
        }

        #endregion

        #region Piggy bank

        /// <summary>{Value}: pays out the piggy bank's coins (at most the tier's capacity) and starts it empty.</summary>
        [CloudFunction("ClaimPiggyBank")]
        public static object ClaimPiggyBank(CloudContext c)
        {
            JsonObject piggy = Piggy(c);
            int coins = Math.Max(0, c.Int("Value"));
            int capacity = Capacity(c, PeriodFunctions.Number(piggy, "Tier"));
            if (capacity > 0)
            {
                coins = Math.Min(coins, capacity);
            }
            Accounts.AddCurrency(c.Player, "CN", coins);
            piggy["Coins"] = 0;
            piggy["Created"] = c.UnixNow;
            piggy.Remove("FullSince");
            c.SetReadOnly("PiggyBank", piggy);
            return c.Changed("PiggyBank", piggy);
        }

        /// <summary>{ver}: a watched video feeds the piggy bank with _appData PigFeedAmt coins (up to its capacity).</summary>
        [CloudFunction("PigVideoCompleted")]
        public static object PigVideoCompleted(CloudContext c)
        {
            JsonObject piggy = Piggy(c);
            JsonObject appData = c.TitleObject("_appData");
            int feed = appData != null && appData.ContainsKey("PigFeedAmt") ? Convert.ToInt32(appData["PigFeedAmt"]) : 0;
            int capacity = Capacity(c, PeriodFunctions.Number(piggy, "Tier"));
            int coins = PeriodFunctions.Number(piggy, "Coins") + feed;
            if (capacity > 0 && coins >= capacity)
            {
                coins = capacity;
                if (!piggy.ContainsKey("FullSince"))
                {
                    piggy["FullSince"] = c.UnixNow;
                }
            }
            piggy["Coins"] = coins;
            c.SetReadOnly("PiggyBank", piggy);
            // The device keeps its own count (it is fed by matches too), so only the balances go back.
            return c.Changed();
        }

        /// <summary>The piggy bank drops one tier (not below the first, 0).</summary>
        [CloudFunction("DowngradePiggyBank")]
        public static object DowngradePiggyBank(CloudContext c)
        {
            JsonObject piggy = Piggy(c);
            piggy["Tier"] = Math.Max(0, PeriodFunctions.Number(piggy, "Tier") - 1);
            piggy.Remove("FullSince");
            c.SetReadOnly("PiggyBank", piggy);
            return c.Changed();
        }

        private static JsonObject Piggy(CloudContext c)
        {
            return c.ReadOnlyObject("PiggyBank") ?? CloudContext.Object("Tier", 0, "Coins", 0, "Created", c.UnixNow);
        }

        /// <summary>The capacity of a tier (an index into title data PiggyBank tierIDs), 0 when unknown.</summary>
        private static int Capacity(CloudContext c, int tier)
        {
            JsonObject definition = c.TitleObject("PiggyBank");
            if (definition == null || !(definition["tierIDs"] is JsonArray) || !(definition["tiers"] is JsonObject))
            {
                return 0;
            }
            var ids = (JsonArray) definition["tierIDs"];
            int index = Math.Max(0, Math.Min(ids.Count - 1, tier));
            object tierDefinition;
            return ids.Count > 0 && ((JsonObject) definition["tiers"]).TryGetValue(Convert.ToString(ids[index]), out tierDefinition) && tierDefinition is JsonObject
                ? PeriodFunctions.Number((JsonObject) tierDefinition, "capacity")
                : 0;
        }

        #endregion

        #region Subscriptions

        /// <summary>{subID[, startTime (s)]}: starts a subscription of title data SubscriptionDefsV43.</summary>
        [CloudFunction("SubscribeForSubscriptions")]
        public static object SubscribeForSubscriptions(CloudContext c)
        {
            string id = c.RequiredString("subID");
            JsonObject definitions = c.TitleObject("SubscriptionDefsV43");
            object definitionValue;
            var definition = definitions != null && definitions.TryGetValue(id, out definitionValue) ? definitionValue as JsonObject : null;
            if (definition == null)
            {
                throw c.Fail("Unknown subscription " + id);
            }
            long start = c.Has("startTime") ? Convert.ToInt64(c.Arg("startTime")) : c.UnixNow;
            JsonObject subscriptions = Subscriptions(c);
            subscriptions[id] = CloudContext.Object(
                "NumOfDays", definition["NumOfDays"], "Currency", definition["Currency"], "AmountPerDay", definition["AmountPerDay"],
                "StartTime", start, "LastClaimTime", start);
            return SaveSubscriptions(c, subscriptions);
        }

        /// <summary>{subID}: grants AmountPerDay for each whole day since the last claim, within the subscription's days.</summary>
        [CloudFunction("ClaimSubscription")]
        public static object ClaimSubscription(CloudContext c)
        {
            string id = c.RequiredString("subID");
            JsonObject subscriptions = Subscriptions(c);
            object value;
            var subscription = subscriptions.TryGetValue(id, out value) ? value as JsonObject : null;
            if (subscription == null)
            {
                throw c.Fail("Not subscribed to " + id);
            }
            long start = Convert.ToInt64(subscription["StartTime"]);
            long end = start + PeriodFunctions.Number(subscription, "NumOfDays") * 86400L;
            long last = Convert.ToInt64(subscription["LastClaimTime"]);
            long days = (Math.Min(c.UnixNow, end) - last) / 86400;
            if (days > 0)
            {
                Accounts.AddCurrency(c.Player, Convert.ToString(subscription["Currency"]), (int) (days * PeriodFunctions.Number(subscription, "AmountPerDay")));
                subscription["LastClaimTime"] = last + days * 86400;
            }
            return SaveSubscriptions(c, subscriptions);
        }

        [CloudFunction("CancelSubscription")]
        public static object CancelSubscription(CloudContext c)
        {
            JsonObject subscriptions = Subscriptions(c);
            subscriptions.Remove(c.RequiredString("subID"));
            return SaveSubscriptions(c, subscriptions);
        }

        /// <summary>{subID, startTime}: the subscription starts again at startTime (ms, as the store reports it, or s).</summary>
        [CloudFunction("RenewSubscription")]
        public static object RenewSubscription(CloudContext c)
        {
            string id = c.RequiredString("subID");
            JsonObject subscriptions = Subscriptions(c);
            object value;
            var subscription = subscriptions.TryGetValue(id, out value) ? value as JsonObject : null;
            if (subscription == null)
            {
                throw c.Fail("Not subscribed to " + id);
            }
            long start = Convert.ToInt64(c.Arg("startTime") ?? c.UnixNow);
            if (start > 100000000000L)
            {
                start /= 1000;
            }
            subscription["StartTime"] = start;
            subscription["LastClaimTime"] = start;
            return SaveSubscriptions(c, subscriptions);
        }

        private static JsonObject Subscriptions(CloudContext c)
        {
            return c.ReadOnlyObject("SubscribedSubscriptions") ?? new JsonObject();
        }

        private static object SaveSubscriptions(CloudContext c, JsonObject subscriptions)
        {
            c.SetReadOnly("SubscribedSubscriptions", subscriptions);
            return c.Changed("SubscribedSubscriptions", subscriptions);
        }

        #endregion

        #region Tutorial

        /// <summary>{tutorials:[names]}: sets those flags of the read-only Hints.</summary>
        [CloudFunction("TutorialFinished")]
        public static object TutorialFinished(CloudContext c)
        {
            JsonObject hints = c.ReadOnlyObject("Hints") ?? new JsonObject();
            foreach (object name in c.Array("tutorials"))
            {
                hints[Convert.ToString(name)] = true;
            }
            c.SetReadOnly("Hints", hints);
            return c.Changed();
        }

        /// <summary>Sets every tutorial flag the read-only Hints holds, and records the skip.</summary>
        [CloudFunction("TutorialSkip")]
        public static object TutorialSkip(CloudContext c)
        {
            JsonObject hints = c.ReadOnlyObject("Hints") ?? new JsonObject();
            foreach (string key in hints.Keys.ToList())
            {
                if (hints[key] is bool)
                {
                    hints[key] = true;
                }
            }
            hints["TutorialSkipped"] = true;
            c.SetReadOnly("Hints", hints);
            return c.Changed();
        }

        #endregion
    }
}
