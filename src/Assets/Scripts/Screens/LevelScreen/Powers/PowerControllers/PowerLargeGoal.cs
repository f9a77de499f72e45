/*
 * Enlarges the opponent's goal by EffectStrength, restores it to factor 1 on removal, and sends an
 * icon trail from the owner to that goal.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerLargeGoal : APowerChangeGoalSize
    {
        protected override void ApplyPowerEffect()
        {
            ChangeGoalSize(OpponentGoal, EffectStrength);
        }

        protected override void RemovePowerEffect()
        {
            ChangeGoalSize(OpponentGoal, 1);
        }

        protected override void ApplyVisual()
        {
            base.ApplyVisual();

            IngamePowersManager.CreateFlyTrail(Owner.transform.position, OpponentGoal.transform, IconSprite);
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectShrink);
        }

        public override bool IsAdvantageousNow()
        {
            // True when the ball is coming toward the owner, is in front of them, and is nearer to
            // the owner than to the opponent.
            return IsBallApproachingOwner() && !IsBallBehindOwner() && IsBallCloserToOwner();
        }
    }
}
