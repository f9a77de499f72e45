// Stand-in internals (not a PlayFab API): cloud functions that find an opponent - another known
// player near the caller's crowns, or one of the title's bots.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class OpponentFunctions
    {
        public const string BotIdPrefix = "BOT-";

        /// <summary>Crown distances tried in turn when looking for a real player.</summary>
        private static readonly int[] _windows = { 50, 150, 400 };

        /// <summary>The caller's internal data key holding the id of the opponent last given to them.</summary>
        public const string OpponentKey = "Opponent";

        /// <summary>
        /// {ID, ver}: the player with that id (a revenge match), or else a random other player
        /// whose crowns are near the caller's, or else a bot; kept as the caller's opponent
        /// (OpponentKey). The answer has the shape of OpponentTeamData: {PlayFabId, Name,
        /// Character, MPPoints, Country, XP[, opponentClan]}.
        /// </summary>
        [CloudFunction("GetOpponent")]
        public static object GetOpponent(CloudContext c)
        {
            JsonObject opponent = FindOpponent(c);
            c.Player.InternalData[OpponentKey] = Convert.ToString(opponent["PlayFabId"]);
            return opponent;
        }

        /// <summary>The crowns of the opponent last given to the player (a bot's from its entry); 0 when there is none.</summary>
        public static int OpponentCrowns(PlayerRecord player)
        {
            string id;
            if (!player.InternalData.TryGetValue(OpponentKey, out id))
            {
                return 0;
            }
            JsonObject bot = BotById(id, player);
            PlayerRecord opponent;
            if (bot != null)
            {
                return Convert.ToInt32(bot["MPPoints"]);
            }
            return PlayFabServer.State.Players.TryGetValue(id, out opponent) ? Statistics.Value(opponent, "MPPoints") ?? 0 : 0;
        }

        private static JsonObject FindOpponent(CloudContext c)
        {
            string id = c.String("ID");
            if (!string.IsNullOrEmpty(id))
            {
                JsonObject bot = BotById(id, c.Player);
                if (bot != null)
                {
                    return bot;
                }
                PlayerRecord wanted;
                if (PlayFabServer.State.Players.TryGetValue(id, out wanted) && wanted != c.Player)
                {
                    return Describe(wanted);
                }
            }

            int crowns = Statistics.Value(c.Player, "MPPoints") ?? 0;
            List<PlayerRecord> others = PlayFabServer.State.Players.Values.Where(p => p != c.Player).ToList();
            foreach (int window in _windows)
            {
                List<PlayerRecord> near = others.Where(p => Math.Abs((Statistics.Value(p, "MPPoints") ?? 0) - crowns) <= window).ToList();
                if (near.Count > 0)
                {
                    return Describe(near[Accounts.RandomRange(0, near.Count - 1)]);
                }
            }

            List<BotDefinition> bots = c.Title.Settings.Bots;
            if (bots.Count == 0)
            {
                throw c.Fail("No opponent available");
            }
            return Bot(Accounts.RandomRange(0, bots.Count - 1), c.Player);
        }

        /// <summary>A real player as an opponent.</summary>
        public static JsonObject Describe(PlayerRecord player)
        {
            var opponent = CloudContext.Object(
                "PlayFabId", player.PlayFabId,
                "Name", string.IsNullOrEmpty(player.DisplayName) ? "Player" : player.DisplayName,
                "Character", GameData.Character(player),
                "MPPoints", Statistics.Value(player, "MPPoints") ?? 0,
                "Country", player.Country,
                "XP", GameData.StatsValue(GameData.Stats(player), "XP"));
            JsonObject clan = GameData.ClanSummary(player);
            if (clan != null)
            {
                opponent["opponentClan"] = clan;
            }
            return opponent;
        }

        /// <summary>The bot with this id ("BOT-&lt;index&gt;"), its crowns relative to the asking player; null for another id.</summary>
        public static JsonObject BotById(string id, PlayerRecord asker)
        {
            int index;
            if (id == null || !id.StartsWith(BotIdPrefix, StringComparison.Ordinal) || !int.TryParse(id.Substring(BotIdPrefix.Length), out index))
            {
                return null;
            }
            return index >= 0 && index < PlayFabServer.Title.Settings.Bots.Count ? Bot(index, asker) : null;
        }

        private static JsonObject Bot(int index, PlayerRecord asker)
        {
            BotDefinition bot = PlayFabServer.Title.Settings.Bots[index];
            var character = CloudContext.Object("CardID", bot.CardID, "CardLvl", Math.Max(1, bot.CardLvl));
            AddPart(character, "Hat", bot.HatID, bot.HatLvl);
            AddPart(character, "Shirt", bot.ShirtID, bot.ShirtLvl);
            AddPart(character, "Accessory", bot.AccessoryID, bot.AccessoryLvl);
            int crowns = Statistics.Value(asker, "MPPoints") ?? 0;
            return CloudContext.Object(
                "PlayFabId", BotIdPrefix + index,
                "Name", bot.Name,
                "Character", character,
                "MPPoints", Math.Max(0, crowns + bot.MPPointsOffset),
                "Country", bot.Country,
                "XP", bot.XP);
        }

        private static void AddPart(JsonObject character, string part, string id, int level)
        {
            if (!string.IsNullOrEmpty(id))
            {
                character[part + "ID"] = id;
                character[part + "Lvl"] = level;
            }
        }
    }
}
