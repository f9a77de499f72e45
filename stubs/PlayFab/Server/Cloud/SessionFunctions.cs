// Stand-in internals (not a PlayFab API): cloud functions of the session - the version check and
// its update reward, A/B title data, other players' info, the new player's first-purchase token and
// the functions that only log.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class SessionFunctions
    {
        /// <summary>
        /// {ver}: 0, or the LatestVersion reward (coins, credited here) the first time a player
        /// who played an older version comes back on the latest one.
        /// </summary>
        [CloudFunction("CheckVersion")]
        public static object CheckVersion(CloudContext c)
        {
            string version = c.String("ver", string.Empty);
            string previous;
            c.Player.InternalData.TryGetValue("AppVersion", out previous);
            c.Player.InternalData["AppVersion"] = version;
            if (previous != null && GameData.CompareVersions(previous, version) < 0)
            {
                return GrantUpdateReward(c, version);
            }
            return 0;
        }

        /// <summary>{ver}: the LatestVersion reward, once per latest version.</summary>
        [CloudFunction("RequestAppUpdateReward")]
        public static object RequestAppUpdateReward(CloudContext c)
        {
            return GrantUpdateReward(c, c.String("ver", string.Empty));
        }

        private static int GrantUpdateReward(CloudContext c, string version)
        {
            JsonObject latest = c.TitleObject("LatestVersion");
            if (latest == null || !latest.ContainsKey("ver") || GameData.CompareVersions(version, Convert.ToString(latest["ver"])) < 0)
            {
                return 0;
            }
            string latestVersion = Convert.ToString(latest["ver"]);
            string rewarded;
            if (c.Player.InternalData.TryGetValue("UpdateRewardVersion", out rewarded) && rewarded == latestVersion)
            {
                return 0;
            }
            int reward = latest.ContainsKey("Rew") ? Convert.ToInt32(latest["Rew"]) : 0;
            c.Player.InternalData["UpdateRewardVersion"] = latestVersion;
            if (reward > 0)
            {
                Accounts.AddCurrency(c.Player, "CN", reward);
                c.Log("Update reward " + reward + " CN for version " + latestVersion);
            }
            return reward;
        }

        /// <summary>{TitleKey}: title data overrides of the player's A/B test group; the stand-in title runs no tests.</summary>
        [CloudFunction("GetTitleDataAB")]
        public static object GetTitleDataAB(CloudContext c)
        {
            return new JsonObject();
        }

        /// <summary>
        /// {Id, ver}: another player's public stats - XP, matches, cards unlocked, crowns, the
        /// tournament crowns, character with levels and clan. Bots answer from their definition.
        /// </summary>
        [CloudFunction("GetPlayerInfo")]
        public static object GetPlayerInfo(CloudContext c)
        {
            string id = c.String("Id");
            JsonObject bot = OpponentFunctions.BotById(id, c.Player);
            if (bot != null)
            {
                return CloudContext.Object(
                    "XP", bot["XP"], "MatchesWon", 0L, "MatchesPlayed", 0L, "CardsUnlocked", 1L,
                    "PlayerPoints", bot["MPPoints"], "Character", bot["Character"],
                    "CrownDaily", 0L, "CrownWeekly", 0L, "CrownMonthly", 0L, "Clan", null);
            }
            PlayerRecord player;
            if (string.IsNullOrEmpty(id) || !PlayFabServer.State.Players.TryGetValue(id, out player))
            {
                throw c.Fail("Player not found: " + id);
            }
            JsonObject stats = GameData.Stats(player);
            return CloudContext.Object(
                "XP", GameData.StatsValue(stats, "XP"),
                "MatchesWon", GameData.StatsValue(stats, "MatchesWon"),
                "MatchesPlayed", GameData.StatsValue(stats, "MatchesPlayed"),
                "CardsUnlocked", player.Inventory.Count(i => i.ItemClass == "Card"),
                "PlayerPoints", Statistics.Value(player, "MPPoints") ?? 0,
                "Character", GameData.Character(player),
                "CrownDaily", Statistics.Value(player, "tournament_daily_score") ?? 0,
                "CrownWeekly", Statistics.Value(player, "tournament_weekly_score") ?? 0,
                "CrownMonthly", Statistics.Value(player, "tournament_monthly_score") ?? 0,
                "Clan", GameData.ClanSummary(player));
        }

        /// <summary>Marks a new player as owed the first-purchase offer (once).</summary>
        [CloudFunction("GrantFirstPurchaseToken")]
        public static object GrantFirstPurchaseToken(CloudContext c)
        {
            if (c.Player.InternalData.ContainsKey("FirstPurchaseToken"))
            {
                return CloudContext.Object("Granted", false);
            }
            c.Player.InternalData["FirstPurchaseToken"] = c.UnixNow.ToString();
            return CloudContext.Object("Granted", true);
        }

        /// <summary>Puts the player into the country statistic of their location (kept as an internal note).</summary>
        [CloudFunction("InitializeCountryEntry")]
        public static object InitializeCountryEntry(CloudContext c)
        {
            c.Player.InternalData["CountryEntry"] = c.Player.Country ?? string.Empty;
            return CloudContext.Object("Country", c.Player.Country);
        }

        [CloudFunction("ReportDataResync")]
        public static object ReportDataResync(CloudContext c)
        {
            return Logged(c, "data resync: " + c.String("context"));
        }

        [CloudFunction("LogUseVideoReward")]
        public static object LogUseVideoReward(CloudContext c)
        {
            return Logged(c, "video reward used");
        }

        [CloudFunction("LogPurchase")]
        public static object LogPurchase(CloudContext c)
        {
            return Logged(c, "purchase");
        }

        [CloudFunction("TestLastMidnightFunc")]
        public static object TestLastMidnightFunc(CloudContext c)
        {
            return Logged(c, "last midnight " + GameData.Unix(c.Now.Date));
        }

        /// <summary>
        /// A campaign match starts: its energy price (_appData MatchEnergyPriceCmp), which the game
        /// spent on the device, is taken from the player's energy (EP) too, while the player holds it.
        /// </summary>
        [CloudFunction("onMatchStarting")]
        public static object OnMatchStarting(CloudContext c)
        {
            JsonObject appData = c.TitleObject("_appData");
            int price = appData != null && appData.ContainsKey("MatchEnergyPriceCmp") ? Convert.ToInt32(appData["MatchEnergyPriceCmp"]) : 0;
            if (price > 0 && Accounts.Balance(c.Player, "EP") >= price)
            {
                Accounts.SubtractCurrency(c.Player, "EP", price);
            }
            return Logged(c, "campaign match starting: season " + c.String("seasonID") + ", match " + c.Int("matchIndex"));
        }

        private static object Logged(CloudContext c, string message)
        {
            c.Log(message);
            PlayFabServer.WriteLog(c.Player.PlayFabId + " " + message);
            return null;
        }
    }
}
