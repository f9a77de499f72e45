// Stand-in internals (not a PlayFab API): player statistics with versions that grow when a
// resetting statistic passes its reset time, and leaderboards ranked from every known player.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace Stubs.PlayFab
{
    public static class Statistics
    {
        /// <summary>The statistic's current version, after any reset that is due.</summary>
        public static StatisticVersionRecord Version(string name)
        {
            ServerState state = PlayFabServer.State;
            StatisticVersionRecord record;
            if (!state.StatisticVersions.TryGetValue(name, out record))
            {
                record = new StatisticVersionRecord { Version = 0, NextReset = NextReset(name, PlayFabServer.Now) };
                state.StatisticVersions[name] = record;
            }
            DateTime now = PlayFabServer.Now;
            while (record.NextReset.HasValue && record.NextReset.Value <= now)
            {
                record.Version++;
                record.NextReset = NextReset(name, record.NextReset.Value);
            }
            return record;
        }

        /// <summary>The player's value in the current version, or null when the player has none.</summary>
        public static int? Value(PlayerRecord player, string name)
        {
            PlayerStatisticRecord stat;
            if (!player.Statistics.TryGetValue(name, out stat))
            {
                return null;
            }
            return stat.Version == Version(name).Version ? stat.Value : (int?) null;
        }

        public static void Set(PlayerRecord player, string name, int value)
        {
            player.Statistics[name] = new PlayerStatisticRecord { Value = value, Version = Version(name).Version, Updated = PlayFabServer.Now };
        }

        public static int Add(PlayerRecord player, string name, int amount)
        {
            int value = (Value(player, name) ?? 0) + amount;
            Set(player, name, value);
            return value;
        }

        public static List<StatisticValue> Values(PlayerRecord player, List<string> names)
        {
            var values = new List<StatisticValue>();
            IEnumerable<string> wanted = names != null && names.Count > 0 ? names : player.Statistics.Keys.ToList();
            foreach (string name in wanted.Distinct())
            {
                int? value = Value(player, name);
                if (value.HasValue)
                {
                    values.Add(new StatisticValue { StatisticName = name, Value = value.Value, Version = Version(name).Version });
                }
            }
            return values;
        }

        /// <summary>
        /// Every player holding the statistic, best first; equal values keep the order they were
        /// reached in. A player without a value is added last with 0 when includePlayer names them.
        /// </summary>
        public static List<PlayerLeaderboardEntry> Ranking(string name, PlayerProfileViewConstraints constraints, PlayerRecord includePlayer = null)
        {
            var ranked = PlayFabServer.State.Players.Values
                .Select(p => new { Player = p, Value = Value(p, name) })
                .Where(p => p.Value.HasValue)
                .OrderByDescending(p => p.Value.Value)
                .ThenBy(p => p.Player.Statistics[name].Updated)
                .Select(p => new { p.Player, Value = p.Value.Value })
                .ToList();
            if (includePlayer != null && ranked.All(p => p.Player != includePlayer))
            {
                ranked.Add(new { Player = includePlayer, Value = 0 });
            }
            var entries = new List<PlayerLeaderboardEntry>();
            for (int i = 0; i < ranked.Count; i++)
            {
                entries.Add(new PlayerLeaderboardEntry
                {
                    PlayFabId = ranked[i].Player.PlayFabId,
                    DisplayName = ranked[i].Player.DisplayName,
                    StatValue = ranked[i].Value,
                    Position = i,
                    Profile = Profiles.Build(ranked[i].Player, constraints)
                });
            }
            return entries;
        }

        private static DateTime? NextReset(string name, DateTime after)
        {
            StatisticDefinition definition = PlayFabServer.Title.Settings.Statistics.FirstOrDefault(s => s.Name == name);
            if (definition == null || string.IsNullOrEmpty(definition.ResetInterval))
            {
                return null;
            }
            switch (definition.ResetInterval)
            {
                case "Hour":
                    return new DateTime(after.Year, after.Month, after.Day, after.Hour, 0, 0, DateTimeKind.Utc).AddHours(1);
                case "Day":
                    return after.Date.AddDays(1);
                case "Week":
                    int days = ((int) DayOfWeek.Monday - (int) after.DayOfWeek + 7) % 7;
                    return after.Date.AddDays(days == 0 ? 7 : days);
                case "Month":
                    return new DateTime(after.Year, after.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
                default:
                    return null;
            }
        }
    }

    public static class Profiles
    {
        /// <summary>The player's profile with the parts the constraints ask for (name and location when none are given).</summary>
        public static PlayerProfileModel Build(PlayerRecord player, PlayerProfileViewConstraints constraints)
        {
            var profile = new PlayerProfileModel
            {
                PlayerId = player.PlayFabId,
                TitleId = global::PlayFab.PlayFabSettings.TitleId
            };
            bool all = constraints == null;
            if (all || constraints.ShowDisplayName)
            {
                profile.DisplayName = player.DisplayName;
            }
            if (all || constraints.ShowLocations)
            {
                profile.Locations = new List<LocationModel>();
                CountryCode code;
                if (!string.IsNullOrEmpty(player.Country) && Enum.TryParse(player.Country, out code))
                {
                    profile.Locations.Add(new LocationModel { CountryCode = code });
                }
            }
            if (constraints != null && constraints.ShowCreated)
            {
                profile.Created = player.Created;
            }
            if (constraints != null && constraints.ShowLastLogin)
            {
                profile.LastLogin = player.LastLogin;
            }
            if (constraints != null && constraints.ShowTags)
            {
                profile.Tags = player.Tags.Select(t => new TagModel { TagValue = t }).ToList();
            }
            if (constraints != null && constraints.ShowStatistics)
            {
                profile.Statistics = Statistics.Values(player, null)
                    .Select(s => new StatisticModel { Name = s.StatisticName, Value = s.Value, Version = (int) s.Version })
                    .ToList();
            }
            if (constraints != null && constraints.ShowTotalValueToDateInUsd)
            {
                profile.TotalValueToDateInUSD = player.TotalValueToDateInUSD;
            }
            return profile;
        }
    }
}
