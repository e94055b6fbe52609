// Stand-in for Unity's physics: box, sphere and mesh colliders as world-space shapes, raycasts,
// trigger messages, CharacterController.Move and a plain Rigidbody (velocity, gravity, forces).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Gives the collider's own transform only; Unity gives the transform of the hit rigidbody
        /// when there is one, and the collider's otherwise.
        /// </summary>
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        private bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { if (isEnabled != value) Engine.Version++; isEnabled = value; } }
        public bool isTrigger;

        public virtual Bounds bounds { get { return Box(Vector3.zero, Vector3.one); } }

        internal bool Live { get { return enabled && !destroyed && gameObject.InScene && gameObject.activeInHierarchy; } }

        /// <summary>
        /// The world box is the upright hull of the eight transformed corners, so a rotated box
        /// collider acts as a larger axis-aligned box for overlaps, raycasts and normals, whereas
        /// Unity tests the oriented box.
        /// </summary>
        protected Bounds Box(Vector3 center, Vector3 size)
        {
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }

        internal virtual bool Contains(Vector3 p)
        {
            Bounds b = FrameBounds;
            return p.x > b.min.x && p.x < b.max.x && p.y > b.min.y && p.y < b.max.y && p.z > b.min.z && p.z < b.max.z;
        }

        /// <summary>Distance along the ray to where it enters the box; 0 when the origin is inside.</summary>
        internal virtual bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 o = ray.origin, d = ray.direction, a = FrameBounds.min, b = FrameBounds.max;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0) { if (o[i] < a[i] || o[i] > b[i]) return false; continue; }
                double t1 = (a[i] - o[i]) / (double)d[i], t2 = (b[i] - o[i]) / (double)d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            distance = (float)Math.Max(tmin, 0);
            return true;
        }

        [NonSerialized] Bounds frameBounds;
        [NonSerialized] int boundsFrame = -1;

        /// <summary>The world box as it was when first asked this frame.</summary>
        internal Bounds FrameBounds
        {
            get
            {
                if (boundsFrame != Engine.FrameCount) { frameBounds = bounds; boundsFrame = Engine.FrameCount; }
                return frameBounds;
            }
        }

        internal void Moved() { boundsFrame = -1; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return Box(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2); } }

        internal override bool Contains(Vector3 p) { return (p - FrameBounds.center).sqrMagnitude < FrameBounds.extents.x * FrameBounds.extents.x; }

        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 oc = ray.origin - FrameBounds.center;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - FrameBounds.extents.x * FrameBounds.extents.x;
            float disc = b * b - c;
            distance = 0;
            if (disc < 0) return false;
            distance = -b - Mathf.Sqrt(disc);
            if (distance < 0) distance = -b + Mathf.Sqrt(disc);
            return distance >= 0;
        }
    }

    public class MeshCollider : Collider
    {
        /// <summary>
        /// Acts as the renderer's box, or as a unit box when there is no renderer; Unity's mesh
        /// collider tests the mesh's own triangles.
        /// </summary>
        public override Bounds bounds
        {
            get { Renderer r = GetComponent<Renderer>(); return r ? r.bounds : Box(Vector3.zero, Vector3.one); }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f, stepOffset = 0.4f;   // over a lying wand, not onto a potion or a built floor
        /// <summary>
        /// isGrounded and velocity are writable fields here; in Unity both are read-only properties
        /// that only Move updates.
        /// </summary>
        [NonSerialized] public bool isGrounded;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] List<Collider> inside = new List<Collider>();

        /// <summary>
        /// A box two radii wide and height tall stands in for Unity's capsule, so its corners
        /// collide where Unity's rounded ends and sides would slip past.
        /// </summary>
        public override Bounds bounds { get { return Box(center, new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2)); } }

        /// <summary>Moves by motion, sliding along solid colliders: each axis that would enter one is held back. It steps up
        /// only onto what lies within stepOffset of its feet; what it already stands in higher up (a wand dropped at its
        /// feet) neither lifts nor holds it.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            Vector3 start = transform.position;
            isGrounded = false;
            inside.Clear();
            inside.AddRange(Blockers().Where(c => c.FrameBounds.max.y > bounds.min.y + stepOffset));
            foreach (Vector3 axis in new[] { Vector3.right, Vector3.forward })
            {
                Vector3 before = transform.position;
                transform.position = before + axis * Vector3.Dot(motion, axis);
                if (Blocker() == null) continue;
                transform.position += Vector3.up * stepOffset;
                if (Blocker() != null) { transform.position = before; flags |= CollisionFlags.Sides; }
            }
            if (motion.y != 0)
            {
                Vector3 before = transform.position;
                float fromBottom = bounds.min.y;
                transform.position = before + Vector3.up * motion.y;
                List<Collider> hit = Blockers(fromBottom);
                if (hit.Count > 0 && motion.y < 0)
                {
                    transform.position += Vector3.up * (hit.Max(c => c.FrameBounds.max.y) - bounds.min.y);
                    if (Blocker() != null) transform.position = before;
                    isGrounded = true;
                    flags |= CollisionFlags.Below;
                }
                else if (hit.Count > 0) { transform.position = before; flags |= CollisionFlags.Above; }
            }
            velocity = (transform.position - start) / Time.deltaTime;
            Moved();
            return flags;
        }

        Collider Blocker() { return Blockers().FirstOrDefault(); }

        /// <summary>The solid colliders in the way; a fall from fromBottom sweeps the whole way down, so a fast one
        /// cannot pass through a thin floor.</summary>
        List<Collider> Blockers(float fromBottom = float.NegativeInfinity)
        {
            Bounds own = bounds;
            if (own.max.y < fromBottom) own.max = new Vector3(own.max.x, fromBottom, own.max.z);
            return Physics.Colliders().Where(c => !c.isTrigger && !c.transform.IsChildOf(transform) && !inside.Contains(c)
                && Physics.Overlap(this, own, c, c.FrameBounds, 1e-3f)).ToList();
        }
    }

    /// <summary>
    /// Has no mass, and AddForce changes velocity at once by force times the fixed step. Unity
    /// divides by mass, with a default of 1, and applies the force at the next physics step.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true, isKinematic;

        /// <summary>Changes the velocity by force over one physics step.</summary>
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>Rays pass through objects on this layer.</summary>
        static readonly int unseenByRays = LayerMask.NameToLayer("Ignore Raycast");
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static (int version, List<Collider> list) live;

        internal static List<Collider> Colliders()
        {
            if (live.list == null || live.version != Engine.Version) live = (Engine.Version, Engine.SceneComponents<Collider>().Where(c => c.Live).ToList());
            return live.list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance); }

        /// <summary>The nearest enabled collider along the ray, triggers included, never one that holds the ray's origin.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                if (c.gameObject.layer == unseenByRays || c.Contains(ray.origin)) continue;
                if (c.Intersect(ray, out float d) && d <= maxDistance + 1e-4f && d < best)
                {
                    best = d;
                    hitInfo.collider = c;
                    hitInfo.distance = d;
                    hitInfo.point = ray.GetPoint(d);
                    hitInfo.normal = Normal(c, hitInfo.point);
                }
            }
            return hitInfo.collider != null;
        }

        static Vector3 Normal(Collider c, Vector3 p)
        {
            Bounds b = c.bounds;
            Vector3 d = p - b.center;
            Vector3 e = b.extents;
            float x = e.x > 0 ? Mathf.Abs(d.x) / e.x : 0, y = e.y > 0 ? Mathf.Abs(d.y) / e.y : 0, z = e.z > 0 ? Mathf.Abs(d.z) / e.z : 0;
            if (c is SphereCollider) return d.normalized;
            if (y >= x && y >= z) return new Vector3(0, Mathf.Sign(d.y), 0);
            return x >= z ? new Vector3(Mathf.Sign(d.x), 0, 0) : new Vector3(0, 0, Mathf.Sign(d.z));
        }

        internal static void Reset() { touching.Clear(); }

        /// <summary>One physics step: bodies move by their velocity, then overlaps with a trigger send the trigger messages.</summary>
        internal static void Simulate()
        {
            List<Collider> all = Colliders();
            foreach (Rigidbody body in Engine.SceneComponents<Rigidbody>())
            {
                if (body.isKinematic || !body.gameObject.activeInHierarchy) continue;
                if (body.useGravity) body.velocity += gravity * Time.fixedDeltaTime;
                Vector3 before = body.transform.position;
                body.transform.position = before + body.velocity * Time.fixedDeltaTime;
                Collider own = Solid(body);
                Bounds ownBounds = own != null ? own.bounds : new Bounds();
                if (own != null && all.Any(c => !c.isTrigger && !(c is CharacterController) && !c.transform.IsChildOf(body.transform) && Overlap(own, ownBounds, c, c.FrameBounds, 1e-3f)))
                {
                    // A blocked body goes back to where it was and stops dead; Unity resolves the
                    // contact with bounce and friction instead.
                    body.transform.position = before;
                    body.velocity = Vector3.zero;
                }
                foreach (Collider c in body.GetComponentsInChildren<Collider>()) c.Moved();
            }

            Dictionary<Collider, Component> bodies = all.ToDictionary(c => c, c => Body(c));
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in all)
            {
                if (bodies[a] == null) continue;
                foreach (Collider b in all)
                {
                    if (a == b || (!a.isTrigger && !b.isTrigger) || bodies[a] == bodies[b]) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (!now.Contains(pair) && Overlap(a, a.FrameBounds, b, b.FrameBounds, 0f)) now.Add(pair);
                }
            }
            foreach (var pair in now)
                Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching)
                if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Send(pair, "OnTriggerExit");
            touching = now;
        }

        /// <summary>Boxes overlap, or a sphere (its bounds' centre and half width) meets a box or a sphere.</summary>
        internal static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb, float eps)
        {
            if (b is SphereCollider && !(a is SphereCollider)) return Overlap(b, bb, a, ba, eps);
            if (a is SphereCollider)
            {
                float r = ba.extents.x - eps;
                if (b is SphereCollider) return (bb.center - ba.center).sqrMagnitude < (r + bb.extents.x) * (r + bb.extents.x);
                Vector3 c = ba.center;
                Vector3 nearest = new Vector3(Mathf.Clamp(c.x, bb.min.x, bb.max.x), Mathf.Clamp(c.y, bb.min.y, bb.max.y), Mathf.Clamp(c.z, bb.min.z, bb.max.z));
                return (nearest - c).sqrMagnitude < r * r;
            }
            return ba.min.x < bb.max.x - eps && ba.max.x > bb.min.x + eps && ba.min.y < bb.max.y - eps && ba.max.y > bb.min.y + eps
                && ba.min.z < bb.max.z - eps && ba.max.z > bb.min.z + eps;
        }

        static Component Body(Collider c)
        {
            return (Component)c.GetComponentInParent<Rigidbody>() ?? c.GetComponentInParent<CharacterController>();
        }

        static Collider Solid(Rigidbody body)
        {
            return body.GetComponents<Collider>().FirstOrDefault(c => !c.isTrigger && c.enabled);
        }

        static void Send((Collider, Collider) pair, string message)
        {
            Deliver(pair.Item1, pair.Item2, message);
            Deliver(pair.Item2, pair.Item1, message);
        }

        static void Deliver(Collider to, Collider other, string message)
        {
            if (!to || !other) return;
            foreach (MonoBehaviour m in to.GetComponents<MonoBehaviour>())
                if (m) Engine.Call(m, message, new object[] { other });
        }
    }
}
