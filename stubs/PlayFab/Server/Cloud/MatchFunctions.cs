// Stand-in internals (not a PlayFab API): cloud functions of played matches - multiplayer and boss
// results with crowns and stats, the match history and revenge, tournaments, and the campaign's
// match records and chests. Each answers what it changed (CloudContext.Changed).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class MatchFunctions
    {
        /// <summary>Crowns a won multiplayer match gives.</summary>
        public const int WinCrowns = 30;

        /// <summary>Crowns a lost multiplayer match takes (never below zero).</summary>
        public const int LossCrowns = 20;

        /// <summary>Matches kept in the history.</summary>
        public const int HistoryLength = 20;

        private static readonly string[] _tournamentStatistics = { "tournament_daily_score", "tournament_weekly_score", "tournament_monthly_score" };

        /// <summary>
        /// {scoreLeft, scoreRight, opponentName, PlayfabId, PlayerName, bWon, bTute, bTournament}:
        /// a won match gives WinCrowns, a lost one takes LossCrowns (a tutorial match takes none),
        /// a draw changes nothing; a tournament match also adds to the tournament statistics. The
        /// Stats record counts the match, the streaks and the XP (_appData XPPerWin). Answers
        /// {Stats (with the XP from before), MPPoints, Won, OrigOwnPts, OrigOppPts (the crowns of
        /// the opponent GetOpponent gave), PtsDiff, WinnerP, LoserP (what the loser loses, negative)}.
        /// </summary>
        [CloudFunction("TmpMatchResult")]
        public static object TmpMatchResult(CloudContext c)
        {
            bool won = c.Bool("bWon");
            bool draw = !won && c.Int("scoreLeft") == c.Int("scoreRight");
            int before = Statistics.Value(c.Player, "MPPoints") ?? 0;
            int opponentBefore = OpponentFunctions.OpponentCrowns(c.Player);
            int diff = won ? WinCrowns : draw || c.Bool("bTute") ? 0 : -Math.Min(LossCrowns, before);
            int after = before + diff;
            Statistics.Set(c.Player, "MPPoints", after);
            if (c.Bool("bTournament") && won)
            {
                foreach (string statistic in _tournamentStatistics)
                {
                    Statistics.Add(c.Player, statistic, WinCrowns);
                }
            }

            JsonObject stats = GameData.Stats(c.Player);
            int xpBefore = GameData.StatsValue(stats, "XP");
            stats["MatchesPlayed"] = GameData.StatsValue(stats, "MatchesPlayed") + 1;
            stats["TimerMatchesPlayed"] = GameData.StatsValue(stats, "TimerMatchesPlayed") + 1;
            if (won)
            {
                JsonObject appData = c.TitleObject("_appData");
                stats["MatchesWon"] = GameData.StatsValue(stats, "MatchesWon") + 1;
                stats["WinningStreak"] = GameData.StatsValue(stats, "WinningStreak") + 1;
                stats["LosingStreak"] = 0;
                stats["XP"] = GameData.StatsValue(stats, "XP") + (appData != null && appData.ContainsKey("XPPerWin") ? Convert.ToInt32(appData["XPPerWin"]) : 0);
            }
            else if (!draw)
            {
                stats["LosingStreak"] = GameData.StatsValue(stats, "LosingStreak") + 1;
                stats["WinningStreak"] = 0;
            }
            c.SetReadOnly("Stats", stats);

            // The answer's Stats keep the XP from before the win: the result window adds the win's XP
            // itself (and shows the level-up), as the next load of the Stats would.
            var answered = PlainJson.Parse(PlainJson.Serialize(stats)) as JsonObject;
            answered["XP"] = xpBefore;
            return c.Changed(
                "Stats", answered,
                "MPPoints", after,
                "Won", won,
                "OrigOwnPts", before,
                "OrigOppPts", opponentBefore,
                "PtsDiff", diff,
                "WinnerP", WinCrowns,
                "LoserP", won ? -Math.Min(LossCrowns, opponentBefore) : diff);
        }

        /// <summary>
        /// {scoreLeft, scoreRight, index, bWon}: a won boss match records the boss beaten
        /// (BossComplete) and gives its crowns (BossOpponents, GeneralRewardCrowns when it has none).
        /// </summary>
        [CloudFunction("BossMatchResult")]
        public static object BossMatchResult(CloudContext c)
        {
            int crowns = Statistics.Value(c.Player, "MPPoints") ?? 0;
            if (!c.Bool("bWon"))
            {
                return c.Changed("MPPoints", crowns);
            }
            int index = c.Int("index");
            JsonObject bosses = c.TitleObject("BossOpponents");
            int reward = 0;
            if (bosses != null)
            {
                var list = bosses.ContainsKey("Bosses") ? bosses["Bosses"] as JsonArray : null;
                var boss = list != null && index >= 0 && index < list.Count ? list[index] as JsonObject : null;
                reward = boss != null ? PeriodFunctions.Number(boss, "RewardCrowns") : 0;
                if (reward < 1)
                {
                    reward = PeriodFunctions.Number(bosses, "GeneralRewardCrowns");
                }
            }
            crowns = Statistics.Add(c.Player, "MPPoints", reward);
            var record = CloudContext.Object("lastComplete", index);
            c.SetReadOnly("BossComplete", record);
            return c.Changed("MPPoints", crowns, "BossComplete", record);
        }

        /// <summary>
        /// {yscore, oscore, ycrowns, ocrowns, yname, oname, yID, oID}: adds the match to the
        /// player's History (and, for a real opponent, to the opponent's, as not started by them).
        /// </summary>
        [CloudFunction("SetHistory")]
        public static object SetHistory(CloudContext c)
        {
            string opponentID = c.String("oID");
            JsonObject history = History(c.Player);
            int id = NextMatchID(history);
            PlayerRecord opponent;
            PlayFabServer.State.Players.TryGetValue(opponentID ?? string.Empty, out opponent);
            AddMatch(history, CloudContext.Object(
                "Yscore", c.Int("yscore"), "Oscore", c.Int("oscore"), "Crowns", c.Int("ycrowns"),
                "Oname", c.String("oname"), "OID", opponentID, "Initiator", true, "Revenge", false, "ID", id,
                "Country", opponent != null ? opponent.Country : null));
            Accounts.SetReadOnlyData(c.Player, "History", PlainJson.Serialize(history));

            if (opponent != null && opponent != c.Player)
            {
                JsonObject theirs = History(opponent);
                AddMatch(theirs, CloudContext.Object(
                    "Yscore", c.Int("oscore"), "Oscore", c.Int("yscore"), "Crowns", c.Int("ocrowns"),
                    "Oname", c.String("yname"), "OID", c.Player.PlayFabId, "Initiator", false, "Revenge", false, "ID", NextMatchID(theirs),
                    "Country", c.Player.Country));
                Accounts.SetReadOnlyData(opponent, "History", PlainJson.Serialize(theirs));
            }
            return c.Changed("History", history);
        }

        /// <summary>{ID, OID}: marks the history match ID as avenged.</summary>
        [CloudFunction("updateRevenge")]
        public static object UpdateRevenge(CloudContext c)
        {
            JsonObject history = History(c.Player);
            int id = c.Int("ID");
            foreach (JsonObject match in Matches(history).Where(m => PeriodFunctions.Number(m, "ID") == id))
            {
                match["Revenge"] = true;
            }
            Accounts.SetReadOnlyData(c.Player, "History", PlainJson.Serialize(history));
            return c.Changed("History", history);
        }

        private static JsonObject History(PlayerRecord player)
        {
            string raw = Accounts.ReadOnlyValue(player, "History");
            return (string.IsNullOrEmpty(raw) ? null : PlainJson.Parse(raw) as JsonObject) ?? CloudContext.Object("Matches", new JsonArray());
        }

        private static IEnumerable<JsonObject> Matches(JsonObject history)
        {
            return (history["Matches"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        private static int NextMatchID(JsonObject history)
        {
            return Matches(history).Select(m => PeriodFunctions.Number(m, "ID")).DefaultIfEmpty(0).Max() + 1;
        }

        private static void AddMatch(JsonObject history, JsonObject match)
        {
            var matches = history["Matches"] as JsonArray ?? new JsonArray();
            matches.Insert(0, match);
            while (matches.Count > HistoryLength)
            {
                matches.RemoveAt(matches.Count - 1);
            }
            history["Matches"] = matches;
        }

        /// <summary>{ver}: a tournament opponent, found as GetOpponent finds one.</summary>
        [CloudFunction("GetTournamentOpponent")]
        public static object GetTournamentOpponent(CloudContext c)
        {
            return OpponentFunctions.GetOpponent(new CloudContext(c.Player, new JsonObject(), new List<LogStatement>()));
        }

        /// <summary>{ver}: counts a tournament match of today (RO TournamentDailyM).</summary>
        [CloudFunction("AddTournamentFee")]
        public static object AddTournamentFee(CloudContext c)
        {
            int played = Convert.ToInt32(c.ReadOnly("TournamentDailyM") ?? "0") + 1;
            c.SetReadOnly("TournamentDailyM", played.ToString());
            return c.Changed("TournamentDailyM", played);
        }

        /// <summary>{ver}: a new tournament day - no matches played, and the daily statistic's version recorded.</summary>
        [CloudFunction("ResetDailyTournamentMatches")]
        public static object ResetDailyTournamentMatches(CloudContext c)
        {
            c.SetReadOnly(
                new KeyValuePair<string, object>("TournamentDailyM", "0"),
                new KeyValuePair<string, object>("TournamentLBVer", Statistics.Version("tournament_daily_score").Version.ToString()));
            return c.Changed();
        }

        /// <summary>The tournament rewards were shown: RO TRews is removed.</summary>
        [CloudFunction("DeleteTournamentReward")]
        public static object DeleteTournamentReward(CloudContext c)
        {
            c.SetReadOnly("TRews", null);
            return c.Changed();
        }

        /// <summary>
        /// {seasonID, matchIndex, scorePlayer, scoreOpp, bWon, difficulty}: a won match earns the
        /// win's star and one for each star goal of the season's MatchStarsPresets entry it met,
        /// kept as the game keeps them (difficulty * 3 + stars). A better count raises the match's
        /// entry of RO CampaignProgress {s:[{m:[stars]}]} (seasons "_camp1", "_camp2", ... in
        /// order) and the CampaignTotalStars statistic. Answers {seasonID, matchIndex, stars} with
        /// the match's kept stars.
        /// </summary>
        [CloudFunction("onMatchFinished")]
        public static object OnMatchFinished(CloudContext c)
        {
            string seasonID = c.String("seasonID") ?? "";
            int season;
            if (!seasonID.StartsWith("_camp") || !int.TryParse(seasonID.Substring(5), out season) || season < 1)
            {
                throw c.Fail("Unknown campaign season " + seasonID);
            }
            season--;
            int matchIndex = c.Int("matchIndex");
            int stars = c.Bool("bWon") ? 1 : 0;
            var presets = c.TitleObject("MatchStarsPresets");
            var list = presets != null ? presets["mStars"] as JsonArray : null;
            var preset = stars > 0 && list != null && season < list.Count ? list[season] as JsonObject : null;
            foreach (string goal in new[] { "r1", "r2" })
            {
                if (preset != null && preset.ContainsKey(goal) && StarGoalMet((JsonObject) preset[goal], c))
                {
                    stars++;
                }
            }

            var progress = c.ReadOnlyObject("CampaignProgress") ?? new JsonObject();
            var seasons = progress.ContainsKey("s") ? (JsonArray) progress["s"] : new JsonArray();
            progress["s"] = seasons;
            while (seasons.Count <= season)
            {
                seasons.Add(CloudContext.Object("m", new JsonArray()));
            }
            var matches = (JsonArray) ((JsonObject) seasons[season])["m"];
            while (matches.Count <= matchIndex)
            {
                matches.Add(0);
            }
            int kept = Convert.ToInt32(matches[matchIndex]);
            if (stars > 0 && c.Int("difficulty") * 3 + stars > kept)
            {
                Statistics.Add(c.Player, "CampaignTotalStars", c.Int("difficulty") * 3 + stars - kept);
                kept = c.Int("difficulty") * 3 + stars;
                matches[matchIndex] = kept;
                c.SetReadOnly("CampaignProgress", progress);
            }
            return c.Changed("seasonID", seasonID, "matchIndex", matchIndex, "stars", kept);
        }

        /// <summary>A star goal {rType, rVal}: 0 the win, 1 at least rVal goals scored, 2 at most rVal let in.</summary>
        private static bool StarGoalMet(JsonObject goal, CloudContext c)
        {
            int value = Convert.ToInt32(goal["rVal"]);
            switch (Convert.ToInt32(goal["rType"]))
            {
                case 1:
                    return c.Int("scorePlayer") >= value;
                case 2:
                    return c.Int("scoreOpp") <= value;
                default:
                    return c.Bool("bWon");
            }
        }

        /// <summary>{seasonIndex, quality, difficulty}: kept for the season (internal data).</summary>
        [CloudFunction("SavePlayerTeamQuality")]
        public static object SavePlayerTeamQuality(CloudContext c)
        {
            c.Player.InternalData["TeamQuality_" + c.Int("seasonIndex") + "_" + c.Int("difficulty")] =
                Convert.ToString(c.Arg("quality"), System.Globalization.CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>
        /// {seasonIndex, chestIndex, difficulty}: the season's star briefcase (CampaignDefinition cRew,
        /// its currencies in CampaignChests), granted once for each chest and difficulty.
        /// </summary>
        [CloudFunction("ClaimCampaignChest")]
        public static object ClaimCampaignChest(CloudContext c)
        {
            string key = "CampaignChest_" + c.Int("seasonIndex") + "_" + c.Int("chestIndex") + "_" + c.Int("difficulty");
            if (c.Player.InternalData.ContainsKey(key))
            {
                throw c.Fail("Campaign chest already claimed");
            }
            var seasons = PlayFabServer.Title.ReadTitleJson("CampaignDefinition") as JsonArray;
            int index = c.Int("seasonIndex");
            var season = seasons != null && index >= 0 && index < seasons.Count ? seasons[index] as JsonObject : null;
            if (season == null || !season.ContainsKey("cRew"))
            {
                throw c.Fail("No campaign chest for season " + index);
            }
            JsonObject chests = c.TitleObject("CampaignChests");
            object chest;
            if (chests == null || !chests.TryGetValue(Convert.ToString(season["cRew"]), out chest) || !(chest is JsonObject))
            {
                throw c.Fail("Unknown campaign chest: " + season["cRew"]);
            }
            c.Player.InternalData[key] = c.UnixNow.ToString();
            var granted = new JsonArray();
            foreach (var pair in (JsonObject) chest)
            {
                Accounts.AddCurrency(c.Player, pair.Key, Convert.ToInt32(pair.Value));
                granted.Add(CloudContext.Object("ID", pair.Key, "Amount", pair.Value));
            }
            return c.Changed("Granted", granted);
        }
    }
}
