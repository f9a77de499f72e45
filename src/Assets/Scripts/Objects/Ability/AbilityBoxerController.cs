/*
 * Fires a punch from above the origin player when enabled after Initialize. If the ball is already
 * within 0.4 units, the ball's velocity is cleared, it is pushed sideways with BoxerEnergy and the
 * punch disappears at once. Otherwise the punch is pushed with five times that force, ignores its
 * owner's colliders (and optionally the ball) and lives at most TimeToLive. Its first collision
 * applies the ability to an opposing player or records the origin as last kicker of the ball, then
 * plays the punch sound and disables the punch.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
    public class AbilityBoxerController : AbilityControllerBase {
        public float TimeToLive = 1f;
        public float TimeToColliderDeactivation = 0.2f;
        public float BoxerEnergy = 120f;
        public bool IgnorBall;

        private Quaternion _originalRotation;

        protected override void OnEnable() {
            if (AbilitySetup != null && Origin != null) {
                SetupPosition();
                Origin.PlayHitAnimation();
                
                if (StartSound) {
                    SoundManager.PlaySFX(StartSound);   
                }

                // Distance is measured after SetupPosition, so from half a unit above the origin.
                if (Vector3.Distance(transform.position, MatchManager.BallController.transform.position) < 0.4f) {
                    MatchManager.BallController.RemoveVelocity();
                    // The direction depends only on RightPlayer: the right player pushes along
                    // -transform.right and the left player along transform.right.
                    MatchManager.BallController.GetComponent<Rigidbody2D>().AddForce((RightPlayer ? -transform.right : transform.right) * BoxerEnergy);
                    gameObject.SetActive(false);
                    return;
                }

                // The punch's own force is five times the direct ball push, for example 600 with
                // the default BoxerEnergy of 120.
                GetComponent<Rigidbody2D>().AddForce((RightPlayer ? -transform.right : transform.right) * (5 * BoxerEnergy));
                StartCoroutine(CountToDie());

                Collider2D[] col = Origin.GetComponentsInChildren<Collider2D>();
                Collider2D colM = GetComponent<Collider2D>();
                // Lets the punch leave the origin without colliding with any of the origin's own
                // colliders.
                for (int i = 0; i < col.Length; i++) Physics2D.IgnoreCollision(colM, col[i]);
                if (IgnorBall) {
                    Collider2D colBall = MatchManager.BallController.GetComponent<Collider2D>();
                    if (colBall) Physics2D.IgnoreCollision(colM, colBall);
                }

            }
        }

        protected override void OnDisable() {
            transform.rotation = _originalRotation;
            StopCoroutine(CountToDie());
        }

        void Update() {
        }

        void OnCollisionEnter2D(Collision2D other) {
            if (other.gameObject.CompareTag("Player")) {
                var playerController = other.gameObject.GetComponent<PlayerController>();
                // Equals is called on the result of GetComponent, so every object tagged Player
                // that the punch hits must carry a PlayerController.
                if (!playerController.Equals(Origin)) {
                    playerController.ApplyAbility(AbilitySetup);
                }
            }
            else if (other.gameObject.CompareTag("Ball")) {
                MatchManager.LastPlayerKicked = Origin;
            }

            // Any collision, including one with scenery, plays the sound and ends the punch.
            SoundManager.PlaySFX(SoundModel.Instance.EffectAffectedByPunch);
            gameObject.SetActive(false);
        }

        public override void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin) {
            base.Initialize(abilitySetup, mm, origin);
            _originalRotation = transform.rotation;
        }

        protected override void SetupPosition() {
            // Starts half a unit above the origin player instead of at its centre.
            transform.position = Origin.transform.position + Vector3.up * 0.5f;
        }

        private System.Collections.IEnumerator CountToDie() {
            // Ends the punch after TimeToLive seconds if it has hit nothing.
            yield return new WaitForSeconds(TimeToLive);
            gameObject.SetActive(false);
        }

        private System.Collections.IEnumerator ShortlyDeactivateCollider() {
            GetComponent<Collider2D>().enabled = false;
            yield return new WaitForSeconds(TimeToColliderDeactivation);
            GetComponent<Collider2D>().enabled = true;
        }
    }
}
