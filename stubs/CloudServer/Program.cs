// Stand-in for the DiskMate (SYLAREX) back-end server, for runs and tests off Windows (account.md §2.4, §5.2).
// mono CloudServer.exe [port = 8848] [data folder = this program's folder]
// Listens on 127.0.0.1 only, one request at a time. Keeps real accounts (passwords as SHA-256 hex), the maintenance
// state and the latest version in <data folder>/cloud.ini (re-read on every request), serves <data folder>/files/<name>.
// It refuses every licence and reports tier "normal" only: it never grants a tier.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DiskMate;

namespace CloudServer
{
    static class Program
    {
        static readonly Encoding Utf8 = new UTF8Encoding(false);
        const string Defaults = "# CloudServer data: maintenance and latest-version state, accounts (email<TAB>nick<TAB>SHA-256 of the password)\n" +
            "maintenance.on=0\nmaintenance.title=\nmaintenance.body=\nmaintenance.until=\n" +
            "version.version=1.0.2\nversion.url=\nversion.notes=\nversion.force=0\n";
        const string T = "\"tier\":\"normal\",\"license\":\"\",\"expire\":\"\"";
        static string dir, ini;
        static List<string> lines;
        static Dictionary<string, string> kv;
        static List<string[]> users;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8848;
            dir = Path.GetFullPath(args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory);
            ini = Path.Combine(dir, "cloud.ini");
            Directory.CreateDirectory(dir);
            if (!File.Exists(ini)) File.WriteAllText(ini, Defaults, Utf8);
            HttpListener l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            l.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext c = l.GetContext();
                try { Handle(c); }
                catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
                try { c.Response.Close(); } catch { }
            }
        }

        static void Load()
        {
            lines = new List<string>(File.ReadAllLines(ini, Utf8));
            kv = new Dictionary<string, string>();
            users = new List<string[]>();
            foreach (string line in lines)
            {
                string k = Key(line);
                if (k == null) continue;
                string v = line.Substring(line.IndexOf('=') + 1).Trim();
                if (k != "user") kv[k] = v;
                else if (v.Split('\t').Length >= 3) users.Add(v.Split('\t'));
            }
        }

        static string Key(string line)
        {
            string t = line.Trim();
            int eq = t.IndexOf('=');
            return t.Length == 0 || t[0] == '#' || eq <= 0 ? null : t.Substring(0, eq).Trim();
        }

        // 其他行原样保留，账号行整体重写
        static void SaveUsers()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string line in lines) if (Key(line) != "user") sb.Append(line).Append('\n');
            foreach (string[] u in users) sb.Append("user=").Append(string.Join("\t", u)).Append('\n');
            File.WriteAllText(ini, sb.ToString(), Utf8);
        }

        static string Val(string k) { string v; return kv.TryGetValue(k, out v) ? v : ""; }
        static string Flag(string k) { string v = Val(k); return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase) ? "true" : "false"; }
        static string Lines(string k) { return Val(k).Replace("\\n", "\n"); }

        static string Sha(string s)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(s))) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        static string S(string v)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in v ?? "")
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        static string Ok(string nick) { return "{\"ok\":true,\"code\":\"\",\"msg\":\"\"," + T + ",\"user\":{\"nick\":" + S(nick) + "," + T + "}}"; }
        static string No(string code, string msg) { return "{\"ok\":false,\"code\":" + S(code) + ",\"msg\":" + S(msg) + "," + T + "}"; }

        static void Handle(HttpListenerContext c)
        {
            Load();
            string path = c.Request.Url.AbsolutePath, m = c.Request.HttpMethod;
            Dictionary<string, object> b = null;
            if (m == "POST")
                using (StreamReader r = new StreamReader(c.Request.InputStream, Encoding.UTF8)) b = MiniJson.ParseObject(r.ReadToEnd());
            string email = MiniJson.Str(b, "email").Trim(), pass = MiniJson.Str(b, "password");
            string[] u = users.Find(x => string.Equals(x[0].Trim(), email, StringComparison.OrdinalIgnoreCase));
            string reply = null;
            if (m == "POST" && path == "/api/client/login")
                reply = email.Length == 0 || pass.Length == 0 ? No("EMPTY", "请填写邮箱和密码")
                    : u == null ? No("NOUSER", "账号不存在") : u[2] != Sha(pass) ? No("NOMATCH", "密码错误") : Ok(u[1]);
            else if (m == "POST" && path == "/api/client/register")
            {
                string nick = MiniJson.Str(b, "nick");
                if (MiniJson.Str(b, "license").Trim().Length > 0) reply = No("LICENSE", "许可证无效");
                else if (email.Length == 0 || pass.Length == 0) reply = No("EMPTY", "请填写邮箱和密码");
                else if (u != null) reply = No("EXISTS", "该邮箱已注册");
                else { users.Add(new[] { email, nick, Sha(pass) }); SaveUsers(); reply = Ok(nick); }
            }
            else if (m == "POST" && path == "/api/client/license") reply = No("LICENSE", "许可证无效");
            else if (m == "POST" && (path == "/api/client/profile" || path == "/api/client/password"))
            {
                if (u == null) reply = No("NOUSER", "账号不存在");
                else
                {
                    if (path.EndsWith("profile")) u[1] = MiniJson.Str(b, "nick"); else u[2] = Sha(pass);
                    SaveUsers();
                    reply = Ok(u[1]);
                }
            }
            else if (m == "GET" && path == "/api/client/maintenance")
                reply = "{\"ok\":true,\"on\":" + Flag("maintenance.on") + ",\"title\":" + S(Val("maintenance.title")) +
                    ",\"body\":" + S(Lines("maintenance.body")) + ",\"until\":" + S(Val("maintenance.until")) + "}";
            else if (m == "GET" && path == "/api/client/version")
                reply = "{\"ok\":true,\"version\":{\"version\":" + S(kv.ContainsKey("version.version") ? Val("version.version") : "1.0.2") +
                    ",\"url\":" + S(Val("version.url")) + ",\"notes\":" + S(Lines("version.notes")) + ",\"force\":" + Flag("version.force") + "}}";
            else if (m == "GET" && path.StartsWith("/files/"))
            {
                string f = Path.Combine(dir, "files", Path.GetFileName(Uri.UnescapeDataString(path.Substring(7))));
                if (File.Exists(f))
                {
                    Send(c, 200, "application/octet-stream", File.ReadAllBytes(f), path);
                    return;
                }
            }
            if (reply == null) { Send(c, 404, "application/json; charset=utf-8", Utf8.GetBytes("{\"ok\":false,\"code\":\"NOTFOUND\",\"msg\":\"未知接口\"}"), path); return; }
            Send(c, 200, "application/json; charset=utf-8", Utf8.GetBytes(reply), path);
        }

        static void Send(HttpListenerContext c, int status, string type, byte[] body, string path)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            Console.WriteLine(c.Request.HttpMethod + " " + path + " -> " + status);
        }
    }
}
