/*
 * Moves a cloud from the origin player toward the opposing goal along a wavy path and applies the
 * ability to the first opposing player it touches. Initialize records the opposing goal's position
 * as the end point. OnEnable places the cloud, saves its start and starts movement. Update then
 * advances the cloud until it passes 2 units beyond that goal or hits a player.
 */
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
    public class AbilityFartsController : AbilityControllerBase {
        public float FartSpeed = 1.0f;
        public float SinSpeed = 0.04f;
        public float SinAmplitude = 2.7f;

        private bool _active;
        private Vector3 _endPlace, _startPlace;

        protected override void OnEnable() {
            if (AbilitySetup != null && Origin != null) {
                SetupPosition();
                _active = true;
                _startPlace = transform.position;
                if (StartSound) {
                    SoundManager.PlaySFX(StartSound);   
                }
            }
        }

        protected override void OnDisable() {
            _active = false;
        }

        void Update() {
            if (_active) {
                // Moves FartSpeed units per second, leftward for the right player and rightward
                // for the left player.
                transform.position = transform.position.WithX(transform.position.x +
                                                              (RightPlayer
                                                                  ? -FartSpeed * Time.deltaTime
                                                                  : FartSpeed * Time.deltaTime));
                // The vertical offset is a sine of the distance travelled from the start, so the
                // wave follows distance rather than time. Here SinAmplitude scales the frequency
                // and SinSpeed the height: after 1 unit, the offset is sin(2.7) * 0.04 ≈ 0.017.
                transform.position = transform.position.WithY(_startPlace.y +
                                                              Mathf.Sin(
                                                                  Vector3.Distance(transform.position, _startPlace) *
                                                                  SinAmplitude) * SinSpeed);
                // Example for the right player with the left goal at x = -8: the cloud is disabled
                // once x drops below -10.
                if (RightPlayer && transform.position.x - _endPlace.x < -2.0f ||
                    !RightPlayer && _endPlace.x - transform.position.x < -2.0f) {
                    gameObject.SetActive(false);
                }
            }
        }

        void OnTriggerEnter2D(Collider2D other) {
            if (other.CompareTag("Player")) {
                // GetComponentInParent lets a child collider tagged Player resolve to its player.
                // The owner's own collider is skipped, so the cloud passes through it.
                var playerController = other.gameObject.GetComponentInParent<PlayerController>();
                if (!playerController.Equals(Origin)) {
                    playerController.ApplyAbility(AbilitySetup);
                    gameObject.SetActive(false);
                }
            }
        }

        public override void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin) {
            base.Initialize(abilitySetup, mm, origin);
            // The right player's cloud ends near the left goal, and the left player's near the
            // right goal.
            _endPlace = GameObject.Find(RightPlayer ? "BrankaLeft" : "BrankaRight").transform.position;
        }

        void OnDrawGizmos() {
            // Draws an editor preview of the wave over x from -7 to 7 in 0.1 steps. Each point
            // adds its sine term to the previous point's y, and the curve is drawn around the
            // world origin, not at the cloud.
            Vector2 lastPointV = Vector2.zero;
            bool first = true;
            for (float x = -7; x < 7; x += 0.1f) {
                Vector2 pointV = new Vector2(x, lastPointV.y + Mathf.Sin(x * SinAmplitude) * SinSpeed);
                if (first) {
                    first = false;
                }
                else {
                    Gizmos.DrawLine(lastPointV, pointV);
                }

                lastPointV = pointV;
            }
        }
    }
}
