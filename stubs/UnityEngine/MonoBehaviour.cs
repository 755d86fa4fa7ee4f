// Stand-in for the Unity engine's MonoBehaviour: script messages by name, coroutines, Invoke,
// written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal bool started;

        internal override void EngineAwake() { Messages.Call(this, "Awake"); }
        internal override void EngineEnable() { Messages.Call(this, "OnEnable"); }
        internal override void EngineDisable() { Messages.Call(this, "OnDisable"); }

        internal override void EngineDestroy()
        {
            StopAllCoroutines();
            invokes.Clear();
            Messages.Call(this, "OnDestroy");
        }

        // Coroutines.

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { Messages.Convert(value, m.GetParameters()[0].ParameterType) };
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, args); }
            catch (TargetInvocationException e) { Engine.ReportException(e.InnerException ?? e); return null; }
            return Begin(routine, methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObjectRef == null || gameObjectRef.isAsset || !gameObjectRef.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.methodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        // Invoke.

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new InvokeEntry { methodName = methodName, due = Time.time + time });
        }

        internal void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (destroyed) return;
                if (!invokes.Contains(e) || Time.time < e.due) continue;
                invokes.Remove(e);
                if (!Messages.Call(this, e.methodName))
                    Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + e.methodName + " couldn't be called.");
            }
        }

        internal void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (destroyed) return;
                if (!c.done && c.Ready(endOfFrame)) c.Advance();
            }
        }
    }

    internal sealed class InvokeEntry
    {
        public string methodName;
        public float due;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        int m_Kind;            // 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine
        int m_ResumeFrame;
        int m_YieldFrame;
        float m_ResumeTime;
        Coroutine m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            m_Stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (m_Kind)
            {
                case 0: return !endOfFrame && Time.frameCount >= m_ResumeFrame;
                case 1: return !endOfFrame && Time.frameCount > m_YieldFrame && Time.time >= m_ResumeTime;
                case 2: return endOfFrame;
                default: return !endOfFrame && m_WaitFor.done;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                if (m_Stack.Count == 0) { Finish(); return; }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Finish();
                    return;
                }
                if (done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                object y = top.Current;
                m_YieldFrame = Time.frameCount;
                if (y is IEnumerator) { m_Stack.Push((IEnumerator)y); continue; }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.done) continue;
                    m_Kind = 3;
                    m_WaitFor = other;
                    other.m_Waiters.Add(this);
                    return;
                }
                WaitForSeconds wait = y as WaitForSeconds;
                if (wait != null)
                {
                    m_Kind = 1;
                    m_ResumeTime = Time.time + wait.seconds;
                    return;
                }
                if (y is WaitForEndOfFrame) { m_Kind = 2; return; }
                m_Kind = 0;
                m_ResumeFrame = Time.frameCount + 1;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        void Finish()
        {
            Stop();
            foreach (Coroutine w in m_Waiters.ToArray())
                if (!w.done && w.m_WaitFor == this && !w.owner.destroyed) w.Advance();
            m_Waiters.Clear();
        }
    }

    // Finds and calls script methods by name, public or private, as Unity's messages do.
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(Object) || t == typeof(object);
        }

        // [0] the method without parameters, [1] the one with one parameter (either may be null).
        static MethodInfo[] Lookup(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Cache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            found = new MethodInfo[2];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n < 2 && found[n] == null) found[n] = m;
                }
            }
            byName[name] = found;
            return found;
        }

        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            MethodInfo[] m = Lookup(type, name);
            if (withArgument) return m[1] ?? m[0];
            return m[0] ?? m[1];
        }

        internal static object Convert(object value, Type to)
        {
            if (value == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
            if (to.IsInstanceOfType(value)) return value;
            try
            {
                if (to.IsEnum) return Enum.ToObject(to, value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(to))
                    return System.Convert.ChangeType(value, to, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return value;
        }

        static void Invoke(MonoBehaviour target, MethodInfo m, object value)
        {
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { Convert(value, m.GetParameters()[0].ParameterType) };
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.ReportException(e.InnerException ?? e); return; }
            catch (ArgumentException e) { Engine.ReportException(e); return; }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !target.destroyed) target.StartCoroutine(routine);
        }

        // Calls the method without arguments; false if the script has none of that name.
        internal static bool Call(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, false);
            if (m == null) return false;
            Invoke(target, m, null);
            return true;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (go.destroyed || go.isAsset || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = Find(mb.GetType(), name, value != null);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, value);
            }
            return received;
        }
    }
}
