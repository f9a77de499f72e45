/*
 * Freezes the opponent in place horizontally for the length of the effect. It does this by adding
 * an X-position lock to the rigidbody constraints that were cached at initialization, disabling
 * controls and animation. Removal puts back exactly those cached constraints.
 */
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerFreeze : APowerOnOpponent
    {
        Rigidbody2D _rigidBody;
        RigidbodyConstraints2D _origConstraints;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();

            _rigidBody = Opponent.GetComponent<Rigidbody2D>();
            _origConstraints = _rigidBody.constraints;
        }

        protected override void ApplyPowerEffect()
        {
            Opponent.ControlsEnabled = false;
            _rigidBody.velocity = _rigidBody.velocity.WithX(0);
            // The lock is combined with the original constraints, so flags that were already set
            // stay in force.
            _rigidBody.constraints = RigidbodyConstraints2D.FreezePositionX | _origConstraints;

            if (Opponent.PlayerAnimationController != null)
            {
                Opponent.PlayerAnimationController.IsAnimating = false;
                Opponent.PlayerAnimationController.IsHeadTracking = false;
            }
        }

        protected override void RemovePowerEffect()
        {
            _rigidBody.constraints = _origConstraints;

            // Controls are restored only while the match is in the Playing state.
            if (MatchManager.CurrentState == MatchManager.MatchState.Playing)
            {
                Opponent.ControlsEnabled = true;
            }

            if (Opponent.PlayerAnimationController != null)
            {
                Opponent.PlayerAnimationController.IsAnimating = true;
                Opponent.PlayerAnimationController.IsHeadTracking = true;
            }
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectIce);
        }

        public override bool IsAdvantageousNow()
        {
            if (IsOpponentWeakened()) return false;

            // When the opponent is already weakened, this returns false. Otherwise it returns true
            // when the ball is high and heading to the opponent, or when the owner already has a
            // power acting on the opponent.
            return IsBallFlyingHigh() && IsBallApproachingOpponent() || Owner.ActivePower is APowerOnOpponent;
        }
    }
}
