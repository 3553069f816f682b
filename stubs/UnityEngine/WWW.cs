// Stand-in for the Unity engine: WWW (HTTP through HttpClient, or file://), WWWForm and AssetBundle with placeholder assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
    }

    /// <summary>
    /// The request is made, synchronously, the first time the result is read or when a coroutine yields
    /// it (before the coroutine resumes). error is null on success, else the HTTP status or the exception's message.
    /// </summary>
    public sealed class WWW
    {
        internal static readonly Dictionary<string, byte[]> s_Cache = new Dictionary<string, byte[]>();
        static readonly HttpClient s_Http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };

        readonly string m_Url;
        readonly WWWForm m_Form;
        readonly string m_CacheKey;
        bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url, WWWForm form) { m_Url = url; m_Form = form; }

        WWW(string url, string cacheKey) { m_Url = url; m_CacheKey = cacheKey; }

        /// <summary>Kept in memory by url and version, for the rest of the run.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // Only this in-memory table holds the bytes, so every new run downloads again, while
            // Unity keeps bundles in a disk cache between runs.
            return new WWW(url, url + "#" + version);
        }

        public string error { get { Complete(); return m_Error; } }
        public byte[] bytes { get { Complete(); return m_Bytes; } }

        public string text
        {
            get { Complete(); return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                Complete();
                if (m_Bundle == null && m_Error == null) m_Bundle = new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(m_Url).AbsolutePath), text);
                return m_Bundle;
            }
        }

        internal void Complete()
        {
            if (m_Done) return;
            m_Done = true;
            if (m_CacheKey != null && s_Cache.TryGetValue(m_CacheKey, out byte[] cached)) { m_Bytes = cached; return; }
            try
            {
                Uri uri = new Uri(m_Url);
                if (uri.IsFile)
                {
                    if (File.Exists(uri.LocalPath)) m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    else m_Error = "Couldn't open file " + uri.LocalPath;
                }
                else if (uri.Scheme == "http" || uri.Scheme == "https") Http(uri);
                else m_Error = "unsupported URL";
            }
            catch (Exception e) { m_Error = e.Message; }
            if (m_Error == null && m_CacheKey != null) s_Cache[m_CacheKey] = m_Bytes;
        }

        static HttpContent Part(HttpContent part, string name, string fileName)
        {
            part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + name + "\"" };
            if (fileName != null) part.Headers.ContentDisposition.FileName = "\"" + fileName + "\"";
            return part;
        }

        void Http(Uri uri)
        {
            HttpRequestMessage request = new HttpRequestMessage(m_Form == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (m_Form != null && m_Form.m_Files.Count == 0)
                request.Content = new FormUrlEncodedContent(m_Form.m_Fields);
            else if (m_Form != null)
            {
                // As Unity writes it: an unquoted boundary, quoted names.
                string boundary = Guid.NewGuid().ToString("N");
                MultipartFormDataContent multi = new MultipartFormDataContent(boundary);
                multi.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + boundary);
                foreach (KeyValuePair<string, string> f in m_Form.m_Fields)
                    multi.Add(Part(new StringContent(f.Value, Encoding.UTF8), f.Key, null));
                foreach (Tuple<string, byte[], string, string> f in m_Form.m_Files)
                {
                    ByteArrayContent part = new ByteArrayContent(f.Item2);
                    part.Headers.ContentType = new MediaTypeHeaderValue(f.Item4);
                    multi.Add(Part(part, f.Item1, f.Item3));
                }
                request.Content = multi;
            }
            using (HttpResponseMessage response = s_Http.Send(request))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    response.Content.ReadAsStream().CopyTo(ms);
                    m_Bytes = ms.ToArray();
                }
                if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }
    }

    /// <summary>
    /// Holds one main asset made from the fetched text. A first line "AudioClip SECONDS" gives a blank
    /// clip of that length; "Animation CLIP" an Animation (on a blank object) holding one clip of that
    /// name; "GameObject" (optionally "GameObject: Comp ...") a blank object, whose children are the
    /// layout lines that follow. Any other text is a TextAsset named after the file.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        readonly Object m_Main;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        internal AssetBundle(string fileName, string text)
        {
            name = fileName;
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            string first = lines[0].Trim();
            string[] words = first.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string head = words.Length > 0 ? words[0] : "";
            if (head == "AudioClip" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                m_Main = AudioClip.Blank(fileName, seconds);
            else if (head == "Animation" && words.Length == 2)
            {
                GameObject go = new GameObject(fileName, true);
                Animation anim = go.AddComponent<Animation>();
                anim.AddClip(new AnimationClip(words[1].Trim()), words[1].Trim());
                m_Main = anim;
            }
            else if (head == "GameObject" || head == "GameObject:" || first.StartsWith("GameObject:", StringComparison.Ordinal))
                m_Main = BlankObject(fileName, first, lines);
            else
                m_Main = new TextAsset(text) { name = fileName };
        }

        static GameObject BlankObject(string fileName, string first, string[] lines)
        {
            List<string> rest = new List<string>();
            int min = int.MaxValue;
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                rest.Add(lines[i]);
                min = Math.Min(min, lines[i].Length - lines[i].TrimStart(' ').Length);
            }
            GameObject root;
            PlayerLoop.s_Building++;
            try
            {
                root = new GameObject(fileName, true);
                int colon = first.IndexOf(':');
                if (colon >= 0) Layout.AddComponents(root, first.Substring(colon + 1), fileName, 1);
                // The children's lines, shifted so that the least indented are children of the blank object.
                List<string> shifted = new List<string>();
                foreach (string l in rest) shifted.Add(l.Substring(min));
                foreach (GameObject child in Layout.Build(shifted, true, fileName, 1))
                    child.transform.SetParentRaw(root.transform);
            }
            finally { PlayerLoop.s_Building--; }
            return root;
        }

        public Object mainAsset { get { return m_Main; } }

        /// <summary>A blank GameObject of that name (the same one each time).</summary>
        public Object Load(string name)
        {
            // Any name gives an object, even one the bundle never held, and it is blank whatever
            // the fetched text was; Unity returns the asset stored under that name, or null when
            // there is none.
            if (!m_Loaded.TryGetValue(name, out Object o) || !Alive(o)) m_Loaded[name] = o = new GameObject(name, true);
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                List<Object> all = new List<Object>(m_Loaded.Values) { m_Main };
                // With true, the main asset and the loaded objects are destroyed, as in Unity;
                // with false they stay alive and only the bundle is marked destroyed.
                foreach (Object o in all) Gone(o is Component c ? c.gameObject : o);
            }
            m_Loaded.Clear();
            m_Destroyed = true;
        }

        static void Gone(Object o)
        {
            if (o is GameObject go)
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    foreach (Component c in t.gameObject.m_Components) c.m_Destroyed = true;
                    t.gameObject.m_Destroyed = true;
                    GameObject.s_All.Remove(t.gameObject);
                }
            else if (o != null) o.m_Destroyed = true;
        }
    }
}
