// Stand-in for the Unity engine's GameObject (components, activity, tags, Find, messages),
// written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool kept;
        bool m_ActiveSelf = true;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true)
        {
            Engine.Register(this);
        }

        internal GameObject(string name, bool unregistered)
        {
            this.name = name;
            tag = "Untagged";
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            this.components.Add(m_Transform);
        }

        public string tag { get; set; }
        public int layer { get; set; }
        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now || isAsset) return;
            if (now) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }

        // Components.

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return null;
            Component c = AddComponentSilently(componentType);
            if (!isAsset && activeInHierarchy) Engine.WakeComponent(c);
            return c;
        }

        internal Component AddComponentSilently(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(type, false, false, list);
            return list.ToArray();
        }

        public T[] GetComponents<T>() where T : Component { return ToArray<T>(GetComponents(typeof(T))); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            for (int i = 0; i < m_Transform.childCount; i++)
            {
                c = m_Transform.GetChild(i).gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, true, includeInactive, list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        void Collect(Type type, bool children, bool includeInactive, List<Component> list)
        {
            if (children && !includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            if (!children) return;
            for (int i = 0; i < m_Transform.childCount; i++)
                m_Transform.GetChild(i).gameObject.Collect(type, true, includeInactive, list);
        }

        static T[] ToArray<T>(Component[] all) where T : Component
        {
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        // Shortcut properties of Unity 4.

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        // Messages.

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Finding scene objects (assets are never found).

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (rooted && go.transform.parent != null) continue;
                if (rest == null) return go;
                Transform t = go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
