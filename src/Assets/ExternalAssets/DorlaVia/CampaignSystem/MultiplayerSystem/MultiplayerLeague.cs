/*
 * Defines a multiplayer league: its arenas, look, default power-ups and AI, and rewards. On Awake
 * the arena list is upcast and passed to Initialize. Initialize builds a fresh MultiplayerLeagueSO
 * for the league's state before the base class sets up the matches. Changes in that SO are re-sent
 * both as this league's change signal and as a global one.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    [Serializable]
    public class MultiplayerLeague : ASeason
    {
        /// <summary>
        /// Not serialized: the state object is rebuilt by every Initialize call rather than kept
        /// with the league's serialized fields.
        /// </summary>
        [NonSerialized]
        private MultiplayerLeagueSO _seasonSO;

        [SerializeField]
        protected List<MultiplayerArena> Matches = new List<MultiplayerArena>();

        public Sprite LeagueImage;
        public Sprite LeagueIcon;
        [Tooltip("Applied to glow and particle effects on the main screen")]
        public Color LeagueColor;
        public LevelGraphicPreset GraphicPreset;
        public PowerUpPreset DefaultPowerUpPreset;
        public BaseSoccerBrain DefaultBrain;

        [Header("Rewards")]
        public MultiReward MatchReward;
        public MultiReward RepeatReward;
        public RandomChestDefinition RandomChestDefinition;

        public int MaxPeriodCoins
        {
            get { return int.MaxValue; }
        }

        #region Overrides
        protected override ISeasonSO SeasonSO
        {
            get { return _seasonSO; }
        }

        public override void Initialize(List<ASeasonMatch> matches)
        {
            // Defaults are written and the ID is set before subscribing and before
            // base.Initialize, so SeasonSO returns a ready object by the time the base runs.
            _seasonSO = new MultiplayerLeagueSO();
            _seasonSO.WriteDefaults();
            _seasonSO.ID = UniqueID.Value;
            _seasonSO.OnChangeEvent += OnCampaignSOChange;
            base.Initialize(matches);
        }
        #endregion

        #region Getter
        public MultiplayerArena GetMultiplayerLeagueArena(string matchID)
        {
            return GetSeasonMatch(matchID) as MultiplayerArena;
        }
        #endregion

        #region Signals
        private void OnCampaignSOChange(CampaignSOChangeType changeType)
        {
            // One SO change becomes two dispatches: the local kind to this league's listeners,
            // then its global form.
            CampaignChangeType campaignChangeType = changeType.ToCampaignType();
            DispatchChangeSignal(campaignChangeType);
            DispatchGlobalChangeSignal(campaignChangeType.ToCampaignGlobalType());
        }

        private void OnCampaignRewardsChange(SeasonReward reward, CampaignRewardChangeType changeType)
        {
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            // ConvertAll copies the arenas into a new list typed as the base match class that
            // Initialize expects.
            Initialize(Matches.ConvertAll(x => x as ASeasonMatch));
        }

        #endregion
    }
}
