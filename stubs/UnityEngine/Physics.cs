// Stand-in for the Unity engine's ray casts against box and sphere colliders, written for this
// project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> s_Colliders = new List<Collider>();

        bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal override void EngineAwake() { s_Colliders.Add(this); }
        internal override void EngineDestroy() { s_Colliders.Remove(this); }

        internal bool Usable
        {
            get { return !destroyed && m_Enabled && !gameObject.isAsset && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Distance along the (unit) ray to where it enters the collider; false when it misses or
        // starts inside.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            Vector3 n;
            // Any collider type that keeps this base body can never be hit here, unlike Unity,
            // where mesh and capsule colliders are hit by ray casts as well.
            if (!Usable || !Intersect(ray, out d, out n) || d > maxDistance) return false;
            hitInfo.m_Collider = this;
            hitInfo.distance = d;
            hitInfo.point = ray.origin + ray.direction * d;
            hitInfo.normal = n;
            return true;
        }

        internal static Bounds BoxToWorld(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                b.Encapsulate(t.TransformPoint(center + corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return BoxToWorld(transform, center, size); } }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            Vector3 max = center + new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i];
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < min[i] || oi > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - oi) / di, t2 = (max[i] - oi) / di;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > enter) { enter = t1; axis = i; }
                if (t2 < exit) exit = t2;
                if (enter > exit) return false;
            }
            if (axis < 0 || enter < 0f) return false;
            Vector3 local = Vector3.zero;
            local[axis] = d[axis] > 0f ? -1f : 1f;
            distance = enter;
            normal = t.TransformDirection(local).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = Vector3.Dot(oc, oc) - r * r;
            if (cc <= 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = (ray.origin + ray.direction * t - c).normalized;
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in Cast(ray, distance, layerMask))
            {
                if (found && h.distance >= hitInfo.distance) continue;
                hitInfo = h;
                found = true;
            }
            return found;
        }

        static List<RaycastHit> Cast(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Collider.s_Colliders.ToArray())
            {
                if (!c.Usable || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, distance)) hits.Add(h);
            }
            return hits;
        }
    }
}
