using System;
using Assets.Scripts.Match;
using Assets.Scripts.Objects.Player;
using DorlaVia.DataStructures.MinMax;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
    public class BaseSoccerStrategy : AStrategy
    {
        [SerializeField] private int _updateFrameInterval;

        private float _currentIdlePosX;
        private float _nextIdlePosRefreshTime;

        [MinMax(0.2f, 60f)]
        public MinMaxPair RandomizeIdlePosFrequency = new MinMaxPair(.5f, 3f);

        /// <summary>
        /// Each strategy instance has its own generator with a time-based seed.
        /// </summary>
        protected System.Random _localRandom = new System.Random();

        public override void OnEnableStrategy(IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData)
        {
            base.OnEnableStrategy(playerIntelligence, brain, additionalData);

            // Sets an idle target before the first update reads it.
            ResetIdlePos(playerIntelligence, brain);
        }

        public override int UpdateFrameInterval
        {
            get { return _updateFrameInterval; }
        }

        public override int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain, object[] additionalData)
        {
            return 0;
        }

        public override AIDecision UpdateAI(IPlayerIntelligence playerIntelligence, ABrain brain)
        {
            var soccerBrain = (BaseSoccerBrain) brain;
            var soccerIntelligence = (SoccerPlayerIntelligence) playerIntelligence;

            // A default decision is returned while controls are off, and the idle timer is not
            // advanced.
            if (!playerIntelligence.PlayerState.ControlsEnabled)
                return new AIDecision();

            // Real time keeps running when the time scale is changed or set to zero.
            if (_nextIdlePosRefreshTime < Time.realtimeSinceStartup)
            {
                ResetIdlePos(playerIntelligence, brain);
            }

            // Move runs first so it can replace the idle target. Jump and kick then only set their
            // own flags, leaving TargetX as move decided.
            var result = new AIDecision(false, false, false, _currentIdlePosX);
            result = DoBasicMoveDecision(soccerIntelligence, soccerBrain, result);
            result = DoBasicJumpDecision(soccerIntelligence, soccerBrain, result);
            result = DoBasicKickDecision(soccerIntelligence, soccerBrain, result);
            return result;
        }

        protected virtual AIDecision DoBasicMoveDecision(SoccerPlayerIntelligence intelligence,
            BaseSoccerBrain soccerBrain, AIDecision decision)
        {
            var targetX = decision.TargetX;
            var playerPosition = intelligence.PlayerController.LocalPosition;
            var ballController = intelligence.MatchManager.BallController;
            var ballPosition = ballController.LocalPosition;
            var xOffset = Mathf.Abs(ballPosition.x - playerPosition.x);
            // Only when the ball is nearer than the offset does the player step to the ball's
            // own-net side. Example: left side, ball x 2, offset 1.5 gives target 0.5. Otherwise
            // it keeps the idle spot.
            if (xOffset < Setup.OffsetFromTheBall)
            {
                if (intelligence.FieldSide == FieldSide.Left)
                    targetX = ballPosition.x - Setup.OffsetFromTheBall;
                else
                    targetX = ballPosition.x + Setup.OffsetFromTheBall;
            }

            decision.TargetX = targetX;
            return decision;
        }

        protected virtual AIDecision DoBasicKickDecision(SoccerPlayerIntelligence intelligence,
            BaseSoccerBrain soccerBrain, AIDecision decision)
        {
            var playerController = intelligence.PlayerController;
            // The chance is rolled once per AI update. NextDouble is in [0,1), so a scaled
            // probability of 1 or more always kicks when in range.
            if (playerController.InKickRange &&
                _localRandom.NextDouble() <
                Setup.KickProbability * intelligence.PlayerStats.KickChanceModifier)
            {
                // If the player's opponent is rising, kick low. Otherwise kick high.
                if (intelligence.OpponentController.JumpState == JumpPhase.Rising)
                {
                    decision.LowKick = true;
                    decision.HighKick = false;
                    return decision;
                }

                decision.HighKick = true;
                decision.LowKick = false;
                return decision;
            }

            decision.HighKick = false;
            decision.LowKick = false;
            return decision;
        }

        protected virtual AIDecision DoBasicJumpDecision(SoccerPlayerIntelligence intelligence,
            BaseSoccerBrain soccerBrain, AIDecision decision)
        {
            var playerPosition = intelligence.PlayerController.LocalPosition;
            var ballController = intelligence.MatchManager.BallController;
            var ballPosition = ballController.LocalPosition;
            var ballVelocity = ballController.Velocity;
            var alreadyJumping =
                intelligence.PlayerController.JumpState == JumpPhase.Rising;
            var xOffset = Mathf.Abs(ballPosition.x - playerPosition.x);
            if (xOffset < Setup.JumpAtBallDistance)
            {
                var fieldY = intelligence.FieldY;
                // The height band is relative to the field's y, and both ends are inclusive.
                if (ballPosition.y <= Setup.JumpAtBallHeight.Max + fieldY &&
                    ballPosition.y >= Setup.JumpAtBallHeight.Min + fieldY)
                {
                    // A rising ball counts as jumpable wherever it is along x.
                    var ballInPlayerSide = ballVelocity.y > 0;
                    if (!ballInPlayerSide)
                    {
                        switch (intelligence.FieldSide)
                        {
                            case FieldSide.Left:
                                ballInPlayerSide = ballPosition.x < playerPosition.x + Setup.JumpAtBallDistance;
                                break;
                            case FieldSide.Right:
                                ballInPlayerSide = ballPosition.x > playerPosition.x - Setup.JumpAtBallDistance;
                                break;
                        }
                    }

                    if (ballInPlayerSide &&
                        (alreadyJumping ||
                         _localRandom.NextDouble() <
                         Setup.JumpProbability * intelligence.PlayerStats.JumpChanceModifier))
                    {
                        decision.Jump = true;
                        return decision;
                    }
                }
            }

            decision.Jump = false;
            return decision;
        }

        private void ResetIdlePos(IPlayerIntelligence playerIntelligence, ABrain brain)
        {
            var soccerBrain = (BaseSoccerBrain) brain;
            if (playerIntelligence.FieldSide == FieldSide.Left)
                _currentIdlePosX = soccerBrain.FieldBorders.Min +
                                   Setup.IdleDistFromNet.RandomValue * soccerBrain.FieldDeltaX;
            else
                _currentIdlePosX = soccerBrain.FieldBorders.Max -
                                   Setup.IdleDistFromNet.RandomValue * soccerBrain.FieldDeltaX;
            // With the defaults the next refresh comes 0.5 to 3 real seconds later. The inspector
            // range is limited to 0.2 to 60.
            _nextIdlePosRefreshTime = Time.realtimeSinceStartup + RandomizeIdlePosFrequency.RandomValue;
        }
    }
}
