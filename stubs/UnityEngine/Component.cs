// Stand-in for the Unity engine's Component and Behaviour base classes, written for this project.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;
        internal bool awoken;
        internal bool enableNotified;

        public GameObject gameObject
        {
            get { return gameObjectRef; }
            internal set { gameObjectRef = value; }
        }

        public Transform transform { get { return gameObjectRef != null ? gameObjectRef.transform : null; } }

        public override string name
        {
            get { return gameObjectRef != null ? gameObjectRef.name : base.name; }
            set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        public bool CompareTag(string tag) { return gameObjectRef.tag == tag; }

        // What the engine calls as the component comes alive, is enabled, disabled, destroyed,
        // and once per frame; MonoBehaviour turns these into script messages.
        internal virtual bool EnabledSelf { get { return true; } }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        internal virtual void EngineTick(float dt) { }
        internal virtual void AfterClone(Component original) { }

        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObjectRef.GetComponent(type); }
        public Component[] GetComponents(Type type) { return gameObjectRef.GetComponents(type); }
        public T[] GetComponents<T>() where T : Component { return gameObjectRef.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObjectRef.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return gameObjectRef.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return gameObjectRef.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObjectRef.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return gameObjectRef.GetComponentInParent(type); }
        public T GetComponentInParent<T>() where T : Component { return gameObjectRef.GetComponentInParent<T>(); }

        public Renderer renderer { get { return gameObjectRef.renderer; } }
        public Collider collider { get { return gameObjectRef.collider; } }
        public Camera camera { get { return gameObjectRef.camera; } }
        public Animation animation { get { return gameObjectRef.animation; } }
        public AudioSource audio { get { return gameObjectRef.audio; } }
        public GUITexture guiTexture { get { return gameObjectRef.guiTexture; } }

        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { gameObjectRef.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { gameObjectRef.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObjectRef.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { gameObjectRef.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { gameObjectRef.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectRef.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.BroadcastMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                GameObject go = gameObjectRef;
                if (go == null || destroyed || go.isAsset || !awoken || !go.activeInHierarchy) return;
                if (value) Engine.NotifyEnable(this);
                else Engine.NotifyDisable(this);
            }
        }

        internal override bool EnabledSelf { get { return m_Enabled; } }
    }
}
