/*
 * Shrinks the owner's own goal by EffectStrength and restores it to factor 1 on removal. A trail
 * flies from the owner to that goal.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerSmallGoal : APowerChangeGoalSize
    {
        protected override void ApplyPowerEffect()
        {
            ChangeGoalSize(OwnerGoal, EffectStrength);
        }

        protected override void RemovePowerEffect()
        {
            ChangeGoalSize(OwnerGoal, 1);
        }

        protected override void ApplyVisual()
        {
            base.ApplyVisual();

            IngamePowersManager.CreateFlyTrail(Owner.transform.position, OwnerGoal.transform, IconSprite);
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectGrow);
        }

        /// <summary>
        /// The empty override replaces the inherited registration, so nothing runs at this step for
        /// this power.
        /// </summary>
        protected override void RegisterOnTarget()
        {
        }

        public override bool IsAdvantageousNow()
        {
            if (!Opponent.KickEnabled) return false;

            // Never used while the opponent cannot kick. Otherwise it returns true when the owner
            // cannot jump, or when the ball is behind the owner or the own goal is enlarged, as
            // long as the ball is also coming horizontally toward the owner.
            return ((IsBallBehindOwner() || OwnerGoal.HeightMultiplier > 1.1f) &&
                    (IsBallApproachingOwner() && IsBallMovingHorizontally())
                    || !Owner.JumpEnabled);
        }
    }
}
