/*
 * Sets the owner's jump boost to EffectStrength and resets it to 1 on removal.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerJump : APowerOnOwner
    {
        protected override void ApplyPowerEffect()
        {
            Owner.PlayerStatsHolder.PlayerStats.JumpBoost = EffectStrength;
        }

        protected override void RemovePowerEffect()
        {
            Owner.PlayerStatsHolder.PlayerStats.JumpBoost = 1f;
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectJump);
        }

        public override bool IsAdvantageousNow()
        {
            // The power never applies when the owner cannot jump. Otherwise it suits a high,
            // horizontal ball coming at a grounded owner, an enlarged own goal, or an opponent
            // using Strength or Fireball.
            if (!Owner.JumpEnabled) return false;

            return (IsBallApproachingOwner() && IsBallFlyingHigh() && IsBallMovingHorizontally() &&
                    Owner.JumpState == JumpState.NotInAir)
                   || OwnerGoal.HeightMultiplier > 1.1f || Opponent.ActivePower is PowerStrength
                   || Opponent.ActivePower is PowerFireball;
        }
    }
}
