// Stand-in for the Unity engine: GameObject, its components, activation and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        // Every live object, scene and asset, in creation order.
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        // A prefab template or bundle asset: never "in the scene" (the flag of its root counts).
        internal bool m_Asset;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_Asset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_All.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy { get { return ActiveIn(false); } }

        // assetsCount: a prefab or bundle asset counts as active (for GetComponentsInChildren on assets).
        internal bool ActiveIn(bool assetsCount)
        {
            if (m_Destroyed || !m_ActiveSelf) return false;
            Transform p = m_Transform.m_Parent;
            return p == null ? (assetsCount || !m_Asset) : p.gameObject.ActiveIn(assetsCount);
        }

        internal bool IsAsset { get { return m_Transform.root.gameObject.m_Asset; } }

        /// <summary>Only active objects, newest first (a native reply to "New Game Object" reaches the newest box).</summary>
        public static GameObject Find(string name)
        {
            for (int i = s_All.Count - 1; i >= 0; i--)
            {
                GameObject go = s_All[i];
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (activeInHierarchy != before) Propagate(!before);
        }

        // Called when this object's activeInHierarchy flipped: messages to it and to every descendant that is active itself.
        internal void Propagate(bool active)
        {
            if (active) Activate();
            else Deactivate();
        }

        // Awake (first time) and OnEnable on every component of this tree that is now active, parents first.
        internal void Activate()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray())
            {
                if (!activeInHierarchy) return;  // an Awake or OnEnable may deactivate its own object
                if (c is MonoBehaviour mb && Alive(mb)) mb.Wake();
            }
            foreach (Transform t in m_Transform.m_Children.ToArray())
                if (t.gameObject.m_ActiveSelf) t.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && Alive(mb)) mb.Sleep();
            foreach (Transform t in m_Transform.m_Children.ToArray())
                if (t.gameObject.m_ActiveSelf) t.gameObject.Deactivate();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Awake and OnEnable run at once when the object is active; Start runs on a later frame.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
            Component c = AddComponentRaw(type);
            if (PlayerLoop.s_Building == 0 && c is MonoBehaviour mb && activeInHierarchy) mb.Wake();
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.s_Behaviours.Add(mb);
            if (c is AudioSource a) AudioSource.s_All.Add(a);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        /// <summary>This object first, then its descendants depth first; active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.ActiveIn(true)) return;
            foreach (Component c in go.m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            foreach (Transform child in go.m_Transform.m_Children)
                Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Calls the method on every MonoBehaviour of this object that has it, at any access level, with
        /// no parameter or with value. Not delivered to inactive objects (Unity's rule).
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_Components.ToArray())
                    if (c is MonoBehaviour mb && Alive(mb) && Messages.Send(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (object '" + name + "')");
        }
    }
}
