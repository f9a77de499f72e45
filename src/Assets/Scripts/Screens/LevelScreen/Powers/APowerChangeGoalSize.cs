/*
 * Base for powers that resize a goal by tweening its HeightMultiplier toward a target over one
 * second with an elastic ease. Only one resize tween runs per goal at a time.
 */
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards;
using DG.Tweening;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public abstract class APowerChangeGoalSize : APowerController
    {
        private const float ChangeDuration = 1.0f;
        private readonly int _tweenerIdBase = "GoalScale".GetHashCode();

        protected void ChangeGoalSize(BrankaController goal, float size)
        {
            // Each goal gets its own tween ID, so resizing one goal leaves tweens on the other
            // goal untouched.
            int tweenerId = _tweenerIdBase + goal.GetHashCode();
            // Kill(false) stops a running resize without jumping it to its end, so the new tween
            // starts from the current height.
            var autoDeactivationTweens = DOTween.TweensById(tweenerId, true);
            if (autoDeactivationTweens != null)
            {
                foreach (Tween tween in autoDeactivationTweens)
                {
                    tween.Kill(false);
                }
            }
            DOTween.To(() => goal.HeightMultiplier, (value) => goal.HeightMultiplier = value, size, ChangeDuration)
                .SetEase(Ease.OutElastic)
                .SetId(tweenerId);
        }

        protected override void RegisterOnTarget()
        {
            //nothing, visuals is applied directly to goal
        }
    }
}
