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

        // What the engine calls as the component comes alive, is enabled, disabled, destroyed,
        // and once per frame; MonoBehaviour turns these into script messages.
        internal virtual bool EnabledSelf { get { return true; } }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        internal virtual void EngineTick(float dt) { }
        internal virtual void AfterClone(Component original) { }

        public T GetComponent<T>() where T : Component { return gameObjectRef.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return gameObjectRef.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObjectRef.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }

        public Renderer renderer { get { return gameObjectRef.renderer; } }
        public Collider collider { get { return gameObjectRef.collider; } }
        public Camera camera { get { return gameObjectRef.camera; } }
        public Animation animation { get { return gameObjectRef.animation; } }
        public AudioSource audio { get { return gameObjectRef.audio; } }
        public GUITexture guiTexture { get { return gameObjectRef.guiTexture; } }

        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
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
