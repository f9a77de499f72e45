// Stand-in internals (not a PlayFab API): what the cloud functions know of the game's own data -
// the card definitions and rarities in title data, the player's cards and character, stats and
// clan - shared by the function groups.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class GameData
    {
        /// <summary>Card ids of title data CardDefinition with their rarity (0 common .. 3 legendary).</summary>
        public static Dictionary<string, int> CardRarities()
        {
            var rarities = new Dictionary<string, int>();
            var definition = PlayFabServer.Title.ReadTitleJson("CardDefinition") as JsonObject;
            object cards;
            if (definition != null && definition.TryGetValue("Cards", out cards) && cards is JsonArray)
            {
                foreach (JsonObject card in ((JsonArray) cards).OfType<JsonObject>())
                {
                    object id;
                    object rarity;
                    if (card.TryGetValue("ID", out id) && id is string)
                    {
                        rarities[(string) id] = card.TryGetValue("RT", out rarity) ? Convert.ToInt32(rarity) : 0;
                    }
                }
            }
            return rarities;
        }

        /// <summary>An item's level (CustomData "lvl"), 0 when it has none or is not owned.</summary>
        public static int Level(PlayerRecord player, string itemId)
        {
            ItemInstance item = Accounts.FindItem(player, itemId);
            string lvl;
            int level;
            return item != null && item.CustomData != null && item.CustomData.TryGetValue("lvl", out lvl) && int.TryParse(lvl, out level) ? level : 0;
        }

        /// <summary>
        /// The player's outfit with levels, in the shape CharacterSettingsWithLvls reads: the
        /// read-only Character, or the first card owned when none was saved.
        /// </summary>
        public static JsonObject Character(PlayerRecord player)
        {
            JsonObject saved = null;
            string raw = Accounts.ReadOnlyValue(player, "Character");
            if (!string.IsNullOrEmpty(raw))
            {
                saved = PlainJson.Parse(raw) as JsonObject;
            }
            var character = new JsonObject();
            string card = saved != null && saved.ContainsKey("CardID") ? Convert.ToString(saved["CardID"]) : null;
            if (string.IsNullOrEmpty(card))
            {
                ItemInstance first = player.Inventory.FirstOrDefault(i => i.ItemClass == "Card");
                card = first != null ? first.ItemId : "Barnetta";
            }
            character["CardID"] = card;
            character["CardLvl"] = Math.Max(1, Level(player, card));
            foreach (string part in new[] { "Hat", "Shirt", "Accessory" })
            {
                object id;
                if (saved != null && saved.TryGetValue(part + "ID", out id) && id != null)
                {
                    character[part + "ID"] = id;
                    character[part + "Lvl"] = Level(player, Convert.ToString(id));
                }
            }
            return character;
        }

        /// <summary>The read-only Stats record as a JSON object (empty when none).</summary>
        public static JsonObject Stats(PlayerRecord player)
        {
            string raw = Accounts.ReadOnlyValue(player, "Stats");
            return (string.IsNullOrEmpty(raw) ? null : PlainJson.Parse(raw) as JsonObject) ?? new JsonObject();
        }

        public static int StatsValue(JsonObject stats, string key)
        {
            object value;
            return stats.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : 0;
        }

        /// <summary>The player's clan group "Clan_&lt;name&gt;", or null.</summary>
        public static GroupRecord Clan(PlayerRecord player)
        {
            return EntityService.GroupsOf(player.EntityId).FirstOrDefault(g => g.Name.StartsWith("Clan_", StringComparison.Ordinal));
        }

        /// <summary>
        /// The clan's id, name, flag and owner ({ID, Name, Flag, Owner}), from its group and the
        /// group's Settings object; null when the player has no clan.
        /// </summary>
        public static JsonObject ClanSummary(PlayerRecord player)
        {
            GroupRecord group = Clan(player);
            if (group == null)
            {
                return null;
            }
            EntityRecord entity;
            PlayFabServer.State.Entities.TryGetValue(EntityRecord.KeyOf(EntityTypes.group, group.Id), out entity);
            object settingsValue = null;
            var settings = entity != null && entity.Objects.TryGetValue("Settings", out settingsValue) ? settingsValue as JsonObject : null;
            object flag = null;
            object owner = null;
            if (settings != null)
            {
                settings.TryGetValue("ClanFlag", out flag);
                settings.TryGetValue("Owner", out owner);
            }
            return CloudContext.Object("ID", group.Id, "Name", group.Name.Substring("Clan_".Length), "Flag", flag ?? 0L, "Owner", owner ?? string.Empty);
        }

        /// <summary>Seconds since 1970 for a server time.</summary>
        public static long Unix(DateTime time)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)).ToUnixTimeSeconds();
        }

        /// <summary>Compares dotted version numbers ("1.2.10" &gt; "1.2.9"); missing parts count as 0.</summary>
        public static int CompareVersions(string a, string b)
        {
            string[] left = (a ?? string.Empty).Split('.');
            string[] right = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                int x = 0;
                int y = 0;
                if (i < left.Length)
                {
                    int.TryParse(left[i], out x);
                }
                if (i < right.Length)
                {
                    int.TryParse(right[i], out y);
                }
                if (x != y)
                {
                    return x.CompareTo(y);
                }
            }
            return 0;
        }
    }
}
