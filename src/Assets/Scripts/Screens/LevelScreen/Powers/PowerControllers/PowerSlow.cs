/*
 * Sets the opponent's speed boost to EffectStrength and halves their jump. Removal resets both
 * boosts to 1, and it is chosen when the opponent is far from their own goal.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerSlow : APowerOnOpponent
    {
        protected override void ApplyPowerEffect()
        {
            Opponent.PlayerStatsHolder.PlayerStats.SpeedBoost = EffectStrength;
            Opponent.PlayerStatsHolder.PlayerStats.JumpBoost = 0.5f;
        }

        protected override void RemovePowerEffect()
        {
            Opponent.PlayerStatsHolder.PlayerStats.SpeedBoost = 1;
            Opponent.PlayerStatsHolder.PlayerStats.JumpBoost = 1f;
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectSlime);
        }

        public override bool IsAdvantageousNow()
        {
            return IsOpponentFarFromTheirGoal();
        }
    }
}
