// Stand-in for the Unity engine: layout files (scenes and prefabs in their plainest form) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// One object a line; two more spaces of indent make it a child of the line above; after the name, a
    /// colon and the component types, found by simple class name in the loaded assemblies:
    /// "Login: Login LoginAccount". Names may hold spaces. Blank lines are skipped.
    /// </summary>
    internal static class Layout
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static List<GameObject> Build(string path, bool asset)
        {
            return Build(File.ReadAllLines(path), asset, path, 0);
        }

        /// <summary>The objects are built with no script message; the caller activates them (Awake, OnEnable).</summary>
        internal static List<GameObject> Build(IList<string> lines, bool asset, string source, int firstLine)
        {
            List<GameObject> roots = new List<GameObject>();
            List<GameObject> stack = new List<GameObject>();
            PlayerLoop.s_Building++;
            try
            {
                for (int n = 0; n < lines.Count; n++)
                {
                    string line = lines[n].TrimEnd('\r', '\n', ' ', '\t').TrimStart('\uFEFF');
                    if (line.Trim().Length == 0) continue;
                    int indent = 0;
                    while (line[indent] == ' ') indent++;
                    int depth = Math.Min(indent / 2, stack.Count);
                    GameObject go = Line(line.Substring(indent), asset, source, firstLine + n + 1);
                    stack.RemoveRange(depth, stack.Count - depth);
                    if (depth > 0) go.transform.SetParentRaw(stack[depth - 1].transform);
                    else roots.Add(go);
                    stack.Add(go);
                }
            }
            finally { PlayerLoop.s_Building--; }
            return roots;
        }

        internal static GameObject Line(string text, bool asset, string source, int lineNo)
        {
            int colon = text.IndexOf(':');
            GameObject go = new GameObject((colon < 0 ? text : text.Substring(0, colon)).Trim(), asset);
            if (colon >= 0) AddComponents(go, text.Substring(colon + 1), source, lineNo);
            return go;
        }

        internal static void AddComponents(GameObject go, string names, string source, int lineNo)
        {
            foreach (string comp in names.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Type t = FindType(comp);
                if (t == null) Debug.LogError(source + ":" + lineNo + ": no component type '" + comp + "'");
                else go.AddComponent(t);
            }
        }

        static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found)) return found;
            foreach (string asm in new[] { "Assembly-CSharp", "NGUI" })
            {
                try { Assembly.Load(asm); } catch (Exception) { }
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                        return s_Types[name] = t;
            }
            return null;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void Clear() { s_Cache.Clear(); }

        /// <summary>Assets/Resources/name.txt built as an inactive prefab (a template never in the scene); the same template each time.</summary>
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        /// <summary>A TextAsset when one is asked for: the text of Assets/Resources/path.txt (or path.* with another extension).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            bool text = systemTypeInstance == typeof(TextAsset);
            string key = (text ? "T:" : "G:") + path;
            if (s_Cache.TryGetValue(key, out Object cached) && Object.Alive(cached)) return cached;
            string dir = Path.Combine(PlayerLoop.ProjectRoot ?? ".", "Assets", "Resources");
            string file = Path.Combine(dir, path + ".txt");
            if (text && !File.Exists(file) && Directory.Exists(Path.GetDirectoryName(file)))
                foreach (string f in Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(path) + ".*")) { file = f; break; }
            if (!File.Exists(file))
            {
                Debug.LogWarning("Resources.Load: no " + file);
                return null;
            }
            Object result;
            if (text) result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            else if (systemTypeInstance != null && !typeof(GameObject).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(Object)) return null;
            else
            {
                List<GameObject> roots = Layout.Build(file, true);
                if (roots.Count == 0) return null;
                if (roots.Count > 1) Debug.LogWarning(file + ": a prefab has one root; the others are ignored");
                result = roots[0];
            }
            return s_Cache[key] = result;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
