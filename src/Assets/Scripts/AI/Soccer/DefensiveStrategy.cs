/*
 * Scores how urgently a computer player should fall back and defend, and returns one of two
 * inspector-set priorities. Initialize runs first and fixes a horizontal reaction band for the
 * player's field side. UpdatePriority then reads the player, the ball and the optional trajectory
 * prediction on each update. It returns the high value when the ball is past the player, or when
 * the ball is heading back in a way that the band or the trajectory flags.
 */
using System;
using Assets.Scripts.Objects;

namespace Assets.Scripts.AI.Soccer {
    [UnityEngine.CreateAssetMenu(fileName = "DefensiveStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Defensive")]
    public class DefensiveStrategy : BaseSoccerStrategy {
        public int BaseHighPriority;
        public int BaseLowPriority;
        /// <summary>
        /// Reaction band on the x axis. It is computed once in Initialize from the field side, and
        /// UpdatePriority only reads it.
        /// </summary>
        private float _minReactX;
        private float _maxReactX;
        private float _deltaReactX;

        [UnityEngine.Range(0, 1)]
        public float ReactionReachOnOpponentSide = 0.7f;

        [DorlaVia.EditorUtils.EditorAtributes.HelpBox("Normalized distance from middle of the field to opponent's net.\nHow far on opponent side will the algorithm check for conditions to switch to this strategy\n - 0 means that the check will run when the ball is on player's side only\n - 1 means that the check will always run because the whole playing field will be considered")]
        public float ImmediateDefendSwitchDistance = 0.7f;

        [DorlaVia.EditorUtils.EditorAtributes.HelpBox("Normalized distance from player's net. When the ball is closer the strategy gets high priority.")]
        public float LobOffset = 1.3f;

        [DorlaVia.EditorUtils.EditorAtributes.HelpBox("LobOffset defines offset from player in y axis and is used in decision making with bal trajectory data. When the highest point of ball trajectory is higher than player y position plus LobOffset, then the player reacts defensively")]
        public float ImmediateDefendOffsetFromNet = 0.2f;

        /// <summary>
        /// Builds the band from the brain's field borders and a fraction of half the field width.
        /// For the left side with FieldBorders.Min of -8, FieldWidth 16 and
        /// ReactionReachOnOpponentSide 0.7, min is -8, max is 16 * 0.5 * 0.7 = 5.6 and delta is
        /// 13.6. The brain must be a BaseSoccerBrain or the cast throws.
        /// </summary>
        public override void Initialize(IPlayerIntelligence playerIntelligence, ABrain brain,
            object[] additionalData) {
            base.Initialize(playerIntelligence, brain, additionalData);

            var baseSoccerBrain = (BaseSoccerBrain) brain;
            switch (playerIntelligence.FieldSide) {
                case FieldSide.Left:
                    _minReactX = baseSoccerBrain.FieldBorders.Min;
                    _maxReactX = playerIntelligence.FieldWidth * 0.5f * ReactionReachOnOpponentSide;
                    _deltaReactX = _maxReactX - _minReactX;
                    break;
                case FieldSide.Right:
                    _maxReactX = baseSoccerBrain.FieldBorders.Max;
                    _minReactX = -playerIntelligence.FieldWidth * 0.5f * ReactionReachOnOpponentSide;
                    _deltaReactX = _maxReactX - _minReactX;
                    break;
            }
        }

        public override int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain,
            object[] additionalData) {
            var intelligence = (SoccerPlayerIntelligence) playerIntelligence;
            var matchManager = intelligence.MatchManager;
            var playerPosition = intelligence.PlayerController.LocalPosition;
            var ballPosition = matchManager.BallController.LocalPosition;
            var ballVelocity = matchManager.BallController.Velocity;

            // The two sides mirror each other. A left player returns high at once when the ball
            // has a lower x than the player, and otherwise looks further only while the ball moves
            // toward lower x. The right player does the same with higher x.
            if (playerIntelligence.FieldSide == FieldSide.Left) {
                if (ballPosition.x < playerPosition.x) {
                    return BaseHighPriority;
                }
                else if (ballVelocity.x < 0)
                    if (ballPosition.y > playerPosition.y + Setup.CharacterBaseHeight) {
                        // With the numbers above and ImmediateDefendSwitchDistance 0.7, the
                        // threshold is -8 + 13.6 * 0.7 = 1.52, so a high ball moving left anywhere
                        // below x 1.52 triggers defence.
                        if (ballPosition.x < _minReactX + _deltaReactX * ImmediateDefendSwitchDistance)
                            return BaseHighPriority;
                        // Trajectory checks are skipped when no calculator exists, so the method
                        // falls through to the low priority.
                        if (matchManager.BallTrajectoryCalculator != null &&
                            matchManager.BallTrajectoryCalculator.EndX < playerPosition.x) {
                            return BaseHighPriority;
                        }
                    }
                    else {
                        // A low ball still triggers defence when its predicted arc peaks more than
                        // LobOffset above the player.
                        if (matchManager.BallTrajectoryCalculator != null &&
                            matchManager.BallTrajectoryCalculator.TopPoint.y > playerPosition.y + LobOffset) {
                            return BaseHighPriority;
                        }
                    }
            }
            else if (ballPosition.x > playerPosition.x) {
                return BaseHighPriority;
            }
            else if (ballVelocity.x > 0)
                if (ballPosition.y > playerPosition.y + Setup.CharacterBaseHeight) {
                    if (ballPosition.x > _maxReactX - _deltaReactX * ImmediateDefendSwitchDistance)
                        return BaseHighPriority;
                    if (matchManager.BallTrajectoryCalculator != null &&
                        matchManager.BallTrajectoryCalculator.EndX > playerPosition.x) {
                        return BaseHighPriority;
                    }
                }
                else {
                    if (matchManager.BallTrajectoryCalculator != null &&
                        matchManager.BallTrajectoryCalculator.TopPoint.y > playerPosition.y + LobOffset) {
                        return BaseHighPriority;
                    }
                }

            return BaseLowPriority;
        }
    }
}
