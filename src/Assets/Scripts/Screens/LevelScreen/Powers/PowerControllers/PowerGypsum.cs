/*
 * Hobbles the opponent by disabling kicks, setting the jump boost to EffectStrength and halving
 * speed, and stopping animation after resetting hand rotation. Removal sets the kick flag and both
 * boosts to their neutral values.
 */
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerGypsum : APowerOnOpponent
    {
        protected override void ApplyPowerEffect()
        {
            Opponent.KickEnabled = false;
            Opponent.PlayerStatsHolder.PlayerStats.JumpBoost = EffectStrength;
            Opponent.PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;

            if (Opponent.PlayerAnimationController != null)
            {
                if (Opponent.AvatarController != null)
                {
                    Opponent.AvatarController.ResetHandRotation();
                }
                Opponent.PlayerAnimationController.IsAnimating = false;
            }
        }

        protected override void RemovePowerEffect()
        {
            Opponent.KickEnabled = true;
            // Both boosts are set to 1 rather than to their earlier values, so any other boost
            // active at the same time is overwritten.
            Opponent.PlayerStatsHolder.PlayerStats.JumpBoost = 1f;
            Opponent.PlayerStatsHolder.PlayerStats.SpeedBoost = 1f;

            if (Opponent.PlayerAnimationController != null)
            {
                Opponent.PlayerAnimationController.IsAnimating = true;
            }
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectGypsum);
        }

        public override bool IsAdvantageousNow()
        {
            if (IsOpponentWeakened()) return false;

            // Returns false when the opponent is weakened. Otherwise any one of the three
            // conditions is enough.
            return IsBallCloserToOpponent() || IsBallApproachingOpponent() || Owner.ActivePower is APowerOnOpponent;
        }
    }
}
