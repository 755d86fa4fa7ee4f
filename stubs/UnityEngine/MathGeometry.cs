// Stand-in for part of the Unity engine's math types (Rect, Bounds, Ray, Plane), written for this project.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        float m_x, m_y, m_width, m_height;

        public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }

        public float x { get { return m_x; } set { m_x = value; } }
        public float y { get { return m_y; } set { m_y = value; } }
        public float width { get { return m_width; } set { m_width = value; } }
        public float height { get { return m_height; } set { m_height = value; } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
        }
    }

    [Serializable]
    public struct Bounds
    {
        Vector3 m_center;
        Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
        public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
        public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }

        void SetMinMax(Vector3 lo, Vector3 hi)
        {
            m_extents = (hi - lo) * 0.5f;
            m_center = lo + m_extents;
        }

        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

        public bool IntersectRay(Ray ray)
        {
            float d;
            return IntersectRay(ray, out d);
        }

        // Slab method. When the ray starts inside the box the distance is that of the entry point
        // behind the origin, so it is negative (zero or less).
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            distance = tmin;
            return true;
        }

        public override bool Equals(object other)
        {
            if (!(other is Bounds)) return false;
            Bounds o = (Bounds)other;
            return m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
        }

        public override int GetHashCode() { return m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2); }

        public override string ToString() { return "Center: " + m_center + ", Extents: " + m_extents; }
    }

    [Serializable]
    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

        public override string ToString() { return "Origin: " + m_origin + ", Dir: " + m_direction; }
    }

    [Serializable]
    public struct Plane
    {
        Vector3 m_normal;
        float m_distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_normal = inNormal.normalized;
            m_distance = -Vector3.Dot(m_normal, inPoint);
        }

        public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
        public float distance { get { return m_distance; } set { m_distance = value; } }

        public override string ToString()
        {
            return "(normal:" + m_normal + ", distance:" + m_distance.ToString("F1", CultureInfo.InvariantCulture) + ")";
        }
    }
}
