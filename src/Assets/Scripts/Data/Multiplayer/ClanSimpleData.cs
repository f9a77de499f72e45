/*
 * A clan as the clan lists show it (search, joinable clans, the clan leaderboard): the clan's
 * settings as the server keeps them, with its crowns and number of members.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;

namespace Assets.Scripts.Data.Multiplayer
{
    [Serializable]
    public class ClanSimpleData
    {
        public string ClanID;
        public string ClanName;
        public string Owner;
        public int ClanFlag;
        public int ClanMaxMembers;
        public bool Private;
        public int CrownLimit;
        public int Crowns;
        public int Members;

        /// <summary>
        /// Reads a table of clans, each value one clan (as an object or as its JSON text); values
        /// that are not a clan are skipped.
        /// </summary>
        public static List<ClanSimpleData> ParseJSONClansTable(JsonObject table)
        {
            var clans = new List<ClanSimpleData>();
            if (table == null)
            {
                return clans;
            }

            foreach (var entry in table)
            {
                var raw = entry.Value as string ?? (entry.Value != null ? JsonWrapper.SerializeObject(entry.Value) : null);
                if (string.IsNullOrEmpty(raw))
                {
                    continue;
                }

                ClanSimpleData clan;
                try
                {
                    clan = JsonWrapper.DeserializeObject<ClanSimpleData>(raw);
                }
                catch (Exception)
                {
                    continue;
                }

                if (clan != null && !string.IsNullOrEmpty(clan.ClanName))
                {
                    if (string.IsNullOrEmpty(clan.ClanID))
                    {
                        clan.ClanID = entry.Key;
                    }
                    clans.Add(clan);
                }
            }

            return clans;
        }
    }
}
