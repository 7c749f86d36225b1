// Stand-in for the Unity engine: plain physics (box bounds, triggers, collisions, CharacterController).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds b)
        {
            Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
            // Strict comparisons, so boxes that only touch do not intersect, unlike Unity's
            // Bounds.Intersects, which counts touching faces.
            return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
        }
    }

    public abstract class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody>(); }
        }

        // Local box (center, half size) before the transform is applied.
        internal abstract Bounds LocalBox { get; }

        public Bounds bounds
        {
            get
            {
                var box = LocalBox;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                for (int i = 0; i < 8; i++)
                {
                    var p = box.center + new Vector3((i & 1) == 0 ? -box.extents.x : box.extents.x, (i & 2) == 0 ? -box.extents.y : box.extents.y, (i & 4) == 0 ? -box.extents.z : box.extents.z);
                    p = transform.TransformPoint(p);
                    lo = Vector3.Min(lo, p);
                    hi = Vector3.Max(hi, p);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        internal bool Solid
        {
            get { return _enabled && !isTrigger && !_destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// Contacts use this axis-aligned cube, so corners of the cube register hits that a round
        /// Unity sphere would miss; capsules and CharacterController are boxed the same way.
        /// </summary>
        internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public CharacterController controller { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    // A vertical capsule, treated as a box, that moves by Move and stops at solid colliders.
    public class CharacterController : Collider
    {
        private const float Skin = 0.001f;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); } }

        public Vector3 velocity { get; private set; }
        /// <summary>
        /// Always false, unlike Unity, which reports true when the last Move touched something
        /// below.
        /// </summary>
        public bool isGrounded { get { return false; } }

        /// <summary>
        /// No slope limit, step offset or min move distance apply here, unlike Unity; motion is
        /// resolved in at most three box sweeps.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!Solid) return CollisionFlags.None;
            var flags = CollisionFlags.None;
            Vector3 start = transform.position, dir = motion.normalized;
            var hits = new List<ControllerColliderHit>();
            for (int pass = 0; pass < 3 && motion.sqrMagnitude > 1e-12f; pass++)
            {
                Bounds me = bounds;
                float best = 1f;
                int axis = -1;
                Collider hit = null;
                foreach (var other in Physics.Colliders())
                {
                    if (!other.Solid || other.gameObject == gameObject) continue;
                    float t = Physics.Sweep(me, motion, other.bounds, out int a);
                    if (t < best)
                    {
                        best = t;
                        axis = a;
                        hit = other;
                    }
                }
                if (hit == null)
                {
                    transform.position += motion;
                    break;
                }
                var normal = Vector3.zero;
                float m = axis == 0 ? motion.x : axis == 1 ? motion.y : motion.z;
                float sign = m > 0 ? -1f : 1f;
                if (axis == 0) normal.x = sign;
                else if (axis == 1) normal.y = sign;
                else normal.z = sign;
                float len = motion.magnitude;
                float travel = Math.Max(0f, best - Skin / len);
                transform.position += motion * travel;
                motion = motion * (1f - travel);
                if (axis == 0) motion.x = 0;
                else if (axis == 1) motion.y = 0;
                else motion.z = 0;
                flags |= axis == 1 ? (sign > 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
                // The capsule is round: touching an edge off its centre, the motion slides along its side instead of stopping.
                Bounds ob = hit.bounds, now = bounds;
                int p = 2 - axis;
                if (axis != 1 && (now.center[p] < ob.min[p] || now.center[p] > ob.max[p]))
                {
                    float side = now.center[p] < ob.min[p] ? -1f : 1f;
                    float d = side < 0 ? ob.min[p] - now.center[p] : now.center[p] - ob.max[p], r = now.extents[p];
                    normal[p] = side * d;
                    normal[axis] = sign * (float)Math.Sqrt(Math.Max(0f, r * r - d * d));
                    normal = normal.normalized;
                    motion[axis] = m * (1f - travel);
                    motion -= Math.Min(0f, Vector3.Dot(motion, normal)) * normal;
                    if (motion[axis] * m > 0f)
                    {
                        motion[p] += side * Math.Min(Math.Abs(motion[axis]), r - d + 2f * Skin);
                        motion[axis] = 0f;
                    }
                }
                hits.Add(new ControllerColliderHit { collider = hit, controller = this, normal = normal, point = transform.position - normal * radius, moveDirection = dir });
            }
            float dt = Time.deltaTime;
            velocity = dt > 0 ? (transform.position - start) / dt : Vector3.zero;
            foreach (var h in hits) Engine.SendAll(gameObject, "OnControllerColliderHit", h);
            return flags;
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> _contacts = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.SceneObjects())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components)
                {
                    if (c is Collider col && col.enabled && !c._destroyed) list.Add(col);
                }
            }
            return list;
        }

        // Time of first contact (0..1) of box a moving by motion against box b; 1 or more if none.
        // Boxes already overlapping at the start are ignored, so nothing gets stuck.
        internal static float Sweep(Bounds a, Vector3 motion, Bounds b, out int axis)
        {
            axis = -1;
            float enter = float.NegativeInfinity, exit = 1f;
            bool overlapping = true;
            for (int i = 0; i < 3; i++)
            {
                float amin = i == 0 ? a.min.x : i == 1 ? a.min.y : a.min.z;
                float amax = i == 0 ? a.max.x : i == 1 ? a.max.y : a.max.z;
                float bmin = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
                float bmax = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                float v = i == 0 ? motion.x : i == 1 ? motion.y : motion.z;
                if (!(amin < bmax && bmin < amax)) overlapping = false;
                if (Math.Abs(v) < 1e-9f)
                {
                    if (!(amin < bmax && bmin < amax)) return 2f;
                    continue;
                }
                float t0 = (bmin - amax) / v, t1 = (bmax - amin) / v;
                if (t0 > t1) (t0, t1) = (t1, t0);
                if (t0 > enter)
                {
                    enter = t0;
                    axis = i;
                }
                exit = Math.Min(exit, t1);
            }
            if (overlapping || axis < 0 || enter < 0f || enter > exit || enter >= 1f) return 2f;
            return enter;
        }

        // Sends OnTriggerEnter / OnCollisionEnter / OnCollisionStay for overlapping pairs (once a frame).
        internal static void Simulate()
        {
            // Only enter and collision-stay messages are sent; OnTriggerStay, OnTriggerExit and
            // OnCollisionExit never are, unlike Unity.
            var cols = Colliders();
            var boxes = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) boxes[i] = cols[i].bounds;
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j]) || !Alive(a) || !Alive(b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger ? !(Body(a) || Body(b)) : !(Moving(a) || Moving(b))) continue;
                    var key = (a, b);
                    now.Add(key);
                    bool enter = !_contacts.Contains(key);
                    if (trigger)
                    {
                        if (enter) Send(a, b, "OnTriggerEnter", b, a);
                    }
                    else
                    {
                        Send(a, b, enter ? "OnCollisionEnter" : "OnCollisionStay", Hit(b, boxes[j], boxes[i]), Hit(a, boxes[i], boxes[j]));
                    }
                }
            }
            _contacts = now;
        }

        private static bool Alive(Collider c)
        {
            return c.enabled && !c._destroyed && c.gameObject.activeInHierarchy;
        }

        private static bool Body(Collider c)
        {
            return c is CharacterController || c.attachedRigidbody != null;
        }

        private static bool Moving(Collider c)
        {
            var rb = c.attachedRigidbody;
            return rb != null && !rb.isKinematic;
        }

        private static void Send(Collider a, Collider b, string message, object toA, object toB)
        {
            if (a && a.gameObject.activeInHierarchy) Engine.SendAll(a.gameObject, message, toA);
            if (b && b.gameObject.activeInHierarchy) Engine.SendAll(b.gameObject, message, toB);
        }

        // The collision seen by the object of box "self": the normal points from the other into it,
        // along the axis of least overlap.
        private static Collision Hit(Collider other, Bounds otherBox, Bounds self)
        {
            Vector3 d = self.center - otherBox.center;
            Vector3 o = self.extents + otherBox.extents - new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z));
            var n = o.x <= o.y && o.x <= o.z ? new Vector3(Math.Sign(d.x), 0, 0) : o.y <= o.z ? new Vector3(0, Math.Sign(d.y), 0) : new Vector3(0, 0, Math.Sign(d.z));
            // The single contact is the midpoint of the two box centres, not a point on the
            // surfaces as Unity computes.
            return new Collision { collider = other, contacts = new[] { new ContactPoint { point = (self.center + otherBox.center) * 0.5f, normal = n } } };
        }
    }
}
