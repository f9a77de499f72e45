/*
 * Base of a season (a campaign chapter or a multiplayer league): an ordered list of matches whose
 * saved state lives in the season's saved object (SeasonSO), plus season rewards. Initialize pairs
 * every match with its saved match state by ID and listens to the matches and rewards, re-sending
 * their changes as this season's ChangeSignal and GlobalChangeSignal. The manager links the unlock
 * requirements once every season is initialized (LinkRequirementObjects). A season is unlocked
 * when its first match is.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.Utils.I2Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    public abstract class ASeason : MonoBehaviour
    {
        public SeasonPresetID UniqueID;
        public string SeasonName;
        public I2TermSelector SeasonTerm;
        public Sprite SeasonIcon;

        /// <summary>
        /// Follows this season's own stars unless another season is named; its progress drives the
        /// season's star displays.
        /// </summary>
        public SeasonStarRequirement CompletionSeasonRequirement;
        public MatchUnlockRequirement CompletionMatchRequirement;

        [SerializeField]
        protected List<SeasonReward> Rewards = new List<SeasonReward>();

        private List<ASeasonMatch> _matches = new List<ASeasonMatch>();
        private readonly HashSet<ASeasonMatch> _linkedMatches = new HashSet<ASeasonMatch>();
        private readonly HashSet<SeasonReward> _linkedRewards = new HashSet<SeasonReward>();
        private readonly Signal<ASeason, CampaignChangeType> _changeSignal = new Signal<ASeason, CampaignChangeType>();
        private readonly Signal<ASeason, CampaignGlobalChangeType> _globalChangeSignal = new Signal<ASeason, CampaignGlobalChangeType>();
        private bool _initialized;

        /// <summary>
        /// The season's saved state; subclasses create it in Initialize before calling the base.
        /// </summary>
        protected abstract ISeasonSO SeasonSO { get; }

        #region GET/SET
        /// <summary>
        /// One-based position of the season in its manager, set by the manager.
        /// </summary>
        public int SeasonIndex { get; set; }

        public bool IsInitialized
        {
            get { return _initialized; }
        }

        public bool IsUnlocked
        {
            get
            {
                var first = GetFirstMatch();
                return first != null && first.IsUnlocked;
            }
        }
        #endregion

        #region Signals
        public Signal<ASeason, CampaignChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }

        public Signal<ASeason, CampaignGlobalChangeType> GlobalChangeSignal
        {
            get { return _globalChangeSignal; }
        }

        public void DispatchChangeSignal(CampaignChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }

        public void DispatchGlobalChangeSignal(CampaignGlobalChangeType changeType)
        {
            _globalChangeSignal.Dispatch(this, changeType);
        }

        private void OnMatchChange(ASeasonMatch match, CampaignMatchChangeType changeType)
        {
            var seasonChange = changeType.ToCampaignType();
            // The first match's lock is the season's lock.
            if (changeType == CampaignMatchChangeType.Unlock && match == GetFirstMatch())
                seasonChange = CampaignChangeType.Unlock;
            DispatchChangeSignal(seasonChange);
            DispatchGlobalChangeSignal(seasonChange.ToCampaignGlobalType());
        }

        private void OnRewardChange(ASeasonReward reward, CampaignRewardChangeType changeType)
        {
            var seasonChange = changeType.ToCampaignType();
            DispatchChangeSignal(seasonChange);
            DispatchGlobalChangeSignal(seasonChange.ToCampaignGlobalType());
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Takes the season's matches in order and pairs each with its saved state (by match ID,
        /// created when missing). Matches without an ID get the one of their position. Calling it
        /// again replaces the matches; the saved states are kept.
        /// </summary>
        public virtual void Initialize(List<ASeasonMatch> matches)
        {
            foreach (var old in _matches)
            {
                if (old == null || matches.Contains(old))
                    continue;
                old.ChangeSignal.RemoveListener(OnMatchChange);
                UnlinkMatch(old);
                old.MatchSO = null;
            }

            _matches = matches ?? new List<ASeasonMatch>();
            var seasonSO = SeasonSO;

            for (int i = 0; i < _matches.Count; i++)
            {
                var match = _matches[i];
                if (match.UniqueID == null)
                    match.UniqueID = new CampaignMatchPresetID();
                if (string.IsNullOrEmpty(match.UniqueID.Value))
                    match.UniqueID.PresetID = CampaignMatchIDs.FromIndex(i);

                // Requirements kept in a scene always exist; matches made in code get empty ones.
                if (match.MatchRequirement == null)
                    match.MatchRequirement = new MatchUnlockRequirement();
                if (match.SeasonRequirement == null)
                    match.SeasonRequirement = new SeasonStarRequirement();
                if (match.TotalStarRequirement == null)
                    match.TotalStarRequirement = new TotalStarRequirement();
                if (match.CrownsRequirement == null)
                    match.CrownsRequirement = new CrownsRequirement();

                var matchSO = seasonSO.GetMatch(match.UniqueID.Value);
                if (matchSO == null)
                {
                    matchSO = seasonSO.AddMatch();
                    matchSO.ID = match.UniqueID.Value;
                }

                match.ChangeSignal.RemoveListener(OnMatchChange);
                match.MatchSO = matchSO;
                match.ChangeSignal.AddListener(OnMatchChange);
            }

            if (Rewards == null)
                Rewards = new List<SeasonReward>();
            for (int i = 0; i < Rewards.Count; i++)
            {
                var reward = Rewards[i];
                if (reward.CompletionSeasonRequirement == null)
                    reward.CompletionSeasonRequirement = new SeasonStarRequirement();
                if (reward.PresetID == null)
                    reward.PresetID = new CampaignRewardPresetID();
                if (string.IsNullOrEmpty(reward.PresetID.Value))
                    reward.PresetID.Value = "_rwd" + (i + 1);

                reward.ChangeSignal.RemoveListener(OnRewardChange);
                reward.SeasonRewardSO = GetRewardSO(reward.PresetID.Value);
                reward.ChangeSignal.AddListener(OnRewardChange);
            }

            if (CompletionSeasonRequirement == null)
                CompletionSeasonRequirement = new SeasonStarRequirement();
            if (CompletionMatchRequirement == null)
                CompletionMatchRequirement = new MatchUnlockRequirement();

            _initialized = true;
        }

        /// <summary>
        /// The saved state of a reward; seasons whose saved object keeps none give a fresh one.
        /// </summary>
        protected virtual SeasonRewardSO GetRewardSO(string rewardID)
        {
            return new SeasonRewardSO { ID = rewardID };
        }

        /// <summary>
        /// Links every unlock requirement of the season, its matches and its rewards to their
        /// sources (a reward with no season named follows this one). Each match is linked once, so
        /// a season whose matches were replaced links the new ones; rewards count again.
        /// </summary>
        public virtual void LinkRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            if (CompletionSeasonRequirement.SeasonID == null || string.IsNullOrEmpty(CompletionSeasonRequirement.SeasonID.Value))
                CompletionSeasonRequirement.SeasonID = UniqueID;
            CompletionSeasonRequirement.LinkToSourceObject(aCampaignsManager);
            if (CompletionMatchRequirement.Enabled)
                CompletionMatchRequirement.LinkToSourceObject(aCampaignsManager);

            foreach (var match in _matches)
            {
                if (_linkedMatches.Contains(match))
                    continue;
                _linkedMatches.Add(match);
                match.LinkMatchRequirementObjects(aCampaignsManager);
                match.LinkCampaignRequirementObjects(aCampaignsManager);
                match.LinkGlobalRequirementObjects(aCampaignsManager);
            }

            foreach (var reward in Rewards)
            {
                if (reward.CompletionSeasonRequirement.SeasonID == null || string.IsNullOrEmpty(reward.CompletionSeasonRequirement.SeasonID.Value))
                    reward.CompletionSeasonRequirement.SeasonID = UniqueID;
                if (_linkedRewards.Add(reward))
                    reward.LinkRequirementObjects(aCampaignsManager);
                else
                    reward.CompletionSeasonRequirement.LinkToSourceObject(aCampaignsManager);
            }
        }

        private void UnlinkMatch(ASeasonMatch match)
        {
            if (!_linkedMatches.Remove(match))
                return;
            match.MatchRequirement.Unlink();
            match.SeasonRequirement.Unlink();
            match.CrownsRequirement.Unlink();
            match.TotalStarRequirement.Unlink();
            if (match.DifficultyCompletionReq != null)
                match.DifficultyCompletionReq.Unlink();
        }
        #endregion

        #region Matches
        public int GetNumOfMatches()
        {
            return _matches.Count;
        }

        /// <summary>
        /// The matches in order; the list is the season's own.
        /// </summary>
        public List<ASeasonMatch> GetMatches()
        {
            return _matches;
        }

        public ASeasonMatch GetFirstMatch()
        {
            return _matches.Count > 0 ? _matches[0] : null;
        }

        public ASeasonMatch GetSeasonMatch(int index)
        {
            if (index < 0 || index >= _matches.Count)
                return null;
            return _matches[index];
        }

        public ASeasonMatch GetSeasonMatch(string matchID)
        {
            return GetSeasonMatch(GetMatchIndex(matchID));
        }

        /// <summary>
        /// Zero-based position of the match, or -1.
        /// </summary>
        public int GetMatchIndex(string matchID)
        {
            for (int i = 0; i < _matches.Count; i++)
            {
                if (_matches[i].UniqueID != null && _matches[i].UniqueID.Value == matchID)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The match after the given one, or null after the last one or for an unknown ID.
        /// </summary>
        public ASeasonMatch GetNextMatch(string matchID)
        {
            int index = GetMatchIndex(matchID);
            if (index < 0)
                return null;
            return GetSeasonMatch(index + 1);
        }

        /// <summary>
        /// The last unlocked match, or null when none is.
        /// </summary>
        public ASeasonMatch GetLastUnlockedMatch()
        {
            ASeasonMatch last = null;
            foreach (var match in _matches)
            {
                if (match.IsUnlocked)
                    last = match;
            }
            return last;
        }

        /// <summary>
        /// Stars of all matches at the selected difficulty (at most three each).
        /// </summary>
        public int GetNumberOfUnlockedStars()
        {
            int stars = 0;
            foreach (var match in _matches)
            {
                stars += match.GetNumberOfUnlockedStarsAtCurrentDifficulty();
            }
            return stars;
        }

        /// <summary>
        /// Stars of all matches over every difficulty.
        /// </summary>
        public int GetTotalStars()
        {
            int stars = 0;
            foreach (var match in _matches)
            {
                stars += match.GetNumberOfUnlockedStars();
            }
            return stars;
        }
        #endregion

        #region Rewards
        public List<SeasonReward> GetCampaignRewards()
        {
            return Rewards;
        }

        /// <summary>
        /// True when a reward's requirement is met and it is not claimed yet.
        /// </summary>
        public bool HasClaimableReward()
        {
            foreach (var reward in Rewards)
            {
                if (reward.IsRequirementCompleted && !reward.IsClaimed())
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Writes the season's saved state through its storage; false when nothing listens.
        /// </summary>
        public bool Save()
        {
            return SeasonSO != null && SeasonSO.Save();
        }
    }
}
