/*
 * Enlarges the owner by tweening its scale to EffectStrength times the scale captured at
 * initialization. It scales the effect icon by the inverse of that factor, and tweens both back to
 * the captured scales when the effect is removed.
 */
using Assets.Scripts.Data;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerGrow : APowerOnOwner
    {
        private const float TransitionDuration = .6f;

        Vector3 _origScale;
        Vector3 _origIconScale;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();

            _origScale = Owner.transform.localScale;
            if (Owner.EffectSpriteRenderer != null)
            {
                _origIconScale = Owner.EffectSpriteRenderer.transform.localScale;
            }
        }

        protected override void ApplyPowerEffect()
        {
            // A strength of zero or less skips the scaling, which also avoids dividing the icon
            // scale by zero.
            if (EffectStrength > 0)
            {
                ScaleTransform(Owner.transform, EffectStrength * _origScale);

                if (Owner.EffectSpriteRenderer != null)
                {
                    // With strength 2, an owner scale of (1,1,1) becomes (2,2,2) while the icon
                    // scale of (1,1,1) becomes (0.5,0.5,0.5).
                    ScaleTransform(Owner.EffectSpriteRenderer.transform, _origIconScale / EffectStrength);
                }
            }
        }

        protected override void RemovePowerEffect()
        {
            if (EffectStrength > 0)
            {
                ScaleTransform(Owner.transform, _origScale);

                if (Owner.EffectSpriteRenderer != null)
                {
                    ScaleTransform(Owner.EffectSpriteRenderer.transform, _origIconScale);
                }
            }
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectStrength);
        }

        public override bool IsAdvantageousNow()
        {
            return IsBallOnOwnerSide() && IsBallApproachingOwner() && IsBallFlyingHigh() && !IsBallBehindOwner();
        }

        private void ScaleTransform(Transform target, Vector3 scale)
        {
            // Tweens already running on the target are killed before the new tween starts. Without
            // this, a removal that begins during the grow tween would compete with it for the
            // scale.
            var tweens = DOTween.TweensByTarget(target);
            if (tweens != null)
            {
                foreach (var t in tweens)
                    t.Kill();
            }

            target.DOScale(scale, TransitionDuration).SetEase(Ease.OutElastic);
        }
    }
}
