/*
 * Drives a soccer opponent: it picks among strategy assets by priority, turns the active
 * strategy's AIDecision into control inputs and scales its own stats to the score. Initialize
 * swaps each strategy for a clone, builds custom stats from the original base stats, takes a
 * handicap from the level settings, applies an optional AIPreset and fills up to three power
 * slots. Each Think counts down to a periodic pass that recomputes dynamic stats and may use a
 * power. It then refreshes priorities, runs the active strategy and steers toward that strategy's
 * target X.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen.Powers;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.DataStructures.MinMax;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
    [CreateAssetMenu(fileName = "AIBrainPSC", menuName = "DorlaVia/PlayerAI/AI Brain PSC")]
    public class AIBrainPSC : BaseSoccerBrain
    {
        #region Setup Variables
        [Header("Strategies")]
        public bool EnableStrategySwitching = true;
        public AStrategy[] Strategies;
        public AStrategy ActiveStrategy;

        /// <summary>
        /// Last priority reported by each strategy, indexed like Strategies;
        /// CheckAndRunBestStrategy reads only this cache.
        /// </summary>
        [NonSerialized] private int[] _priorityArray;
        /// <summary>
        /// Starts at 0, so the first Think runs the advanced pass at once. After that the pass runs
        /// once every AdvancedLogicTicks + 1 calls, which is every 21 calls with the default of 20.
        /// </summary>
        [NonSerialized] private int _advancedUpdateCounter;

        [Header("Main Settings")]
        public bool UseDynamicStats = true;
        public bool AllowAbilityUse = true;
        /// <summary>
        /// Dead zone for GotoX as a fraction of StrideMaxVelocity: with 0.15 and a max of 6, the
        /// player stops steering within 0.9 units of the target.
        /// </summary>
        public float QuickSpeedPrecissionModifier = 0.15f;

        [Header("Dynamic Stats")]
        [MinMax(0f, 5f)]
        public MinMaxPair ProbabilityModifierLimits = new MinMaxPair(0.5f, 2f);

        [Header("Advanced logic")]
        public int AdvancedLogicTicks = 20;

        [Header("Handicap from scale")]
        public float explicitJumpHandicap = 1;
        public float explicitKickHandicap = 1;

        [Header("Powers")]
        [Range(0f, 1f)] public float BaseChanceToUsePower = 0.02f;
        [Range(0f, 1f)] public float ChanceToUsePowerPerGoal = 0.04f;

        #endregion
        [SerializeField]
        private PlayerStats _customPlayerStats =null;
        /// <summary>
        /// Powers held for later use; filled in Initialize and refilled one at a time after a power
        /// is applied.
        /// </summary>
        private List<APowerController> _powerSlots = null;

        private Data.AppData.AdaptiveDifficultySettings AdaptiveDifficulty
        {
            // The weights and offsets for the score-based stat scaling come from the loaded
            // application data.
            get => GlobalData.ApplicationDataLoaded.AdaptiveDifficulty;
        }

        private AIPreset _aiPreset = AIPreset.Default();

        public float ProbabilityModifierPerGoal
        {
            get => AdaptiveDifficulty.ProbabilityModifierPerGoal;
        }

        public AIPreset AIPreset
        {
            get => _aiPreset;
        }
        public override PlayerStats CustomPlayerStats
        {
            // Returns null while dynamic stats are off, although Initialize still builds the
            // field.
            get => UseDynamicStats ? _customPlayerStats : null;
            protected set => _customPlayerStats = value;
        }

        public override void Initialize(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            SoccerPlayerIntelligence soccerPlayerIntelligence = (SoccerPlayerIntelligence)playerIntelligence;
            MatchManager matchManager = soccerPlayerIntelligence.MatchManager;

            for (int i = 0; i<Strategies.Length; i++)
            {
				AStrategy strategyClone;
				// The clone replaces the array entry, so UpdateCounter and any state a strategy
				// keeps live on this brain's copies rather than on the shared assets.
				Strategies[i] = strategyClone = Instantiate(Strategies[i]);
                strategyClone.Initialize(playerIntelligence, this, additionalData);
            }

            PlayerBaseStats baseStats = soccerPlayerIntelligence.OriginalPlayerStats.BaseStats;
            // Starts from the card's current stats, then sets base strength, jump and speed to
            // those of the original player stats.
            _customPlayerStats = PlayerStats.GetWithCurrentBaseStats(soccerPlayerIntelligence.CardID);
            _customPlayerStats.BaseStats.SetBaseStats(baseStats.BaseStrength, baseStats.BaseJump, baseStats.BaseSpeed);

            // Runs before the handicaps below are read, so this first pass uses the serialized
            // handicap values; the first Think recomputes with the new ones.
            UpdateDynamicStats(playerIntelligence);

            //Set global handicap from scale
            if (matchManager.Settings is CampaignLevelSettings)
            {
                CampaignLevelSettings settings = (CampaignLevelSettings)matchManager.Settings;

                explicitJumpHandicap = settings.OpponentScale;
                explicitKickHandicap = settings.OpponentScale;
            }
            else if (matchManager.Settings is MultiplayerLevelSettings)
            {
                MultiplayerLevelSettings settings = (MultiplayerLevelSettings)matchManager.Settings;
                explicitJumpHandicap = settings.OpponentNerfMult;
                explicitKickHandicap = settings.OpponentNerfMult;
            }

            // Only the first extra argument is checked; an AIPreset there replaces the default and
            // recomputes the stats.
            if (additionalData != null && additionalData.Length > 0)
            {
                if (additionalData[0] is AIPreset)
                {
                    SetAIPreset((AIPreset)additionalData[0], playerIntelligence);
                }
            }

            UpdateDistances(playerIntelligence);

            IngamePowersManager powersManager = matchManager.PowersManager;
            // Created even without a powers manager, so it is never null afterwards. With a
            // manager, up to three perks are requested, or fewer when none is available.
            _powerSlots = new List<APowerController>();
            if (powersManager != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    TryFillPowerSlot(powersManager);
                }
            }
        }

        public override void UpdateState(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            base.UpdateState(playerIntelligence, additionalData);
            // A state update re-polls every strategy, whatever its counter says.
            UpdateStrategies(playerIntelligence, true);
        }

        public void UpdateStrategies(IPlayerIntelligence playerIntelligence, bool forceUpdateAll = false,  params object[] additionalData)
        {
            bool updated = false;

            // A new or resized cache counts as a change, so a strategy is still chosen when every
            // priority stays at the array's initial 0.
            if (_priorityArray == null || _priorityArray.Length != Strategies.Length)
            {
                _priorityArray = new int[Strategies.Length];
                updated = true;
            }

            for (int i = 0; i < Strategies.Length; i++)
            {
                AStrategy strategy = Strategies[i];

                // A strategy is polled when its counter has run out or on a forced update;
                // otherwise its cached priority stands. With UpdateFrameInterval 3, a strategy is
                // polled once and then skipped on the next three calls.
                if (strategy.UpdateCounter <= 0 || forceUpdateAll)
                {
                    int priority = strategy.UpdatePriority(playerIntelligence, this, additionalData);

                    if (_priorityArray[i] != priority)
                    {
                        _priorityArray[i] = priority;
                        updated = true;
                    }

                    strategy.UpdateCounter = strategy.UpdateFrameInterval;
                }
                else
                {
                    strategy.UpdateCounter--;
                }
            }

            // The best strategy is reconsidered only when some priority changed.
            if (updated)
            {
                CheckAndRunBestStrategy(playerIntelligence, additionalData);
            }
        }

        private void CheckAndRunBestStrategy(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            // The strict comparison keeps the earliest strategy on ties. At least one priority
            // must be 0 or more; otherwise priorityIndex stays -1 and the lookup below throws.
            int priorityMax = -1;
            int priorityIndex = -1;

            for (int i = 0; i< _priorityArray.Length; i++)
            {
                int priority = _priorityArray[i];
                if (priorityMax < priority)
                {
                    priorityMax = priority;
                    priorityIndex = i;
                }
            }

            AStrategy bestStrategy = Strategies[priorityIndex];

            // The outgoing strategy is disabled before the new one is assigned and enabled; when
            // ActiveStrategy is still null, only the enable runs.
            if (bestStrategy != ActiveStrategy)
            {
                if (ActiveStrategy != null)
                {
                    ActiveStrategy.OnDisableStrategy(playerIntelligence, this, additionalData);
                }

                ActiveStrategy = bestStrategy;

                ActiveStrategy.OnEnableStrategy(playerIntelligence, this, additionalData);
            }
        }

        public override void Think(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            SoccerPlayerIntelligence soccerBrain = (SoccerPlayerIntelligence)playerIntelligence;

            _advancedUpdateCounter--;
            if (_advancedUpdateCounter<0)
            {
                _advancedUpdateCounter = AdvancedLogicTicks;

                UpdateDynamicStats(playerIntelligence);

                // Powers are considered only once the total matches won exceeds
                // SuperpowerOpponentFromMatches from the application data.
                if (AllowAbilityUse && GlobalData.StatsData.MatchesWonTotal > GlobalData.ApplicationDataLoaded.SuperpowerOpponentFromMatches)
                {
                    UpdateAbilityAction(playerIntelligence);
                }
            }

            //Strategies
            if (EnableStrategySwitching)
            {
                // With switching off, priorities are refreshed only by UpdateState, so
                // ActiveStrategy stays whatever that call or the asset set.
                UpdateStrategies(playerIntelligence, false, additionalData);
            }

            // ActiveStrategy must be set by this point, or this call throws.
            AIDecision decision = ActiveStrategy.UpdateAI(playerIntelligence, this);

            soccerBrain.Controls.KickHigh = decision.HighKick;
            soccerBrain.Controls.KickLow = decision.LowKick;
            soccerBrain.Controls.Jump = decision.Jump;

            GotoX(playerIntelligence, decision.TargetX);
        }

        public override void DrawGizmos(IPlayerIntelligence playerIntelligence, params object[] additionalData)
        {
            base.DrawGizmos(playerIntelligence, additionalData);
        }

        private void SetAIPreset(AIPreset preset, IPlayerIntelligence playerIntelligence)
        {
            _aiPreset = preset;
            UpdateDynamicStats(playerIntelligence);
        }

        private void UpdateDynamicStats(IPlayerIntelligence playerIntelligence)
        {
            if (UseDynamicStats)
            {
                var soccerPlayerIntelligence = (SoccerPlayerIntelligence)playerIntelligence;
                var matchManager = soccerPlayerIntelligence.MatchManager;

                // Without a match manager the modifier stays 0, which gives a raw power mod of 1
                // and a chance mod of Limit(1).
                float modifier = 0f;

                if (matchManager != null)
                {
                    int diff = GetCurrentScoreDifference(matchManager, soccerPlayerIntelligence);

                    float prevMatchDiff = GetLastMatchScoreDifference(matchManager, soccerPlayerIntelligence);
                    float winningStreak = GetWinningStreak(matchManager, soccerPlayerIntelligence);

                    // Leading and a positive last-match difference raise the modifier, while a
                    // winning streak above WinningStreakOffset lowers it.
                    modifier = diff + AdaptiveDifficulty.LastMatchScoreWeight * prevMatchDiff - AdaptiveDifficulty.WinningStreakWeight * (Mathf.Max(0, winningStreak - AdaptiveDifficulty.WinningStreakOffset));
                }

                // Example: leading 2–0 with no history and StatModifierPerGoal 0.1 gives 1 − 2 ×
                // 0.1 = 0.8 before the preset's clamp, so a leading AI gets weaker. Speed takes
                // the mod alone; kick and jump also take the handicaps.
                float powerMod = 1f - modifier * AdaptiveDifficulty.StatModifierPerGoal;
                powerMod = Mathf.Clamp(powerMod, AIPreset.MinDynamicMod, AIPreset.MaxDynamicMod);
                _customPlayerStats.KickMod = powerMod * explicitKickHandicap;
                _customPlayerStats.JumpMod = powerMod * explicitJumpHandicap;
                _customPlayerStats.SpeedMod = powerMod;

                // Jump and kick chances share one modifier, scaled by ProbabilityModifierPerGoal
                // and passed through the configured limits.
                float chanceMod = ProbabilityModifierLimits.Limit(1f - ProbabilityModifierPerGoal * modifier);
                _customPlayerStats.JumpChanceModifier = chanceMod;
                _customPlayerStats.KickChanceModifier = chanceMod;

                CurrentDynamicMod = powerMod;
            }
        }

        //Dynamic Stats
        public static int GetCurrentScoreDifference(MatchManager matchManager, SoccerPlayerIntelligence intelligence)
        {
            // Positive when the intelligence's own controller is ahead.
            int playerScore = matchManager.GetPlayerScore(intelligence.PlayerController);
            int opponentScore = matchManager.GetPlayerScore(intelligence.OpponentController);

            return playerScore - opponentScore;
        }

        public static float GetLastMatchScoreDifference(MatchManager matchManager, SoccerPlayerIntelligence intelligence)
        {
            // The stored recent difference is negated when this intelligence controls the
            // right-side player.
            int mod = intelligence.PlayerController == matchManager.PlayerRightController ? -1 : 1;
            return mod * GlobalData.CampaignGlobalData.RecentMatchesScoreDifference;
        }

        public static int GetWinningStreak(MatchManager matchManager, SoccerPlayerIntelligence intelligence)
        {
            // No streak counts while fewer multiplayer matches than the onboarding count have been
            // played. If every multiplayer match so far was won, the onboarding matches are taken
            // off the streak, floored at 0. For example, onboarding 3, all 5 matches won and
            // streak 5 gives 2.
            if (GlobalData.StatsData.MatchesPlayedMultiplayer < Playfab.OnboardingPlayfab.Instance.Settings.OnboardingMatchCount)
            {
                return 0;
            }
            else if (GlobalData.StatsData.MatchesWonMultiplayer == GlobalData.StatsData.MatchesPlayedMultiplayer)
            {
                return Mathf.Max(0, PlayfabManager.Instance.Player.WinningStreak - Playfab.OnboardingPlayfab.Instance.Settings.OnboardingMatchCount);
            }

            return PlayfabManager.Instance.Player.WinningStreak;
        }

        //Behaviour
        private void GotoX(IPlayerIntelligence playerIntelligence,float targetX)
        {
            SoccerPlayerIntelligence soccerBrain = (SoccerPlayerIntelligence)playerIntelligence;

            // The target is clamped into FieldBorders before steering.
            if (targetX < FieldBorders.Min)
            {
                targetX = FieldBorders.Min;
            }

            if (targetX > FieldBorders.Max)
            {
                targetX = FieldBorders.Max;
            }

            float dif = targetX - playerIntelligence.PlayerState.Position.x;

            // The player moves only while the gap is at least the dead zone; inside it, both move
            // inputs are released.
            if (dif <= -soccerBrain.PlayerStats.StrideMaxVelocity* QuickSpeedPrecissionModifier)
            {
                playerIntelligence.PlayerControls.MoveLeft = true;
                playerIntelligence.PlayerControls.MoveRight = false;
            }
            else if (dif >= soccerBrain.PlayerStats.StrideMaxVelocity * QuickSpeedPrecissionModifier)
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

        private void UpdateAbilityAction(IPlayerIntelligence playerIntelligence)
        {
            SoccerPlayerIntelligence soccerBrain = playerIntelligence as SoccerPlayerIntelligence;

            if (soccerBrain == null || soccerBrain.MatchManager == null || soccerBrain.MatchManager.PowersManager == null)
            {
                return;
            }

            MatchManager matchManager = soccerBrain.MatchManager;

            var powersManager = soccerBrain.MatchManager.PowersManager;

            // Mathf.Lerp clamps its t, so the time factor rises from 0 at CurrentTime 0 to 1.6
            // once CurrentTime reaches MatchLength − 10. With MatchLength 90 and CurrentTime 40 it
            // is 0.8.
            float timeRemaining = matchManager.CurrentTime / (matchManager.MatchLength - 10);
            float timeModifier = Mathf.Lerp(0f, 1.6f, timeRemaining);

            // Example with the defaults: trailing by one goal gives 0.8 × (0.02 + 0.04) = 0.048,
            // while any lead of one goal or more clamps the chance to 0.
            float chance = timeModifier * Mathf.Clamp01(BaseChanceToUsePower - GetCurrentScoreDifference(matchManager, soccerBrain) * ChanceToUsePowerPerGoal);
            if (UnityEngine.Random.Range(0f, 1f) > chance)
            {
                return;
            }

            foreach (var slot in _powerSlots)
            {
                // Applies the first power that reports being advantageous. The break right after
                // Remove is needed, because continuing a foreach over a changed List throws.
                if (slot.IsAdvantageousNow())
                {
                    slot.Apply();
                    _powerSlots.Remove(slot);
                    TryFillPowerSlot(powersManager);
                    break;
                }
            }
        }

        private void TryFillPowerSlot(IngamePowersManager powersManager)
        {
            // A null result means no perk is available, and the slot stays empty.
            APowerController powerController = powersManager.GetNextAvailableOpponentPerk();
            if (powerController != null)
            {
                _powerSlots.Add(powerController);
            }
        }
    }
}
