// Stand-in for the Unity engine's Object base class (null rule, Instantiate, Destroy, Find),
// written for this project.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the serialisation flags are what Unity's copy follows

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_Name = "";

        /// <summary>
        /// A destroyed object still returns and takes its name here, unlike Unity, where reading or
        /// setting the name of a destroyed object throws MissingReferenceException.
        /// </summary>
        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal virtual Object CloneObject()
        {
            // This base copy is memberwise, so arrays, lists and other reference fields stay
            // shared between the original and the copy; Unity's Instantiate copies serialized
            // fields into new collections instead.
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
            Transform t = TransformOf(original);
            if (t == null) return CloneAsset(original);
            return Cloner.Clone(original, t.position, t.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
            if (TransformOf(original) == null) return CloneAsset(original);
            return Cloner.Clone(original, position, rotation);
        }

        static Transform TransformOf(Object o)
        {
            GameObject go = o as GameObject;
            if (go != null) return go.transform;
            Component c = o as Component;
            return c != null ? c.transform : null;
        }

        static Object CloneAsset(Object original)
        {
            Object copy = original.CloneObject();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            // Any GameObject is marked here, a child as much as a root; Unity applies
            // DontDestroyOnLoad only to root GameObjects, or components on them, and logs a
            // warning for any other.
            if (go != null) go.kept = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Array result = Array.CreateInstance(element, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    // Copies a GameObject hierarchy the way Instantiate does: same names, tags, active states and
    // transforms, components copied field by field, inner references pointed at the copies.
    static class Cloner
    {
        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        public static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

            GameObject root = CopyTree(srcRoot, null, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            root.transform.SetLocalTRS(position, rotation, srcRoot.transform.localScale);

            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
                p.Value.AfterClone(p.Key);
            }

            Engine.Register(root);
            if (root.activeSelf) Engine.Activate(root);

            if (original is GameObject) return root;
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveSilently(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.AttachSilently(parent);
            Transform st = src.transform;
            go.transform.SetLocalTRS(st.localPosition, st.localRotation, st.localScale);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = go.AddComponentSilently(c.GetType());
                if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            for (int i = 0; i < st.childCount; i++)
                CopyTree(st.GetChild(i).gameObject, go.transform, map, pairs);
            return go;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(Object) || t == typeof(object);
        }

        const System.Reflection.BindingFlags InstanceFields = System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.DeclaredOnly;

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(InstanceFields))
                {
                    if ((f.Attributes & System.Reflection.FieldAttributes.NotSerialized) != 0 || f.IsLiteral) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object value = f.GetValue(src);
                    bool copied;
                    object result = CopyValue(value, map, depth, out copied);
                    if (copied) f.SetValue(dst, result);
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth, out bool copied)
        {
            copied = true;
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Delegate || depth > 10) { copied = false; return null; }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)value;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    bool ok;
                    object e = CopyValue(a.GetValue(i), map, depth + 1, out ok);
                    if (ok) n.SetValue(e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList l = (System.Collections.IList)value;
                System.Collections.IList n = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (object item in l)
                {
                    bool ok;
                    object e = CopyValue(item, map, depth + 1, out ok);
                    n.Add(ok ? e : null);
                }
                return n;
            }
            if ((t.Attributes & System.Reflection.TypeAttributes.Serializable) != 0 && t.IsClass && !t.Namespace.StartsWithOrdinal("System"))
            {
                object n = t.GetConstructor(InstanceFields & ~System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, n, t, map, depth + 1);
                return n;
            }
            copied = false;
            return null;
        }

        static bool StartsWithOrdinal(this string s, string prefix)
        {
            return s != null && s.StartsWith(prefix, StringComparison.Ordinal);
        }
    }
}
