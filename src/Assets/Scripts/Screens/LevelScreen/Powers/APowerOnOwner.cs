/*
 * Powers that act on their own user register on the owner and show the icon on them. Unless a
 * subclass sets DisableAutoTrail, a trail flies to the owner's effect renderer. An optional
 * particle object is reparented under the owner, and its glow and particles are faded in on apply.
 * On remove they are faded out, and the object is switched off once the particle system's duration
 * has passed. DoOnInitialize caches the glow renderer, its original colour and the child particle
 * system, which the later steps rely on.
 */
using System.Collections;
using Assets.Scripts.Objects.LeveledCards.Perks;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers
{
    public abstract class APowerOnOwner : APowerOnCharacter
    {
        public GameObject ParticlesGO;

        private SpriteRenderer _glow;
        private ParticleSystem _particleSystem;
        private Color _glowColor;
        /// <summary>
        /// Counts how often the particles were shown, so a late fade-out can tell that the power
        /// was applied again meanwhile.
        /// </summary>
        private int _particlesApplyCount;

        /// <summary>
        /// Set by subclasses to skip the default fly trail in ApplyVisual.
        /// </summary>
        protected bool DisableAutoTrail;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();
            if (ParticlesGO != null)
            {
                _glow = ParticlesGO.GetComponent<SpriteRenderer>();
                if (_glow != null)
                {
                    _glowColor = _glow.color;
                }
                _particleSystem = ParticlesGO.GetComponentInChildren<ParticleSystem>();
            }
        }

        protected override void ApplyVisual()
        {
            base.ApplyVisual();

            ApplyVisualOnPlayer(Owner);
            if (!DisableAutoTrail)
            {
                IngamePowersManager.CreateFlyTrail(Owner.transform.position, Owner.EffectSpriteRenderer.transform, IconSprite);
            }

            if (ParticlesGO != null)
            {
                ParticlesGO.transform.SetParent(Owner.transform);
                // Places the particles at a fixed local offset above the owner's origin.
                ParticlesGO.transform.localPosition = new Vector3(0, 0.4877f, 0);
                _particlesApplyCount++;
                ParticlesGO.SetActive(true);
                SetGlowActive(true);
                SetParticlesEmitting(true);
            }
        }

        protected override void RemoveVisual()
        {
            base.RemoveVisual();

            RemoveVisualFromPlayer(Owner);
            if (ParticlesGO != null)
            {
                IngamePowersManager.StartCoroutine(FinishParticles());
            }
        }

        private IEnumerator FinishParticles()
        {
            // Snapshot of the apply count. If ApplyVisual runs again during the wait, the count
            // changes, and the object stays on for the new use. For example, 1 is captured, the
            // next apply makes it 2, and since 1 ≠ 2 nothing is switched off.
            int applyCount = _particlesApplyCount;
            SetGlowActive(false);
            SetParticlesEmitting(false);

            if (_particleSystem != null)
            {
                float time = _particleSystem.main.duration;
                // Realtime wait, so the delay ignores Time.timeScale. Without a particle system,
                // the object is switched off right away.
                yield return new WaitForSecondsRealtime(time);
            }
            if (applyCount == _particlesApplyCount)
                ParticlesGO.SetActive(false);
        }


        private void SetGlowActive(bool active)
        {
            if (_glow == null)
                return;

            // Same colour at zero alpha; the glow fades between this and the colour cached at
            // initialize.
            Color transparentGlowColor = new Color(_glowColor.r, _glowColor.g, _glowColor.b, 0);
            if (active)
            {
                // The start colour is set first so every fade begins from a known colour, even if
                // an earlier fade was interrupted.
                _glow.color = transparentGlowColor;
                _glow.DOColor(_glowColor, 0.5f)
                    .SetEase(Ease.InOutElastic);
            }
            else
            {
                _glow.color = _glowColor;
                _glow.DOColor(transparentGlowColor, 0.5f)
                    .SetEase(Ease.InOutElastic);
            }
        }

        private void SetParticlesEmitting(bool emitting)
        {
            if (_particleSystem == null)
                return;

            if (emitting)
            {
                _particleSystem.Play();
            }
            else
            {
                _particleSystem.Stop();
            }
        }

        protected override void RegisterOnTarget()
        {
            Owner.ActivePower = this;
        }
    }
}
