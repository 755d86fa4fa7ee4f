// Stand-in for the Unity engine's art: shaders, materials, textures, meshes, renderers,
// GUITexture and the particle system. They draw nothing and keep their properties. Written for
// this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || !s)
            {
                // Any name gives a shader here, made on first request, unlike Unity, whose
                // Shader.Find returns null for a name it cannot find.
                s = new Shader(name);
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
            renderQueue = 2000;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, Color> p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (KeyValuePair<string, Texture> p in source.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (KeyValuePair<string, Vector2> p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
        }

        internal override Object CloneObject() { return new Material(this); }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        // A blank shader has the properties that were set, plus the main colour and texture.
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex" || m_Colors.ContainsKey(propertyName)
                || m_Floats.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName)
                || m_Offsets.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : (propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
        }

        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_Textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }

        /// <summary>
        /// A new mesh gets unit-cube bounds here, while in Unity a new empty mesh has bounds of
        /// zero size.
        /// </summary>
        public Mesh() { bounds = new Bounds(Vector3.zero, Vector3.one); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_Materials = new Material[0];
        [NonSerialized] Material[] m_OwnInstances;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // Like Unity: the first use makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = m_Materials[i] != null ? Instance(i) : null;
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int i)
        {
            if (m_OwnInstances == null || m_OwnInstances.Length != m_Materials.Length)
            {
                Material[] own = new Material[m_Materials.Length];
                if (m_OwnInstances != null) Array.Copy(m_OwnInstances, own, Math.Min(own.Length, m_OwnInstances.Length));
                m_OwnInstances = own;
            }
            if (!ReferenceEquals(m_OwnInstances[i], m_Materials[i]))
            {
                Material copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = copy;
                m_OwnInstances[i] = copy;
            }
            return m_Materials[i];
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
                return new Bounds(Vector3.zero, Vector3.one);
            }
        }

        // A prefab's renderer is in no scene: its bounds are empty, as in Unity.
        public Bounds bounds
        {
            get
            {
                if (gameObject.isAsset) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds l = LocalBounds; return Collider.BoxToWorld(transform, l.center, l.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        internal override Bounds LocalBounds { get { return localBounds; } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class GUIElement : Behaviour
    {
        public bool HitTest(Vector3 screenPosition) { return HitTest(screenPosition, null); }

        public virtual bool HitTest(Vector3 screenPosition, Camera camera) { return false; }
    }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;

        // The transform's x and y place the texture in viewport units; pixelInset is in pixels.
        public override bool HitTest(Vector3 screenPosition, Camera camera)
        {
            Vector3 p = transform.position;
            // The transform's scale adds nothing to the size here, unlike Unity, where localScale
            // x and y add that fraction of the screen to the pixel inset.
            float x = p.x * Screen.width + pixelInset.x;
            float y = p.y * Screen.height + pixelInset.y;
            return screenPosition.x >= x && screenPosition.x <= x + pixelInset.width
                && screenPosition.y >= y && screenPosition.y <= y + pixelInset.height;
        }
    }

    // The pre-5.5 particle system fields. Play keeps isPlaying true for startDelay + duration
    // (for ever when looping).
    public sealed class ParticleSystem : Component
    {
        public float duration = 5f;
        public float startLifetime = 5f;
        public float startDelay;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public bool enableEmission = true;
        public bool loop = true;
        public bool playOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;

        internal override void EngineEnable() { if (playOnAwake) Play(false); }
        internal override void EngineDisable() { m_Playing = false; }

        internal override void EngineTick(float dt)
        {
            if (!m_Playing) return;
            m_Time += dt;
            if (!loop && m_Time >= startDelay + duration) m_Playing = false;
        }

        public void Play(bool withChildren)
        {
            m_Playing = true;
            m_Time = 0f;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
        }

        List<ParticleSystem> Children()
        {
            List<ParticleSystem> list = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>(true));
            list.Remove(this);
            return list;
        }
    }
}
