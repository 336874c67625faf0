// Stand-in for the Unity engine: plain physics with axis-aligned boxes only. Bodies fall under
// gravity, are pushed out of the solid colliders they overlap, and trigger and collision messages
// are sent when contacts begin or end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStub;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal Rigidbody body => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    /// <summary>
    /// No rotation is simulated, so freezeRotation, constraints, collisionDetectionMode and
    /// interpolation are stored but change nothing, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public bool useGravity = true, isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.body : null;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> ignored = new(), contacts = new();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction q) =>
            Engine.Live<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>Nearest box hit; as in Unity, boxes that hold the origin are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = ~0, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var d = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (var c in Query(layerMask, queryTriggerInteraction))
            {
                var b = c.bounds;
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                float near = float.NegativeInfinity, far = maxDistance;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f) { miss |= o[i] < lo[i] || o[i] > hi[i]; continue; }
                    float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; axis = i; }
                    far = Math.Min(far, t2);
                }
                if (miss || axis < 0 || near < 0f || near > far || (hitInfo.collider != null && near >= hitInfo.distance)) continue;
                var n = new float[3];
                n[axis] = -Math.Sign(dir[axis]);
                hitInfo = new RaycastHit { point = origin + d * near, normal = new Vector3(n[0], n[1], n[2]), distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Query(layerMask, queryTriggerInteraction).Where(c =>
            {
                Bounds b = c.bounds;
                var closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();

        /// <summary>Overlap of two boxes on each axis; all positive means they overlap.</summary>
        static Vector3 Overlap(Bounds a, Bounds b) => new Vector3(
            Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x),
            Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y),
            Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z));

        static void Tell(Collider self, string message, object other)
        {
            // Only scripts on the collider's own object are told, whereas Unity also sends
            // collision messages to scripts on the object of the Rigidbody the collider belongs
            // to.
            foreach (var m in self.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(m, message, other);
        }

        internal static void Step(float dt)
        {
            var colliders = Engine.Live<Collider>();
            foreach (var rb in Engine.Live<Rigidbody>().Where(r => !r.isKinematic))
            {
                // Gravity is fixed at 9.81 straight down, where Unity uses the Physics.gravity
                // setting.
                if (rb.useGravity) rb.linearVelocity += Vector3.down * 9.81f * dt;
                rb.transform.position += rb.linearVelocity * dt;
                foreach (var own in colliders.Where(c => !c.isTrigger && c.body == rb))
                    foreach (var other in colliders.Where(c => !c.isTrigger && c.body != rb && !ignored.Contains((own, c))))
                    {
                        var a = own.bounds;
                        var b = other.bounds;
                        var o = Overlap(a, b);
                        if (o.x <= 0f || o.y <= 0f || o.z <= 0f) continue;
                        var push = o.y <= o.x && o.y <= o.z ? new Vector3(0f, Math.Sign(a.center.y - b.center.y + 1e-6f) * o.y, 0f)
                            : o.x <= o.z ? new Vector3(Math.Sign(a.center.x - b.center.x + 1e-6f) * o.x, 0f, 0f)
                            : new Vector3(0f, 0f, Math.Sign(a.center.z - b.center.z + 1e-6f) * o.z);
                        rb.transform.position += push;
                        var v = rb.linearVelocity;
                        if (push.x * v.x < 0f) v.x = 0f;
                        if (push.y * v.y < 0f) v.y = 0f;
                        if (push.z * v.z < 0f) v.z = 0f;
                        rb.linearVelocity = v;
                    }
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    var ra = a.body;
                    var rb = b.body;
                    if ((ra == null && rb == null) || ra == rb || ignored.Contains((a, b))) continue;
                    var o = Overlap(a.bounds, b.bounds);
                    if (o.x > -0.01f && o.y > -0.01f && o.z > -0.01f) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                if (!a || !b) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                Tell(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision { collider = b });
                Tell(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision { collider = a });
            }
            // Only pairs with a trigger get an exit message, and no stay messages are sent, unlike
            // Unity, which also sends OnCollisionExit and the Stay messages.
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToList())
                if (a && b && (a.isTrigger || b.isTrigger))
                {
                    Tell(a, "OnTriggerExit", b);
                    Tell(b, "OnTriggerExit", a);
                }
            contacts.Clear();
            contacts.UnionWith(now);
        }
    }
}
