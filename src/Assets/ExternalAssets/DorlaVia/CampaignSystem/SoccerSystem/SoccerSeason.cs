/*
 * A season of the single-player soccer campaign. Its matches are SoccerMatch records; their saved
 * state and the rewards' state live in a SoccerSeasonSO kept in the season's own save file. The
 * season holds four opponents that matches without a named opponent card draw from, the star
 * goals of its matches, its rewards and background. On Awake the matches are passed to Initialize.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Saving;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerSeason : ASeason
    {
        private const string SaveIDPrefix = "_ssn";
        private const string SaveKey = "kampan";

        [NonSerialized]
        private SoccerSeasonSO _seasonSO;

        [NonSerialized]
        private JSDataStorage<SoccerSeasonSO> _storage;

        [SerializeField]
        protected List<SoccerMatch> Matches = new List<SoccerMatch>();

        [NonSerialized]
        private readonly HashSet<SoccerMatch> _difficultyLinkedMatches = new HashSet<SoccerMatch>();

        public CampaignBackgroundID Background;
        public MatchStarsPreset MatchStarsPreset;
        public PowerUpPreset DefaultPowerUpPreset;

        [Header("Opponents")]
        public CharacterCardID Opponent1;
        public CharacterCardID Opponent2;
        public CharacterCardID Opponent3;
        public CharacterCardID Opponent4;

        [Header("Rewards")]
        public MultiReward MatchReward;
        public MultiReward RepeatReward;
        public RandomChestDefinition RandomChestDefinition;

        #region Overrides
        protected override ISeasonSO SeasonSO
        {
            get { return _seasonSO; }
        }

        /// <summary>
        /// Opens the season's save file the first time (so saved stars and claims come back), then
        /// gives every match without an opponent card the season opponent it names.
        /// </summary>
        public override void Initialize(List<ASeasonMatch> matches)
        {
            if (UniqueID == null)
                UniqueID = new SeasonPresetID();
            if (_seasonSO == null || _seasonSO.ID != UniqueID.Value)
            {
                // A season without an ID yet keeps its state in memory only.
                if (string.IsNullOrEmpty(UniqueID.Value))
                {
                    _storage = null;
                    _seasonSO = new SoccerSeasonSO();
                    _seasonSO.WriteDefaults();
                }
                else
                {
                    _storage = new JSDataStorage<SoccerSeasonSO>(SaveIDPrefix + UniqueID.Value, SaveKey);
                    _seasonSO = _storage.Data;
                }
                _seasonSO.ID = UniqueID.Value;
            }

            foreach (var match in matches)
            {
                var soccerMatch = match as SoccerMatch;
                if (soccerMatch != null)
                    FillOpponent(soccerMatch);
            }

            base.Initialize(matches);
        }

        protected override SeasonRewardSO GetRewardSO(string rewardID)
        {
            return _seasonSO.GetReward(rewardID);
        }
        #endregion

        /// <summary>
        /// Initializes again from the serialized match list, after it was replaced.
        /// </summary>
        public void InitializeFromMatches()
        {
            Initialize(Matches.ConvertAll(x => x as ASeasonMatch));
        }

        #region Getters
        public SoccerMatch GetSoccerSeasonMatch(string matchID)
        {
            return GetSeasonMatch(matchID) as SoccerMatch;
        }

        /// <summary>
        /// Zero-based position of the match in the season, or -1.
        /// </summary>
        public int GetCampaignMatchIndex(string matchID)
        {
            return GetMatchIndex(matchID);
        }

        /// <summary>
        /// The season's rewards, or null when it has none.
        /// </summary>
        public SeasonReward[] CompletionRewards
        {
            get
            {
                if (Rewards == null || Rewards.Count == 0)
                    return null;
                return Rewards.ToArray();
            }
        }

        /// <summary>
        /// How many rewards, taken in order, are already claimed.
        /// </summary>
        public int LastRewardClaimed
        {
            get
            {
                int claimed = 0;
                while (Rewards != null && claimed < Rewards.Count && Rewards[claimed].IsClaimed())
                    claimed++;
                return claimed;
            }
        }

        /// <summary>
        /// The season opponent at a one-based index.
        /// </summary>
        public CharacterCardID GetOpponent(int opponentIndex)
        {
            switch (opponentIndex)
            {
                case 2:
                    return Opponent2;
                case 3:
                    return Opponent3;
                case 4:
                    return Opponent4;
                default:
                    return Opponent1;
            }
        }
        #endregion

        #region Logic
        /// <summary>
        /// Makes each match's difficulty requirement follow its stars and the selected difficulty.
        /// </summary>
        public void LinkDifficultyRequirementObjects(SoccerCampaignsManager manager)
        {
            foreach (var match in Matches)
            {
                if (match.DifficultyCompletionReq == null)
                    continue;
                if (_difficultyLinkedMatches.Add(match))
                    match.LinkDifficultyRequirementObjects();
                match.DifficultyCompletionReq.LinkToMatch(match, manager.OnSelectedDifficultyChanged);
            }
        }

        /// <summary>
        /// Clears every match's stars and unlocks, the first match stays playable, and saves.
        /// </summary>
        public void ResetProgress()
        {
            _seasonSO.ResetMatches(false, 0);
            var first = GetFirstMatch();
            if (first != null && first.MatchSO != null && !first.NoLock)
                first.MatchSO.Unlocked = SeasonIndex <= 1;
            Save();
        }

        private void FillOpponent(SoccerMatch match)
        {
            if (match.OpponentCards == null)
                match.OpponentCards = new List<CampaignOpponent>();
            if (match.OpponentCards.Count > 0)
                return;

            int index = match.RandomOpponent ? UnityEngine.Random.Range(1, 5) : match.OpponentIndex;
            match.OpponentCards.Add(new CampaignOpponent
            {
                ID = GetOpponent(index),
                BaseLevel = match.GetOpponentLevel(index),
                MaxCount = 1
            });
        }
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            InitializeFromMatches();
        }
        #endregion
    }
}
