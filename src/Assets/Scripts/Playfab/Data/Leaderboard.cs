/*
 * One leaderboard of a player statistic, loaded from the server on request. A board is either the
 * top of the ranking or the part of it around the player; a country board keeps only players of
 * the player's own country, ranked among themselves. Every load also finds the player's own entry
 * (OwnEntry), and the version and next reset of the statistic.
 */
using System.Collections.Generic;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    public class Leaderboard
    {
        /// <summary>
        /// Seconds a loaded board counts as recent; after that the displays ask for a new load.
        /// </summary>
        public const float RecentSeconds = 60f;

        /// <summary>
        /// The most entries the server gives in one request.
        /// </summary>
        private const int ServerMaxEntries = 100;

        private readonly bool _aroundPlayer;
        private readonly int _maxEntries;
        private readonly bool _countryOnly;
        private float _loadedAt = -1f;

        private readonly Signal _signalOnLoaded = new Signal();
        private readonly Signal _signalOnOwnPositionRefreshed = new Signal();

        /// <param name="statisticName">The statistic the players are ranked by.</param>
        /// <param name="aroundPlayer">Whether the board shows the part of the ranking around the player instead of its top.</param>
        /// <param name="maxEntries">The most entries shown.</param>
        /// <param name="countryOnly">Whether only players of the player's country are ranked.</param>
        public Leaderboard(string statisticName, bool aroundPlayer, int maxEntries, bool countryOnly = false)
        {
            StatisticName = statisticName;
            _aroundPlayer = aroundPlayer;
            _maxEntries = maxEntries;
            _countryOnly = countryOnly;
            Entries = new List<PlayerLeaderboardEntry>();
        }

        public string StatisticName { get; set; }

        public bool IsLoading { get; protected set; }

        public bool IsLoadingOwnPosition { get; protected set; }

        /// <summary>
        /// Loaded, and not longer ago than RecentSeconds.
        /// </summary>
        public bool IsLoadedAndRecent
        {
            get { return _loadedAt >= 0f && Time.realtimeSinceStartup - _loadedAt < RecentSeconds; }
        }

        /// <summary>
        /// What the server sends of each player's profile: the name, the location (for flags and
        /// the country board) and the tags.
        /// </summary>
        public PlayerProfileViewConstraints ProfileConstraints
        {
            get
            {
                return new PlayerProfileViewConstraints
                {
                    ShowDisplayName = true,
                    ShowLocations = true,
                    ShowTags = true
                };
            }
        }

        public List<PlayerLeaderboardEntry> Entries { get; protected set; }

        /// <summary>
        /// The player's own entry (its Position counts from 0), or null while unknown.
        /// </summary>
        public PlayerLeaderboardEntry OwnEntry { get; protected set; }

        /// <summary>
        /// The statistic's version (it grows at each reset), null until loaded.
        /// </summary>
        public int? Version { get; protected set; }

        /// <summary>
        /// When the statistic resets next (UTC), or null when it never resets.
        /// </summary>
        public System.DateTime? NextReset { get; protected set; }

        /// <summary>
        /// Dispatched when the entries are loaded.
        /// </summary>
        public Signal SignalOnLoaded
        {
            get { return _signalOnLoaded; }
        }

        /// <summary>
        /// Dispatched when the player's own entry is loaded.
        /// </summary>
        public Signal SignalOnOwnPositionRefreshed
        {
            get { return _signalOnOwnPositionRefreshed; }
        }

        /// <summary>
        /// Loads the board, and the player's own entry, from the server; does nothing before login.
        /// </summary>
        public virtual void UpdateFromServer()
        {
            if (!Singleton<PlayfabManager>.Instance.IsLoggedIn)
            {
                return;
            }

            IsLoading = true;
            IsLoadingOwnPosition = true;

            if (_countryOnly)
            {
                // The server ranks everyone, so the country's players are picked out of the top.
                PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
                {
                    StatisticName = StatisticName,
                    StartPosition = 0,
                    MaxResultsCount = ServerMaxEntries,
                    ProfileConstraints = ProfileConstraints
                }, OnGetCountryLeaderboardSuccess, OnApiError);
            }
            else if (_aroundPlayer)
            {
                PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
                {
                    StatisticName = StatisticName,
                    MaxResultsCount = _maxEntries,
                    ProfileConstraints = ProfileConstraints
                }, OnGetLeaderboardAroundPlayerSuccess, OnApiError);
            }
            else
            {
                PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
                {
                    StatisticName = StatisticName,
                    StartPosition = 0,
                    MaxResultsCount = _maxEntries,
                    ProfileConstraints = ProfileConstraints
                }, OnGetLeaderboardSuccess, OnApiError);

                PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
                {
                    StatisticName = StatisticName,
                    MaxResultsCount = 1,
                    ProfileConstraints = ProfileConstraints
                }, OnPlayerPositionLoaded, OnApiError);
            }
        }

        /// <summary>
        /// The key of the countdown to the board's next reset.
        /// </summary>
        public virtual string GetResetTimerID()
        {
            return StatisticName;
        }

        protected void OnGetLeaderboardSuccess(GetLeaderboardResult result)
        {
            SetEntries(result.Leaderboard, result.Version, result.NextReset);
        }

        /// <summary>
        /// The player's entry alone (a one-entry request around the player).
        /// </summary>
        protected virtual void OnPlayerPositionLoaded(GetLeaderboardAroundPlayerResult result)
        {
            IsLoadingOwnPosition = false;
            if (result.Leaderboard != null)
            {
                OwnEntry = FindOwnEntry(result.Leaderboard) ?? OwnEntry;
            }

            Version = result.Version;
            NextReset = result.NextReset;
            SignalOnOwnPositionRefreshed.Dispatch();
        }

        private void OnGetLeaderboardAroundPlayerSuccess(GetLeaderboardAroundPlayerResult result)
        {
            SetEntries(result.Leaderboard, result.Version, result.NextReset);
            IsLoadingOwnPosition = false;
            OwnEntry = FindOwnEntry(Entries);
            SignalOnOwnPositionRefreshed.Dispatch();
        }

        private void OnGetCountryLeaderboardSuccess(GetLeaderboardResult result)
        {
            // The player's own entry tells the country best: at login the profile (and with it
            // PlayerCountry) may not be loaded yet.
            var ownInTop = result.Leaderboard != null ? FindOwnEntry(result.Leaderboard) : null;
            string country = (ownInTop != null ? CountryOf(ownInTop) : null) ?? Singleton<PlayfabManager>.Instance.PlayerCountry;
            var countryEntries = new List<PlayerLeaderboardEntry>();
            if (result.Leaderboard != null)
            {
                foreach (var entry in result.Leaderboard)
                {
                    if (CountryOf(entry) == country)
                    {
                        entry.Position = countryEntries.Count;
                        countryEntries.Add(entry);
                    }
                }
            }

            var own = FindOwnEntry(countryEntries);
            int first = 0;
            if (_aroundPlayer && own != null)
            {
                first = Mathf.Clamp(own.Position - _maxEntries / 2, 0, Mathf.Max(countryEntries.Count - _maxEntries, 0));
            }

            int count = Mathf.Min(_maxEntries, countryEntries.Count - first);
            SetEntries(countryEntries.GetRange(first, count), result.Version, result.NextReset);
            IsLoadingOwnPosition = false;
            OwnEntry = own;
            SignalOnOwnPositionRefreshed.Dispatch();
        }

        private void SetEntries(List<PlayerLeaderboardEntry> entries, int version, System.DateTime? nextReset)
        {
            Entries = entries ?? new List<PlayerLeaderboardEntry>();
            Version = version;
            NextReset = nextReset;
            IsLoading = false;
            _loadedAt = Time.realtimeSinceStartup;
            SignalOnLoaded.Dispatch();
        }

        private void OnApiError(PlayFabError error)
        {
            IsLoading = false;
            IsLoadingOwnPosition = false;
            Singleton<PlayfabManager>.Instance.OnApiError(error);
        }

        private static PlayerLeaderboardEntry FindOwnEntry(List<PlayerLeaderboardEntry> entries)
        {
            string playfabId = Singleton<PlayfabManager>.Instance.PlayfabId;
            return entries.Find(e => e.PlayFabId == playfabId);
        }

        private static string CountryOf(PlayerLeaderboardEntry entry)
        {
            if (entry.Profile == null || entry.Profile.Locations == null || entry.Profile.Locations.Count < 1 ||
                !entry.Profile.Locations[0].CountryCode.HasValue)
            {
                return null;
            }

            return entry.Profile.Locations[0].CountryCode.Value.ToString();
        }
    }
}
