// Game server stand-in: the HTTP front. POST /<wire> with form field json goes to the [Wire] method of that name; GET /Bundles/... serves Assets/Bundles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServerStub
{
    // Marks a handler of partial class GameServer. A handler takes (), (JsonData req), (a CS* class) or
    // (HttpListenerRequest request, byte[] body), and returns a reply object (sent as JSON, "ret" first),
    // a string (sent as it is) or byte[] (sent raw).
    [AttributeUsage(AttributeTargets.Method)]
    public class WireAttribute : Attribute
    {
        public readonly string Name;
        public WireAttribute(string name) { Name = name; }
    }

    // Reply codes of this stand-in (the client's texts for them are in its Internationalization data).
    public static class Ret
    {
        public const int OK = 0;
        public const int BadPassword = 1;
        public const int NameTaken = 2;
        public const int NoMoney = 3;
        public const int NoGold = 4;
        public const int NoHorn = 5;
        public const int BadRoomPassword = 6;
        public const int RoomFull = 7;
        public const int NoPlayer = 8;
        public const int NoPower = 9;
        public const int AlreadyFriends = 10;
        public const int NoOpponent = 19;
        public const int Relogin = 46;
    }

    public partial class GameServer
    {
        public readonly State state;
        public string Root { get; private set; }

        readonly object gate = new object();
        readonly Dictionary<string, MethodInfo> wires = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        HttpListener listener;
        Thread loop;
        volatile bool running;

        GameServer(string projectRoot)
        {
            Root = Path.GetFullPath(projectRoot);
            state = new State(Root);
            foreach (MethodInfo m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                WireAttribute w = m.GetCustomAttribute<WireAttribute>();
                if (w != null) wires[w.Name] = m;
            }
        }

        public static GameServer Start(int port, string projectRoot)
        {
            GameServer s = new GameServer(projectRoot);
            s.listener = new HttpListener();
            s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            s.listener.Start();
            s.running = true;
            s.loop = new Thread(s.Loop);
            s.loop.IsBackground = true;
            s.loop.Start();
            return s;
        }

        public void Stop()
        {
            running = false;
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            if (loop != null && loop != Thread.CurrentThread) loop.Join(2000);
        }

        void Loop()
        {
            while (running)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { if (!running) return; continue; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            HttpListenerResponse res = ctx.Response;
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/Bundles/", StringComparison.Ordinal))
                {
                    ServeFile(res, Uri.UnescapeDataString(path.Substring("/Bundles/".Length)));
                    return;
                }
                string wire = path.Trim('/');
                MethodInfo m;
                if (!wires.TryGetValue(wire, out m))
                {
                    Send(res, 404, "text/plain", Encoding.UTF8.GetBytes("no wire " + wire));
                    return;
                }
                byte[] body = ReadAll(ctx.Request.InputStream);
                object reply;
                lock (gate)
                {
                    reply = Invoke(m, ctx.Request, body);
                }
                if (reply is byte[])
                    Send(res, 200, "application/octet-stream", (byte[])reply);
                else if (reply is string)
                    Send(res, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes((string)reply));
                else
                    Send(res, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(ToReply(reply)));
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.Error.WriteLine("[server] " + ctx.Request.Url.AbsolutePath + ": " + inner);
                try { Send(res, 500, "text/plain", Encoding.UTF8.GetBytes(inner.Message)); } catch (Exception) { }
            }
        }

        object Invoke(MethodInfo m, HttpListenerRequest request, byte[] body)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 2 && ps[0].ParameterType == typeof(HttpListenerRequest))
            {
                args[0] = request;
                args[1] = body;
            }
            else if (ps.Length == 1)
            {
                string json = FormJson(request, body);
                Type t = ps[0].ParameterType;
                if (t == typeof(JsonData))
                    args[0] = JsonMapper.ToObject(json);
                else if (t == typeof(string))
                    args[0] = json;
                else
                    args[0] = JsonMapper.ToObject(json, t);
            }
            Console.Error.WriteLine("[server] /" + m.GetCustomAttribute<WireAttribute>().Name);
            return m.Invoke(this, args);
        }

        // The value of the form field json ("{}" when absent).
        static string FormJson(HttpListenerRequest request, byte[] body)
        {
            string text = Encoding.UTF8.GetString(body);
            foreach (string pair in text.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                if (WebUtility.UrlDecode(pair.Substring(0, eq)) == "json")
                    return WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            string q = request.QueryString["json"];
            return string.IsNullOrEmpty(q) ? "{}" : q;
        }

        // LitJson text of the reply with "ret" moved to the front and no whitespace (HttpSession.GetRet reads
        // the first "ret" in the text).
        public static string ToReply(object reply)
        {
            JsonData d = JsonMapper.ToObject(JsonMapper.ToJson(reply));
            if (!d.IsObject) return d.ToJson();
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            if (d.ContainsKey("ret"))
            {
                sb.Append("\"ret\":").Append(Text(d["ret"]));
                first = false;
            }
            foreach (DictionaryEntry kv in (IOrderedDictionary)d)
            {
                string key = (string)kv.Key;
                if (key == "ret") continue;
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(key.Replace("\\", "\\\\").Replace("\"", "\\\"")).Append("\":").Append(Text((JsonData)kv.Value));
            }
            return sb.Append('}').ToString();
        }

        static string Text(JsonData v)
        {
            return v == null ? "null" : v.ToJson();
        }

        void ServeFile(HttpListenerResponse res, string rel)
        {
            string dir = Path.GetFullPath(state.BundlesDir);
            string full = Path.GetFullPath(Path.Combine(dir, rel));
            if (!full.StartsWith(dir + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
            {
                Send(res, 404, "text/plain", Encoding.UTF8.GetBytes("not found " + rel));
                return;
            }
            Send(res, 200, "application/octet-stream", File.ReadAllBytes(full));
        }

        static void Send(HttpListenerResponse res, int status, string type, byte[] data)
        {
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
            res.OutputStream.Close();
        }

        static byte[] ReadAll(Stream s)
        {
            MemoryStream ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        // The player of a request, or null.
        PlayerRec Player(long pid)
        {
            return state.ByPid(pid);
        }
    }
}
