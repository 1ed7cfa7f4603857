using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace DiskMate
{
    /// <summary>
    /// 本机唯一的账号记录（account.ini，与 settings.ini 同目录）。等级、许可证、到期只取自后台的成功回复；
    /// 每个操作成功返回 null，否则返回 AuthDialog.ErrText 的键。
    /// </summary>
    internal static class AuthStore
    {
        sealed class Acc
        {
            public string Email = "", Nick = "", Pass = "", Tier = "normal", License = "", Expire = "";
            public bool On;
            public Acc Copy() { return (Acc)MemberwiseClone(); }
        }

        // 整份快照一次换入：登录在线程池里写，界面绘制只读
        static volatile Acc cur = Read();

        public static bool Logged { get { Acc a = cur; return a.On && a.Email.Length > 0 && a.Pass.Length > 0; } }
        public static bool HasAccount { get { return Logged; } }
        public static string Email { get { return cur.Email; } }
        public static string Nick { get { return cur.Nick; } }
        public static string Display { get { return cur.Nick; } }
        public static string License { get { return cur.License; } }
        public static string Expire { get { return cur.Expire; } }
        public static string TierTag { get { string t = cur.Tier; return t.Length > 0 ? t : "normal"; } }

        static string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(AppSettings.ActivePath), "account.ini"); }
        }

        public static void Load() { cur = Read(); }

        public static void Logout()
        {
            Acc a = cur.Copy();
            a.On = false;
            Save(a);
        }

        static Acc Read()
        {
            Acc a = new Acc();
            try
            {
                string p = FilePath;
                if (!File.Exists(p)) return a;
                foreach (string line in File.ReadAllLines(p, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    if (eq <= 0) continue;
                    string v = line.Substring(eq + 1).Trim();
                    switch (line.Substring(0, eq).Trim())
                    {
                        case "email": a.Email = v; break;
                        case "nick": a.Nick = v; break;
                        case "pass": a.Pass = v; break;
                        case "tier": a.Tier = v; break;
                        case "license": a.License = v; break;
                        case "expire": a.Expire = v; break;
                        case "logged": a.On = v == "1"; break;
                    }
                }
            }
            catch { }
            return a;
        }

        // 先写文件，写成了才换进内存
        static string Save(Acc a)
        {
            try
            {
                string p = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(p));
                File.WriteAllText(p, "email=" + a.Email + "\nnick=" + a.Nick + "\npass=" + a.Pass + "\ntier=" + a.Tier +
                    "\nlicense=" + a.License + "\nexpire=" + a.Expire + "\nlogged=" + (a.On ? "1" : "0") + "\n", new UTF8Encoding(false));
            }
            catch { return "auth.err.save"; }
            cur = a;
            return null;
        }

        internal static string Sha(string s)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder sb = new StringBuilder(64);
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(s ?? ""))) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        static string Norm(string lic) { return (lic ?? "").Trim().ToUpperInvariant().Replace(" ", ""); }

        static bool NickOk(string n) { return n.Length >= 2 && n.Length <= 6; }

        // 后台成功回复 → 本机记录（等级、许可证、到期只从这里来）
        static Acc Signed(string email, string pass, CloudResp r)
        {
            return new Acc { Email = email, Nick = r.Nick, Pass = Sha(pass), Tier = r.Tier, License = Norm(r.License), Expire = Cloud.DateText(r.Expire), On = true };
        }

        internal static string Map(string code)
        {
            string key = "auth.err." + (code ?? "").ToLowerInvariant();
            return AuthDialog.ErrText.ContainsKey(key) ? key : "auth.err.net";
        }

        public static string Validate(string mail, string pass, string pass2, string nick, string lic)
        {
            if (!Regex.IsMatch((mail ?? "").Trim(), @"^[^@\s]+@qq\.com$", RegexOptions.IgnoreCase)) return "auth.err.email";
            if ((pass ?? "").Length < 6) return "auth.err.pass";
            if (pass != pass2) return "auth.err.pass2";
            string n = (nick ?? "").Trim();
            if (n.Length == 0) return "auth.err.nick";
            if (!NickOk(n)) return "auth.err.nicklen";
            string l = Norm(lic);
            if (l.Length > 0 && l.Length < 8) return "auth.err.license";
            return null;
        }

        public static string Login(string mail, string pass)
        {
            string email = (mail ?? "").Trim();
            CloudResp r = Cloud.Login(email, pass);
            if (r.Ok) return Save(Signed(email, pass, r));
            if (r.Code != "NET") return Map(r.Code);
            // 连不上后台：只认本机保存的账号与密码摘要，等级沿用上次后台给的
            Acc a = cur;
            if (a.Email.Length == 0 || !string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)) return "auth.err.offline";
            if (a.Pass != Sha(pass)) return "auth.err.nomatch";
            a = a.Copy();
            a.On = true;
            return Save(a);
        }

        public static string Register(string mail, string pass, string nick, string lic)
        {
            string email = (mail ?? "").Trim();
            CloudResp r = Cloud.Register((nick ?? "").Trim(), email, pass, Norm(lic));
            if (r.Ok) return Save(Signed(email, pass, r));
            return r.Code == "NET" ? "auth.err.net" : Map(r.Code);
        }

        public static string ChangeNick(string nick)
        {
            string n = (nick ?? "").Trim();
            if (n.Length == 0) return "auth.err.nick";
            if (!NickOk(n)) return "auth.err.nicklen";
            CloudResp r = Cloud.Nick(Email, n);
            if (!r.Ok) return r.Code == "NET" ? "auth.err.net" : Map(r.Code);
            Acc a = cur.Copy();
            a.Nick = n;
            return Save(a);
        }

        public static string ChangePassword(string old, string new1, string new2)
        {
            if (Sha(old) != cur.Pass) return "auth.err.oldpass";
            if ((new1 ?? "").Length < 6) return "auth.err.pass";
            if (new1 != new2) return "auth.err.pass2";
            CloudResp r = Cloud.Password(Email, new1);
            if (!r.Ok) return r.Code == "NET" ? "auth.err.net" : Map(r.Code);
            Acc a = cur.Copy();
            a.Pass = Sha(new1);
            return Save(a);
        }

        // 只有后台确认的许可证才会存下，失败时什么也不改
        public static string BindLicense(string code)
        {
            string key = Norm(code);
            if (key.Length < 8) return "auth.err.license";
            if (key == License) return null;
            CloudResp r = Cloud.License(key, Email);
            if (!r.Ok) return r.Code == "NET" ? "auth.err.net" : Map(r.Code);
            Acc a = cur.Copy();
            a.License = key;
            a.Tier = r.Tier;
            a.Expire = Cloud.DateText(r.Expire);
            return Save(a);
        }
    }
}
