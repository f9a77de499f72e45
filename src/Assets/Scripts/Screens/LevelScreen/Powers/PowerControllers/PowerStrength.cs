/*
 * Boosts the owner's kick in two ways at once. It sets KickBoost to LowKickMultiplier and
 * multiplies the kick calculator's multiplier by EffectStrength.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerStrength : APowerOnOwner
    {
        public float LowKickMultiplier = 1.5f;

        protected override void ApplyPowerEffect()
        {
            if (EffectStrength > 0)
            {
                Owner.PlayerStatsHolder.PlayerStats.KickBoost = LowKickMultiplier;
                // The multiplier is scaled instead of assigned, and removal divides it back. With
                // a multiplier of 1 and strength 2, it becomes 2 and then returns to 1.
                Owner.KickCalculator.KickMultiplier *= EffectStrength;
            }
        }

        protected override void RemovePowerEffect()
        {
            // The positive-strength guard matches the one in apply and prevents a division by
            // zero.
            if (EffectStrength > 0)
            {
                Owner.PlayerStatsHolder.PlayerStats.KickBoost = 1f;
                Owner.KickCalculator.KickMultiplier /= EffectStrength;
            }
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectStrength);
        }

        public override bool IsAdvantageousNow()
        {
            if (!Owner.KickEnabled) return false;

            return IsBallApproachingOwner() && !IsBallBehindOwner() && IsBallCloserToOwner();
        }
    }
}
