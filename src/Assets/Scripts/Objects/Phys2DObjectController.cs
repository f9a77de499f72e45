using UnityEngine;

namespace Assets.Scripts.Objects
{
    /// <summary>
    /// A physics object of the match (ball, player) that remembers where it was placed and can be
    /// put back there at rest.
    /// </summary>
    public class Phys2DObjectController : MonoBehaviour
    {
        protected Rigidbody2D _rigidBody;

        /// <summary>
        /// The local position the object had when it woke; ResetObject puts it back there.
        /// </summary>
        public Vector3 ResetPosition { get; set; }

        public Vector3 LocalPosition
        {
            get { return transform.localPosition; }
        }

        public Vector2 Velocity
        {
            get { return _rigidBody.velocity; }
            set { _rigidBody.velocity = value; }
        }

        protected virtual void Awake()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            ResetPosition = transform.localPosition;
        }

        public virtual void ResetObject()
        {
            ResetObject(Vector2.zero);
        }

        public virtual void ResetObject(Vector2 addedOffset)
        {
            transform.localPosition = ResetPosition + (Vector3)addedOffset;
            _rigidBody.velocity = Vector2.zero;
            _rigidBody.angularVelocity = 0f;
        }
    }
}
