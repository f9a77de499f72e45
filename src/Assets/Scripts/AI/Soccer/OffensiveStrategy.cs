/*
 * Scores when a computer player should attack, from two cues. One is being clearly nearer a slow
 * ball than the opponent. The other is the opponent having certain effects or abilities active.
 * The move decision then aims the player just behind the ball.
 */
using Assets.Scripts.Objects;
using Ability = Assets.Scripts.Objects.Ability;
using PowerUp = Assets.Scripts.Objects.PowerUp;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer {
    [CreateAssetMenu(fileName = "OffensiveStrategy", menuName = "DorlaVia/PlayerAI/Strategy/Offensive")]
    public class OffensiveStrategy : BaseSoccerStrategy {
        public int BaseHighPriority;
        public int BaseLowPriority;

        [Header("CloserToBall")]
        public bool OffensiveWhenCloserToBall = true;

        public float MaxVelocity = 2f;
        public float MinDistanceDelta = 1.5f;
        public int CloseToBallPriority;

        public override int UpdatePriority(IPlayerIntelligence playerIntelligence, ABrain brain,
            object[] additionalData) {
            var intelligence = (SoccerPlayerIntelligence) playerIntelligence;
            var matchManager = intelligence.MatchManager;
            var opponentController = intelligence.OpponentController;

            if (OffensiveWhenCloserToBall) {
                var opponentPosition = opponentController.LocalPosition;
                var playerPosition = intelligence.PlayerController.LocalPosition;
                var ballController = matchManager.BallController;
                var ballPosition = ballController.LocalPosition;

                // Distances use x only. With MaxVelocity 2 and MinDistanceDelta 1.5, a slow ball
                // at x 0, the player at 1 and the opponent at 3 give 3 > 2.5, so
                // CloseToBallPriority is returned. With the opponent at 2, the check falls
                // through.
                if (ballController.Velocity.magnitude < MaxVelocity) {
                    var playerDist = Mathf.Abs(playerPosition.x - ballPosition.x);
                    var opponentDist = Mathf.Abs(opponentPosition.x - ballPosition.x);

                    if (opponentDist > playerDist + MinDistanceDelta) {
                        return CloseToBallPriority;
                    }
                }
            }

            // High priority needs an active effect of type Freeze or KickOff, or an active ability
            // whose effect prefabs include FlyAway or Stun. Any other active effect or ability, or
            // none at all, yields the low value.
            if (opponentController.ActiveEffect != null || opponentController.ActiveAbility != null) {
                if (opponentController.ActiveEffect != null &&
                    (opponentController.ActiveEffect.Type == PowerUp.EffectType.Freeze || opponentController.ActiveEffect.Type == PowerUp.EffectType.KickOff) ||
                    opponentController.ActiveAbility != null && opponentController.ActiveAbility.EffectsPrefabs != null &&
                    opponentController.ActiveAbility.EffectsPrefabs.FindIndex(x =>
                        x.effect == Ability.AbilityEffectsTypes.FlyAway ||
                        x.effect == Ability.AbilityEffectsTypes.Stun) > -1
                ) {
                    return BaseHighPriority;
                }

                return BaseLowPriority;
            }

            return BaseLowPriority;
        }

        protected override AIDecision DoBasicMoveDecision(SoccerPlayerIntelligence intelligence,
            BaseSoccerBrain soccerBrain, AIDecision decision) {
            float activeTargetX;
            var ballController = intelligence.MatchManager.BallController;
            var ballPosition = ballController.LocalPosition;
            // Same target as the feint: Setup.OffsetFromTheBall on the lower-x side of the ball
            // for the left player, and on the higher-x side for the right.
            if (intelligence.FieldSide == FieldSide.Left) {
                activeTargetX = ballPosition.x - Setup.OffsetFromTheBall;
            }
            else {
                activeTargetX = ballPosition.x + Setup.OffsetFromTheBall;
            }

            decision.TargetX = activeTargetX;

            return decision;
        }
    }
}
