// Stand-in internals (not a PlayFab API): cloud functions that spend - the price table, the
// currency and card offers, the server special offers, card upgrades, trades and evolutions. Each
// answers what it changed (CloudContext.Changed).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class ShopFunctions
    {
        private static readonly string[] _rarityNames = { "Common", "Rare", "Epic", "Legendary" };

        /// <summary>{PricesID:[price table keys]}: pays each listed price of title data PriceDefinition.</summary>
        [CloudFunction("PayFromPriceTable")]
        public static object PayFromPriceTable(CloudContext c)
        {
            JsonObject prices = c.TitleObject("PriceDefinition") ?? new JsonObject();
            var totals = new Dictionary<string, int>();
            foreach (object key in c.Array("PricesID"))
            {
                object value;
                var price = prices.TryGetValue(Convert.ToString(key), out value) ? value as JsonObject : null;
                if (price == null)
                {
                    throw c.Fail("Unknown price " + key);
                }
                string code = Convert.ToString(price["ID"]);
                totals[code] = (totals.ContainsKey(code) ? totals[code] : 0) + PeriodFunctions.Number(price, "Amount");
            }
            foreach (var total in totals)
            {
                Accounts.SubtractCurrency(c.Player, total.Key, total.Value);
            }
            return c.Changed();
        }

        /// <summary>
        /// {BoughtAmount, DiamondsPaid, VideoWatched}: the single (energy) offer - pays the
        /// diamonds, grants the energy and counts a video in PeriodData.SingleOfferVidsWatched.
        /// </summary>
        [CloudFunction("BuyVCSingleOffer")]
        public static object BuyVCSingleOffer(CloudContext c)
        {
            int paid = Math.Max(0, c.Int("DiamondsPaid"));
            if (paid > 0)
            {
                Accounts.SubtractCurrency(c.Player, "DM", paid);
            }
            Accounts.AddCurrency(c.Player, "EP", Math.Max(0, c.Int("BoughtAmount")));
            if (c.Bool("VideoWatched"))
            {
                JsonObject period = PeriodFunctions.Period(c);
                period["SingleOfferVidsWatched"] = PeriodFunctions.Number(period, "SingleOfferVidsWatched") + 1;
                c.SetReadOnly(PeriodFunctions.PeriodKey, period);
            }
            return c.Changed();
        }

        /// <summary>
        /// {index, count, freeIndexs[]}: buys count cards of the shop's card offer in slot index.
        /// The n-th card bought in a period costs n times the rarity's price (title data
        /// PriceDefinition CCP/RCP/ECP/LCP); the purchases listed in freeIndexs (paid by video)
        /// cost nothing.
        /// </summary>
        [CloudFunction("BuyCardSpecialOffer")]
        public static object BuyCardSpecialOffer(CloudContext c)
        {
            int index = c.Int("index");
            int count = Math.Max(0, c.Int("count"));
            JsonObject period = PeriodFunctions.Period(c);
            object cardsValue;
            var offers = period.TryGetValue("Cards", out cardsValue) ? cardsValue as JsonObject : null;
            object slotValue;
            var slot = offers != null && offers.TryGetValue(index.ToString(), out slotValue) ? slotValue as JsonObject : null;
            if (slot == null || slot.Count == 0)
            {
                throw c.Fail("No card offer in slot " + index);
            }
            string card = slot.Keys.First();
            int bought = PeriodFunctions.Number(slot, card);
            var free = new HashSet<int>(c.Array("freeIndexs").Select(v => Convert.ToInt32(v)));
            int rarity;
            GameData.CardRarities().TryGetValue(card, out rarity);
            JsonObject price = CardPrice(c, rarity);
            int total = 0;
            for (int n = bought + 1; n <= bought + count; n++)
            {
                if (!free.Contains(n))
                {
                    total += n * PeriodFunctions.Number(price, "Amount");
                }
            }
            if (total > 0)
            {
                Accounts.SubtractCurrency(c.Player, Convert.ToString(price["ID"]), total);
            }
            if (count > 0)
            {
                Accounts.GrantCard(c.Player, card, count);
            }
            slot[card] = bought + count;
            c.SetReadOnly(PeriodFunctions.PeriodKey, period);
            return c.Changed("Cards", offers);
        }

        private static JsonObject CardPrice(CloudContext c, int rarity)
        {
            string[] keys = { "CCP", "RCP", "ECP", "LCP" };
            JsonObject prices = c.TitleObject("PriceDefinition");
            object value;
            var price = prices != null && prices.TryGetValue(keys[Math.Max(0, Math.Min(3, rarity))], out value) ? value as JsonObject : null;
            return price ?? CloudContext.Object("ID", "CN", "Amount", 0);
        }

        /// <summary>
        /// {chosenOfferID}: buys a server special offer on sale now (CheckAvailableOffers) for its
        /// price in diamonds and grants its content: a chest's contents, cards, a coin multiplier
        /// (RO CoinMultiplier) or no chest timers (RO NoChestTimers) for effectDur seconds.
        /// </summary>
        [CloudFunction("BuySpecialOffer")]
        public static object BuySpecialOffer(CloudContext c)
        {
            string id = c.RequiredString("chosenOfferID");
            var offers = (JsonArray) ((JsonObject) PeriodFunctions.CheckAvailableOffers(c))["Offers"];
            JsonObject offer = offers.OfType<JsonObject>().FirstOrDefault(o => Convert.ToString(o["id"]) == id);
            if (offer == null)
            {
                throw c.Fail("Offer " + id + " is not on sale");
            }
            var price = offer["price"] as JsonObject;
            int cost = price != null ? PeriodFunctions.Number(price, "to") : 0;
            Accounts.SubtractCurrency(c.Player, "DM", cost);

            var answer = new List<object>();
            string type = Convert.ToString(offer["type"]);
            int duration = PeriodFunctions.Number(offer, "effectDur");
            object content = offer["content"];
            switch (type)
            {
                case "Chest":
                    answer.Add("Granted");
                    answer.Add(((JsonObject) ChestFunctions.GetChest(new CloudContext(c.Player, CloudContext.Object("ChestType", Convert.ToString(content)), new List<LogStatement>())))["Granted"]);
                    break;
                case "Card":
                case "TailoredCard":
                    var card = content as JsonObject;
                    if (card != null)
                    {
                        Accounts.GrantCard(c.Player, Convert.ToString(card["id"]), Math.Max(1, PeriodFunctions.Number(card, "amount")));
                    }
                    break;
                case "CoinsIncome":
                    var multiplier = CloudContext.Object("StartTime", c.UnixNow, "Duration", duration, "multiplier", Math.Max(1, PeriodFunctions.Number(offer, "coinMultiplier")));
                    c.SetReadOnly("CoinMultiplier", multiplier);
                    answer.Add("CoinMultiplier");
                    answer.Add(multiplier);
                    break;
                case "NoChestTimers":
                    var noTimers = CloudContext.Object("StartTime", c.UnixNow, "Duration", duration);
                    c.SetReadOnly("NoChestTimers", noTimers);
                    answer.Add("NoChestTimers");
                    answer.Add(noTimers);
                    break;
            }
            c.Player.InternalData["OfferBought_" + id] = c.UnixNow.ToString();
            answer.Add("OfferID");
            answer.Add(id);
            return c.Changed(answer.ToArray());
        }

        /// <summary>
        /// {itemID}: after a validated purchase of an instant chests bundle, chests open without
        /// waiting for the bundle's hours (catalog CustomData "hours", 24 by default): RO
        /// NoChestTimers.
        /// </summary>
        [CloudFunction("BuyInstantChests")]
        public static object BuyInstantChests(CloudContext c)
        {
            CatalogItem item = PlayFabServer.Title.FindItem(c.RequiredString("itemID"));
            int hours = 24;
            int parsed;
            if (item != null && item.CustomData != null && int.TryParse(item.CustomData, out parsed))
            {
                hours = parsed;
            }
            JsonObject existing = c.ReadOnlyObject("NoChestTimers");
            long start = c.UnixNow;
            long end = existing != null ? PeriodFunctions.Number(existing, "StartTime") + (long) PeriodFunctions.Number(existing, "Duration") : 0;
            var noTimers = CloudContext.Object("StartTime", start, "Duration", (int) (Math.Max(end - start, 0) + hours * 3600L));
            c.SetReadOnly("NoChestTimers", noTimers);
            return c.Changed("NoChestTimers", noTimers);
        }

        /// <summary>
        /// {name, price, level, cards}: upgrades a card from level to level + 1 - pays price coins
        /// and uses the cards the new level needs (title data CardRarityStats CardStatsGen.LCP).
        /// The level is the one the client sends (a card won but not yet unlocked is at 0).
        /// </summary>
        [CloudFunction("UpgradeCard")]
        public static object UpgradeCard(CloudContext c)
        {
            string name = c.RequiredString("name");
            ItemInstance item = Accounts.FindItem(c.Player, name);
            if (item == null)
            {
                throw c.Fail("Card not owned: " + name);
            }
            int level = c.Int("level", Math.Max(1, GameData.Level(c.Player, name)));
            int needed = NeededCards(c, level + 1);
            if ((item.RemainingUses ?? 0) < needed)
            {
                throw c.Fail("Not enough cards of " + name + " to upgrade");
            }
            Accounts.SubtractCurrency(c.Player, "CN", Math.Max(0, c.Int("price")));
            item.RemainingUses = (item.RemainingUses ?? 0) - needed;
            item.CustomData = item.CustomData ?? new Dictionary<string, string>();
            item.CustomData["lvl"] = (level + 1).ToString();
            return c.Changed("ID", name, "Level", level + 1, "RemainingUses", item.RemainingUses);
        }

        /// <summary>Cards needed to reach the level (CardStatsGen.LCP, index level - 1, capped at its end).</summary>
        private static int NeededCards(CloudContext c, int level)
        {
            JsonArray table = GeneralStats(c, "LCP") as JsonArray;
            if (table == null || table.Count == 0)
            {
                return 0;
            }
            return Convert.ToInt32(table[Math.Max(0, Math.Min(table.Count - 1, level - 1))]);
        }

        private static object GeneralStats(CloudContext c, string key)
        {
            JsonObject stats = c.TitleObject("CardRarityStats");
            object general;
            object value;
            return stats != null && stats.TryGetValue("CardStatsGen", out general) && general is JsonObject && ((JsonObject) general).TryGetValue(key, out value) ? value : null;
        }

        [CloudFunction("TradeInCard")]
        public static object TradeInCard(CloudContext c)
        {
            return TradeIn(c, 1);
        }

        [CloudFunction("TradeIn10Card")]
        public static object TradeIn10Card(CloudContext c)
        {
            return TradeIn(c, 10);
        }

        /// <summary>
        /// {name}: pays the rarity's trade price (CardRarityStats TradeCardCost cards of the card
        /// and TradeCoinCost coins) times the number of trades; the card traded for is granted
        /// afterwards by AddUserItemsUses.
        /// </summary>
        private static object TradeIn(CloudContext c, int times)
        {
            string name = c.RequiredString("name");
            ItemInstance item = Accounts.FindItem(c.Player, name);
            if (item == null)
            {
                throw c.Fail("Card not owned: " + name);
            }
            int rarity;
            GameData.CardRarities().TryGetValue(name, out rarity);
            JsonObject stats = c.TitleObject("CardRarityStats");
            object value;
            var rarityStats = stats != null && stats.TryGetValue(_rarityNames[Math.Max(0, Math.Min(3, rarity))], out value) ? value as JsonObject : null;
            int cards = rarityStats != null ? PeriodFunctions.Number(rarityStats, "TradeCardCost") * times : 0;
            int coins = rarityStats != null ? PeriodFunctions.Number(rarityStats, "TradeCoinCost") * times : 0;
            if ((item.RemainingUses ?? 0) < cards)
            {
                throw c.Fail("Not enough cards of " + name + " to trade");
            }
            Accounts.SubtractCurrency(c.Player, "CN", coins);
            item.RemainingUses = (item.RemainingUses ?? 0) - cards;
            return c.Changed("ID", name, "RemainingUses", item.RemainingUses, "Trades", times);
        }

        /// <summary>{ID, Count[, Name, Ability]}: records an evolved card (CustomData evolved, name and ability).</summary>
        [CloudFunction("EvolveCard")]
        public static object EvolveCard(CloudContext c)
        {
            string id = c.RequiredString("ID");
            ItemInstance item = Accounts.FindItem(c.Player, id);
            if (item == null)
            {
                throw c.Fail("Card not owned: " + id);
            }
            item.CustomData = item.CustomData ?? new Dictionary<string, string>();
            item.CustomData["evolved"] = c.Int("Count").ToString();
            if (c.Has("Name"))
            {
                item.CustomData["name"] = c.String("Name");
            }
            if (c.Has("Ability"))
            {
                item.CustomData["ability"] = c.Int("Ability").ToString();
            }
            return c.Changed();
        }
    }
}
