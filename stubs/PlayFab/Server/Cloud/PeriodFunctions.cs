// Stand-in internals (not a PlayFab API): cloud functions of the daily and period data - the daily
// reward record, the period reset (paid for with one AR), the shop's card offers, the special
// offers on sale and the small counters kept in PeriodData.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class PeriodFunctions
    {
        public const string PeriodKey = "PeriodData";

        /// <summary>Rarity of each card offer slot of the shop (0 common .. 3 legendary).</summary>
        private static readonly int[] _offerSlotRarities = { 0, 0, 1, 2 };

        /// <summary>Starts the daily reward cycle: DailyRew {ActualReward 0, Timer in 24 hours, AllTimeIndex 0}, when there is none.</summary>
        [CloudFunction("InitializeDailyReward")]
        public static object InitializeDailyReward(CloudContext c)
        {
            JsonObject existing = c.ReadOnlyObject("DailyRew");
            if (existing != null)
            {
                return c.Changed("DailyRew", existing);
            }
            var daily = CloudContext.Object("ActualReward", 0, "Timer", c.UnixNow + 24 * 3600, "AllTimeIndex", 0);
            c.SetReadOnly("DailyRew", daily);
            return c.Changed("DailyRew", daily);
        }

        /// <summary>{ver}: resets DailyData.</summary>
        [CloudFunction("ResetDailyData")]
        public static object ResetDailyData(CloudContext c)
        {
            var daily = CloudContext.Object("Day", GameData.Unix(c.Now.Date));
            c.SetReadOnly("DailyData", daily);
            return daily;
        }

        /// <summary>
        /// {ver}: when the player holds an AR, spends it and starts a new period: PeriodData
        /// rebuilt with new card offers and zeroed counters. Without an AR nothing changes.
        /// </summary>
        [CloudFunction("ResetPeriodData")]
        public static object ResetPeriodData(CloudContext c)
        {
            Accounts.Recharge(c.Player);
            if (Accounts.Balance(c.Player, "AR") <= 0)
            {
                return CloudContext.Object("Reset", false);
            }
            Accounts.SubtractCurrency(c.Player, "AR", 1);
            var recharge = Accounts.RechargeTimes(c.Player)["AR"];
            var period = CloudContext.Object(
                "UVAD", 0,
                "ArenaIncome", 0,
                "RechardTimes", CloudContext.Object("AR", CloudContext.Object("SecondsToRecharge", recharge.SecondsToRecharge, "RechargeMax", recharge.RechargeMax)),
                "Cards", NewCardOffers(c),
                "SingleOfferVidsWatched", 0,
                "FreeChestReady", true,
                "Clan", CloudContext.Object("Donated", 0));
            c.SetReadOnly(PeriodKey, period);

            JsonObject stats = GameData.Stats(c.Player);
            stats["TimerMatchesPlayed"] = 0;
            c.SetReadOnly("Stats", stats);
            return c.Changed("Reset", true, PeriodKey, period);
        }

        /// <summary>{ver}: new card offers in PeriodData, the rest kept.</summary>
        [CloudFunction("ResetOnlyCardsOffer")]
        public static object ResetOnlyCardsOffer(CloudContext c)
        {
            JsonObject period = Period(c);
            period["Cards"] = NewCardOffers(c);
            c.SetReadOnly(PeriodKey, period);
            return c.Changed("Cards", period["Cards"]);
        }

        /// <summary>Counts a doubled reward watched by video (PeriodData.UVAD).</summary>
        [CloudFunction("UseVideoAdDouble")]
        public static object UseVideoAdDouble(CloudContext c)
        {
            JsonObject period = Period(c);
            period["UVAD"] = Number(period, "UVAD") + 1;
            c.SetReadOnly(PeriodKey, period);
            return c.Changed("UVAD", period["UVAD"]);
        }

        /// <summary>{AddCoins}: match coins - CN and PeriodData.ArenaIncome grow by them.</summary>
        [CloudFunction("TmpMatchCoins")]
        public static object TmpMatchCoins(CloudContext c)
        {
            int coins = c.Int("AddCoins");
            if (coins < 0)
            {
                throw c.Fail("AddCoins must not be negative");
            }
            Accounts.AddCurrency(c.Player, "CN", coins);
            JsonObject period = Period(c);
            period["ArenaIncome"] = Number(period, "ArenaIncome") + coins;
            c.SetReadOnly(PeriodKey, period);
            return c.Changed("ArenaIncome", period["ArenaIncome"]);
        }

        /// <summary>
        /// Records the bosses a player with many crowns has passed (BossComplete.lastComplete: the
        /// league reached, from _appData LNMPP, less two).
        /// </summary>
        [CloudFunction("BossFix")]
        public static object BossFix(CloudContext c)
        {
            int crowns = Statistics.Value(c.Player, "MPPoints") ?? 0;
            int league = -1;
            var appData = c.TitleObject("_appData");
            object thresholds;
            if (appData != null && appData.TryGetValue("LNMPP", out thresholds) && thresholds is JsonArray)
            {
                league = ((JsonArray) thresholds).Count(t => Convert.ToInt32(t) <= crowns) - 1;
            }
            var record = CloudContext.Object("lastComplete", Math.Max(league - 2, -1));
            c.SetReadOnly("BossComplete", record);
            return c.Changed("BossComplete", record);
        }

        /// <summary>
        /// The special offers on sale now (title data ServerSpecialOffers), each with the seconds
        /// left in its sale period; an offer bought in this period is left out. Answers
        /// {Offers:[{id, type, content, timeRemaining, price{from,to}, effectDur, coinMultiplier, discount}]}.
        /// </summary>
        [CloudFunction("CheckAvailableOffers")]
        public static object CheckAvailableOffers(CloudContext c)
        {
            var offers = new JsonArray();
            var definitions = c.Title.ReadTitleJson("ServerSpecialOffers") as JsonArray ?? new JsonArray();
            long now = c.UnixNow;
            foreach (JsonObject definition in definitions.OfType<JsonObject>())
            {
                string id = Convert.ToString(definition["id"]);
                long period = Math.Max(1, (long) (Number(definition, "periodHours") * 3600));
                long periodStart = now - now % period;
                string bought;
                if (c.Player.InternalData.TryGetValue("OfferBought_" + id, out bought) && long.Parse(bought) >= periodStart)
                {
                    continue;
                }
                object content;
                definition.TryGetValue("content", out content);
                offers.Add(CloudContext.Object(
                    "id", id,
                    "type", definition["type"],
                    "content", content,
                    "timeRemaining", periodStart + period - now,
                    "price", definition["price"],
                    "effectDur", Number(definition, "effectDur"),
                    "coinMultiplier", Number(definition, "coinMultiplier"),
                    "discount", Number(definition, "discount")));
            }
            return CloudContext.Object("Offers", offers);
        }

        /// <summary>The player's PeriodData (empty when none).</summary>
        public static JsonObject Period(CloudContext c)
        {
            return c.ReadOnlyObject(PeriodKey) ?? new JsonObject();
        }

        public static int Number(JsonObject obj, string key)
        {
            object value;
            return obj.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : 0;
        }

        /// <summary>One offer slot per entry of the slot rarities: {"0":{"&lt;card&gt;":0}, ...}, a different card each where the catalog allows.</summary>
        private static JsonObject NewCardOffers(CloudContext c)
        {
            Dictionary<string, int> rarities = GameData.CardRarities();
            var offers = new JsonObject();
            var used = new HashSet<string>();
            for (int slot = 0; slot < _offerSlotRarities.Length; slot++)
            {
                List<string> cards = rarities.Where(r => r.Value == _offerSlotRarities[slot] && !used.Contains(r.Key)).Select(r => r.Key).ToList();
                if (cards.Count == 0)
                {
                    cards = rarities.Keys.Where(k => !used.Contains(k)).ToList();
                }
                if (cards.Count == 0)
                {
                    break;
                }
                string card = cards[Accounts.RandomRange(0, cards.Count - 1)];
                used.Add(card);
                offers[slot.ToString()] = CloudContext.Object(card, 0);
            }
            return offers;
        }
    }
}
