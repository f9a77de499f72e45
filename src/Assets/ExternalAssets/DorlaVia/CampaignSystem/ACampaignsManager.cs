/*
 * Base of the managers that oversee a set of seasons (the campaign, the multiplayer leagues). The
 * seasons are the serialized list or, when it is empty, the ASeason components under the manager's
 * object, in order. On first use the manager numbers the seasons, listens to their changes and
 * links every unlock requirement (InitializeLinks); season changes are re-sent through
 * OnDataChangeEvent, star changes also as TotalStars. The latest match is the last unlocked one of
 * the last season that has one; it is the current match a start without IDs plays.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem
{
    [Serializable]
    public abstract class ACampaignsManager : MonoBehaviour
    {
        [SerializeField]
        private List<ASeason> _seasons = new List<ASeason>();

        private bool _initialized;
        private bool _dirty;
        private string _latestSeasonID;
        private string _latestMatchID;

        private readonly Signal _onMatchStarted = new Signal();
        private readonly Signal<string> _signalOnSeasonSelected = new Signal<string>();
        private readonly Signal<string, string> _signalOnMatchSelected = new Signal<string, string>();

        /// <summary>
        /// The manager of the single-player campaign, which star checks and campaign views use.
        /// </summary>
        public static ACampaignsManager MainManager { get; private set; }

        /// <summary>
        /// True for the manager that serves as MainManager.
        /// </summary>
        protected virtual bool IsMainManager
        {
            get { return false; }
        }

        #region Events
        private event Action<CampaignGlobalChangeType> DataChangeEvent;

        /// <summary>
        /// Every change of any season of this manager.
        /// </summary>
        public Action<CampaignGlobalChangeType> OnDataChangeEvent
        {
            get { return DataChangeEvent; }
            set { DataChangeEvent = value; }
        }

        public Signal OnMatchStarted
        {
            get { return _onMatchStarted; }
        }

        /// <summary>
        /// A season picked in a view (season ID).
        /// </summary>
        public Signal<string> SignalOnSeasonSelected
        {
            get { return _signalOnSeasonSelected; }
        }

        /// <summary>
        /// A match picked in a view (season ID, match ID).
        /// </summary>
        public Signal<string, string> SignalOnMatchSelected
        {
            get { return _signalOnMatchSelected; }
        }
        #endregion

        #region Initialization
        protected virtual void OnEnable()
        {
            if (IsMainManager)
                MainManager = this;
        }

        public List<ASeason> Seasons
        {
            get
            {
                EnsureInitialized();
                return _seasons;
            }
        }

        private void EnsureInitialized()
        {
            if (_initialized)
                return;
            _initialized = true;

            if (IsMainManager)
                MainManager = this;

            if (_seasons == null)
                _seasons = new List<ASeason>();
            _seasons.RemoveAll(s => s == null);
            if (_seasons.Count == 0)
                _seasons.AddRange(GetComponentsInChildren<ASeason>(true));

            for (int i = 0; i < _seasons.Count; i++)
            {
                var season = _seasons[i];
                season.SeasonIndex = i + 1;
                if (!season.IsInitialized)
                    Debug.LogWarningFormat("[{0}] Season '{1}' is used before it was initialized.", GetType().Name, season.name);
                season.GlobalChangeSignal.RemoveListener(OnSeasonGlobalChange);
                season.GlobalChangeSignal.AddListener(OnSeasonGlobalChange);
            }

            InitializeLinks();
            RefreshLatestMatchProperties();
        }

        /// <summary>
        /// Links the unlock requirements of every season; seasons link each match once.
        /// </summary>
        public virtual void InitializeLinks()
        {
            foreach (var season in _seasons)
            {
                if (season.IsInitialized)
                    season.LinkRequirementObjects(this);
            }
        }

        /// <summary>
        /// Adds a season after the others (e.g. one made from server data); links it at the next
        /// RefreshSeasons.
        /// </summary>
        public void AddSeason(ASeason season)
        {
            EnsureInitialized();
            if (season == null || _seasons.Contains(season))
                return;
            _seasons.Add(season);
            season.SeasonIndex = _seasons.Count;
            season.GlobalChangeSignal.AddListener(OnSeasonGlobalChange);
        }

        /// <summary>
        /// Call after a season's matches were replaced: links what is new and announces a full
        /// change.
        /// </summary>
        public void RefreshSeasons()
        {
            if (!_initialized)
            {
                EnsureInitialized();
                return;
            }
            InitializeLinks();
            RefreshLatestMatchProperties();
            OnCampaignGlobalChange(null, CampaignGlobalChangeType.ALL);
        }

        private void OnSeasonGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            _dirty = true;
            OnCampaignGlobalChange(season, changeType);
        }

        /// <summary>
        /// Called on every change of a season (season null for a change of all). Re-sends it
        /// through OnDataChangeEvent; a star change also changes the total.
        /// </summary>
        protected virtual void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            if (DataChangeEvent != null)
                DataChangeEvent(changeType);
            if (changeType == CampaignGlobalChangeType.SeasonStars && DataChangeEvent != null)
                DataChangeEvent(CampaignGlobalChangeType.TotalStars);
        }
        #endregion

        #region Seasons
        public ASeason GetSeason(string seasonID)
        {
            if (string.IsNullOrEmpty(seasonID))
                return null;
            foreach (var season in Seasons)
            {
                if (season.UniqueID != null && season.UniqueID.Value == seasonID)
                    return season;
            }
            return null;
        }

        /// <summary>
        /// The season at a zero-based index, or null outside the list.
        /// </summary>
        public ASeason GetSeason(int index)
        {
            var seasons = Seasons;
            if (index < 0 || index >= seasons.Count)
                return null;
            return seasons[index];
        }

        public ASeason GetFirstSeason()
        {
            return GetSeason(0);
        }

        /// <summary>
        /// The season after the given one, or null after the last one or for an unknown ID.
        /// </summary>
        public ASeason GetNextSeason(string seasonID)
        {
            int index = GetSeasonIndex(seasonID);
            if (index < 0)
                return null;
            return GetSeason(index + 1);
        }

        /// <summary>
        /// Zero-based index of the season, or -1.
        /// </summary>
        public int GetSeasonIndex(string seasonID)
        {
            var seasons = Seasons;
            for (int i = 0; i < seasons.Count; i++)
            {
                if (seasons[i].UniqueID != null && seasons[i].UniqueID.Value == seasonID)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Zero-based index of the last season whose first match the given crowns reach, counting
        /// only seasons in order; 0 when none is reached, -1 with no seasons.
        /// </summary>
        public int GetSeasonIndex(int crowns)
        {
            var seasons = Seasons;
            int index = seasons.Count > 0 ? 0 : -1;
            for (int i = 0; i < seasons.Count; i++)
            {
                var first = seasons[i].GetFirstMatch();
                if (first == null || first.CrownsRequirement == null || first.CrownsRequirement.CrownsToUnlock > crowns)
                    break;
                index = i;
            }
            return index;
        }

        public ASeasonMatch GetSeasonMatch(string seasonID, string matchID)
        {
            var season = GetSeason(seasonID);
            return season != null ? season.GetSeasonMatch(matchID) : null;
        }

        /// <summary>
        /// Zero-based index of the last unlocked season in order (the first locked one ends the
        /// run), or -1 when the first is locked.
        /// </summary>
        public int GetLastUnlockedSeasonIndex()
        {
            var seasons = Seasons;
            int index = -1;
            for (int i = 0; i < seasons.Count; i++)
            {
                if (!seasons[i].IsUnlocked)
                    break;
                index = i;
            }
            return index;
        }

        /// <summary>
        /// ID of the last unlocked season, or of the first season when none is unlocked.
        /// </summary>
        public string GetLastUnlockedSeasonID()
        {
            var season = GetSeason(Mathf.Max(GetLastUnlockedSeasonIndex(), 0));
            return season != null ? season.UniqueID.Value : null;
        }

        /// <summary>
        /// Stars of every season at every difficulty.
        /// </summary>
        public int GetTotalStarsUnlocked()
        {
            int stars = 0;
            foreach (var season in Seasons)
            {
                stars += season.GetTotalStars();
            }
            return stars;
        }

        /// <summary>
        /// The first season with a reward that can be claimed, or null.
        /// </summary>
        public ASeason GetSeasonWithClaimableReward()
        {
            foreach (var season in Seasons)
            {
                if (season.HasClaimableReward())
                    return season;
            }
            return null;
        }

        public string GetSeasonIDWithClaimableReward()
        {
            var season = GetSeasonWithClaimableReward();
            return season != null ? season.UniqueID.Value : null;
        }
        #endregion

        #region Matches
        public string LatestSeasonID
        {
            get
            {
                RefreshLatestMatchProperties();
                return _latestSeasonID;
            }
        }

        public string LatestMatchID
        {
            get
            {
                RefreshLatestMatchProperties();
                return _latestMatchID;
            }
        }

        /// <summary>
        /// Finds the latest match: the last unlocked match of the last season in order that has
        /// one. With nothing unlocked it is the first match of the first season.
        /// </summary>
        public void RefreshLatestMatchProperties()
        {
            var seasons = Seasons;
            _latestSeasonID = null;
            _latestMatchID = null;
            for (int i = 0; i < seasons.Count; i++)
            {
                var match = seasons[i].GetLastUnlockedMatch();
                if (match == null)
                    continue;
                _latestSeasonID = seasons[i].UniqueID.Value;
                _latestMatchID = match.UniqueID.Value;
            }

            if (_latestSeasonID == null && seasons.Count > 0)
            {
                var first = seasons[0].GetFirstMatch();
                _latestSeasonID = seasons[0].UniqueID.Value;
                _latestMatchID = first != null ? first.UniqueID.Value : null;
            }
        }

        /// <summary>
        /// The match a start without IDs plays: the latest match. False when there is none.
        /// </summary>
        public bool GetCurrentMatch(out string seasonID, out string matchID)
        {
            RefreshLatestMatchProperties();
            seasonID = _latestSeasonID;
            matchID = _latestMatchID;
            return !string.IsNullOrEmpty(seasonID) && !string.IsNullOrEmpty(matchID);
        }

        /// <summary>
        /// The match after the given one: the next match of its season, else the first match of
        /// the next season. When neither is unlocked, or for an unknown match, the given IDs come
        /// back unchanged.
        /// </summary>
        public void GetNextMatch(string seasonID, string matchID, out string nextSeasonID, out string nextMatchID)
        {
            nextSeasonID = seasonID;
            nextMatchID = matchID;

            var season = GetSeason(seasonID);
            if (season == null || season.GetSeasonMatch(matchID) == null)
                return;

            var next = season.GetNextMatch(matchID);
            if (next == null)
            {
                season = GetNextSeason(seasonID);
                next = season != null ? season.GetFirstMatch() : null;
            }

            if (next != null && next.IsUnlocked)
            {
                nextSeasonID = season.UniqueID.Value;
                nextMatchID = next.UniqueID.Value;
            }
        }

        /// <summary>
        /// Starts the given match; false when it cannot be started.
        /// </summary>
        public abstract bool StartMatch(string seasonID, string matchID);

        /// <summary>
        /// Saves every season when something changed since the last save.
        /// </summary>
        public void SaveIfNeeded()
        {
            if (!_dirty)
                return;
            _dirty = false;
            foreach (var season in Seasons)
            {
                season.Save();
            }
        }
        #endregion
    }
}
