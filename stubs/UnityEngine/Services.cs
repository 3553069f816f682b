// Stand-in for the Unity engine: Debug (to standard error), Screen, Input, GUI, PlayerPrefs (a file) and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        internal static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is always 960 by 640 in this stub, while Unity reports the real screen or
        /// window size.
        /// </summary>
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }

    /// <summary>The player sets acceleration and mousePosition (the user's shakes and touches).</summary>
    public static class Input
    {
        /// <summary>
        /// These setters do not exist in Unity, where both values are read-only and come from the
        /// device; here the player writes them.
        /// </summary>
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }
    }

    public static class GUI
    {
        /// <summary>Nothing is drawn, so nothing is ever pressed.</summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    /// <summary>Kept in DataPath/playerprefs.txt ("S|I TAB key TAB value" a line), written on each Set.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, KeyValuePair<char, string>> s_Values = new Dictionary<string, KeyValuePair<char, string>>();
        static bool s_Loaded;

        static string FilePath { get { return Path.Combine(PlayerLoop.DataPath, "playerprefs.txt"); } }

        internal static void Load()
        {
            s_Values.Clear();
            s_Loaded = true;
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string[] f = line.Split('\t');
                if (f.Length == 3 && f[0].Length == 1) s_Values[Unescape(f[1])] = new KeyValuePair<char, string>(f[0][0], Unescape(f[2]));
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> kv in s_Values)
                sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            Directory.CreateDirectory(PlayerLoop.DataPath);
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static string Get(string key, char type)
        {
            if (!s_Loaded) Load();
            return s_Values.TryGetValue(key, out KeyValuePair<char, string> v) && v.Key == type ? v.Value : null;
        }

        static void Set(string key, char type, string value)
        {
            if (!s_Loaded) Load();
            s_Values[key] = new KeyValuePair<char, string>(type, value);
            Save();
        }

        public static string GetString(string key) { return Get(key, 'S') ?? ""; }
        public static void SetString(string key, string value) { Set(key, 'S', value ?? ""); }

        public static int GetInt(string key) { string v = Get(key, 'I'); return v == null ? 0 : int.Parse(v); }
        public static void SetInt(string key, int value) { Set(key, 'I', value.ToString()); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    /// <summary>AddComponent adds the required components first, as Unity does.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
}
