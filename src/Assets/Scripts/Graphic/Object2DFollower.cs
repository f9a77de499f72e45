/*
 * Moves this object toward a target every frame, without physics, on the enabled axes only.
 * Smoothing sets the fraction of the remaining gap covered each frame, so the motion depends on
 * frame rate. A value of 1 snaps to the target.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// Non-physics based 2D object following
    /// </summary>
    public class Object2DFollower:MonoBehaviour {
        /// <summary> this is the target to follow </summary>
        public Transform Target;

        public bool Follow = true;
        public bool UpdateX = true;
        public bool UpdateY = true;
        [Range(0f, 1f)]
        public float Smoothing = 1f;
        
        
        
        private Transform _transform;

        

        private void Awake()
        {
            _transform = transform;
        }

        private void Update()
        {
            if (Follow && Target != null) {
                // The new position starts at the current one, so a disabled axis and z are
                // kept.
                Vector3 newPosition = _transform.position;
                var ourPosition = _transform.position;
                if (UpdateX) {
                    // Example: Smoothing 0.25, own x 0 and target x 8 give 2 on the first frame
                    // and 3.5 on the next.
                    if (Smoothing < 1f) {
                        newPosition.x = ourPosition.x + (Target.position.x - ourPosition.x) * Smoothing;
                    } else {
                        newPosition.x = Target.position.x;
                    }
                }
                if (UpdateY) {
                    if (Smoothing < 1f) {
                        newPosition.y = ourPosition.y + (Target.position.y - ourPosition.y) * Smoothing;
                    } else {
                        newPosition.y = Target.position.y;
                    }
                }
                _transform.position = newPosition;
            }
        }
    }
}
