// Stand-in for the Unity engine: colliders, rigidbodies, bounds, rays, raycasts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        internal bool Intersects(Bounds o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
        internal Vector3 ClosestPoint(Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));

        /// <summary>World-space box around a local box of the transform (rotation and scale applied).</summary>
        internal static Bounds Around(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = t.TransformPoint(center + Vector3.Scale(corner, size));
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>Distance along the ray to the box (slab test), or false if it misses.</summary>
        internal bool IntersectRay(Ray ray, out float distance)
        {
            float near = 0, far = float.MaxValue;
            distance = 0;
            for (int a = 0; a < 3; a++)
            {
                float o = ray.origin[a], d = ray.direction[a], lo = min[a], hi = max[a];
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                near = Math.Max(near, t1); far = Math.Min(far, t2);
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
    }

    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => Bounds.Around(transform, Vector3.zero, Vector3.one);
        /// <summary>
        /// A ray that starts inside the box hits it at distance 0 here, since near starts at 0;
        /// Unity does not report a collider that contains the ray's origin.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out float distance) => bounds.IntersectRay(ray, out distance);
        internal virtual bool Overlaps(Collider o) => o is SphereCollider s ? s.Overlaps(this) : bounds.Intersects(o.bounds);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Bounds.Around(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        Vector3 WorldCenter => transform.TransformPoint(center);
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2 * WorldRadius));

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - WorldRadius * WorldRadius, disc = b * b - c;
            distance = 0;
            if (disc < 0) return false;
            float sq = (float)Math.Sqrt(disc), t = -b - sq;
            if (t < 0) t = -b + sq;
            if (t < 0) return false;
            // A ray starting inside the sphere hits it at distance 0 here; Unity's raycasts skip a
            // collider that contains the ray's origin.
            distance = c <= 0 ? 0 : t;
            return true;
        }
        internal override bool Overlaps(Collider o)
        {
            float r = WorldRadius;
            if (o is SphereCollider s) { float rr = r + s.WorldRadius; return (WorldCenter - s.WorldCenter).sqrMagnitude <= rr * rr; }
            return (o.bounds.ClosestPoint(WorldCenter) - WorldCenter).sqrMagnitude <= r * r;
        }
    }

    /// <summary>
    /// Rigidbody has no members here, unlike Unity's, which has mass, velocity and forces; here it
    /// only marks its object and its children as moving for trigger messages.
    /// </summary>
    public class Rigidbody : Component { }

    public static class Physics
    {
        static IEnumerable<Collider> ActiveColliders() =>
            EngineHost.AllObjects(false).SelectMany(g => g.components.OfType<Collider>()).Where(c => !c.destroyed && c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>Every enabled collider on an active object that the ray meets within maxDistance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in ActiveColliders())
                if (c.Raycast(ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            // Hits are sorted nearest first here; Unity's RaycastAll returns them in no set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // ---------- trigger messages ----------
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
        static int lastFrame;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install() => EngineHost.PhysicsStep = Step;

        /// <summary>
        /// A NavMeshAgent alone counts as moving here; Unity sends trigger messages only when one
        /// of the two colliders has a Rigidbody.
        /// </summary>
        static bool Moves(Collider c) => c.GetComponentInParent<Rigidbody>() != null || c.GetComponent<NavMeshAgent>() != null;

        /// <summary>Enter on the first frame two colliders overlap (one a trigger, one moving), Stay while they do, Exit when they stop.</summary>
        static void Step()
        {
            if (Time.frameCount < lastFrame) touching.Clear();
            lastFrame = Time.frameCount;
            List<Collider> all = ActiveColliders().ToList();
            var now = new Dictionary<(Collider, Collider), bool>();
            foreach (Collider a in all.Where(Moves))
                foreach (Collider b in all)
                {
                    if (a == b || a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    var key = now.ContainsKey((b, a)) || touching.ContainsKey((b, a)) ? (b, a) : (a, b);
                    if (now.ContainsKey(key) || !a.Overlaps(b)) continue;
                    now[key] = true;
                    Send(key, touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            foreach (var key in touching.Keys.Where(k => !now.ContainsKey(k)).ToList()) Send(key, "OnTriggerExit");
            touching = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            if (pair.a.gameObject.activeInHierarchy) pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            if (pair.b.gameObject.activeInHierarchy) pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
