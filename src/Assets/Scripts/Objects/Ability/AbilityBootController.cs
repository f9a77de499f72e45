/*
 * Drives a boot that, once enabled, moves each frame toward the ball and then kicks it toward the
 * opposing goal. Initialize must run first: OnEnable does nothing while the ability setup or
 * origin player is missing. The rotation saved in Initialize is restored whenever the boot is
 * disabled.
 */
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
    public class AbilityBootController : AbilityControllerBase {
        public float BootSpeed = 0.2f;
        public float BootEnergy = 120f;

        private Quaternion _originalRotation;
        
        private BrankaController _brankaLeft, _brankaRight;

        private void Awake() {
            // Both goals are found by name once, so BrankaLeft and BrankaRight must exist in the
            // scene when the boot wakes.
            _brankaLeft = GameObject.Find("BrankaLeft").GetComponent<BrankaController>();
            _brankaRight = GameObject.Find("BrankaRight").GetComponent<BrankaController>();
        }

        protected override void OnEnable() {
            if (AbilitySetup != null && Origin != null) {
                SetupPosition();
                Origin.PlayHitAnimation();
                
                if (StartSound) {
                    SoundManager.PlaySFX(StartSound);   
                }

                StartCoroutine(FlyTowardsTheBall());
            }
        }

        protected override void OnDisable() {
            transform.rotation = _originalRotation;
        }

        public override void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin) {
            base.Initialize(abilitySetup, mm, origin);
            _originalRotation = transform.rotation;
        }

               
        private System.Collections.IEnumerator FlyTowardsTheBall() {
            // The loop yields before each step, so the boot waits at least one frame. It ends
            // within 0.2 units of the ball, whose position is re-read every frame. Each step is
            // BootSpeed * 60 * deltaTime, for example 0.2 * 60 * 1/60 = 0.2 units per frame.
            while (Vector3.Distance(transform.position, MatchManager.BallController.transform.position) > 0.2f) {
                yield return null;
                transform.position = Vector3.MoveTowards(transform.position, MatchManager.BallController.transform.position, BootSpeed * 60 * Time.deltaTime);
            }

            MatchManager.LastPlayerKicked = Origin;
            // The right player's boot kicks toward the left goal and the left player's toward the
            // right goal. The fire trail is given the controller on the origin's side.
            MatchManager.BallController.EnableFireTrail(RightPlayer ? MatchManager.PlayerRightController : MatchManager.PlayerLeftController);
            MatchManager.BallController.KickTowardsObject(RightPlayer ? _brankaLeft.GetBrankaGoalPoint() : _brankaRight.GetBrankaGoalPoint(), BootEnergy);
            // Disabling ends the ability and runs OnDisable, which restores the saved rotation.
            gameObject.SetActive(false);
        }
    }
}
