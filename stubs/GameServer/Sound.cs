// Game server stand-in: voice message bytes. /uploadsound takes a multipart form whose field "file"
// has the chat id as its file name; /downsound gives back the bytes of a chat id.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        readonly Dictionary<string, byte[]> sounds = new Dictionary<string, byte[]>();

        // Reply: ret 0 when a "file" part with a file name came (its bytes are kept under that name,
        // a second upload replaces them), else ret NoFile.
        [Wire("uploadsound")]
        object UploadSound(HttpListenerRequest request, byte[] body)
        {
            string name;
            byte[] data;
            if (!FilePart(request.ContentType, body, "file", out name, out data) || name.Length == 0)
                return new NetResult { ret = Ret2.NoFile };
            sounds[name] = data;
            return new NetResult { ret = Ret.OK };
        }

        // json {"fileid": id} -> the raw bytes; an unknown id gives no bytes (an HTTP error would send
        // the client back to the login screen).
        [Wire("downsound")]
        object DownSound(JsonData req)
        {
            string id = req.IsObject && req.ContainsKey("fileid") && req["fileid"] != null ? req["fileid"].ToString() : "";
            byte[] data;
            return sounds.TryGetValue(id, out data) ? data : new byte[0];
        }

        // Finds the part named field in a multipart/form-data body: its file name and bytes.
        static bool FilePart(string contentType, byte[] body, string field, out string fileName, out byte[] data)
        {
            fileName = "";
            data = null;
            string boundary = null;
            foreach (string piece in (contentType ?? "").Split(';'))
            {
                string s = piece.Trim();
                if (s.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    boundary = s.Substring("boundary=".Length).Trim('"');
            }
            if (string.IsNullOrEmpty(boundary)) return false;
            byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;   // closing delimiter
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0) break;
                int next = IndexOf(body, delim, headEnd + 4);
                if (next < 0) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataEnd = next - 2;     // the CRLF before the delimiter
                if (dataEnd < headEnd + 4) dataEnd = headEnd + 4;
                string name = HeaderParam(head, "name");
                if (name == field)
                {
                    fileName = HeaderParam(head, "filename") ?? "";
                    data = new byte[dataEnd - (headEnd + 4)];
                    Array.Copy(body, headEnd + 4, data, 0, data.Length);
                    return true;
                }
                pos = next;
            }
            return false;
        }

        // A parameter of the Content-Disposition line (quoted or not), or null.
        static string HeaderParam(string head, string param)
        {
            foreach (string line in head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) continue;
                foreach (string piece in line.Split(';'))
                {
                    string s = piece.Trim();
                    int eq = s.IndexOf('=');
                    if (eq < 0 || !string.Equals(s.Substring(0, eq).Trim(), param, StringComparison.OrdinalIgnoreCase)) continue;
                    return s.Substring(eq + 1).Trim().Trim('"');
                }
            }
            return null;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = Math.Max(0, from); i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
