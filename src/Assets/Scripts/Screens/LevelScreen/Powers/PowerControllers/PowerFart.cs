/*
 * Lifts the opponent into a hover and limits them to kicking while the power is active. A
 * coroutine hosted on the opponent pushes them upward each frame until the power ends. Particles
 * are attached to the opponent while the visual is shown. The AI fires it only with the ball clear
 * of both goals and the players close together.
 */
using System.Collections;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerFart : APowerOnOpponent
    {
        public float FartMaxHeight = 0.5f;
        public float FartForce = 555;
        public float FartGravity = 1;
        public ParticleSystem FartParticles;

        [Header("AI")] public float FartsSafeDistance = 7;
        public float BrankaSafeDistance = 1.5f;

        private Coroutine _fartCoroutine;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();

            // The particle system may be set to play on awake, so it is stopped at setup.
            if (FartParticles.isEmitting)
                FartParticles.Stop();
        }

        protected override void ApplyPowerEffect()
        {
            Opponent.OnlyKickEnabled = true;
            // Stops a hover loop left from an earlier application, so two loops never stack forces
            // on the opponent.
            if (_fartCoroutine != null)
                Opponent.StopCoroutine(_fartCoroutine);
            // The loop runs on the opponent's component and ends once Active becomes false.
            _fartCoroutine = Opponent.StartCoroutine(ApplyFartAbility(Opponent.GetComponent<Rigidbody2D>()));
        }

        protected override void RemovePowerEffect()
        {
            Opponent.OnlyKickEnabled = false;
        }

        protected override void ApplyVisual()
        {
            base.ApplyVisual();

            var particlesPos = Opponent.transform.position - 0.3f * Vector3.down;
            // Parenting to the opponent makes the particles follow them while they hover.
            FartParticles.transform.SetParent(Opponent.transform);
            FartParticles.transform.position = particlesPos;

            FartParticles.Play();
        }

        protected override void RemoveVisual()
        {
            base.RemoveVisual();
            FartParticles.Stop();
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.EffectFart);
            SoundManager.PlaySFX(SoundModel.Instance.EffectAffectedByFart);
        }

        public override bool IsAdvantageousNow()
        {
            if (IsOpponentWeakened())
                return false;

            // Goals sit at ±FieldWidth/2. With width 20 and ball x 8, the distances are 2 and 18,
            // so the closest is 2, and 2 ≥ 1.5 passes.
            var brankaLine = MatchManager.FieldWidth / 2;
            var ballPos = Ball.transform.position;
            var closestBrankaDist = Mathf.Min(brankaLine - ballPos.x, brankaLine + ballPos.x);

            return closestBrankaDist >= BrankaSafeDistance
                   && Vector3.Distance(Owner.LocalPosition, Opponent.LocalPosition) < FartsSafeDistance
                   && Opponent.ControlsEnabled && !Opponent.OnlyKickEnabled && Owner.ControlsEnabled;
        }

        private IEnumerator ApplyFartAbility(Rigidbody2D target)
        {
            while (Active)
            {
                // Gravity is reapplied every frame. Below FartMaxHeight an upward force scaled by
                // deltaTime is added; above it the body falls back, producing a hover.
                target.gravityScale = FartGravity;
                if (target.transform.position.y < FartMaxHeight)
                    target.AddForce(target.transform.up * FartForce * Time.deltaTime);
                yield return null;
            }
        }
    }
}
