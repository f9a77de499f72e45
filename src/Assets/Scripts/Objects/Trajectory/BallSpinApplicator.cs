/*
 * Each physics step, a ball last touched by a kick other than a shot is pulled down toward the far
 * end once its predicted peak has risen above the goal height. Gravity is added, horizontal speed
 * is trimmed, and the trajectory calculator recomputes. When MatchManager reports a new kicker,
 * gravity goes back to StandardGravity and the peak latch is cleared.
 */
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Objects.Trajectory
{
    public class BallSpinApplicator : MonoBehaviour
    {
        public BallTrajectoryCalculator BallTrajectoryCalculator;
        public SoccerMatchManager.MatchManager MatchManager;
        
        private BallController _ballController;
        /// <summary>
        /// Latched true once the predicted top point clears BrankaHeight above the floor. It stays
        /// set until the next kicker change, so the pull continues after the ball starts falling.
        /// </summary>
        private bool _isPeakAboveBrankaHeight;
        
        public float StandardGravity = .9f;
        public float GravityAddition = .05f;

        public float XVelocityDecrement = .05f;

        public float FullDecrementVelocity = 100;
        public float MinVelocity = 10;

        private void Start()
        {
            _ballController = GetComponent<BallController>();
        }

        private void OnEnable()
        {
            MatchManager.OnLastPlayerKickedChanged.AddListener(OnLastPlayerKickedChanged);
        }
        
        private void OnDisable()
        {
            MatchManager.OnLastPlayerKickedChanged.RemoveListener(OnLastPlayerKickedChanged);
        }

        void FixedUpdate()
        {
            if (_ballController == null)
                return;

            Player.PlayerController lastPlayerKicked = MatchManager.LastPlayerKicked;
            if (lastPlayerKicked != null && MatchManager.LastKickedType != Player.KickType.High)
            {
                if (!_isPeakAboveBrankaHeight)
                {
                    if (BallTrajectoryCalculator.TopPoint.y > MatchManager.BrankaHeight + MatchManager.FloorY)
                    {
                        _isPeakAboveBrankaHeight = true;
                    }
                }
                
                float velocity = _ballController.Velocity.magnitude;
                    
                AI.FieldSide sideKicked = lastPlayerKicked.SoccerPlayerIntelligence.FieldSide;
                float kickDir = sideKicked == AI.FieldSide.Home ? 1f : -1f;
                // Requiring speed above MinVelocity keeps the speed factor applied below positive.
                if (_isPeakAboveBrankaHeight && velocity > MinVelocity)
                {
                    // Only acts while the ball still moves in the kicker's direction (kickDir is
                    // +1 for Home, -1 otherwise) and its predicted end x in that direction exceeds
                    // three quarters of FieldWidth.
                    if (kickDir * _ballController.Velocity.x > 0 &&//velocity of ball towards other player than who kicked it
                        kickDir * BallTrajectoryCalculator.EndX > MatchManager.FieldWidth * .75f)//final point is close to branka
                    {
                        // Added on every step these conditions hold, so it builds up: 10 steps at
                        // 0.05 raise the scale by 0.5.
                        _ballController.SetGravityScale(_ballController.GetGravityScale() + GravityAddition);

                        // Example with FieldWidth 100, a Home kick and x 30: distance |-50-30| =
                        // 80 gives share 0.8 and decrement 0.04. Speed 55 with limits 10 and 100
                        // scales it by 45/90 to 0.02. A height of 2 with BrankaHeight 4 halves
                        // that to 0.01, so x velocity is multiplied by 0.99.
                        float distToBranka = Mathf.Abs(-kickDir * MatchManager.FieldWidth / 2f - _ballController.Position.x);
                        float distPerc = distToBranka / MatchManager.FieldWidth;
                        float velocityDecrement = XVelocityDecrement * distPerc;

                        if (velocity < FullDecrementVelocity)
                        {
                            velocityDecrement *= (velocity - MinVelocity) / (FullDecrementVelocity - MinVelocity);
                        }

                        velocityDecrement *= Mathf.Min(1,(_ballController.Position.y - MatchManager.FloorY) / MatchManager.BrankaHeight);

                        _ballController.Velocity = _ballController.Velocity.WithX(BallTrajectoryCalculator.Ball.Velocity.x * (1 - velocityDecrement));
                        BallTrajectoryCalculator.Recalculate();
                    }
                }
            }
        }

        private void OnLastPlayerKickedChanged()
        {
            BallTrajectoryCalculator.Ball.SetGravityScale(StandardGravity);
            _isPeakAboveBrankaHeight = false;
        }
    }
}
