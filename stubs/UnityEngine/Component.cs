// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and the script messages called by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// This stub lacks much of Unity's Component, such as SendMessage, GetComponents, CompareTag
    /// and the renderer and rigidbody shortcuts.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public Animation animation { get { return m_GameObject.animation; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled != value) { m_Enabled = value; EnabledChanged(); } }
        }

        internal virtual void EnabledChanged() { }
    }

    /// <summary>
    /// This stub has only a few of Unity's MonoBehaviour members; Invoke, CancelInvoke,
    /// StopCoroutine and print, among others, are not here.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;   // Awake has run
        [NonSerialized] internal bool m_Live;     // OnEnable sent, OnDisable not yet
        [NonSerialized] internal bool m_Started;  // Start has run

        // Awake the first time the object is active, then OnEnable when enabled.
        internal void Wake()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Call(this, "Awake");
            }
            if (enabled && !m_Live && Alive(this) && gameObject.activeInHierarchy)
            {
                m_Live = true;
                Messages.Call(this, "OnEnable");
            }
        }

        // The object went inactive: OnDisable, and its coroutines stop (invokes go on, as in Unity).
        internal void Sleep()
        {
            if (m_Live)
            {
                m_Live = false;
                Messages.Call(this, "OnDisable");
            }
            PlayerLoop.StopCoroutines(this);
        }

        internal override void EnabledChanged()
        {
            if (!m_Awoken || !gameObject.activeInHierarchy) return;
            if (enabled && !m_Live) { m_Live = true; Messages.Call(this, "OnEnable"); }
            else if (!enabled && m_Live) { m_Live = false; Messages.Call(this, "OnDisable"); }
        }

        /// <summary>Runs the routine to its first yield at once; null (with an error) when the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
    }

    /// <summary>Script methods are found by name at any access level, like Unity's messages.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Lookup(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            return s_Cache[(type, name)] = list.ToArray();
        }

        static MethodInfo NoArgs(Type type, string name)
        {
            foreach (MethodInfo m in Lookup(type, name)) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return NoArgs(mb.GetType(), name) != null; }

        /// <summary>A message with no parameter (Awake, Start, Update, an Invoke...); false if the script has none.</summary>
        internal static bool Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = NoArgs(mb.GetType(), name);
            if (m == null) return false;
            Run(mb, m, null);
            return true;
        }

        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Lookup(mb.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { none = none ?? m; continue; }
                Type pt = ps[0].ParameterType;
                if (one == null && (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))) one = m;
            }
            if (one != null) Run(mb, one, new object[] { value });
            else if (none != null) Run(mb, none, null);
            else if (Lookup(mb.GetType(), name).Length > 0)
                Debug.LogError("SendMessage " + name + ": the parameter does not fit (" + (value == null ? "null" : value.GetType().Name) + ") on " + mb.GetType().Name);
            else return false;
            return true;
        }

        // Exceptions from scripts are logged and the loop goes on, as in Unity.
        static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            if (result is IEnumerator routine && Object.Alive(mb)) mb.StartCoroutine(routine);
        }
    }
}
