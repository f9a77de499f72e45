/*
 * Drives a computer-controlled soccer player. Every AdvancedLogicTicks + 1 Think calls it
 * refreshes the score-based handicaps and decides whether to fire the charged ability. On every
 * call it lets the highest-priority strategy produce a decision, copies it into the controls and
 * turns TargetX into left or right movement. Initialize must run first. It clones the strategies,
 * builds private stats from the card's base stats, applies campaign or multiplayer handicaps,
 * takes an optional AIPreset and computes the field borders. Priorities are cached and re-read
 * only on each strategy's own interval, and the active strategy is re-chosen only when a cached
 * value changes.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using DorlaVia.DataStructures.MinMax;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
    /// <summary>
    /// Player Soccer Card AI (PSC AI) brain
    /// </summary>
    [CreateAssetMenu(fileName = "AIBrainPSC", menuName = "DorlaVia/PlayerAI/AI Brain PSC")]
    public class AIBrainPSC : BaseSoccerBrain
    {

        #region FIELDS

        /// <summary>
        /// Preset that drives score-based stat scaling. It stays at the default unless Initialize
        /// receives an AIPreset as its first extra argument.
        /// </summary>
        private AIPreset _aiPreset = AIPreset.Default();

        public AStrategy[] Strategies;

        /// <summary>
        /// The last priority each strategy reported, at the same index as in Strategies. It is
        /// rebuilt whenever its length no longer matches.
        /// </summary>
        [NonSerialized]
        private int[] _priorityArray;

        /// <summary>
        /// Set by CheckAndRunBestStrategy. Think dereferences it without a check, so with
        /// EnableStrategySwitching off it must already have been chosen, for example through
        /// UpdateState.
        /// </summary>
        public AStrategy ActiveStrategy;

        [NonSerialized]
        private int _advancedUpdateCounter = 0;

        /// <summary>
        /// A private copy of the stats whose handicaps and chance modifiers UpdateDynamicStats
        /// rewrites.
        /// </summary>
        [SerializeField]
        private Objects.LeveledCards.Stats.PlayerStats _customPlayerStats;

        [Header("Strategies")] public bool EnableStrategySwitching = true;

        /// <summary>
        /// Set true if we want the AI to use Leveling stats
        /// </summary>
        [Header("Main Settings")] public bool UseDynamicStats = true;

        /// <summary>
        /// Ability use also needs the player's total match wins to exceed a configured threshold.
        /// When either condition fails, the advanced step clears the Ability input.
        /// </summary>
        public bool AllowAbilityUse = true;

        /// <summary>
        /// Maximum distance to target X in which we "no longer need to move"
        /// </summary>
        public float QuickSpeedPrecissionModifier = 0.15f;

        /// <summary>
        /// Used for dynamic stats.
        /// Active Strategy Probability Modifier = 1 - (ProbabilityModifierPerGoal * GoalDelta) where GoalDelta = PlayerScore - OpponentScore.
        /// </summary>
        [Header("Dynamic Stats")] public float ProbabilityModifierPerGoal = 0.2f;

        /// <summary>
        /// Probability modifiers (ActiveStrategy) will be limited in this range.
        /// Limits = 1 - (ModifierPerGoal) where GoalDelta = PlayerScore - OpponentScore.
        /// </summary>
        [MinMax(0, 5)]
        public MinMaxPair ProbabilityModifierLimits = new MinMaxPair(0.5f, 2f);

        /// <summary>
        /// The number of Think calls between advanced steps, minus one; with 20 the step runs every
        /// 21st call.
        /// </summary>
        [Header("Advanced logic")]
        public int AdvancedLogicTicks = 20;

        #region ABILITY SETTINGS

        /// <summary>
        /// Distance to check for a ball.
        /// Protects the AI from using scorpion, when the ball is placed on top of a character, which causes the AI to get stuck in mid air
        /// </summary>
        [Header("Ability Settings")]
        public float ScorpionMagnetSafeDistance = 3f;

        /// <summary>
        /// Distance to check for opponent
        /// This check protects the AI from using farts, when the opponent is too close
        /// This prevents some nasty bugs
        /// </summary>
        public float FartsSafeDistance = 7f;

        /// <summary>
        /// Minimum distance of the ball from a goal at which the AI may use some abilities.
        /// </summary>
        public float BrankaSafeDistance = 1.5f;

        #endregion

        #region HANDICAPS
        /// <summary>
        /// Multipliers applied on top of the score-based modifier for kick and jump. Initialize
        /// replaces both with the campaign OpponentScale or the multiplayer OpponentNerfMult when
        /// the match settings are of those types; otherwise the serialized values stay.
        /// </summary>
        [Header("Handicap from scale")] 
        public float explicitJumpHandicap = 1;
        public float explicitKickHandicap = 1;
        #endregion

        #endregion


        public AIPreset AIPreset => _aiPreset;

        public override Objects.LeveledCards.Stats.PlayerStats CustomPlayerStats
        {
            // Returns null when UseDynamicStats is off, even though Initialize still builds the
            // private copy.
            get => UseDynamicStats ? _customPlayerStats : null;
            protected set => _customPlayerStats = value;
        }

        #region ABRAIN IMPLEMENTATION
        
        public override void Initialize(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            // The cast assumes a SoccerPlayerIntelligence; any other implementation throws
            // InvalidCastException.
            var intelligence = (SoccerPlayerIntelligence)playerIntelligence;
            var matchManager = intelligence.MatchManager;

            for (int i = 0; i < Strategies.Length; i++)
            {
                //Get a local instance of the strategy so we don't edit assets directly
                AStrategy localStrategy = Strategies[i] = Instantiate(Strategies[i]);
                localStrategy.Initialize(playerIntelligence, this, additionalData);
            }

            var baseStats = intelligence.OriginalPlayerStats.BaseStats;

            // Starts from fresh stats for this card, then copies strength, jump and speed from the
            // player's original base stats so the AI matches that player.
            _customPlayerStats = Objects.LeveledCards.Stats.PlayerStats.GetWithCurrentBaseStats(intelligence.CardID);
            _customPlayerStats.BaseStats.SetBaseStats(baseStats.BaseStrength, baseStats.BaseJump, baseStats.BaseSpeed);

            // This first pass uses the default preset and the serialized handicaps. The handicaps
            // set below take effect at the next recalculation: in SetAIPreset when a preset is
            // passed, otherwise on the first Think.
            UpdateDynamicStats(playerIntelligence);
            
            if (matchManager.Settings is CampaignLevelSettings)
            {
                var castedSettings = (CampaignLevelSettings)matchManager.Settings;
                explicitJumpHandicap = castedSettings.OpponentScale;
                explicitKickHandicap = castedSettings.OpponentScale;
            }
            else if (matchManager.Settings is MultiplayerLevelSettings)
            {
                var castedSettings = (MultiplayerLevelSettings)matchManager.Settings;
                explicitJumpHandicap = castedSettings.OpponentNerfMult;
                explicitKickHandicap = castedSettings.OpponentNerfMult;
            }
            
            // Only a first extra argument of type AIPreset is used; any other extra arguments are
            // ignored.
            if (additionalData != null && additionalData.Length > 0 && additionalData[0] is AIPreset)
            {
                SetAIPreset((AIPreset) additionalData[0], playerIntelligence);
            }
            
            // The borders are computed after the strategies are cloned and initialized, so they
            // hold their real values only once Initialize has returned.
            UpdateDistances(playerIntelligence);
        }

        public override void UpdateState(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            base.UpdateState(playerIntelligence, additionalData);
            
            // Forces every strategy to report its priority whatever its counter shows. On the
            // first call this also picks the initial active strategy.
            UpdateStrategies(playerIntelligence, true);
        }
        
        #endregion
        
        /// <summary>
        /// Check which strategy has the highest priority and switch the active strategy accordingly
        /// </summary>
        /// <param name="playerIntelligence"></param>
        /// <param name="forceUpdateAll"></param>
        /// <param name="additionalData"></param>
        public void UpdateStrategies(IPlayerIntelligence playerIntelligence, bool forceUpdateAll = false,
            params object[] additionalData)
        {
            bool repeatStrategyCheck = false;
            // A missing or resized array is zero-filled, and the flag forces a selection pass even
            // when no new priority differs from zero.
            if (_priorityArray == null || _priorityArray.Length != Strategies.Length)
            {
                _priorityArray = new int[Strategies.Length];
                repeatStrategyCheck = true;
            }

            for (int i = 0; i < Strategies.Length; i++)
            {
                var strategy = Strategies[i];
                // A strategy is polled when its countdown has run out or on a forced update;
                // otherwise its countdown drops by one. With an interval of 3, its priority is
                // read on every fourth call.
                if (strategy.UpdateCounter <= 0 || forceUpdateAll)
                {
                    var priority = strategy.UpdatePriority(playerIntelligence, this, additionalData);
                    // Only a changed value triggers a new selection, so while priorities hold
                    // steady the current strategy keeps running without a search.
                    if (_priorityArray[i] != priority)
                    {
                        _priorityArray[i] = priority;
                        repeatStrategyCheck = true;
                    }

                    strategy.UpdateCounter = strategy.UpdateFrameInterval;
                }
                else
                {
                    strategy.UpdateCounter--;
                }
            }

            if (repeatStrategyCheck)
            {
                CheckAndRunBestStrategy(playerIntelligence, additionalData);
            }
        }

        private void CheckAndRunBestStrategy(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            // Because max starts at -1, only priorities of zero or more can win. The strict
            // comparison keeps the lowest index on ties: priorities [0, 5, 5] select index 1.
            int max = -1;
            int lockedPriority = -1; // On ties, the first one wins
            for (int i = 0; i < _priorityArray.Length; i++)
            {
                int priority = _priorityArray[i];
                if (max < priority)
                {
                    max = priority;
                    lockedPriority = i;
                }
            }

            var updatedStrategy = Strategies[lockedPriority];
            // The hooks fire only on a real switch, and the old strategy is always disabled before
            // the new one is enabled.
            if (updatedStrategy != ActiveStrategy)
            {
                if (ActiveStrategy != null)
                {
                    ActiveStrategy.OnDisableStrategy(playerIntelligence, this, additionalData);
                }

                ActiveStrategy = updatedStrategy;
                ActiveStrategy.OnEnableStrategy(playerIntelligence, this, additionalData);
            }
        }

        #region CORE THINKING

        public override void Think(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            var intelligence = (SoccerPlayerIntelligence)playerIntelligence;
            
            _advancedUpdateCounter--;
            if (_advancedUpdateCounter < 0)
            {
                _advancedUpdateCounter = AdvancedLogicTicks;

                UpdateDynamicStats(playerIntelligence);
                
                // Abilities are considered only once the total match wins exceed
                // SuperpowerOpponentFromMatches; otherwise the Ability input is held false.
                if (AllowAbilityUse && GlobalData.StatsData.MatchesWonTotal > GlobalData.ApplicationDataLoaded.SuperpowerOpponentFromMatches)
                {
                    UpdateAbilityAction(playerIntelligence);
                }
                else
                {
                    intelligence.Controls.Ability = false;
                }
            }

            // With switching off, the priority counters stop advancing and the last chosen
            // strategy keeps control.
            if (EnableStrategySwitching)
            {
                UpdateStrategies(playerIntelligence, false, additionalData);
            }

            // The flags overwrite the controls on every call, so a kick or jump stays pressed only
            // while the strategy keeps asking for it.
            var aiDecision = ActiveStrategy.UpdateAI(playerIntelligence, this);
            
            intelligence.Controls.KickHigh = aiDecision.HighKick;
            intelligence.Controls.KickLow = aiDecision.LowKick;
            intelligence.Controls.Jump = aiDecision.Jump;

            GotoX(playerIntelligence, aiDecision.TargetX);
        }

        public override void DrawGizmos(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            base.DrawGizmos(playerIntelligence, additionalData);
        }
        
        #endregion

        #region CUSTOM METHODS

        private void SetAIPreset(AIPreset preset, IPlayerIntelligence playerIntelligence)
        {
            // Stores the preset and recomputes the stats at once, so its limits and per-point
            // delta apply right away.
            _aiPreset = preset;
            UpdateDynamicStats(playerIntelligence);
        }

        private void UpdateDynamicStats(IPlayerIntelligence playerIntelligence)
        {
            // With dynamic stats off nothing is written, and the stats keep their last computed
            // values.
            if (UseDynamicStats)
            {
                var intelligence = (SoccerPlayerIntelligence)playerIntelligence;
                
                var matchManager = intelligence.MatchManager;
                float dynamicMod = 1;
                float scoreDeltaMod = 0;
                // Without a match manager only the base modifier of 1 is clamped and applied. The
                // chance modifiers keep their previous values.
                if (matchManager != null)
                {
                    // Positive when this AI leads: own score minus the opponent's score.
                    var scoreDelta = matchManager.GetPlayerScore(intelligence.PlayerController) - matchManager.GetPlayerScore(intelligence.OpponentController);
                    // The stat scaling moves against the lead. If DeltaModPerScorePoint were 0.1,
                    // trailing by 2 would raise dynamicMod to 1.2 and leading by 2 would lower it
                    // to 0.8, before clamping.
                    scoreDeltaMod = -scoreDelta * AIPreset.DeltaModPerScorePoint;
                    // With 0.2 per goal and limits 0.5–2, trailing by 2 gives 1 + 0.4 = 1.4.
                    // Leading by 3 gives 0.4, which is limited to 0.5. Kick and jump chances share
                    // the result.
                    var probabilityModifier = ProbabilityModifierLimits.Limit(1 - ProbabilityModifierPerGoal * scoreDelta);
                    _customPlayerStats.KickChanceModifier = _customPlayerStats.JumpChanceModifier = probabilityModifier;
                }

                //ScoreMod - decreases the stats, because the opponent is ahead
                dynamicMod += scoreDeltaMod;

                // Clamped to the preset's MinDynamicMod–MaxDynamicMod range. Kick and jump then
                // multiply it by their explicit handicaps, while speed uses it alone.
                // CurrentDynamicHandicap exposes the clamped value.
                dynamicMod = MathHelper.Limit(dynamicMod, AIPreset.MinDynamicMod, AIPreset.MaxDynamicMod);
                _customPlayerStats.KickHandicap = dynamicMod * explicitKickHandicap;
                _customPlayerStats.JumpHandicap = dynamicMod* explicitJumpHandicap;
                _customPlayerStats.SpeedHandicap = dynamicMod;
                CurrentDynamicHandicap = dynamicMod;
            }
        }

        /// <summary>
        /// Clamps the target to the brain's FieldBorders, then sets one move flag or neither.
        /// FieldBorders must already be computed by UpdateDistances.
        /// </summary>
        private void GotoX(IPlayerIntelligence playerIntelligence, float targetX)
        {
            var intelligence = (SoccerPlayerIntelligence)playerIntelligence;
            
            //Limit to borders
            if (targetX < FieldBorders.Min)
            {
                targetX = FieldBorders.Min;
            }

            if (targetX > FieldBorders.Max)
            {
                targetX = FieldBorders.Max;
            }

            //************ DECIDE IF MOVE LEFT OR RIGHT
            float deltaX = targetX - playerIntelligence.PlayerState.Position.x;
            // The dead zone is StrideMaxVelocity times QuickSpeedPrecissionModifier. With 8 and
            // 0.15 the player stops within 1.2 units of the target instead of flipping direction
            // around it.
            if (deltaX <= -intelligence.PlayerStats.StrideMaxVelocity * QuickSpeedPrecissionModifier)
            {
                playerIntelligence.PlayerControls.MoveLeft = true;
                playerIntelligence.PlayerControls.MoveRight = false;
            }
            else if (deltaX >= intelligence.PlayerStats.StrideMaxVelocity * QuickSpeedPrecissionModifier)
            {
                playerIntelligence.PlayerControls.MoveRight = true;
                playerIntelligence.PlayerControls.MoveLeft = false;
            }
            else
            {
                playerIntelligence.PlayerControls.MoveRight = false;
                playerIntelligence.PlayerControls.MoveLeft = false;
            }
        }

    #region ABILITY ACTION
        /// <summary>
        /// Clears the Ability input first, so every early return leaves it off. It sets the input
        /// only when controls are enabled, the charger is ready with an ability and that ability's
        /// own checks pass.
        /// </summary>
        private void UpdateAbilityAction(IPlayerIntelligence playerIntelligence)
        {
            var intelligence = (SoccerPlayerIntelligence)playerIntelligence;
            var matchManager = intelligence.MatchManager;

            AbilityCharger aiAbility = matchManager.PowerUpManager.GetAbilityCharger(intelligence.PlayerIndex);
            intelligence.Controls.Ability = false;

            if (!playerIntelligence.PlayerState.ControlsEnabled || !aiAbility.Ready || aiAbility.Ability == null) return;

            var abilityType = aiAbility.Ability.Type;
            Vector3 ball = matchManager.BallController.Position;
            Vector3 position = intelligence.PlayerState.Position;
            var opponentCharacter = intelligence.OpponentController;

            switch (abilityType)
            {
                case AbilityType.None:
                    break;
                case AbilityType.Boot:
                    // Boot is held back while the ball is within ScorpionMagnetSafeDistance of the
                    // player.
                    if(Vector3.Distance(ball, position) < ScorpionMagnetSafeDistance) return;
                    break;
                case AbilityType.Farts:
                    // This is the ball's distance to the nearer end of the field. On a 20-wide
                    // field with the ball at x = 8, min(10 - 8, 10 + 8) = 2.
                    float halfFieldWidth = matchManager.FieldWidth/2;
                    float ballDistanceToNearerEnd = Mathf.Min(halfFieldWidth - ball.x, halfFieldWidth + ball.x);

                    // Farts needs the ball at least BrankaSafeDistance from either end and the
                    // opponent within FartsSafeDistance. The opponent's controls must also be
                    // enabled and not limited to kicking.
                    if(ballDistanceToNearerEnd < BrankaSafeDistance || Vector3.Distance(position, opponentCharacter.LocalPosition) > FartsSafeDistance || !opponentCharacter.ControlsEnabled || opponentCharacter.OnlyKickEnabled)return;
                    break;
                case AbilityType.Boxer:
                    // Boxer fires only while the opponent has full control, not kick-only.
                    if(!opponentCharacter.ControlsEnabled || opponentCharacter.OnlyKickEnabled) return;
                    break;
                case AbilityType.ScorpionMagnet:
                    // ScorpionMagnet is skipped if this player touched the ball last or the ball
                    // is within ScorpionMagnetSafeDistance. It is also skipped if the ball is
                    // within BrankaSafeDistance of x = half the field width; only that end is
                    // measured.
                    if (matchManager.PowerUpManager.LastTouchPlayer == intelligence.PlayerController || Vector3.Distance(ball, position) < ScorpionMagnetSafeDistance || Math.Abs(ball.x - matchManager.FieldWidth/2) < BrankaSafeDistance)return;
                    break;
                default:
                    // An ability type without a case throws here, so every new AbilityType needs
                    // its own branch.
                    throw new ArgumentOutOfRangeException();
            }

            // Reached only when the chosen ability's checks passed; the input stays set until the
            // next advanced step clears it.
            intelligence.Controls.Ability = true;
        }
        #endregion

        #endregion
    }
}
