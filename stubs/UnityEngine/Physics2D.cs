// Stand-in for the engine's 2D physics types: Rigidbody2D, Collider2D and its shapes, Collision2D,
// ContactPoint2D, RaycastHit2D, ContactFilter2D and Physics2D. Bodies and colliders hold their state
// (velocity, forces, gravity scale, drag, shapes, ignore pairs); impulses change velocity at once and
// forces accumulate until the fixed step, where Stubs.Engine.PhysicsWorld (hooked up when the first
// body or collider is made) moves the bodies, resolves contacts and sends the collision and trigger
// messages. Queries (Raycast, OverlapPoint/Circle) test the circle and box colliders geometrically
// (box rotation ignored).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public enum RigidbodyInterpolation2D
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    public enum RigidbodySleepMode2D
    {
        NeverSleep = 0,
        StartAwake = 1,
        StartAsleep = 2
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_LinearDrag;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private RigidbodyConstraints2D m_Constraints;
        [SerializeField] private bool m_Simulated = true;
        [SerializeField] private PhysicsMaterial2D m_Material;
        private Vector2 _velocity;
        private float _angularVelocity;
        private bool _sleeping;

        public Rigidbody2D()
        {
            Stubs.Engine.PhysicsWorld.EnsureHooked();
        }

        /// <summary>Force accumulated since the last simulation step (applied and cleared by the next step).</summary>
        public Vector2 AccumulatedForce { get; set; }

        /// <summary>Torque accumulated since the last simulation step.</summary>
        public float AccumulatedTorque { get; set; }

        public Vector2 velocity
        {
            get => _velocity;
            set
            {
                _velocity = value;
                _sleeping = false;
            }
        }

        public float angularVelocity { get => _angularVelocity; set => _angularVelocity = value; }
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(0.0001f, value); }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = Mathf.Max(0f, value); }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = Mathf.Max(0f, value); }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public RigidbodyConstraints2D constraints { get => m_Constraints; set => m_Constraints = value; }

        public bool freezeRotation
        {
            get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => m_Constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        public bool useAutoMass { get; set; }
        public bool useFullKinematicContacts { get; set; }
        public Vector2 centerOfMass { get; set; }
        public Vector2 worldCenterOfMass => position + centerOfMass;
        public float inertia { get; set; } = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            _sleeping = false;
            if (mode == ForceMode2D.Impulse)
            {
                _velocity += force / m_Mass;
            }
            else
            {
                AccumulatedForce += force;
            }
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce((Vector2)transform.TransformDirection(relativeForce), mode);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            var arm = position - worldCenterOfMass;
            AddTorque(arm.x * force.y - arm.y * force.x, mode);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                _angularVelocity += torque / Mathf.Max(0.0001f, inertia) * Mathf.Rad2Deg;
            }
            else
            {
                AccumulatedTorque += torque;
            }
        }

        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public void MoveRotation(float angle)
        {
            rotation = angle;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public Vector2 GetPointVelocity(Vector2 point) => _velocity;
        public Vector2 GetRelativePointVelocity(Vector2 relativePoint) => _velocity;
        public Vector2 GetPoint(Vector2 point) => transform.InverseTransformPoint(point);
        public Vector2 GetRelativePoint(Vector2 relativePoint) => transform.TransformPoint(relativePoint);
        public bool IsSleeping() => _sleeping;
        public bool IsAwake() => !_sleeping;
        public void Sleep() => _sleeping = true;
        public void WakeUp() => _sleeping = false;

        public bool IsTouching(Collider2D collider)
        {
            foreach (var own in GetComponentsInChildren<Collider2D>())
            {
                if (own.attachedRigidbody == this && own.IsTouching(collider))
                {
                    return true;
                }
            }
            return false;
        }

        public int GetAttachedColliders(Collider2D[] results)
        {
            int n = 0;
            foreach (var c in GetComponentsInChildren<Collider2D>(true))
            {
                if (c.attachedRigidbody == this && n < results.Length)
                {
                    results[n++] = c;
                }
            }
            return n;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private PhysicsMaterial2D m_Material;
        [SerializeField] private float m_Density = 1f;

        protected Collider2D()
        {
            Stubs.Engine.PhysicsWorld.EnsureHooked();
        }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public float density { get => m_Density; set => m_Density = value; }
        public bool usedByEffector { get; set; }
        public bool usedByComposite { get; set; }
        public float friction => m_Material != null ? m_Material.friction : 0.4f;
        public float bounciness => m_Material != null ? m_Material.bounciness : 0f;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(true);

        /// <summary>The collider's centre in world space.</summary>
        public Vector2 WorldCenter => transform.TransformPoint(m_Offset);

        public Bounds bounds
        {
            get
            {
                var half = HalfExtents;
                var center = WorldCenter;
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(half.x * 2f, half.y * 2f, 0f));
            }
        }

        /// <summary>Half the axis-aligned size in world units.</summary>
        internal abstract Vector2 HalfExtents { get; }

        public virtual bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        /// <summary>Whether the two shapes overlap now and their collision is not ignored.</summary>
        public bool IsTouching(Collider2D collider)
        {
            if (collider == null || collider == this || !isActiveAndEnabled || !collider.isActiveAndEnabled || Physics2D.GetIgnoreCollision(this, collider))
            {
                return false;
            }
            return Physics2D.ShapesOverlap(this, collider);
        }

        public bool IsTouchingLayers() => IsTouchingLayers(Physics2D.AllLayers);

        public bool IsTouchingLayers(int layerMask)
        {
            foreach (var other in Physics2D.AllColliders())
            {
                if ((layerMask & (1 << other.gameObject.layer)) != 0 && IsTouching(other))
                {
                    return true;
                }
            }
            return false;
        }

        public Vector2 ClosestPoint(Vector2 position)
        {
            var b = bounds;
            return new Vector2(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y));
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        /// <summary>The radius in world units (largest scale axis, as the engine uses).</summary>
        public float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal override Vector2 HalfExtents => new Vector2(WorldRadius, WorldRadius);

        public override bool OverlapPoint(Vector2 point) => (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private float m_EdgeRadius;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        public bool autoTiling { get; set; }

        internal override Vector2 HalfExtents
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Mathf.Abs(m_Size.x * s.x) / 2f + m_EdgeRadius, Mathf.Abs(m_Size.y * s.y) / 2f + m_EdgeRadius);
            }
        }
    }

    public enum CapsuleDirection2D
    {
        Vertical = 0,
        Horizontal = 1
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public CapsuleDirection2D direction { get; set; }

        internal override Vector2 HalfExtents
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Mathf.Abs(m_Size.x * s.x) / 2f, Mathf.Abs(m_Size.y * s.y) / 2f);
            }
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get => m_Points; set => m_Points = value ?? new Vector2[0]; }
        public int pathCount { get; set; } = 1;
        public Vector2[] GetPath(int index) => m_Points;
        public void SetPath(int index, Vector2[] points) => m_Points = points;

        internal override Vector2 HalfExtents
        {
            get
            {
                float x = 0f, y = 0f;
                foreach (var p in m_Points)
                {
                    x = Mathf.Max(x, Mathf.Abs(p.x));
                    y = Mathf.Max(y, Mathf.Abs(p.y));
                }
                var s = transform.lossyScale;
                return new Vector2(x * Mathf.Abs(s.x), y * Mathf.Abs(s.y));
            }
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points { get => m_Points; set => m_Points = value ?? new Vector2[0]; }
        public float edgeRadius { get; set; }
        public int pointCount => m_Points.Length;
        public int edgeCount => Math.Max(0, m_Points.Length - 1);

        internal override Vector2 HalfExtents
        {
            get
            {
                float x = 0f, y = 0f;
                foreach (var p in m_Points)
                {
                    x = Mathf.Max(x, Mathf.Abs(p.x));
                    y = Mathf.Max(y, Mathf.Abs(p.y));
                }
                var s = transform.lossyScale;
                return new Vector2(x * Mathf.Abs(s.x) + edgeRadius, y * Mathf.Abs(s.y) + edgeRadius);
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float separation { get; set; }
        public float normalImpulse { get; set; }
        public float tangentImpulse { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get; set; }
        public Rigidbody2D otherRigidbody { get; set; }
        public bool enabled { get; set; }
    }

    /// <summary>A collision's data as a simulation reports it to OnCollisionEnter2D and the like:
    /// collider is the other object's collider, otherCollider this object's.</summary>
    public class Collision2D
    {
        private ContactPoint2D[] _contacts = new ContactPoint2D[0];

        public Collision2D()
        {
        }

        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            _contacts = contacts ?? new ContactPoint2D[0];
        }

        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; set; }
        public bool enabled { get; set; } = true;

        public ContactPoint2D[] contacts
        {
            get => _contacts;
            set => _contacts = value ?? new ContactPoint2D[0];
        }

        public int contactCount => _contacts.Length;
        public ContactPoint2D GetContact(int index) => _contacts[index];

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Math.Min(contacts.Length, _contacts.Length);
            Array.Copy(_contacts, contacts, n);
            return n;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 centroid { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers { get; set; }
        public bool useLayerMask { get; set; }
        public LayerMask layerMask { get; set; }

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            return this;
        }

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;
        public const int IgnoreRaycastLayer = 4;

        private static readonly HashSet<(int, int)> _ignoredPairs = new HashSet<(int, int)>();
        private static readonly HashSet<(int, int)> _ignoredLayers = new HashSet<(int, int)>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool autoSimulation { get; set; } = true;
        public static int velocityIterations { get; set; } = 8;
        public static int positionIterations { get; set; } = 3;
        public static float defaultContactOffset { get; set; } = 0.01f;

        private static (int, int) Key(Object a, Object b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null)
            {
                return;
            }
            if (ignore)
            {
                _ignoredPairs.Add(Key(collider1, collider2));
            }
            else
            {
                _ignoredPairs.Remove(Key(collider1, collider2));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            if (collider1 == null || collider2 == null)
            {
                return false;
            }
            return _ignoredPairs.Contains(Key(collider1, collider2))
                || GetIgnoreLayerCollision(collider1.gameObject.layer, collider2.gameObject.layer);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var key = layer1 < layer2 ? (layer1, layer2) : (layer2, layer1);
            if (ignore)
            {
                _ignoredLayers.Add(key);
            }
            else
            {
                _ignoredLayers.Remove(key);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return _ignoredLayers.Contains(layer1 < layer2 ? (layer1, layer2) : (layer2, layer1));
        }

        /// <summary>Every enabled collider on an active scene object.</summary>
        public static List<Collider2D> AllColliders()
        {
            var list = new List<Collider2D>();
            foreach (var c in Stubs.Engine.Registry.FindObjectsOfType<Collider2D>(false))
            {
                if (c.enabled)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        /// <summary>Whether two colliders' shapes overlap (circles exactly, other shapes as boxes).</summary>
        public static bool ShapesOverlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                float r = ca.WorldRadius + cb.WorldRadius;
                return (ca.WorldCenter - cb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (a is CircleCollider2D c1)
            {
                return CircleBox(c1, b);
            }
            if (b is CircleCollider2D c2)
            {
                return CircleBox(c2, a);
            }
            var ab = a.bounds;
            var bb = b.bounds;
            return ab.min.x <= bb.max.x && ab.max.x >= bb.min.x && ab.min.y <= bb.max.y && ab.max.y >= bb.min.y;
        }

        private static bool CircleBox(CircleCollider2D circle, Collider2D box)
        {
            var closest = box.ClosestPoint(circle.WorldCenter);
            return (closest - circle.WorldCenter).sqrMagnitude <= circle.WorldRadius * circle.WorldRadius;
        }

        private static bool Passes(Collider2D c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger);
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return OverlapPoint(point, DefaultRaycastLayers);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (var c in AllColliders())
            {
                if (Passes(c, layerMask) && c.OverlapPoint(point))
                {
                    return c;
                }
            }
            return null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<Collider2D>();
            foreach (var c in AllColliders())
            {
                if (Passes(c, layerMask) && c.OverlapPoint(point))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius)
        {
            return OverlapCircle(point, radius, DefaultRaycastLayers);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            var all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<Collider2D>();
            foreach (var c in AllColliders())
            {
                if (!Passes(c, layerMask))
                {
                    continue;
                }
                bool hit = c is CircleCollider2D cc
                    ? (cc.WorldCenter - point).sqrMagnitude <= (cc.WorldRadius + radius) * (cc.WorldRadius + radius)
                    : (c.ClosestPoint(point) - point).sqrMagnitude <= radius * radius;
                if (hit)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default(RaycastHit2D);
        }

        /// <summary>Hits along the ray, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            if (dir == Vector2.zero)
            {
                return hits.ToArray();
            }
            foreach (var c in AllColliders())
            {
                if (!Passes(c, layerMask))
                {
                    continue;
                }
                if (RayHit(c, origin, dir, out float t, out Vector2 normal) && t <= distance)
                {
                    hits.Add(new RaycastHit2D
                    {
                        collider = c,
                        distance = t,
                        point = origin + dir * t,
                        normal = normal,
                        centroid = origin + dir * t,
                        fraction = float.IsInfinity(distance) ? 0f : t / distance
                    });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static bool RayHit(Collider2D c, Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = Vector2.zero;
            if (c is CircleCollider2D cc)
            {
                var m = origin - cc.WorldCenter;
                float r = cc.WorldRadius;
                float b = Vector2.Dot(m, dir);
                float cq = m.sqrMagnitude - r * r;
                if (cq > 0f && b > 0f)
                {
                    return false;
                }
                float disc = b * b - cq;
                if (disc < 0f)
                {
                    return false;
                }
                t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
                var p = origin + dir * t;
                normal = cq <= 0f ? -dir : (p - cc.WorldCenter).normalized;
                return true;
            }
            var bounds = c.bounds;
            float tmin = 0f, tmax = float.PositiveInfinity;
            int axisHit = -1;
            float sign = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = origin[axis], d = dir[axis], lo = bounds.min[axis], hi = bounds.max[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                float s = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    s = 1f;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axisHit = axis;
                    sign = s;
                }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            t = tmin;
            normal = axisHit == 0 ? new Vector2(sign, 0f) : axisHit == 1 ? new Vector2(0f, sign) : -dir;
            return true;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        /// <summary>Runs one simulation step by hand; only when autoSimulation is off (else returns false).</summary>
        public static bool Simulate(float step)
        {
            if (autoSimulation || step <= 0f)
            {
                return false;
            }
            Stubs.Engine.PhysicsWorld.Step(step);
            return true;
        }

        /// <summary>Forgets the ignored pairs and layers and the current contacts (a fresh start).</summary>
        internal static void Reset()
        {
            _ignoredPairs.Clear();
            _ignoredLayers.Clear();
            gravity = new Vector2(0f, -9.81f);
            autoSimulation = true;
            Stubs.Engine.PhysicsWorld.Clear();
        }
    }
}
