// Stand-in for the Unity engine: the player loop (frames, Start/Update, coroutines, Invoke, end-of-frame destroy and level loads), Time and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done, m_Finished;      // done: no more steps; finished: ran to its end
        internal int m_YieldFrame;
        internal double m_ResumeTime;
        internal Coroutine m_WaitFor;
        internal Coroutine m_Parent;           // waiting on this one
        internal Coroutine() { }
    }

    /// <summary>
    /// This stub leaves the body empty, whereas Unity's AsyncOperation reports isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    public static class Time
    {
        /// <summary>
        /// This stub returns a fixed 1/60 s, matching the clock that PlayerLoop.Frame advances,
        /// whereas in Unity deltaTime is the measured time of the last frame, scaled by
        /// Time.timeScale.
        /// </summary>
        public static float deltaTime { get { return 1f / 60; } }
        public static int frameCount { get { return PlayerLoop.s_Frame; } }
    }

    public static class Application
    {
        /// <summary>
        /// Here it is a plain field that PlayerLoop only sets back to -1, so frames run only when
        /// Run or Frame is called, whereas in Unity setting targetFrameRate changes how often
        /// frames run.
        /// </summary>
        public static int targetFrameRate = -1;

        /// <summary>PlayerLoop.DataPath; made if missing, as Unity's folder always exists.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(PlayerLoop.DataPath); return PlayerLoop.DataPath; }
        }

        /// <summary>Highest index of Assets/Scenes/&lt;index&gt;.txt plus one.</summary>
        public static int levelCount
        {
            get
            {
                int count = 0;
                string dir = Path.Combine(PlayerLoop.ProjectRoot ?? ".", "Assets", "Scenes");
                if (Directory.Exists(dir))
                    foreach (string f in Directory.GetFiles(dir, "*.txt"))
                        if (int.TryParse(Path.GetFileNameWithoutExtension(f), out int i) && i >= count) count = i + 1;
                return count;
            }
        }

        /// <summary>At the end of the current frame: every root not kept by DontDestroyOnLoad is destroyed, then Assets/Scenes/index.txt is built.</summary>
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= levelCount)
            {
                Debug.LogError("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            PlayerLoop.s_PendingLevel = index;
        }
    }

    public static class PlayerLoop
    {
        internal static double s_Time;
        internal static int s_Frame;
        internal static int s_PendingLevel = -1;
        internal static int s_Building;
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Queue<string[]> s_Native = new Queue<string[]>();
        static string s_Root, s_DataPath;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
            public float rate;
            public bool cancelled;
        }

        public static string ProjectRoot
        {
            get { return s_Root ?? (s_Root = FindRoot(Environment.CurrentDirectory) ?? FindRoot(AppContext.BaseDirectory)); }
            set { s_Root = value; }
        }

        static string FindRoot(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Scenes"))) return d.FullName;
            return null;
        }

        public static string DataPath
        {
            get
            {
                if (s_DataPath != null) return s_DataPath;
                // DoNotVerify: the folder may not exist yet (without it the answer is "", a path relative to the working folder).
                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                return Path.Combine(local.Length > 0 ? local : Path.GetTempPath(), "Program");
            }
            set { s_DataPath = value; }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void NativeSend(IntPtr obj, IntPtr method, IntPtr message);

        [DllImport("__Internal")]
        static extern void UnityStub_SetSendMessage(NativeSend send);

        [DllImport("__Internal")]
        static extern int UnityStub_Answer(string kind, string text);

        static readonly NativeSend s_NativeSend = (o, m, msg) =>
            SendNativeMessage(Marshal.PtrToStringUTF8(o), Marshal.PtrToStringUTF8(m), Marshal.PtrToStringUTF8(msg));

        /// <summary>Destroys every object at once (OnDisable/OnDestroy run), and clears coroutines, invokes, queued native messages, open native boxes, time and caches; PlayerPrefs are reloaded from DataPath.</summary>
        public static void Reset()
        {
            try { while (UnityStub_Answer("no", null) == 1) { } }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            foreach (Object o in s_PendingDestroy.ToArray()) if (!(o is Component)) o.m_Destroyed = true;
            GameObject.s_All.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            foreach (Coroutine co in s_Coroutines) co.m_Done = true;
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Native.Clear();
            AudioSource.s_All.Clear();
            Resources.Clear();
            WWW.s_Cache.Clear();
            Microphone.End(null);
            Input.acceleration = Vector3.zero;
            Input.mousePosition = Vector3.zero;
            Application.targetFrameRate = -1;
            s_Time = 0;
            s_Frame = 0;
            s_PendingLevel = -1;
            PlayerPrefs.Load();
        }

        /// <summary>Registers the native plugin's message callback and loads scene 0 at once.</summary>
        public static void Start()
        {
            try { UnityStub_SetSendMessage(s_NativeSend); }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
            LoadLevelNow(0);
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * 60 - 1e-4));
            for (int i = 0; i < frames; i++) Frame();
        }

        static void SendNativeMessage(string objName, string method, string message)
        {
            lock (s_Native) s_Native.Enqueue(new[] { objName, method, message });
        }

        /// <summary>
        /// One frame: queued native messages; time advances 1/60 s; pending Starts; Update; LateUpdate;
        /// OnGUI; coroutines whose wait is over; due Invokes; audio time; end-of-frame destroys; a pending LoadLevel.
        /// </summary>
        public static void Frame()
        {
            while (true)
            {
                string[] m;
                lock (s_Native) { if (s_Native.Count == 0) break; m = s_Native.Dequeue(); }
                GameObject go = GameObject.Find(m[0]);
                if (go == null) Debug.LogWarning("SendMessage: object " + m[0] + " not found!");
                else go.SendMessage(m[1], m[2]);
            }
            s_Frame++;
            s_Time = s_Frame / 60.0;

            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (!mb.m_Started && Ready(mb)) { mb.m_Started = true; any = true; Messages.Call(mb, "Start"); }
                if (!any) break;
            }
            // This stub calls OnGUI once per frame, whereas Unity may call it several times per
            // frame, once per GUI event.
            foreach (string message in new[] { "Update", "LateUpdate", "OnGUI" })
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Started && Ready(mb)) Messages.Call(mb, message);

            // Coroutines resume here, after LateUpdate and OnGUI, whereas Unity resumes coroutines
            // waiting on yield null or WaitForSeconds after Update and before LateUpdate.
            RunCoroutines();
            RunInvokes();
            AudioSource.Advance(Time.deltaTime);

            FlushDestroyed();

            if (s_PendingLevel >= 0)
            {
                int level = s_PendingLevel;
                s_PendingLevel = -1;
                LoadLevelNow(level);
            }
        }

        static bool Ready(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void LoadLevelNow(int level)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_Asset && !go.m_DontDestroy) Object.Destroy(go);
            FlushDestroyed();
            string path = Path.Combine(ProjectRoot ?? ".", "Assets", "Scenes", level + ".txt");
            if (!File.Exists(path)) { Debug.LogError("Level '" + level + "' couldn't be loaded: no " + path); return; }
            foreach (GameObject root in Layout.Build(path, false)) root.Activate();
        }

        static void FlushDestroyed()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object o = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                if (o.m_Destroyed) continue;
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c) DestroyComponent(c);
                else o.m_Destroyed = true;
            }
        }

        // OnDisable (if active) and OnDestroy (if awoken) for the whole tree, then it leaves its parent and is gone.
        static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            go.m_PendingDestroy = true;
            if (go.activeInHierarchy) go.Deactivate();
            List<GameObject> tree = new List<GameObject>();
            Subtree(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy");
            go.transform.SetParentRaw(null);
            tree.Clear();
            Subtree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components) Forget(c);
                g.m_Destroyed = true;
                GameObject.s_All.Remove(g);
            }
        }

        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform.m_Children) Subtree(t.gameObject, list);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.gameObject.activeInHierarchy) mb.Sleep();
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
            }
            c.gameObject.m_Components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Remove(mb);
                StopCoroutines(mb);
                CancelInvokes(mb);
            }
            if (c is AudioSource a) AudioSource.s_All.Remove(a);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_Done) return;  // stopped while running
            if (!more)
            {
                co.m_Done = co.m_Finished = true;
                Coroutine parent = co.m_Parent;
                if (parent != null && !parent.m_Done && parent.m_WaitFor == co) { parent.m_WaitFor = null; Step(parent); }
                return;
            }
            object y = co.m_Routine.Current;
            co.m_YieldFrame = s_Frame;
            co.m_ResumeTime = 0;
            co.m_WaitFor = null;
            // A yielded WWW is completed at once in this stub, so the coroutine resumes on the
            // next frame, whereas Unity resumes it only when the download has finished.
            if (y is WaitForSeconds w) co.m_ResumeTime = s_Time + w.m_Seconds;
            else if (y is WWW www) www.Complete();
            else if (y is IEnumerator nested) y = StartCoroutine(co.m_Owner, nested);
            if (y is Coroutine child && !child.m_Finished && !child.m_Done)
            {
                co.m_WaitFor = child;
                child.m_Parent = co;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!Object.Alive(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (co.m_WaitFor != null || co.m_YieldFrame >= s_Frame || co.m_ResumeTime > s_Time + 1e-9) continue;
                Step(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = s_Time + Math.Max(0, time), rate = rate });
        }

        static void CancelInvokes(MonoBehaviour owner)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.owner == (object)owner) e.cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled || e.time > s_Time + 1e-9) continue;
                if (!Object.Alive(e.owner)) { e.cancelled = true; continue; }
                if (e.rate > 0) e.time += e.rate; else e.cancelled = true;
                if (!Messages.Call(e.owner, e.method))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // ---- for the player's `show` ----

        /// <summary>Every active-in-hierarchy object: roots in creation order, each tree depth first.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in GameObject.s_All)
                if (go.transform.m_Parent == null) AddActive(go, list);
            return list;
        }

        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy) return;
            list.Add(go);
            foreach (Transform t in go.transform.m_Children) AddActive(t.gameObject, list);
        }

        public static int Depth(GameObject go)
        {
            int depth = 0;
            for (Transform t = go.transform.m_Parent; t != null; t = t.m_Parent) depth++;
            return depth;
        }
    }
}
