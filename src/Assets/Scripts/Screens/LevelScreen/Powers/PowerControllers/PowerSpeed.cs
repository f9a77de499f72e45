/*
 * Sets the owner's speed boost to EffectStrength and resets it to 1 on removal.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerSpeed : APowerOnOwner
    {
        protected override void ApplyPowerEffect()
        {
            Owner.PlayerStatsHolder.PlayerStats.SpeedBoost = EffectStrength;
        }

        protected override void RemovePowerEffect()
        {
            Owner.PlayerStatsHolder.PlayerStats.SpeedBoost = 1;
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectSpeed);
        }


        public override bool IsAdvantageousNow()
        {
            // Also chosen to counter an active slow power on the owner.
            return IsBallBehindOwner() || IsOpponentFarFromTheirGoal() || Owner.ActivePower is PowerSlow;
        }
    }
}
