// Stand-in engine internals (not an engine API): a small 2D physics simulation run once per fixed step
// through Engine.FixedStep (hooked up the first time a Rigidbody2D or Collider2D is made). Each step it
// integrates the bodies (gravity, forces, linear drag, constraints; kinematic bodies by their velocity),
// finds the overlapping colliders (circles, and every other shape as an axis-aligned box), pushes dynamic
// bodies out of solid contacts with restitution and friction, and sends OnCollision*2D / OnTrigger*2D to
// the scripts of both sides. Normals: a side's ContactPoint2D.normal points from the other collider
// towards its own; relativeVelocity is the other body's velocity minus its own, before the response.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    internal static class PhysicsWorld
    {
        /// <summary>Below this approach speed contacts do not bounce (so bodies come to rest).</summary>
        private const float BounceThreshold = 1f;

        /// <summary>Overlap left in place by the push-out, so resting contacts stay touching.</summary>
        private const float Slop = 0.005f;

        private const float DefaultFriction = 0.4f;

        private static Dictionary<PairKey, Contact> _touching = new Dictionary<PairKey, Contact>();

        static PhysicsWorld()
        {
            Engine.FixedStep += OnFixedStep;
        }

        /// <summary>Makes sure the simulation is hooked to the fixed step (the static constructor does it once).</summary>
        internal static void EnsureHooked()
        {
        }

        /// <summary>Forgets the current contacts without callbacks (a fresh engine).</summary>
        internal static void Clear()
        {
            _touching.Clear();
        }

        private static void OnFixedStep(float dt)
        {
            if (Physics2D.autoSimulation)
            {
                Step(dt);
            }
        }

        /// <summary>One simulation step of dt seconds: move, collide, respond, call back.</summary>
        internal static void Step(float dt)
        {
            foreach (var body in Registry.FindObjectsOfType<Rigidbody2D>(false))
            {
                Integrate(body, dt);
            }
            var shapes = new List<Shape>();
            foreach (var c in Physics2D.AllColliders())
            {
                var body = c.attachedRigidbody;
                if (body == null || body.simulated)
                {
                    shapes.Add(new Shape(c, body));
                }
            }
            var current = new Dictionary<PairKey, Contact>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    var contact = Detect(shapes[i], shapes[j]);
                    if (contact != null)
                    {
                        current[new PairKey(contact.A.Collider, contact.B.Collider, contact.Trigger)] = contact;
                    }
                }
            }
            foreach (var contact in current.Values)
            {
                if (!contact.Trigger)
                {
                    Respond(contact);
                }
            }
            var previous = _touching;
            _touching = current;
            foreach (var pair in current)
            {
                Report(pair.Value, previous.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            foreach (var pair in previous)
            {
                if (!current.ContainsKey(pair.Key))
                {
                    Report(pair.Value, "Exit");
                }
            }
        }

        private static bool IsType(Rigidbody2D body, RigidbodyType2D type)
        {
            return body != null && body.bodyType == type;
        }

        private static void Integrate(Rigidbody2D body, float dt)
        {
            if (!body.simulated || body.IsSleeping() || body.bodyType == RigidbodyType2D.Static)
            {
                return;
            }
            var v = body.velocity;
            float spin = body.angularVelocity;
            if (body.bodyType == RigidbodyType2D.Dynamic)
            {
                v += (Physics2D.gravity * body.gravityScale + body.AccumulatedForce / body.mass) * dt;
                v *= 1f / (1f + dt * body.drag);
                spin += body.AccumulatedTorque / Mathf.Max(0.0001f, body.inertia) * Mathf.Rad2Deg * dt;
                spin *= 1f / (1f + dt * body.angularDrag);
                v = Constrain(body, v);
                if (body.freezeRotation)
                {
                    spin = 0f;
                }
            }
            body.AccumulatedForce = Vector2.zero;
            body.AccumulatedTorque = 0f;
            body.velocity = v;
            body.angularVelocity = spin;
            if (v != Vector2.zero)
            {
                body.position += v * dt;
            }
            if (spin != 0f)
            {
                body.rotation += spin * dt;
            }
        }

        /// <summary>The vector with the body's frozen position axes zeroed.</summary>
        private static Vector2 Constrain(Rigidbody2D body, Vector2 v)
        {
            var frozen = body.constraints;
            return new Vector2((frozen & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0f : v.x, (frozen & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0f : v.y);
        }

        // ---- detection ----

        private static Contact Detect(Shape a, Shape b)
        {
            if (a.Body != null && a.Body == b.Body)
            {
                return null;
            }
            bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
            if (trigger ? a.Body == null && b.Body == null : !IsType(a.Body, RigidbodyType2D.Dynamic) && !IsType(b.Body, RigidbodyType2D.Dynamic))
            {
                return null;
            }
            if (Physics2D.GetIgnoreCollision(a.Collider, b.Collider))
            {
                return null;
            }
            Vector2 normal, point;
            float depth;
            bool hit;
            if (a.IsCircle && b.IsCircle)
            {
                hit = CircleCircle(a, b, out normal, out depth, out point);
            }
            else if (a.IsCircle)
            {
                hit = CircleBox(a, b, out normal, out depth, out point);
                normal = -normal;
            }
            else if (b.IsCircle)
            {
                hit = CircleBox(b, a, out normal, out depth, out point);
            }
            else
            {
                hit = BoxBox(a, b, out normal, out depth, out point);
            }
            if (!hit)
            {
                return null;
            }
            return new Contact
            {
                A = a,
                B = b,
                Trigger = trigger,
                Normal = normal,
                Depth = depth,
                Point = point,
                VelocityA = VelocityOf(a.Body),
                VelocityB = VelocityOf(b.Body)
            };
        }

        private static Vector2 VelocityOf(Rigidbody2D body)
        {
            return body == null || body.bodyType == RigidbodyType2D.Static ? Vector2.zero : body.velocity;
        }

        /// <summary>Normal from a to b.</summary>
        private static bool CircleCircle(Shape a, Shape b, out Vector2 normal, out float depth, out Vector2 point)
        {
            var d = b.Center - a.Center;
            float dist = d.magnitude;
            normal = dist > 1e-6f ? d / dist : Vector2.up;
            depth = a.Radius + b.Radius - dist;
            point = a.Center + normal * (a.Radius - depth / 2f);
            return depth >= 0f;
        }

        /// <summary>Normal from the box to the circle.</summary>
        private static bool CircleBox(Shape circle, Shape box, out Vector2 normal, out float depth, out Vector2 point)
        {
            var c = circle.Center;
            var min = box.Center - box.Half;
            var max = box.Center + box.Half;
            var closest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
            var d = c - closest;
            if (d != Vector2.zero)
            {
                float dist = d.magnitude;
                normal = d / dist;
                depth = circle.Radius - dist;
                point = closest;
                return depth >= 0f;
            }
            // the centre is inside the box: out through the nearest face
            var local = c - box.Center;
            float dx = box.Half.x - Mathf.Abs(local.x);
            float dy = box.Half.y - Mathf.Abs(local.y);
            if (dx < dy)
            {
                normal = new Vector2(local.x < 0f ? -1f : 1f, 0f);
                point = new Vector2(box.Center.x + normal.x * box.Half.x, c.y);
                depth = circle.Radius + dx;
            }
            else
            {
                normal = new Vector2(0f, local.y < 0f ? -1f : 1f);
                point = new Vector2(c.x, box.Center.y + normal.y * box.Half.y);
                depth = circle.Radius + dy;
            }
            return true;
        }

        /// <summary>Normal from a to b, along the axis of least overlap.</summary>
        private static bool BoxBox(Shape a, Shape b, out Vector2 normal, out float depth, out Vector2 point)
        {
            var d = b.Center - a.Center;
            float ox = a.Half.x + b.Half.x - Mathf.Abs(d.x);
            float oy = a.Half.y + b.Half.y - Mathf.Abs(d.y);
            var lo = Vector2.Max(a.Center - a.Half, b.Center - b.Half);
            var hi = Vector2.Min(a.Center + a.Half, b.Center + b.Half);
            point = (lo + hi) / 2f;
            if (ox < oy)
            {
                normal = new Vector2(d.x < 0f ? -1f : 1f, 0f);
                depth = ox;
            }
            else
            {
                normal = new Vector2(0f, d.y < 0f ? -1f : 1f);
                depth = oy;
            }
            return ox >= 0f && oy >= 0f;
        }

        // ---- response ----

        private static void Respond(Contact c)
        {
            var bodyA = c.A.Body;
            var bodyB = c.B.Body;
            float wa = IsType(bodyA, RigidbodyType2D.Dynamic) ? 1f / bodyA.mass : 0f;
            float wb = IsType(bodyB, RigidbodyType2D.Dynamic) ? 1f / bodyB.mass : 0f;
            float w = wa + wb;
            if (w <= 0f)
            {
                return;
            }
            var n = c.Normal;
            float push = Mathf.Max(0f, c.Depth - Slop) / w;
            if (push > 0f)
            {
                if (wa > 0f)
                {
                    bodyA.position += Constrain(bodyA, -n * push * wa);
                }
                if (wb > 0f)
                {
                    bodyB.position += Constrain(bodyB, n * push * wb);
                }
            }
            var va = VelocityOf(bodyA);
            var vb = VelocityOf(bodyB);
            var rel = vb - va;
            float vn = Vector2.Dot(rel, n);
            if (vn >= 0f)
            {
                return;
            }
            float bounce = vn < -BounceThreshold ? Mathf.Max(Bounciness(c.A), Bounciness(c.B)) : 0f;
            float jn = -(1f + bounce) * vn / w;
            var impulse = n * jn;
            var tangent = rel - n * vn;
            if (tangent.sqrMagnitude > 1e-12f)
            {
                float speed = tangent.magnitude;
                float friction = Mathf.Sqrt(Friction(c.A) * Friction(c.B));
                float jt = Mathf.Min(speed / w, friction * jn);
                impulse -= tangent / speed * jt;
            }
            if (wa > 0f)
            {
                bodyA.velocity = Constrain(bodyA, va - impulse * wa);
            }
            if (wb > 0f)
            {
                bodyB.velocity = Constrain(bodyB, vb + impulse * wb);
            }
        }

        private static PhysicsMaterial2D Material(Shape s)
        {
            return s.Collider.sharedMaterial != null ? s.Collider.sharedMaterial : s.Body != null ? s.Body.sharedMaterial : null;
        }

        private static float Bounciness(Shape s)
        {
            var m = Material(s);
            return m != null ? m.bounciness : 0f;
        }

        private static float Friction(Shape s)
        {
            var m = Material(s);
            return m != null ? m.friction : DefaultFriction;
        }

        // ---- callbacks ----

        /// <summary>Sends OnCollision{phase}2D or OnTrigger{phase}2D to both sides.</summary>
        private static void Report(Contact c, string phase)
        {
            if (c.Trigger)
            {
                string message = "OnTrigger" + phase + "2D";
                Send(c.A, message, c.B.Collider);
                Send(c.B, message, c.A.Collider);
                return;
            }
            string name = "OnCollision" + phase + "2D";
            Send(c.A, name, Describe(c, c.A, c.B, -c.Normal, c.VelocityB - c.VelocityA));
            Send(c.B, name, Describe(c, c.B, c.A, c.Normal, c.VelocityA - c.VelocityB));
        }

        private static Collision2D Describe(Contact c, Shape self, Shape other, Vector2 normal, Vector2 relativeVelocity)
        {
            var point = new ContactPoint2D
            {
                point = c.Point,
                normal = normal,
                separation = -c.Depth,
                relativeVelocity = relativeVelocity,
                collider = other.Collider,
                otherCollider = self.Collider,
                rigidbody = other.Body,
                otherRigidbody = self.Body,
                enabled = true
            };
            return new Collision2D(other.Collider, self.Collider, relativeVelocity, point);
        }

        /// <summary>To the scripts on the collider's object and, when different, on its body's object
        /// (disabled scripts too, as the engine does; Messages.Send skips inactive objects).</summary>
        private static void Send(Shape self, string message, object arg)
        {
            if (!Object.IsAlive(self.Collider))
            {
                return;
            }
            var own = self.Collider.gameObject;
            Messages.Send(own, message, arg, true, SendMessageOptions.DontRequireReceiver);
            if (Object.IsAlive(self.Body) && self.Body.gameObject != own)
            {
                Messages.Send(self.Body.gameObject, message, arg, true, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>A collider as placed this step: world centre, radius (circles) or half extents (boxes).</summary>
        private sealed class Shape
        {
            internal readonly Collider2D Collider;
            internal readonly Rigidbody2D Body;
            internal readonly bool IsCircle;
            internal readonly Vector2 Center;
            internal readonly Vector2 Half;
            internal readonly float Radius;

            internal Shape(Collider2D collider, Rigidbody2D body)
            {
                Collider = collider;
                Body = body;
                Center = collider.WorldCenter;
                Half = collider.HalfExtents;
                if (collider is CircleCollider2D circle)
                {
                    IsCircle = true;
                    Radius = circle.WorldRadius;
                }
            }
        }

        /// <summary>A touching pair found in a step; Normal points from A to B.</summary>
        private sealed class Contact
        {
            internal Shape A;
            internal Shape B;
            internal bool Trigger;
            internal Vector2 Normal;
            internal float Depth;
            internal Vector2 Point;
            internal Vector2 VelocityA;
            internal Vector2 VelocityB;
        }

        private readonly struct PairKey : IEquatable<PairKey>
        {
            private readonly int _a;
            private readonly int _b;
            private readonly bool _trigger;

            internal PairKey(Collider2D a, Collider2D b, bool trigger)
            {
                int x = a.GetInstanceID();
                int y = b.GetInstanceID();
                _a = Math.Min(x, y);
                _b = Math.Max(x, y);
                _trigger = trigger;
            }

            public bool Equals(PairKey other) => _a == other._a && _b == other._b && _trigger == other._trigger;
            public override bool Equals(object obj) => obj is PairKey other && Equals(other);
            public override int GetHashCode() => HashCode.Combine(_a, _b, _trigger);
        }
    }
}
