/*
 * A punch ability. If the ball is within 0.4 units when the ability is enabled, it pushes the ball
 * at once and deactivates. Otherwise it flies as a physics projectile that ignores its user's
 * colliders and, if IgnorBall is set, the ball. It deactivates on its first collision or after
 * TimeToLive seconds. A hit on another player applies the ability to that player, and a hit on the
 * ball credits the user as last kicker.
 */
using System;
using System.Collections;
using Assets.Scripts.Core.ExtensionMethods;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    public class AbilityBoxerController : AbilityControllerBase
    {
        public float TimeToLive = 1f;

        public float TimeToColliderDeactivation = .2f;

        public float BoxerEnergy = 120f;
            
        private Quaternion _originalRotation;

        public bool IgnorBall = false;

        protected override void OnEnable()
        {
            if (AbilitySetup == null || Origin == null)
                return;
            SetupPosition();
            Origin.PlayHitAnimation();
            if(StartSound)
                SoundManager.PlaySFX(StartSound);
                
            // The distance is measured after SetupPosition, so it is taken from a point half a
            // unit above the user.
            if (Vector3.Distance(transform.position, MatchManager.BallController.transform.position) < .4f)
            {
                // The ball's velocity is cleared first, so the push sets its motion instead of
                // adding to it. A right-side player pushes along negative transform.right.
                MatchManager.BallController.RemoveVelocity();
                MatchManager.BallController.GetComponent<Rigidbody2D>()
                    .AddForce((RightPlayer ? -transform.right : transform.right) * BoxerEnergy);
                gameObject.SetActive(false);
            }
            else
            {
                // The projectile gets five times the ball push; with the default 120 that is a
                // force of 600.
                GetComponent<Rigidbody2D>().AddForce(
                    (RightPlayer ? -transform.right : transform.right) * BoxerEnergy * 5f);
                StartCoroutine(CountToDie());
                // Without these ignores, the projectile would collide with its own user at spawn
                // and deactivate at once.
                var collidersToIgnore = Origin.GetComponentsInChildren<Collider2D>();
                var currentCollider = GetComponent<Collider2D>();
                foreach (var t in collidersToIgnore)
                {
                    Physics2D.IgnoreCollision(currentCollider, t);
                }

                if (IgnorBall)
                {
                    Collider2D ballCollider = MatchManager.BallController.GetComponent<Collider2D>();
                    if(ballCollider)
                        Physics2D.IgnoreCollision(currentCollider, ballCollider);
                }

            }
        }

        /// <summary>
        /// Rotation is put back to the value captured in Initialize.
        /// </summary>
        protected override void OnDisable()
        {
            transform.rotation = _originalRotation;
            StopCoroutine(CountToDie());
        }

        private void Update()
        {
        }

        /// <summary>
        /// Any collision plays the punch sound and ends the projectile. Only a player other than
        /// the user receives the ability.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                var pc = other.gameObject.GetComponent<PlayerController>();
                if (pc != Origin)
                {
                    pc.ApplyAbility(AbilitySetup);
                }
            }
            else if (other.gameObject.CompareTag("Ball"))
            {
                MatchManager.LastPlayerKicked = Origin;
            }
            SoundManager.PlaySFX (Data.SoundModel.Instance.EffectAffectedByPunch, false, 0f, Single.MaxValue, Single.MaxValue);
            gameObject.SetActive(false);
        }

        public override void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin)
        {
            base.Initialize(abilitySetup, mm, origin);

            _originalRotation = transform.rotation;
        }

        /// <summary>
        /// Spawns half a unit above the user instead of at the user's position as in the base
        /// class.
        /// </summary>
        protected override void SetupPosition()
        {
            transform.position = Origin.transform.position + Vector3.up * .5f;
        }
            
        /// <summary>
        /// Started once per launch; it deactivates the projectile if nothing has been hit after
        /// TimeToLive seconds.
        /// </summary>
        private IEnumerator CountToDie()
        {
            yield return new WaitForSeconds(TimeToLive);
            gameObject.SetActive(false);
        }
            
        private IEnumerator ShortlyDeactivateCollider()
        {
            GetComponent<Collider2D>().enabled = false;
            yield return new WaitForSeconds(TimeToColliderDeactivation);
            GetComponent<Collider2D>().enabled = true;
        }
    }
}
