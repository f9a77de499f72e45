/*
 * The default soccer strategy. It always reports priority zero, so any strategy that reports more
 * takes over. While active, it builds each decision in three passes on the same value: it heads
 * for a randomly placed idle spot near its own net and steps to the own-net side of a nearby ball.
 * It then jumps at balls inside a height band and distance and kicks at random when in range. The
 * idle spot is picked again on enable and at random intervals measured in real time.
 */
using DorlaVia.DataStructures.MinMax;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
    /// <summary>
    /// Normal strategy
    /// </summary>
    public class BaseSoccerStrategy : AStrategy
    {
        /// <summary>
        /// The number of brain ticks this strategy's priority check is skipped between evaluations.
        /// </summary>
        [SerializeField]
        private int _updateFrameInterval;

        public BaseSoccerStrategy() : base()
        {
        }

        /// <summary>
        /// Current idle position to move to
        /// </summary>
        private float _currentIdlePosX;

        /// <summary>
        /// When to refresh the current idle position
        /// </summary>
        private float _nextIdlePosRefreshTime;
        
        /// <summary>
        /// How frequently should the idle position be randomized
        /// </summary>
        [MinMax(.2f, 60)] public MinMaxPair RandomizeIdlePosFrequency = new MinMaxPair(0.5f, 3f);
        
        /// <summary>
        /// A per-instance generator for the jump and kick rolls, separate from UnityEngine.Random.
        /// </summary>
        protected System.Random _localRandom = new System.Random();
        
        public override void OnEnableStrategy(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {
            base.OnEnableStrategy(playerIntelligence, brain, additionalData);
            
            // Picks a new idle spot each time the strategy becomes active and restarts its refresh
            // timer.
            ResetIdlePos(playerIntelligence, brain);
        }
        
        public override int UpdateFrameInterval => _updateFrameInterval;
        
        public override int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain, params object[] additionalData)
        {
            // BaseSoccerAIStrategy is usually the default one, it returns a lower priority to allow other strategies to run first
            return 0;
        }

        public override AIDecision UpdateAI(IPlayerIntelligence playerIntelligence, ABrain brain)
        {
            var soccerBrain = (BaseSoccerBrain)brain;
            var intelligence = (SoccerPlayerIntelligence)playerIntelligence;
            
            if (!playerIntelligence.PlayerState.ControlsEnabled)
            {
                // The default decision has no actions and TargetX zero, and the brain still passes
                // that target to GotoX.
                return new AIDecision();
            }

            // Is itime to recalculate the desired position?
            if (_nextIdlePosRefreshTime < Time.realtimeSinceStartup)
            {
                // The refresh uses real time since startup, so Time.timeScale has no effect on how
                // often it happens.
                ResetIdlePos(playerIntelligence, brain);
            }

            var decision = new AIDecision(false, false, false, _currentIdlePosX);
            // The move pass runs first and sets only TargetX; the jump and kick passes set only
            // their own flags.
            decision = DoBasicMoveDecision (intelligence, soccerBrain, decision);
            decision = DoBasicJumpDecision (intelligence, soccerBrain, decision);
            decision = DoBasicKickDecision(intelligence, soccerBrain, decision);
            return decision;
        }

        protected virtual AIDecision DoBasicMoveDecision(SoccerPlayerIntelligence intelligence, BaseSoccerBrain soccerBrain, AIDecision decision)
        {
            float targetPos = decision.TargetX;
            var objectPosition = intelligence.PlayerController.LocalPosition;

            var ballController = intelligence.MatchManager.BallController;

            Vector3 ballPosition = ballController.LocalPosition;
            float deltaX = Mathf.Abs(ballPosition.x - objectPosition.x);
            // Reacts only when the ball is within OffsetFromTheBall horizontally, and then aims
            // that far from the ball toward the player's own side. A left player with the ball at
            // x = 3 and offset 1.2 targets 1.8.
            if (deltaX < Setup.OffsetFromTheBall)
            {
                if (intelligence.FieldSide == FieldSide.Left)
                {
                    targetPos = ballPosition.x - Setup.OffsetFromTheBall;
                }
                else
                {
                    targetPos = ballPosition.x + Setup.OffsetFromTheBall;
                }
            }

            decision.TargetX = targetPos;

            return decision;
        }
        
        protected virtual AIDecision DoBasicKickDecision(SoccerPlayerIntelligence intelligence, BaseSoccerBrain soccerBrain, AIDecision decision)
        {
            var playerController = intelligence.PlayerController;
            // The chance per call is KickProbability times KickChanceModifier; for example, 0.14 ×
            // 1.4 ≈ 0.2. The roll happens only while in kick range.
            if (playerController.InKickRange && _localRandom.NextDouble() < Setup.KickProbability * intelligence.PlayerStats.KickChanceModifier)
            {
                // Kicks low while the opponent is rising in a jump and high otherwise; the two
                // flags are never set together.
                if (intelligence.OpponentController.JumpState == Objects.Player.JumpPhase.Rising)
                {
                    decision.LowKick = true;
                    decision.HighKick = false;
                    return decision;
                }
                else
                {
                    decision.HighKick = true;
                    decision.LowKick = false;
                    return decision;
                }
            }

            decision.HighKick = false;
            decision.LowKick = false;
            return decision;
        }

        protected virtual AIDecision DoBasicJumpDecision(SoccerPlayerIntelligence intelligence, BaseSoccerBrain soccerBrain, AIDecision decision)
        {
            Vector3 playerPosition = intelligence.PlayerController.LocalPosition;

            var ballController = intelligence.MatchManager.BallController;

            Vector3 ballPosition = ballController.LocalPosition;
            Vector3 ballVelocity = ballController.Velocity;

            // Ball height is measured from FieldY, so the default JumpAtBallHeight band of 1 to
            // 3.5 sits above that level.
            var ballLevel = intelligence.FieldY;
            bool alreadyJumping = intelligence.PlayerController.JumpState == Objects.Player.JumpPhase.Rising;

            float deltaX = Mathf.Abs(ballPosition.x - playerPosition.x);
            if (deltaX < Setup.JumpAtBallDistance)
            {
                if (ballPosition.y <= Setup.JumpAtBallHeight.Max + ballLevel && ballPosition.y >= Setup.JumpAtBallHeight.Min + ballLevel)
                {
                    // A rising ball qualifies directly. Otherwise the side-dependent test compares
                    // the ball's X with the player's X, shifted by JumpAtBallDistance toward the
                    // opponent.
                    bool moveForReal = ballVelocity.y > 0;
                    if (!moveForReal)
                    {
                        switch (intelligence.FieldSide)
                        {
                          case FieldSide.Left:
                              moveForReal =ballPosition.x < playerPosition.x + Setup.JumpAtBallDistance;
                              break;
                          case FieldSide.Right:
                              moveForReal =ballPosition.x > playerPosition.x - Setup.JumpAtBallDistance;
                              break;
                        }
                    }

                    if (moveForReal)
                    {
                        // Once the player is rising, the jump input is held without a new roll so
                        // the jump continues. Otherwise JumpProbability × JumpChanceModifier is
                        // rolled on each call.
                        if (alreadyJumping || _localRandom.NextDouble() < Setup.JumpProbability * intelligence.PlayerStats.JumpChanceModifier)
                        {
                            decision.Jump = true;
                            return decision;
                        }
                    }
                }
            }

            decision.Jump = false;
            return decision;
        }
        
        /// <summary>
        /// The left side counts in from the minimum border and the right side from the maximum, by
        /// a random fraction of FieldDeltaX. With right borders of -8 to 10 and a fraction of 0.2,
        /// the spot is 10 - 3.6 = 6.4. The next re-roll is set 0.5 to 3 seconds ahead by default.
        /// </summary>
        private void ResetIdlePos(IPlayerIntelligence playerIntelligence, ABrain brain)
        {
            var soccerBrain = (BaseSoccerBrain)brain;
            
            if (playerIntelligence.FieldSide == FieldSide.Left)
            {
                _currentIdlePosX = soccerBrain.FieldBorders.Min + Setup.IdleDistFromNet.RandomValue * soccerBrain.FieldDeltaX;
            }
            else
            {
                _currentIdlePosX = soccerBrain.FieldBorders.Max - Setup.IdleDistFromNet.RandomValue * soccerBrain.FieldDeltaX;
            }

            _nextIdlePosRefreshTime = Time.realtimeSinceStartup + RandomizeIdlePosFrequency.RandomValue;
        }
    }
}
