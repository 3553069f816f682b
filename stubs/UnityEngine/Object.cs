// Stand-in for the Unity engine: UnityEngine.Object, with Unity's "fake null" for destroyed objects, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextID;

        [NonSerialized] internal int m_ID = ++s_NextID;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_PendingDestroy;
        [NonSerialized] string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Unity: a destroyed object compares equal to null and converts to false.
        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && m_Destroyed;
        }

        public override int GetHashCode() { return m_ID; }

        /// <summary>Destroyed at the end of the current frame (after Update, coroutines and invokes), as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj) || obj.m_PendingDestroy) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            obj.m_PendingDestroy = true;
            PlayerLoop.s_PendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go)) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Find(type)) return o;
            return null;
        }

        internal static Object[] FindObjectsOfType(Type type) { return new List<Object>(Find(type)).ToArray(); }

        // Active objects only, in creation order.
        static IEnumerable<Object> Find(Type type)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && Alive(c)) yield return c;
            }
        }

        /// <summary>
        /// A GameObject (or a component, which brings its object) is copied with its whole tree: every
        /// component gets its constructor run and then its fields copied, public and private (fields marked
        /// [NonSerialized] are engine state and stay fresh). References to objects inside the copied tree
        /// point at the copies, and lists and arrays are copied, as Unity's serialisation does. The copy is
        /// a root in the scene named "NAME(Clone)"; Awake and OnEnable of its components run at once.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = original.CloneObject();
                copy.m_ID = ++s_NextID;
                copy.m_Destroyed = copy.m_PendingDestroy = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> copied = new List<Component>();
            GameObject root;
            PlayerLoop.s_Building++;
            try
            {
                root = CopyTree(srcGo, null, map, copied);
                foreach (Component c in copied) CopyFields(c, map);
            }
            finally { PlayerLoop.s_Building--; }
            root.name = srcGo.name + "(Clone)";
            root.Activate();
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> copied)
        {
            GameObject dst = new GameObject(src.name, false);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            if (parent != null) dst.transform.SetParentRaw(parent);
            Transform st = src.transform, dt = dst.transform;
            // The copy's root keeps the original's world position and rotation.
            dt.localPosition = parent == null ? st.position : st.localPosition;
            dt.localEulerAngles = parent == null ? st.eulerAngles : st.localEulerAngles;
            dt.localScale = st.localScale;
            map[src] = dst; map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !Alive(c)) continue;
                Component d = dst.AddComponentRaw(c.GetType());
                map[c] = d;
                copied.Add(c);
            }
            foreach (Transform child in st.m_Children.ToArray()) CopyTree(child.gameObject, dt, map, copied);
            return dst;
        }

        static void CopyFields(Component src, Dictionary<object, object> map)
        {
            Component dst = (Component)map[src];
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object && map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Array a)
            {
                Array b = (Array)a.Clone();
                if (v is Object[]) for (int i = 0; i < b.Length; i++) b.SetValue(CopyValue(b.GetValue(i), map), i);
                return b;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v, dst = (IList)Activator.CreateInstance(t);
                foreach (object e in src) dst.Add(CopyValue(e, map));
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return Activator.CreateInstance(t, v);
            return v;
        }

        /// <summary>Copy of a plain asset (clip, material, text); AudioClip copies its samples.</summary>
        internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        string m_Text = "";

        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text { get { return m_Text; } }
        public override string ToString() { return m_Text; }
    }
}
