/*
 * Talks to the configured backend over HTTP with hand-built JSON bodies and turns every reply into
 * a CloudResp. Each public call goes through Get or Post, which return the response text plus a
 * netFail flag, and then through Fill. Fill maps a transport failure to code NET and unparseable
 * text to BAD. Error statuses that carry a body are handled like normal replies, so server-side
 * rejections arrive as parsed objects with Ok false. Device is a machine-derived identifier sent
 * with login, registration, license and password calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace DiskMate
{
    // 服务端返回解析结果。
    internal sealed class CloudResp
    {
        /// <summary>
        /// Ok, Force and Maintenance are only true when the reply holds a real JSON boolean true; a
        /// string "true" leaves them false.
        /// </summary>
        public bool Ok;
        public bool Force;
        public bool Maintenance;
        public string Msg = "";
        /// <summary>
        /// Holds the server's code, or NET or BAD when Fill could not reach the server or parse its
        /// reply.
        /// </summary>
        public string Code = "";
        public string Tier = "normal";
        public string License = "";
        public string Expire = "";
        public string Nick = "";
        public string Version = "";
        public string Url = "";
        public string Notes = "";
        public string Title = "";
        public string Body = "";
        public string Until = "";
    }

    internal static class Cloud
    {
        /// <summary>
        /// Used by Base whenever the ApiBase setting is empty or only whitespace.
        /// </summary>
        public const string DefaultBase = "http://127.0.0.1:8848";

        static Cloud()
        {
            // Process-wide settings applied once before the first request; exceptions are
            // swallowed so an unsupported value cannot stop the class from loading.
            try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; } catch { }
            try { ServicePointManager.DefaultConnectionLimit = 8; } catch { }
        }

        // 服务端地址取自设置，未设置时用默认地址。
        public static string Base
        {
            get
            {
                string b = AppSettings.ApiBase;
                if (string.IsNullOrEmpty(b) || b.Trim().Length == 0) { b = DefaultBase; }
                return b.Trim().TrimEnd('/');
            }
        }

        private static string deviceCode;

        // 设备码按机器指纹派生，长度固定 19 位。
        public static string Device
        {
            get
            {
                // Computed once per process and then reused.
                if (deviceCode != null) { return deviceCode; }
                string raw = Environment.MachineName + "|" + Environment.UserName + "|" + Environment.OSVersion.VersionString;
                using (SHA256 sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
                    StringBuilder sb = new StringBuilder();
                    // The first 8 hash bytes give 16 uppercase hex digits; with three dashes the
                    // result is 19 characters in 4-4-4-4 groups. It stays the same while machine
                    // name, user name and OS version string are unchanged.
                    for (int i = 0; i < 8; i++) { sb.Append(hash[i].ToString("X2", CultureInfo.InvariantCulture)); }
                    string hex = sb.ToString();
                    deviceCode = (hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4));
                }
                return deviceCode;
            }
        }

        private static string Get(string path, int timeout, out bool netFail)
        {
            netFail = false;
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Base + path);
                req.Method = "GET";
                // The timeout in milliseconds applies both to getting the response and to reading
                // its stream.
                req.Timeout = timeout;
                req.ReadWriteTimeout = timeout;
                req.UserAgent = "TZNet/1.0.2";
                req.Headers["Cache-Control"] = "no-cache";
                using (WebResponse resp = req.GetResponse())
                using (Stream stream = resp.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                // HTTP error statuses also arrive as WebException; if the error reply has a body,
                // it is returned with netFail cleared so Fill parses it like any other reply.
                netFail = true;
                try
                {
                    if (ex.Response != null)
                    {
                        using (Stream stream = ex.Response.GetResponseStream())
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            string raw = reader.ReadToEnd();
                            if (raw.Length > 0) { netFail = false; return raw; }
                        }
                    }
                }
                catch { }
                // No readable body leaves netFail true, which Fill reports as NET.
                return null;
            }
            catch
            {
                netFail = true;
                return null;
            }
        }

        private static string Post(string path, string json, int timeout, out bool netFail)
        {
            netFail = false;
            try
            {
                // A null body is sent as an empty JSON object.
                byte[] body = Encoding.UTF8.GetBytes(json ?? "{}");
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Base + path);
                req.Method = "POST";
                req.ContentType = "application/json; charset=utf-8";
                req.Timeout = timeout;
                req.ReadWriteTimeout = timeout;
                req.UserAgent = "TZNet/1.0.2";
                // ContentLength has to be set before the request stream is opened and written.
                req.ContentLength = body.Length;
                using (Stream stream = req.GetRequestStream()) { stream.Write(body, 0, body.Length); }
                using (WebResponse resp = req.GetResponse())
                using (Stream stream = resp.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                netFail = true;
                try
                {
                    if (ex.Response != null)
                    {
                        using (Stream stream = ex.Response.GetResponseStream())
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            string raw = reader.ReadToEnd();
                            if (raw.Length > 0) { netFail = false; return raw; }
                        }
                    }
                }
                catch { }
                return null;
            }
            catch
            {
                netFail = true;
                return null;
            }
        }

        private static CloudResp Fill(string raw, bool netFail)
        {
            CloudResp r = new CloudResp();
            // Connection failure is checked before parsing, so an empty body counts as NET rather
            // than BAD.
            if (netFail || string.IsNullOrEmpty(raw))
            {
                r.Code = "NET";
                r.Msg = "无法连接服务器";
                return r;
            }
            Dictionary<string, object> t = null;
            try { t = MiniJson.ParseObject(raw.TrimStart()); } catch { }
            if (t == null)
            {
                r.Code = "BAD";
                r.Msg = "服务器返回异常";
                return r;
            }
            object ok;
            // Only a JSON boolean counts as success; a missing or differently typed "ok" gives
            // false.
            bool flag = t.TryGetValue("ok", out ok) && ok is bool && (bool)ok;
            r.Ok = flag;
            r.Msg = MiniJson.Str(t, "msg");
            r.Code = MiniJson.Str(t, "code");
            // The nested user and version objects are optional; their fields stay at the defaults
            // when absent.
            Dictionary<string, object> user = MiniJson.Obj(Get(t, "user"));
            if (user != null)
            {
                r.Nick = MiniJson.Str(user, "nick");
                r.Tier = Empty(MiniJson.Str(user, "tier"), "normal");
                r.License = MiniJson.Str(user, "license");
                r.Expire = MiniJson.Str(user, "expire");
            }
            Dictionary<string, object> ver = MiniJson.Obj(Get(t, "version"));
            if (ver != null)
            {
                r.Version = MiniJson.Str(ver, "version");
                r.Url = MiniJson.Str(ver, "url");
                r.Notes = MiniJson.Str(ver, "notes");
                object force;
                r.Force = ver.TryGetValue("force", out force) && force is bool && (bool)force;
            }
            r.Title = MiniJson.Str(t, "title");
            r.Body = MiniJson.Str(t, "body");
            r.Until = MiniJson.Str(t, "until");
            // The maintenance endpoint reports its switch as a top-level "on" flag.
            if (t.ContainsKey("on"))
            {
                object m;
                r.Maintenance = t.TryGetValue("on", out m) && m is bool && (bool)m;
            }
            // Keeps Tier non-empty whatever the user block held.
            r.Tier = Empty(r.Tier, "normal");
            return r;
        }

        private static object Get(Dictionary<string, object> d, string key)
        {
            // Returns null both for a null dictionary and for a missing key, so MiniJson.Obj
            // receives null in either case.
            if (d == null) { return null; }
            object v;
            return d.TryGetValue(key, out v) ? v : null;
        }

        private static string Empty(string s, string fallback)
        {
            return string.IsNullOrEmpty(s) ? fallback : s;
        }

        private static string S(string v)
        {
            // Null becomes an empty JSON string instead of the literal null.
            if (v == null) { return "\"\""; }
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in v)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') { sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture)); }
                        else { sb.Append(c); }
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }

        public static CloudResp Login(string email, string pass)
        {
            bool net;
            // Account calls wait up to 6 s, profile and password calls 4 s, and the version and
            // maintenance checks 2.5 s.
            string raw = Post("/api/client/login", "{\"email\":" + S(email) + ",\"password\":" + S(pass) + ",\"device\":" + S(Device) + "}", 6000, out net);
            return Fill(raw, net);
        }

        // 注册时一并带上卡密。
        public static CloudResp Register(string nick, string email, string pass, string license)
        {
            bool net;
            string raw = Post("/api/client/register", "{\"nick\":" + S(nick) + ",\"email\":" + S(email) + ",\"password\":" + S(pass) + ",\"device\":" + S(Device) + ",\"license\":" + S(license) + "}", 6000, out net);
            return Fill(raw, net);
        }

        public static CloudResp License(string code, string email = "")
        {
            bool net;
            string raw = Post("/api/client/license", "{\"code\":" + S(code) + ",\"device\":" + S(Device) + ",\"email\":" + S(email) + "}", 6000, out net);
            CloudResp r = Fill(raw, net);
            if (r.Ok)
            {
                // 授权成功时从返回中读取等级与到期时间。
                Dictionary<string, object> d = null;
                // Tier and expire are read again from the top level of the reply and override
                // anything taken from a user block.
                try { d = MiniJson.ParseObject(raw); } catch { }
                if (d != null)
                {
                    r.Tier = Empty(MiniJson.Str(d, "tier"), "normal");
                    r.Expire = MiniJson.Str(d, "expire");
                }
            }
            return r;
        }

        // 维护开关，短超时接口。
        public static CloudResp Maintenance()
        {
            bool net;
            string raw = Get("/api/client/maintenance", 2500, out net);
            return Fill(raw, net);
        }

        public static CloudResp Nick(string email, string nick)
        {
            bool net;
            string raw = Post("/api/client/profile", "{\"email\":" + S(email) + ",\"nick\":" + S(nick) + "}", 4000, out net);
            return Fill(raw, net);
        }

        public static CloudResp Password(string email, string pass)
        {
            bool net;
            string raw = Post("/api/client/password", "{\"email\":" + S(email) + ",\"password\":" + S(pass) + ",\"device\":" + S(Device) + "}", 4000, out net);
            return Fill(raw, net);
        }

        public static CloudResp LatestVersion()
        {
            bool net;
            string raw = Get("/api/client/version", 2500, out net);
            return Fill(raw, net);
        }

        // 把 ISO 时间转成本地短日期，非法时原样返回。
        public static string DateText(string iso)
        {
            if (string.IsNullOrEmpty(iso)) { return ""; }
            DateTime dt;
            // RoundtripKind keeps a Z or offset suffix so ToLocalTime converts from the stated
            // zone.
            if (DateTime.TryParse(iso, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt))
            {
                return dt.ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            // Unparseable text keeps its first 10 characters, which for an ISO timestamp is the
            // date part.
            return iso.Length >= 10 ? iso.Substring(0, 10) : iso;
        }
    }
}
