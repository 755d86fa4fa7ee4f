// Stand-in for the Unity engine's Camera (perspective and orthographic projection) and
// GeometryUtility frustum tests, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Cameras = new List<Camera>();

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>
        /// depth, cullingMask, clearFlags and backgroundColor are only stored and copied in this
        /// stub and nothing is drawn, unlike Unity, where they decide the order and content of
        /// rendering.
        /// </summary>
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        float m_Aspect = -1f;

        internal override void EngineAwake() { s_Cameras.Add(this); }
        internal override void EngineDestroy() { s_Cameras.Remove(this); }

        static bool Usable(Camera c)
        {
            return !c.destroyed && c.enabled && !c.gameObject.isAsset && c.gameObject.activeInHierarchy;
        }

        public static Camera main
        {
            get
            {
                foreach (Camera c in s_Cameras)
                    if (Usable(c) && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                float x = Mathf.Clamp01(value.x), y = Mathf.Clamp01(value.y);
                m_Rect = new Rect(x, y, Mathf.Clamp(value.width, 0f, 1f - x), Mathf.Clamp(value.height, 0f, 1f - y));
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            m_Rect = other.m_Rect;
            m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // Camera space here: x right, y up, z = distance along the view direction (+Z of the transform).

        Vector3 ToCamera(Vector3 world)
        {
            return Quaternion.Inverse(transform.rotation) * (world - transform.position);
        }

        Vector3 FromCamera(Vector3 local)
        {
            return transform.position + transform.rotation * local;
        }

        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToCamera(position);
            float hh = HalfHeight(l.z);
            float hw = hh * aspect;
            if (hh == 0f || hw == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + 0.5f * l.x / hw, 0.5f + 0.5f * l.y / hh, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            float hw = hh * aspect;
            return FromCamera(new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f,
                p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 pos = t.position, f = t.forward, r = t.right, u = t.up;
            Plane[] planes = new Plane[6];
            if (camera.orthographic)
            {
                float hh = camera.orthographicSize, hw = hh * camera.aspect;
                planes[0] = new Plane(r, pos - r * hw);
                planes[1] = new Plane(-r, pos + r * hw);
                planes[2] = new Plane(u, pos - u * hh);
                planes[3] = new Plane(-u, pos + u * hh);
            }
            else
            {
                float hh = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), hw = hh * camera.aspect;
                planes[0] = new Plane((r + f * hw).normalized, pos);
                planes[1] = new Plane((-r + f * hw).normalized, pos);
                planes[2] = new Plane((u + f * hh).normalized, pos);
                planes[3] = new Plane((-u + f * hh).normalized, pos);
            }
            planes[4] = new Plane(f, pos + f * camera.nearClipPlane);
            planes[5] = new Plane(-f, pos + f * camera.farClipPlane);
            return planes;
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                Vector3 v = new Vector3(c.x + (n.x >= 0f ? e.x : -e.x), c.y + (n.y >= 0f ? e.y : -e.y), c.z + (n.z >= 0f ? e.z : -e.z));
                if (Vector3.Dot(n, v) + p.distance < 0f) return false;
            }
            return true;
        }
    }
}
