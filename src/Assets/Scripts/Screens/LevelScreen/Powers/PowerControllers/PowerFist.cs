/*
 * Implements a punch power that fires a fist projectile sideways from its owner and only acts on
 * the opponent if the fist touches them. OnApply resets any leftover fist and launches a new one.
 * OnFistCollision shows the hit animation, calls the inherited Apply on an opponent hit, and
 * starts FinishFistAnim. That routine hides the fist, waits for its particles and trail to fade,
 * then calls ResetFist. The launch direction, the punch force and the projectile facing all come
 * from _xSign, which is set once at initialization.
 */
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Powers.PowerControllers
{
    public class PowerFist : APowerOnOpponent
    {
        public float FistProjectileSpeed = 6f;
        public Vector2 PunchForce = new Vector2(600f, 100f);
        public CollisionDetector FistProjectile;
        public GameObject StunStarsGO;
        public GameObject HitAnimGO;

        private float _xSign;
        private bool _flying;
        private ParticleSystem _fistParticles;
        private TrailRenderer _fistTrail;
        private SpriteRenderer _fistSpriteRenderer;
        private Collider2D _fistCollider;
        private Coroutine _finishFistRoutine;

        protected override void DoOnInitialize()
        {
            base.DoOnInitialize();

            // +1 when the owner is the left player and -1 otherwise, so the fist flies toward the
            // opponent's side.
            _xSign = Owner == MatchManager.PlayerLeftController ? 1 : -1;

            _fistParticles = FistProjectile.GetComponentInChildren<ParticleSystem>();
            _fistTrail = FistProjectile.GetComponent<TrailRenderer>();
            _fistSpriteRenderer = FistProjectile.GetComponent<SpriteRenderer>();
            _fistCollider = FistProjectile.GetComponent<Collider2D>();
        }

        public override void Apply()
        {
            OnApply();
        }

        [ShowAsButton("Apply (debug, works only in play mode on instantiated powers)")]
        void OnApply()
        {
            // Parsed as (match exists and is not playing) or Active, so it also returns early
            // while an earlier effect is still running.
            if (MatchManager != null && MatchManager.CurrentState != MatchManager.MatchState.Playing || Active)
            {
                return;
            }

            // A finish routine left over from the last shot would later hide the fist that is
            // launched below, so it is stopped first.
            if (_finishFistRoutine != null)
            {
                IngamePowersManager.StopCoroutine(_finishFistRoutine);
                _finishFistRoutine = null;
            }
            ResetFist();
            FistProjectileFly();
        }

        protected override void ApplyPowerEffect()
        {
            if (Opponent.PlayerAnimationController != null)
            {
                Opponent.PlayerAnimationController.IsAnimating = false;
                Opponent.PlayerAnimationController.LookAt2DController.LookDown();
                Opponent.PlayerAnimationController.IsHeadTracking = false;
            }

            // Horizontal speed is cleared so the knockback is the same whatever the opponent was
            // doing. With PunchForce (600, 100) the impulse is (600, 100) for a left owner and
            // (-600, 100) for a right one.
            var op = Opponent.GetComponent<Rigidbody2D>();
            op.velocity = op.velocity.WithX(0);
            op.AddForce(PunchForce.WithX(_xSign * PunchForce.x), ForceMode2D.Impulse);
            Opponent.ControlsEnabled = false;
        }

        protected override void RemovePowerEffect()
        {
            // Controls come back only while play continues, so an effect that ends after the match
            // state changes leaves the opponent frozen.
            if (MatchManager.CurrentState == MatchManager.MatchState.Playing)
            {
                Opponent.ControlsEnabled = true;
            }

            if (Opponent.PlayerAnimationController != null)
            {
                Opponent.PlayerAnimationController.IsAnimating = true;
                Opponent.PlayerAnimationController.IsHeadTracking = true;
            }
        }

        protected override void ApplyVisual()
        {
            var headPos = Opponent.GetComponent<Graphic.LeveledCards.Player.PlayerAvatarSpriteView>().Head.transform.position;
            // The stars sit 0.6 units above the opponent's head and are parented to the opponent
            // so they follow them.
            var starsPos = headPos.WithY(headPos.y + 0.6f);

            if (StunStarsGO != null)
            {
                StunStarsGO.transform.SetParent(Opponent.transform);
                StunStarsGO.transform.position = starsPos;
                StunStarsGO.SetActive(true);
            }
        }

        protected override void RemoveVisual()
        {
            base.RemoveVisual();

            if (StunStarsGO != null)
            {
                StunStarsGO.SetActive(false);
            }
        }

        protected override void PlayApplySound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.BallPlayerHit);
            SoundManager.PlaySFX(SoundModel.Instance.EffectAffectedByPunch);
        }

        public override bool IsAdvantageousNow()
        {
            return IsBallFlyingHigh() && !IsOpponentWeakened();
        }

        void FistProjectileFly()
        {
            var tr = FistProjectile.transform;

            tr.SetParent(null);
            // The fist is unparented so it keeps flying independently of the owner. It spawns 1
            // unit ahead and 0.65 up, and its X scale is flipped so the sprite faces the direction
            // of travel.
            tr.position = Owner.transform.position + new Vector3(_xSign * 1f, 0.65f, 0);
            tr.localScale = tr.localScale.WithX(-_xSign);

            FistProjectile.gameObject.SetActive(true);
            SetFistVisualEnabled(true);

            // The listener is added on every launch and removed in ResetFist, which keeps more
            // than one copy from being attached.
            FistProjectile.OnCollisionEntered.AddListener(OnFistCollision);

            var velocity = new Vector2(_xSign * FistProjectileSpeed, 0);
            var rb = FistProjectile.GetComponent<Rigidbody2D>();
            // Zero drag keeps the speed constant, for example 6 units per second to the right for
            // a left owner.
            rb.velocity = velocity;
            rb.drag = 0;
        }

        void OnFistCollision(Collision2D collision)
        {
            HitAnimGO.transform.SetParent(null);
            HitAnimGO.transform.position = collision.contacts[0].point;
            HitAnimGO.SetActive(true);

            // Any collision ends the flight and shows the hit animation, but only touching the
            // opponent stops the fist and applies the power.
            if (collision.gameObject == Opponent.gameObject)
            {
                var rb = FistProjectile.GetComponent<Rigidbody2D>();
                rb.velocity = Vector2.zero;

                base.Apply();
            }

            _finishFistRoutine = IngamePowersManager.StartCoroutine(FinishFistAnim());
        }

        void SetFistVisualEnabled(bool isEnabled)
        {
            _fistSpriteRenderer.enabled = isEnabled;
            _fistTrail.emitting = isEnabled;
            _fistCollider.enabled = isEnabled;
            if (isEnabled) _fistParticles.Play();
            else _fistParticles.Stop();
        }

        IEnumerator FinishFistAnim()
        {
            SetFistVisualEnabled(false);

            // Waits for the longer of the particle fade and the trail fade. For example, a
            // duration of 1, a lifetime of 0.5 and a trail time of 0.8 give 1.5 seconds. The wait
            // uses real time, so time scale does not affect it.
            var time = Mathf.Max(_fistParticles.main.duration + _fistParticles.main.startLifetime.constant,
                _fistTrail.time);
            yield return new WaitForSecondsRealtime(time);

            ResetFist();
        }

        void ResetFist()
        {
            FistProjectile.OnCollisionEntered.RemoveListener(OnFistCollision);
            FistProjectile.gameObject.SetActive(false);

            HitAnimGO.SetActive(false);
        }
    }
}
