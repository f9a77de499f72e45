/*
 * A boot ability that flies to the ball and then kicks it toward the opponent's goal. Initialize
 * stores the original rotation. Enabling plays the user's hit animation and starts a coroutine
 * that moves toward the ball each frame. On arrival it kicks the ball, records the kicker and
 * deactivates itself, which restores the rotation in OnDisable.
 */
using System.Collections;
using Assets.Scripts.Core.ExtensionMethods;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    public class AbilityBootController : AbilityControllerBase
    {
        public float BootSpeed = 0.2f;
        
        public float BootEnergy = 120f;
            
        private Quaternion _originalRotation;

        private BrankaController _brankaLeft, _brankaRight;

        /// <summary>
        /// The goals are found by object name, so the scene must contain objects named BrankaLeft
        /// and BrankaRight that have a BrankaController.
        /// </summary>
        private void Awake()
        {
            _brankaLeft = GameObject.Find("BrankaLeft").GetComponent<BrankaController>();
            _brankaRight = GameObject.Find("BrankaRight").GetComponent<BrankaController>();
        }

        protected override void OnEnable()
        {
            if (AbilitySetup == null || Origin == null)
                return;
            SetupPosition();
            Origin.PlayHitAnimation();
            if(StartSound)
                SoundManager.PlaySFX(StartSound);
            StartCoroutine(FlyTowardsTheBall());
        }

        protected override void OnDisable()
        {
            transform.rotation = _originalRotation;
        }

        public override void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin)
        {
            base.Initialize(abilitySetup, mm, origin);

            _originalRotation = transform.rotation;
        }
            
        /// <summary>
        /// The step is BootSpeed * 60 units per second, so the default 0.2 moves 12 units a second.
        /// The loop re-targets the moving ball every frame and ends within 0.2 units of it.
        /// </summary>
        private IEnumerator FlyTowardsTheBall()
        {
            while (Vector3.Distance(transform.position, MatchManager.BallController.transform.position) > 0.2f)
            {
                transform.position = Vector3.MoveTowards(transform.position, MatchManager.BallController.transform.position, BootSpeed * 60f * Time.deltaTime);

                yield return null;
            }
            
            // A right-side player kicks toward the left goal and a left-side player toward the
            // right goal. The last kicker is set so a goal is credited to the ability's user.
            MatchManager.BallController.KickTowardsObject(RightPlayer ? _brankaLeft.GetBrankaGoalPoint() : _brankaRight.GetBrankaGoalPoint(), BootEnergy);
            MatchManager.LastPlayerKicked = Origin;
            gameObject.SetActive(false);
        }
    }
}
