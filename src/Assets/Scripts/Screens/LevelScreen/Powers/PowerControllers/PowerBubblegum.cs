/*
 * Slows the opponent to half speed and stops them jumping while active, then sets both back to the
 * defaults. The AI uses it unless the opponent is already weakened, in situations where the
 * opponent needs to reach or jump for the ball.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerBubblegum : APowerOnOpponent
    {
        private void Start()
        {
        }

        private void Update()
        {
        }

        protected override void ApplyPowerEffect()
        {
            Opponent.PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;
            Opponent.JumpEnabled = false;
        }

        protected override void RemovePowerEffect()
        {
            // Restores fixed defaults (1 and true) rather than the values from before the effect.
            Opponent.PlayerStatsHolder.PlayerStats.SpeedBoost = 1f;
            Opponent.JumpEnabled = true;
        }

        protected override void PlayApplySound()
            => SoundManager.PlaySFX(SoundModel.Instance.EffectBubblegum);

        public override bool IsAdvantageousNow()
        {
            if (IsOpponentWeakened()) return false;

            // && binds tighter than ||: high ball approaching the opponent, or low ball
            // approaching a closer owner, or opponent far from their goal.
            return IsBallApproachingOpponent() && IsBallFlyingHigh()
                   || IsBallApproachingOwner() && !IsBallFlyingHigh() && IsBallCloserToOwner()
                   || IsOpponentFarFromTheirGoal();
        }
    }
}
