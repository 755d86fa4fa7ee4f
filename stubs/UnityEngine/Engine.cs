// Stand-in for the Unity player loop (frames, scene loading, object lifetimes), Time and
// Application, written for this project. Engine is the host's side of it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Live = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<string> s_SceneNames = new List<string>();
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static string s_PendingLevel;

        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Scenes.

        public static void RegisterScene(string name, Action build)
        {
            if (!s_SceneBuilders.ContainsKey(name)) s_SceneNames.Add(name);
            s_SceneBuilders[name] = build;
        }

        public static void LoadFirst(string name) { Load(name); }

        public static void Load(string name)
        {
            Action build;
            if (name == null || !s_SceneBuilders.TryGetValue(name, out build))
                throw new ArgumentException("Scene '" + name + "' is not registered");
            s_PendingLevel = null;
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.destroyed || go.isAsset || go.transform.parent != null) continue;
                if (!IsKept(go)) DestroyNow(go);
            }
            Application.loadedLevelNameValue = name;
            Application.loadedLevelValue = s_SceneNames.IndexOf(name);
            build();
        }

        static bool IsKept(GameObject go)
        {
            if (go.kept) return true;
            for (int i = 0; i < go.transform.childCount; i++)
                if (IsKept(go.transform.GetChild(i).gameObject)) return true;
            return false;
        }

        internal static void RequestLoad(string name)
        {
            if (name == null || !s_SceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingLevel = name;
        }

        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= s_SceneNames.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingLevel = s_SceneNames[index];
        }

        // Assets: objects that scenes point at, never alive and never found.

        public static GameObject CreateAsset(string name) { return CreateAsset(name, null); }

        public static GameObject CreateAsset(string name, GameObject parent)
        {
            GameObject go = new GameObject(name, true);
            go.isAsset = true;
            s_Objects.Add(go);
            if (parent != null) go.transform.AttachSilently(parent.transform);
            return go;
        }

        // Frames.

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            // Real time here is just the sum of the unscaled steps the host passes in, unlike
            // Unity, which reads the wall clock.
            Time.realtimeSinceStartup += dt;
            Input.BeginFrame();

            RunStarts();
            // FixedUpdate runs exactly once per Step and fixedDeltaTime is never read, with
            // Time.deltaTime still the frame's value. Unity instead runs it once per elapsed fixed
            // timestep, which can be zero or several times a frame, with Time.deltaTime equal to
            // fixedDeltaTime.
            foreach (Component c in s_Live.ToArray()) CallIfRunning(c, "FixedUpdate");
            foreach (Component c in s_Live.ToArray()) CallIfRunning(c, "Update");
            foreach (Component c in s_Live.ToArray())
                if (!c.destroyed && c.EnabledSelf && c.gameObject.activeInHierarchy && !c.gameObject.isAsset)
                    c.EngineTick(Time.deltaTime);
            foreach (Component c in s_Live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) mb.RunInvokes();
            }
            foreach (Component c in s_Live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) mb.RunCoroutines(false);
            }
            foreach (Component c in s_Live.ToArray()) CallIfRunning(c, "LateUpdate");
            foreach (Component c in s_Live.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) mb.RunCoroutines(true);
            }

            ProcessDestroys();
            if (s_PendingLevel != null) Load(s_PendingLevel);
            Input.EndFrame();
        }

        public static void Run(float seconds, float step)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / step - 1e-4));
            for (int i = 0; i < n; i++) Step(step);
        }

        static bool Running(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                bool any = false;
                foreach (Component c in s_Live.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.started || !Running(mb)) continue;
                    mb.started = true;
                    any = true;
                    Messages.Call(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void CallIfRunning(Component c, string message)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.started && Running(mb)) Messages.Call(mb, message);
        }

        // Lifetimes.

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            for (int i = 0; i < go.transform.childCount; i++) Register(go.transform.GetChild(i).gameObject);
        }

        internal static GameObject[] SceneObjectsSnapshot()
        {
            List<GameObject> list = new List<GameObject>(s_Objects.Count);
            foreach (GameObject go in s_Objects)
                if (!go.destroyed && !go.isAsset) list.Add(go);
            return list.ToArray();
        }

        internal static void WakeComponent(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            s_Live.Add(c);
            c.EngineAwake();
            if (!c.destroyed && c.gameObject.activeInHierarchy) NotifyEnable(c);
        }

        internal static void NotifyEnable(Component c)
        {
            if (c.enableNotified || !c.awoken || c.destroyed || !c.EnabledSelf) return;
            c.enableNotified = true;
            c.EngineEnable();
        }

        internal static void NotifyDisable(Component c)
        {
            if (!c.enableNotified) return;
            c.enableNotified = false;
            c.EngineDisable();
        }

        // The object (or an ancestor) has just become active in the hierarchy.
        internal static void Activate(GameObject go)
        {
            if (go.destroyed || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.awoken) WakeComponent(c);
                else NotifyEnable(c);
            }
            foreach (Transform t in go.transform.ChildrenSnapshot())
                if (t.gameObject.activeSelf) Activate(t.gameObject);
        }

        // The object (or an ancestor) has just stopped being active in the hierarchy.
        internal static void Deactivate(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                NotifyDisable(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
            }
            foreach (Transform t in go.transform.ChildrenSnapshot())
                if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null && go.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < s_PendingDestroys.Count; i++)
                {
                    KeyValuePair<Object, float> p = s_PendingDestroys[i];
                    if (p.Key.destroyed) { s_PendingDestroys.RemoveAt(i--); continue; }
                    if (p.Value > Time.time) continue;
                    due.Add(p.Key);
                    s_PendingDestroys.RemoveAt(i--);
                }
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy && !go.isAsset) Deactivate(go);
                DestroyTree(go);
                go.transform.DetachSilently();
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                NotifyDisable(c);
                KillComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) KillComponent(c);
            foreach (Transform t in go.transform.ChildrenSnapshot()) DestroyTree(t.gameObject);
            go.destroyed = true;
            s_Objects.Remove(go);
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken)
            {
                c.EngineDestroy();
                s_Live.Remove(c);
            }
            c.destroyed = true;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // What the host shows.

        public static GameObject[] RootObjects
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject go in s_Objects)
                    if (!go.destroyed && !go.isAsset && go.transform.parent == null) list.Add(go);
                return list.ToArray();
            }
        }

        // Scene objects active in the hierarchy, parents before their children.
        public static List<GameObject> AllActiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in RootObjects) AddActive(root, list);
            return list;
        }

        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf) return;
            list.Add(go);
            foreach (Transform t in go.transform.ChildrenSnapshot()) AddActive(t.gameObject, list);
        }

        // Back to a blank engine between tests.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Live.Clear();
            s_PendingDestroys.Clear();
            s_SceneNames.Clear();
            s_SceneBuilders.Clear();
            s_PendingLevel = null;
            Exceptions.Clear();
            Application.loadedLevelNameValue = "";
            Application.loadedLevelValue = -1;
            Application.targetFrameRate = -1;
            Time.ResetClock();
            Input.ResetState();
            Screen.ResetState();
            Camera.s_Cameras.Clear();
            Collider.s_Colliders.Clear();
            PlayerPrefs.Forget();
        }
    }

    public static class Time
    {
        static float s_TimeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Math.Max(0f, value); }
        }

        static Time() { ResetClock(); }

        internal static void ResetClock()
        {
            deltaTime = 0f;
            time = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        internal static string loadedLevelNameValue = "";
        internal static int loadedLevelValue = -1;

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static string loadedLevelName { get { return loadedLevelNameValue; } }
        public static int loadedLevel { get { return loadedLevelValue; } }

        /// <summary>
        /// Only prints the address to the console, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>
        /// Always reports LinuxPlayer whatever the host runs on, unlike Unity, which reports the
        /// actual platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Always true in this stub, while in the Unity editor it is false outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Stored only, since frame pacing comes from the dt the host passes to Step, unlike Unity,
        /// which uses it to limit the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
    }
}
