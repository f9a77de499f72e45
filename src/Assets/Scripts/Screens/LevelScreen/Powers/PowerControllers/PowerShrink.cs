/*
 * Shrinks the opponent using the same tween approach as the grow power, but on the opponent's
 * transform. A strength of 0.5 halves the opponent's scale and doubles the icon's scale. Removal
 * tweens both back to the scales captured at initialization.
 */
using Assets.Scripts.Data;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerShrink : APowerOnOpponent
    {
        private const float TransitionDuration = .6f;

        Vector3 _origScale;
        Vector3 _origIconScale;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();

            _origScale = Opponent.transform.localScale;
            if (Opponent.EffectSpriteRenderer != null)
            {
                _origIconScale = Opponent.EffectSpriteRenderer.transform.localScale;
            }
        }

        protected override void ApplyPowerEffect()
        {
            // Strengths of zero or less skip the effect entirely, and the icon division by zero is
            // avoided.
            if (EffectStrength > 0)
            {
                ScaleTransform(Opponent.transform, EffectStrength * _origScale);

                if (Opponent.EffectSpriteRenderer != null)
                {
                    ScaleTransform(Opponent.EffectSpriteRenderer.transform, _origIconScale / EffectStrength);
                }
            }
        }

        protected override void RemovePowerEffect()
        {
            if (EffectStrength > 0)
            {
                ScaleTransform(Opponent.transform, _origScale);

                if (Opponent.EffectSpriteRenderer != null)
                {
                    ScaleTransform(Opponent.EffectSpriteRenderer.transform, _origIconScale);
                }
            }
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectShrink);
        }

        public override bool IsAdvantageousNow()
        {
            // Never used while the opponent's own active power targets its opponent.
            if (Opponent.ActivePower is APowerOnOpponent) return false;

            return IsBallFlyingHigh() && IsBallApproachingOpponent();
        }

        private void ScaleTransform(Transform target, Vector3 scale)
        {
            // Tweens already running on the target are killed first, so apply and remove tweens
            // never compete over the same scale.
            var tweens = DOTween.TweensByTarget(target);
            if (tweens != null)
            {
                foreach (var t in tweens)
                    t.Kill();
            }

            // The transition lasts 0.6 seconds with an elastic ease, so the scale overshoots
            // before it settles.
            target.DOScale(scale, TransitionDuration).SetEase(Ease.OutElastic);
        }
    }
}
