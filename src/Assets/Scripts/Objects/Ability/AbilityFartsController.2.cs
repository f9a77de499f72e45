/*
 * A projectile ability that travels horizontally toward the opponent's goal along a sine wave. It
 * applies the ability to the first other player it touches, and it deactivates once it is more
 * than 2 units past the goal. Initialize finds the goal position. OnEnable places the projectile
 * and records its start point, and Update moves it while _active is set. OnDrawGizmos sketches a
 * wave in the editor from the same two wave fields.
 */
using Assets.Scripts.Core.ExtensionMethods;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    public class AbilityFartsController : AbilityControllerBase
    {

        private bool _active;

        private Vector3 _endPlace;
        private Vector3 _startPlace;
        
        public float FartSpeed = 1f;

        public float SinSpeed = 0.04f;
        public float SinAmplitude = 2.7f;

        protected override void OnEnable()
        {
            if (AbilitySetup == null || Origin == null)
                return;
            
            SetupPosition();
            _active = true;
            _startPlace = transform.position;
            if(StartSound)
                SoundManager.PlaySFX(StartSound);
        }

        protected override void OnDisable()
        {
            _active = false;
        }

        /// <summary>
        /// X advances FartSpeed units per second toward the goal. Y is recomputed from the start
        /// height: SinAmplitude scales the phase and SinSpeed scales the height. After 1 unit of
        /// travel, sin(2.7) ≈ 0.43 times 0.04 gives an offset of about 0.017.
        /// </summary>
        private void Update()
        {
            if (_active)
            {
                transform.position = transform.position.WithX(transform.position.x + (RightPlayer ? -FartSpeed * Time.deltaTime : FartSpeed * Time.deltaTime));
                transform.position = transform.position.WithY( _startPlace.y + Mathf.Sin(Vector3.Distance(transform.position, _startPlace) * SinAmplitude) * SinSpeed);
                // A right-side player ends below the goal x minus 2, for example below -8 for a
                // goal at -6. A left-side player ends above the goal x plus 2.
                if ((RightPlayer && transform.position.x - _endPlace.x < -2f) ||
                    (!RightPlayer && _endPlace.x - transform.position.x < -2f))
                {
                    gameObject.SetActive(false);
                }
            }
        }
       
        /// <summary>
        /// The parent is searched because the touching collider can sit on a child of the player.
        /// Touching the user's own player is ignored.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                var pc = other.gameObject.GetComponentInParent<PlayerController>();
                if (pc != Origin)
                {
                    pc.ApplyAbility(AbilitySetup);
                    gameObject.SetActive(false);
                }
            }
        }

        public override void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin)
        {
            base.Initialize(abilitySetup, mm, origin);
            // The target goal is found by name: BrankaLeft for right-side players and BrankaRight
            // otherwise.
            _endPlace = GameObject.Find(RightPlayer ? "BrankaLeft" : "BrankaRight").transform.position;
        }

        /// <summary>
        /// Draws from x = -7 to 7 in steps of 0.1. Each point's y adds to the previous point's y,
        /// so the drawn curve accumulates offsets instead of using a fixed base line.
        /// </summary>
        private void OnDrawGizmos()
        {
            var lastPos = Vector2.zero;

            bool first = true;

            for (float x = -7f; x < 7f; x += .1f)
            {
                var currentPos = new Vector2(x, lastPos.y + Mathf.Sin(x * SinAmplitude) * SinSpeed);
                if (first)
                    first = false;
                else
                    Gizmos.DrawLine(lastPos, currentPos);
                lastPos = currentPos;
            }
        }
    }
}
