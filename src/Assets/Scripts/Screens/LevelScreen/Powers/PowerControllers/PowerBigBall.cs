/*
 * Enlarges the ball while the power is active and returns it to normal scale on removal. It tweens
 * X and Y scale with an elastic ease and shows or hides a high-resolution ball overlay. On
 * activation an icon trail flies from the owner to the ball. The AI uses it when the ball is
 * coming at the owner from behind while moving horizontally.
 */
using Assets.Scripts.Data;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerBigBall : APowerController
    {
        private const float ChangeDurationX = 1f;
        private const float ChangeDurationY = 1f;
        private const float ChangeDelayY = 0.08f;

        private readonly int _tweenerId = "BallScale".GetHashCode();

        protected override void ApplyPowerEffect()
        {
            // EffectStrength is used directly as the target scale factor for both axes.
            ChangeBallSize(EffectStrength);
        }

        protected override void RemovePowerEffect()
        {
            ChangeBallSize(1f);
        }

        protected override void ApplyVisual()
        {
            base.ApplyVisual();
            IngamePowersManager.CreateFlyTrail(Owner.transform.position, MatchManager.BallController.transform,
                IconSprite);
        }

        protected override void PlayApplySound()
            => SoundManager.PlaySFX(SoundModel.Instance.EffectLargeBall);

        protected void ChangeBallSize(float size)
        {
            // Kills any still-running scale tweens first, so a removal during the grow tween
            // doesn't fight it.
            var list = DOTween.TweensById(_tweenerId, false);
            if (list != null)
                foreach (var tween in list)
                    tween.Kill();
            var ballTransform = MatchManager.BallController.transform;
            ballTransform.DOScaleX(size, ChangeDurationX).SetEase(Ease.OutElastic).SetId(_tweenerId);
            // Y follows X after 0.08 s, giving a slight wobble instead of a uniform scale.
            ballTransform.DOScaleY(size, ChangeDurationY).SetEase(Ease.OutElastic).SetDelay(ChangeDelayY)
                .SetId(_tweenerId);

            var ballController = MatchManager.BallController;
            // Sizes above 1 activate the overlay and fade it to opaque white. Any other size fades
            // it to transparent, then deactivates it.
            if (ballController.HiResBall != null)
                if (size > 1)
                {
                    ballController.HiResBall.gameObject.SetActive(true);
                    ballController.HiResBall.DOColor(Color.white, .2f);
                }
                else
                {
                    ballController.HiResBall
                        .DOColor(new Color(1f, 1f, 1f, 0), .2f)
                        .OnComplete(() => ballController.HiResBall.gameObject.SetActive(false));
                }
        }

        /// <summary>
        /// Left empty; this power registers nothing on a target.
        /// </summary>
        protected override void RegisterOnTarget()
        {
        }

        public override bool IsAdvantageousNow()
        {
            return IsBallApproachingOwner()
                   && IsBallBehindOwner()
                   && IsBallMovingHorizontally();
        }
    }
}
