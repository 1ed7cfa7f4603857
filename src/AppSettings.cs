using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DiskMate
{
    /// <summary>
    /// settings.ini（UTF-8，key=value）。启动时读一次；Save 只替换自己的键，其余行（如 I18n 的 lang=）原样保留。
    /// </summary>
    internal static class AppSettings
    {
        const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        static string active;

        public static string ApiBase { get; private set; }
        public static string PingTarget { get; private set; }
        public static bool AutoStart;
        public static bool TrayOnStart;
        public static string BackupDir;
        public static int BackupKeep = 10;
        public static int LogDays = 30;
        public static bool UseRecycle;
        public static bool Animations = true;
        public static string ThemeMode = "light";

        static AppSettings()
        {
            BackupDir = DefaultBackupDir;
            Apply(Read());
        }

        /// <summary>本地 AppData 下的 settings.ini；只有漫游那份存在或本地写不进时用漫游那份。</summary>
        public static string ActivePath
        {
            get
            {
                if (active != null) return active;
                string a = I18n.SettingsPath, b = I18n.FallbackSettingsPath;
                return !File.Exists(a) && File.Exists(b) ? b : a;
            }
        }

        public static string DefaultBackupDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYLAREX", "启动项"); }
        }

        public static string LogDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DiskMate", "logs"); }
        }

        public static bool DarkTheme
        {
            get
            {
                if (ThemeMode == "dark") return true;
                if (ThemeMode != "system") return false;
                try
                {
                    using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                    {
                        object v = k == null ? null : k.GetValue("AppsUseLightTheme");
                        return v is int && (int)v == 0;
                    }
                }
                catch { return false; }
            }
        }

        public static bool TrySaveRaw(string text)
        {
            string[] paths = { ActivePath, I18n.FallbackSettingsPath };
            foreach (string p in paths)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(p));
                    File.WriteAllText(p, text, new UTF8Encoding(false));
                    if (p != ActivePath) active = p;
                    return true;
                }
                catch { }
            }
            return false;
        }

        static Dictionary<string, string> Read()
        {
            var d = new Dictionary<string, string>();
            try
            {
                if (!File.Exists(ActivePath)) return d;
                foreach (string line in File.ReadAllLines(ActivePath, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            catch { }
            return d;
        }

        static string Get(Dictionary<string, string> d, string key)
        {
            string v;
            return d.TryGetValue(key, out v) ? v : null;
        }

        static bool Bool(Dictionary<string, string> d, string key, bool def)
        {
            string v = Get(d, key);
            return v == "1" ? true : v == "0" ? false : def;
        }

        static int Pick(Dictionary<string, string> d, string key, int def, params int[] allowed)
        {
            int v;
            return int.TryParse(Get(d, key), out v) && Array.IndexOf(allowed, v) >= 0 ? v : def;
        }

        static void Apply(Dictionary<string, string> d)
        {
            ApiBase = Get(d, "api") ?? "";
            PingTarget = Get(d, "ping") ?? "";
            AutoStart = Bool(d, "autostart", false);
            TrayOnStart = Bool(d, "tray", false);
            string dir = Get(d, "backupDir");
            BackupDir = string.IsNullOrEmpty(dir) ? DefaultBackupDir : dir;
            BackupKeep = Pick(d, "backupKeep", 10, 5, 10, 20, 0);
            LogDays = Pick(d, "logDays", 30, 7, 30, 90, 0);
            UseRecycle = Bool(d, "recycle", false);
            Animations = Bool(d, "anim", true);
            string t = Get(d, "theme");
            ThemeMode = t == "dark" || t == "system" ? t : "light";
        }

        static Dictionary<string, string> Values()
        {
            var d = new Dictionary<string, string>();
            d["autostart"] = AutoStart ? "1" : "0";
            d["tray"] = TrayOnStart ? "1" : "0";
            d["backupDir"] = BackupDir ?? "";
            d["backupKeep"] = BackupKeep.ToString();
            d["logDays"] = LogDays.ToString();
            d["recycle"] = UseRecycle ? "1" : "0";
            d["anim"] = Animations ? "1" : "0";
            d["theme"] = ThemeMode ?? "light";
            return d;
        }

        /// <summary>重读文件，原位替换自己的键，补上缺的，其余行不动。</summary>
        public static void Save()
        {
            var own = Values();
            var done = new HashSet<string>();
            var lines = new List<string>();
            try
            {
                if (File.Exists(ActivePath))
                    foreach (string line in File.ReadAllLines(ActivePath, Encoding.UTF8))
                    {
                        int eq = line.IndexOf('=');
                        string k = eq > 0 ? line.Substring(0, eq).Trim() : null;
                        if (k != null && own.ContainsKey(k)) { lines.Add(k + "=" + own[k]); done.Add(k); }
                        else lines.Add(line);
                    }
            }
            catch { return; }   // 没读全就不写，免得冲掉文件里其余的行
            foreach (var kv in own)
                if (!done.Contains(kv.Key)) lines.Add(kv.Key + "=" + kv.Value);
            TrySaveRaw(string.Join(Environment.NewLine, lines.ToArray()) + Environment.NewLine);
        }

        /// <summary>重读一遍，内存里的每个值都在文件里才算保存成功。</summary>
        public static bool VerifySaved()
        {
            var d = Read();
            foreach (var kv in Values())
                if (Get(d, kv.Key) != kv.Value) return false;
            return true;
        }

        public static void SyncAutoStart(bool on)
        {
            try
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    if (on) k.SetValue("SYLAREX", "\"" + Application.ExecutablePath + "\"");
                    else k.DeleteValue("SYLAREX", false);
                }
            }
            catch { }
        }

        /// <summary>把 index.txt 与 files\* 搬到新目录，并改写行尾记录的备份文件路径。</summary>
        public static void MigrateBackups(string from, string to)
        {
            try
            {
                string oldFiles = Path.Combine(from, "files") + Path.DirectorySeparatorChar;
                string newFiles = Path.Combine(to, "files") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(newFiles);
                var moved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(oldFiles))
                    foreach (string f in Directory.GetFiles(oldFiles))
                    {
                        try { File.Move(f, Path.Combine(newFiles, Path.GetFileName(f))); moved.Add(Path.GetFileName(f)); } catch { }
                    }
                string oldIndex = Path.Combine(from, "index.txt");
                if (!File.Exists(oldIndex)) return;
                var rows = new List<string>();
                foreach (string ln in File.ReadAllLines(oldIndex, Encoding.UTF8))
                {
                    int bar = ln.LastIndexOf('|');
                    // 没搬走的文件（占用、重名）记录仍指向旧目录
                    if (bar >= 0 && ln.Substring(bar + 1).StartsWith(oldFiles, StringComparison.OrdinalIgnoreCase) && moved.Contains(ln.Substring(bar + 1 + oldFiles.Length)))
                        rows.Add(ln.Substring(0, bar + 1) + newFiles + ln.Substring(bar + 1 + oldFiles.Length));
                    else rows.Add(ln);
                }
                File.AppendAllLines(Path.Combine(to, "index.txt"), rows, Encoding.UTF8);
                File.Delete(oldIndex);
            }
            catch { }
        }

        public static void PruneLogs()
        {
            if (LogDays <= 0) return;
            try
            {
                DateTime cut = DateTime.Now.AddDays(-LogDays);
                foreach (string f in Directory.GetFiles(LogDir, "diskmate-*.log"))
                {
                    try { if (File.GetLastWriteTime(f) < cut) File.Delete(f); } catch { }
                }
            }
            catch { }
        }
    }
}
