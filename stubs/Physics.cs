// Stand-in for the Unity engine: a plain physics step. Spheres and axis-aligned boxes, no rotation
// physics, no friction: bodies move by their velocity, overlapping pairs get the trigger and
// collision messages, and solid pairs are pushed apart with an elastic bounce along the normal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// Stored but never read by the simulation, so every mode behaves as discrete stepping; in
        /// Unity the continuous modes sweep fast bodies to catch collisions between steps.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode;

        internal bool Dynamic => !isKinematic;
        /// <summary>
        /// Only the Y position freeze is honoured here. The other constraint flags, including
        /// FreezeRotation, have no effect, whereas Unity enforces every flag.
        /// </summary>
        internal bool FrozenY => (constraints & RigidbodyConstraints.FreezePositionY) != 0;

        /// <summary>
        /// The velocity changes at once, scaled by Engine.FrameTime for Force and Acceleration, and
        /// even on a kinematic body. In Unity, AddForce has no effect on kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float step = Engine.FrameTime;
            velocity += mode == ForceMode.Force ? force / mass * step
                : mode == ForceMode.Acceleration ? force * step
                : mode == ForceMode.Impulse ? force / mass : force;
        }

        internal void Move(Vector3 delta)
        {
            if (FrozenY)
            {
                delta.y = 0;
            }
            transform.position += delta;
        }
    }

    public abstract class Collider : Component
    {
        static int count;
        internal readonly int id = ++count;
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract Vector3 Center { get; }
        // Distance from a point to the surface; 0 or less inside.
        internal abstract float Distance(Vector3 p);

        // Distance along a unit direction to the surface; origins inside do not hit.
        internal abstract bool Raycast(Vector3 origin, Vector3 dir, out float distance);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal override Vector3 Center => transform.TransformPoint(center);

        internal float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override float Distance(Vector3 p) => (p - Center).magnitude - WorldRadius;

        internal override bool Raycast(Vector3 origin, Vector3 dir, out float distance)
        {
            var oc = origin - Center;
            float b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - WorldRadius * WorldRadius, disc = b * b - c;
            distance = -b - MathF.Sqrt(Math.Max(disc, 0));
            return c > 0 && disc >= 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override Vector3 Center => transform.TransformPoint(center);

        /// <summary>
        /// Rotation is ignored: the box is the local size times the absolute lossy scale, centred
        /// on Center. In Unity the collider turns with its transform, and bounds is the world box
        /// that encloses the rotated shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(Center, Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }

        internal Vector3 ClosestPoint(Vector3 p)
        {
            var b = bounds;
            return new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
        }

        internal override float Distance(Vector3 p) => (ClosestPoint(p) - p).magnitude;

        internal override bool Raycast(Vector3 origin, Vector3 dir, out float distance)
        {
            var b = bounds;
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float min = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, max = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < min || o > max)
                    {
                        far = -1;
                    }
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return Distance(origin) > 0 && near <= far;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Read-only here, unlike Unity's Physics.gravity, which is a settable property.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        internal static IEnumerable<T> Active<T>() => Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Layer 2 is the engine's Ignore Raycast layer; triggers are hit as the engine's default.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Active<Collider>())
            {
                if (c.enabled && c.gameObject.layer != 2 && c.Raycast(ray.origin, ray.direction, out var d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        }

        internal static void Simulate(float step)
        {
            foreach (var body in Active<Rigidbody>().Where(b => b.Dynamic))
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * step;
                }
                if (body.FrozenY)
                {
                    body.velocity.y = 0;
                }
                body.Move(body.velocity * step);
            }
            var colliders = Active<Collider>().Where(c => c.enabled).Select(c => (c, rb: c.attachedRigidbody)).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, ra) = colliders[i];
                    var (b, rb) = colliders[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !Overlap(a, b, out var normal, out var depth, out var point))
                    {
                        continue;
                    }
                    var key = a.id < b.id ? (a, b) : (b, a);
                    touching.Add(key);
                    bool entered = !contacts.ContainsKey(key);
                    contacts[key] = true;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Message(a, ra, entered ? "OnTriggerEnter" : "OnTriggerStay", b);
                        Message(b, rb, entered ? "OnTriggerEnter" : "OnTriggerStay", a);
                    }
                    else if ((ra != null && ra.Dynamic) || (rb != null && rb.Dynamic))
                    {
                        var impulse = Bounce(ra, rb, normal, depth);
                        // A new contact sends both OnCollisionEnter and OnCollisionStay in the
                        // same step. Unity sends only OnCollisionEnter on the first step of a
                        // contact and OnCollisionStay from the next step on.
                        foreach (var m in entered ? new[] { "OnCollisionEnter", "OnCollisionStay" } : new[] { "OnCollisionStay" })
                        {
                            var contact = new[] { new ContactPoint { point = point, normal = normal } };
                            Message(a, ra, m, new Collision { gameObject = b.gameObject, collider = b, rigidbody = rb, impulse = impulse, contacts = contact });
                            Message(b, rb, m, new Collision { gameObject = a.gameObject, collider = a, rigidbody = ra, impulse = impulse, contacts = contact });
                        }
                    }
                }
            }
            foreach (var key in contacts.Keys.Where(k => !touching.Contains(k)).ToArray())
            {
                contacts.Remove(key);
                // Only pairs with a trigger get an exit message. When two solid colliders
                // separate, no OnCollisionExit is sent, although Unity sends one.
                if (key.Item1.isTrigger || key.Item2.isTrigger)
                {
                    Message(key.Item1, key.Item1.attachedRigidbody, "OnTriggerExit", key.Item2);
                    Message(key.Item2, key.Item2.attachedRigidbody, "OnTriggerExit", key.Item1);
                }
            }
            foreach (var system in Engine.Live().SelectMany(g => g.components.OfType<ParticleSystem>()).ToArray())
            {
                system.Simulate(step);
            }
        }

        // To the collider's object and to its body's object where that is another one.
        static void Message(Collider c, Rigidbody rb, string message, object argument)
        {
            foreach (var go in rb != null && rb.gameObject != c.gameObject ? new[] { c.gameObject, rb.gameObject } : new[] { c.gameObject })
            {
                if (go.IsLive && go.activeInHierarchy)
                {
                    go.SendMessage(message, argument);
                }
            }
        }

        // normal points from a to b; point lies on a's surface.
        static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth, out Vector3 point)
        {
            if (a is BoxCollider && b is SphereCollider)
            {
                bool hit = Overlap(b, a, out normal, out depth, out point);
                normal = -normal;
                return hit;
            }
            normal = Vector3.up;
            depth = 0;
            point = a.Center;
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                var d = sb.Center - sa.Center;
                depth = sa.WorldRadius + sb.WorldRadius - d.magnitude;
                normal = d.magnitude > 1e-6f ? d.normalized : Vector3.up;
                point = sa.Center + normal * sa.WorldRadius;
                return depth > 1e-4f;
            }
            var box = ((BoxCollider)b).bounds;
            if (a is SphereCollider s)
            {
                var c = s.Center;
                var closest = ((BoxCollider)b).ClosestPoint(c);
                if (closest != c)
                {
                    depth = s.WorldRadius - (closest - c).magnitude;
                    normal = (closest - c).normalized;
                    point = closest;
                    return depth > 1e-4f;
                }
                return BoxPush(new Bounds(c, Vector3.zero), box, s.WorldRadius, out normal, out depth, out point);
            }
            return BoxPush(((BoxCollider)a).bounds, box, 0, out normal, out depth, out point);
        }

        // Axis of least penetration between two boxes (a sphere's centre as an empty box).
        static bool BoxPush(Bounds a, Bounds b, float extra, out Vector3 normal, out float depth, out Vector3 point)
        {
            var push = new[] { Math.Min(a.max.x - b.min.x, b.max.x - a.min.x), Math.Min(a.max.y - b.min.y, b.max.y - a.min.y), Math.Min(a.max.z - b.min.z, b.max.z - a.min.z) };
            int axis = Array.IndexOf(push, push.Min());
            var offset = b.center - a.center;
            float sign = (axis == 0 ? offset.x : axis == 1 ? offset.y : offset.z) >= 0 ? 1 : -1;
            normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            depth = push[axis] + extra;
            point = a.center;
            return push.Min() > 0;
        }

        // Pushes the pair apart and swaps their velocities along the normal by their masses; a
        // collider with no dynamic body does not move. Returns the change of momentum.
        static Vector3 Bounce(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            bool da = ra != null && ra.Dynamic, db = rb != null && rb.Dynamic;
            float ma = da ? ra.mass : 0, mb = db ? rb.mass : 0;
            if (da)
            {
                ra.Move(-n * (db ? depth * mb / (ma + mb) : depth));
            }
            if (db)
            {
                rb.Move(n * (da ? depth * ma / (ma + mb) : depth));
            }
            float va = da ? Vector3.Dot(ra.velocity, n) : 0, vb = db ? Vector3.Dot(rb.velocity, n) : 0;
            if (va - vb <= 0)
            {
                return Vector3.zero;
            }
            // The bounce is fully elastic, with no friction and no physic material. With Unity's
            // default material (bounciness 0), bodies do not rebound like this.
            float newA = da && db ? ((ma - mb) * va + 2 * mb * vb) / (ma + mb) : 2 * vb - va;
            float newB = da && db ? ((mb - ma) * vb + 2 * ma * va) / (ma + mb) : 2 * va - vb;
            if (da)
            {
                ra.velocity += n * (newA - va);
            }
            if (db)
            {
                rb.velocity += n * (newB - vb);
            }
            return n * (da ? ma * (newA - va) : mb * (newB - vb));
        }
    }
}
