using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Trajectory
{
    /// <summary>
    /// Predicts the ball's free flight from its position, velocity and gravity: the highest point
    /// it reaches and where it comes down to the floor. Recalculated whenever the ball's path
    /// changes (kicks, resets) and on request.
    /// </summary>
    public class BallTrajectoryCalculator : MonoBehaviour
    {
        public BallController Ball;
        public MatchManager MatchManager;

        public Vector2 TopPoint { get; private set; }

        /// <summary>The x at which the ball falls back to the floor.</summary>
        public float EndX { get; private set; }

        private void OnEnable()
        {
            if (Ball != null)
            {
                Ball.OnBallTrajectoryChange.AddListener(Recalculate);
            }
        }

        private void OnDisable()
        {
            if (Ball != null)
            {
                Ball.OnBallTrajectoryChange.RemoveListener(Recalculate);
            }
        }

        public void Recalculate()
        {
            Vector2 position = Ball.transform.position;
            Vector2 velocity = Ball.Velocity;
            float gravity = Physics2D.gravity.y * Ball.GetGravityScale();
            if (gravity >= 0f)
            {
                TopPoint = position;
                EndX = position.x;
                return;
            }
            float timeToTop = Mathf.Max(0f, -velocity.y / gravity);
            TopPoint = position + new Vector2(velocity.x * timeToTop, velocity.y * timeToTop + 0.5f * gravity * timeToTop * timeToTop);
            float floorY = MatchManager != null ? MatchManager.FloorY : 0f;
            float fall = Mathf.Max(0f, TopPoint.y - floorY);
            float timeToFloor = timeToTop + Mathf.Sqrt(2f * fall / -gravity);
            EndX = position.x + velocity.x * timeToFloor;
        }
    }
}
