/*
 * Checks for a newer release of the program, downloads it, checks its SHA-256 and hands it to a
 * batch script that swaps the executable. It also defines the dialog that confirms a licence tier.
 * Check fetches the manifest or the release JSON through TrySource and FetchText, then parses it
 * into an UpdateInfo. That result is returned only when its version is newer than AppInfo.Current.
 * The caller then passes it to Download, then Verify, then RunInstaller. WriteManifest produces
 * the key=value text that FromManifest reads back, with Sha256Of computing the hash on both sides.
 * UpgradeDialog animates a tier badge with a timer and can also render itself to a PNG through
 * RenderTo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace DiskMate
{
    public static class UpdateService
    {
        /// <summary>
        /// Read by TrySource on every call, so setting it makes every Check overload return null
        /// with no error text.
        /// </summary>
        public static bool Disabled; // when set, no update source is contacted
        public static string ManifestUrl = AppInfo.ManifestUrl;
        public static string ReleaseApi = AppInfo.ReleaseApi;
        static UpdateService()
        {
            // Runs once before any member is used, so every request made here uses TLS 1.2; a
            // platform that rejects the setting leaves the default protocol in place.
            try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; } catch { }
        }

        #region check

        public static Version ParseVersion(string s)
        {
            if (string.IsNullOrEmpty(s)) return new Version(0, 0);
            List<int> p = new List<int>();
            foreach (string x in s.Trim().TrimStart('v', 'V').Split('.'))
            {
                int v;
                if (!int.TryParse(x, out v)) break;
                p.Add(v);
            }
            while (p.Count < 2) p.Add(0);
            // Padding to three parts makes "1.2" and "1.2.0" equal when TrySource compares
            // versions.
            if (p.Count == 2) p.Add(0);
            return new Version(p[0], p[1], p[2]);
        }

        // Tries the project's own manifest first and falls back to the GitHub
        // Release API only when the manifest can't be reached.
        public static UpdateInfo Check(out string error)
        {
            // A reachable manifest is final even when its result is null, meaning no newer version
            // or an unusable manifest. The release API is asked only when the manifest fetch threw
            // or was skipped. Error text is produced only when the API fetch also failed, joining
            // every recorded failure with "; ".
            error = null;
            List<string> tried = new List<string>();
            UpdateInfo byManifest = TrySource(ManifestUrl, tried, out bool manifestReachable);
            if (manifestReachable) return byManifest;
            UpdateInfo byApi = TrySource(ReleaseApi, tried, out bool releaseReachable);
            if (byApi != null) return byApi;
            if (!releaseReachable && tried.Count > 0) error = string.Join("; ", tried.ToArray());
            return null;
        }

        public static UpdateInfo Check(string url, out string error)
        {
            // Checks a single URL; the error is the first recorded failure, reported when the
            // fetch failed or nothing newer came back.
            List<string> tried = new List<string>();
            UpdateInfo r = TrySource(url, tried, out bool reachable);
            error = (!reachable || r == null) && tried.Count > 0 ? tried[0] : null;
            return r;
        }

        /// <summary>
        /// Returns a newer UpdateInfo or null. reachable turns true only once the text has been
        /// fetched, so a later parse exception is still caught and recorded, but the manifest still
        /// counts as reachable.
        /// </summary>
        static UpdateInfo TrySource(string url, List<string> errors, out bool reachable)
        {
            reachable = false;
            if (Disabled || string.IsNullOrEmpty(url)) return null;
            // A URL containing this host is recorded as "not configured" and never requested.
            if (url.IndexOf("example.com", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                errors.Add("not configured");
                return null;
            }
            try
            {
                // Only an exact match with ReleaseApi sends the GitHub Accept header. The format
                // is chosen by content: text starting with "{" is parsed as release JSON, anything
                // else as a manifest.
                bool isApi = url == ReleaseApi;
                string text = FetchText(url, isApi);
                reachable = true;
                UpdateInfo info = text.TrimStart().StartsWith("{")
                    ? FromGitHubRelease(text, url)
                    : FromManifest(text, url);
                if (info == null) return null;
                // Equal or older versions give null. With AppInfo.Current 1.0.2, a manifest
                // version of "1.0.2" returns null and "1.0.3" returns the info.
                return ParseVersion(info.Version) <= AppInfo.Current ? null : info;
            }
            catch (Exception ex)
            {
                errors.Add(Short(url) + ": " + ex.Message);
                return null;
            }
        }

        static string Short(string url)
        {
            int i = url.LastIndexOf('/');
            return i < 0 ? url : url.Substring(i + 1);
        }

        /// <summary>
        /// A manifest needs both a version and a url, or null is returned. Notes fall back from the
        /// full language code to its first two letters, then to notes.en, then to plain notes. For
        /// example, "zh-CN" tries notes.zh-CN, then notes.zh.
        /// </summary>
        static UpdateInfo FromManifest(string text, string baseUrl)
        {
            Dictionary<string, string> m = ParseManifest(text);
            string ver = Get(m, "version");
            if (ver.Length == 0) return null;
            string lang = I18n.Lang;
            string notes = Get(m, "notes." + lang);
            if (notes.Length == 0) notes = Get(m, "notes." + lang.Substring(0, 2));
            if (notes.Length == 0) notes = Get(m, "notes.en");
            if (notes.Length == 0) notes = Get(m, "notes");
            var info = new UpdateInfo
            {
                Source = "version.txt",
                Version = ver,
                Url = ResolveUrl(baseUrl, Get(m, "url")),
                Sha256 = Get(m, "sha256").Replace(" ", "").ToUpperInvariant(),
                Notes = Decode(notes),
                Date = Get(m, "date"),
            };
            // A missing or non-numeric size leaves Size unchanged; Download only uses it when the
            // response gives no length.
            long sz;
            if (long.TryParse(Get(m, "size"), out sz)) info.Size = sz;
            return info.Url.Length == 0 ? null : info;
        }

        // Pull the latest release off the GitHub API. The DiskMate.exe asset
        // (or else the first .exe attached) is the download; its digest field
        // doubles as the SHA-256 source. Release notes come from the body
        // (whole body, or just the `<!--notes-->` block if present).
        static UpdateInfo FromGitHubRelease(string json, string apiUrl)
        {
            // The version comes from tag_name, or from name when the tag is empty, with a leading
            // v removed. The date is cut to its first 10 characters, the date part of an ISO
            // timestamp.
            var root = MiniJson.ParseObject(json);
            if (root == null) return null;
            string tag = MiniJson.Str(root, "tag_name");
            if (tag.Length == 0) tag = MiniJson.Str(root, "name");
            if (tag.Length == 0) return null;
            var info = new UpdateInfo
            {
                Source = "releases/latest",
                Version = tag.TrimStart('v', 'V'),
                Date = MiniJson.Str(root, "published_at"),
            };
            if (info.Date.Length > 10) info.Date = info.Date.Substring(0, 10);
            string body = MiniJson.Str(root, "body");
            info.Notes = Decode(ExtractNotes(body));

            List<object> assets = MiniJson.Arr(root, "assets");
            if (assets != null)
            {
                // An asset named DiskMate.exe wins and ends the scan. Otherwise the first .exe
                // seen is kept, so a later .exe never replaces an earlier one.
                Dictionary<string, object> pick = null;
                foreach (object a in assets)
                {
                    var asset = MiniJson.Obj(a);
                    if (asset == null) continue;
                    string name = MiniJson.Str(asset, "name");
                    if (string.Equals(name, "DiskMate.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        pick = asset;
                        break;
                    }
                    if (pick == null && name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) pick = asset;
                }
                if (pick != null)
                {
                    info.Url = MiniJson.Str(pick, "browser_download_url");
                    info.Size = MiniJson.Num(pick, "size");
                    string digest = MiniJson.Str(pick, "digest");
                    // A digest such as "sha256:ab12…" becomes "AB12…", the same uppercase form
                    // Sha256Of returns. Digests in other algorithms are ignored.
                    if (digest.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
                        info.Sha256 = digest.Substring(7).ToUpperInvariant();
                }
            }
            // Body lines are a fallback only: the "exe:" line when no usable asset gave a URL, and
            // the "sha256:" line when no digest was found.
            if (info.Url.Length == 0 && body.Length > 0)
            {
                string urlNote = ExtractNote(body, "exe:");
                if (urlNote != null) info.Url = urlNote;
            }
            if (info.Sha256.Length == 0)
            {
                string shaNote = ExtractNote(body, "sha256:");
                if (shaNote != null) info.Sha256 = shaNote.Replace(" ", "").ToUpperInvariant();
            }
            return info.Url.Length == 0 ? null : info;
        }

        // A line "key value" in the release body, e.g. "exe: https://…/DiskMate.exe"
        static string ExtractNote(string body, string key)
        {
            // The first line that starts with the key, ignoring case, wins. For example, "SHA256:
            // ab cd" with key "sha256:" returns "ab cd".
            if (string.IsNullOrEmpty(body)) return null;
            foreach (string raw in body.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                if (!line.StartsWith(key, StringComparison.OrdinalIgnoreCase)) continue;
                return line.Substring(key.Length).Trim();
            }
            return null;
        }

        // Prefer an explicit <!--notes-->…<!--/notes--> block; otherwise the whole body.
        static string ExtractNotes(string body)
        {
            // The block is used only when both markers exist and the closing one comes after the
            // opening one; otherwise the whole trimmed body is used.
            if (string.IsNullOrEmpty(body)) return "";
            int a = body.IndexOf("<!--notes-->", StringComparison.OrdinalIgnoreCase);
            int b = body.IndexOf("<!--/notes-->", StringComparison.OrdinalIgnoreCase);
            if (a >= 0 && b > a) return body.Substring(a + "<!--notes-->".Length, b - a - "<!--notes-->".Length).Trim();
            return body.Trim();
        }

        /// <summary>
        /// Turns the literal two-character sequence backslash-n, which WriteManifest writes for
        /// each line break, back into real line breaks.
        /// </summary>
        static string Decode(string s) { return (s ?? "").Replace("\\n", Environment.NewLine); }

        static string FetchText(string url, bool isApi)
        {
            // Cache-bust so we never see a stale CDN copy of version.txt.
            WebRequest req = WebRequest.Create(url);
            // A 10-second timeout is set on both the base request and the HTTP request. The
            // response is read fully as UTF-8. Any network or HTTP error is thrown and becomes an
            // entry in TrySource's error list.
            req.Timeout = 10000;
            var http = req as HttpWebRequest;
            if (http != null)
            {
                http.UserAgent = "DiskMate/1.0.2 (+https://github.com/teldetix/DiskMate)";
                http.AllowAutoRedirect = true;
                http.Timeout = 10000;
                http.Headers["Cache-Control"] = "no-cache";
                if (isApi) http.Accept = "application/vnd.github+json";
            }
            using (WebResponse resp = req.GetResponse())
            using (Stream s = resp.GetResponseStream())
            using (StreamReader r = new StreamReader(s, Encoding.UTF8))
                return r.ReadToEnd();
        }

        /// <summary>
        /// Keys are case-insensitive and a later duplicate replaces an earlier one. Blank lines,
        /// lines starting with # or ;, and lines with no key before the first "=" are skipped. The
        /// value keeps any further "=" characters.
        /// </summary>
        static Dictionary<string, string> ParseManifest(string text)
        {
            Dictionary<string, string> m = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == ';') continue;
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                m[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return m;
        }

        /// <summary>
        /// A missing key gives "", so callers test Length instead of checking for null.
        /// </summary>
        static string Get(Dictionary<string, string> m, string key) { string v; return m.TryGetValue(key, out v) ? v : ""; }

        static string ResolveUrl(string baseUrl, string file)
        {
            if (file.Length == 0) return "";
            if (file.IndexOf("://", StringComparison.Ordinal) > 0) return file;
            int i = baseUrl.LastIndexOf('/');
            return i < 0 ? file : baseUrl.Substring(0, i + 1) + file;
        }

        #endregion

        #region download

        // Returns the path of the downloaded new exe, or null on failure.
        public static string Download(UpdateInfo info, Action<long, long> progress, Action cancelled, out string error)
        {
            // Any exception, from the cache folder, the request or the file write, becomes the
            // error text and a null return. The progress callback runs on the calling thread after
            // each chunk.
            error = null;
            try
            {
                string dir = CacheDir();
                // Only letters, digits, '.' and '-' survive, so a version such as "1.0.3 beta/x"
                // names the file "DiskMate-1.0.3betax.exe". The version cannot add path separators
                // to the file name.
                StringBuilder safeVersion = new StringBuilder();
                foreach (char ch in info.Version ?? "")
                    if (char.IsLetterOrDigit(ch) || ch == '.' || ch == '-') safeVersion.Append(ch);
                string path = Path.Combine(dir, "DiskMate-" + safeVersion + ".exe");
                var req = WebRequest.Create(info.Url);
                req.Timeout = 30000;
                var http = req as HttpWebRequest;
                if (http != null) { http.UserAgent = "DiskMate/1.0.2"; http.AllowAutoRedirect = true; http.Timeout = 30000; }
                using (WebResponse resp = req.GetResponse())
                using (Stream rs = resp.GetResponseStream())
                using (FileStream ws = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // When the server sends no length, the manifest or asset size is used as the
                    // progress total; that total can be 0 if neither is known.
                    long total = resp.ContentLength > 0 ? resp.ContentLength : info.Size;
                    long got = 0;
                    byte[] buf = new byte[81920];
                    int n;
                    while ((n = rs.Read(buf, 0, buf.Length)) > 0)
                    {
                        ws.Write(buf, 0, n);
                        got += n;
                        if (progress != null) progress(got, total);
                    }
                }
                return path;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Uses a folder under the temp path, and falls back to a folder beside the executable if
        /// that fails. A failure in the fallback throws to the caller.
        /// </summary>
        static string CacheDir()
        {
            try
            {
                string d = Path.Combine(Path.GetTempPath(), "DiskMate-update");
                Directory.CreateDirectory(d);
                return d;
            }
            catch { }
            string fallback = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update-cache");
            Directory.CreateDirectory(fallback);
            return fallback;
        }

        /// <summary>
        /// Returns 64 uppercase hex characters, matching the form stored by FromManifest and
        /// FromGitHubRelease.
        /// </summary>
        public static string Sha256Of(string path)
        {
            using (var sha = SHA256.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                byte[] h = sha.ComputeHash(fs);
                var sb = new StringBuilder(h.Length * 2);
                foreach (byte b in h) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Compares hashes ignoring case. A read failure counts as a failed check, and the error
        /// text reports the computed hash on a mismatch.
        /// </summary>
        public static bool Verify(string path, UpdateInfo info, out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(info.Sha256)) return true; // no hash published — best effort
            try
            {
                string have = Sha256Of(path);
                if (!string.Equals(have, info.Sha256, StringComparison.OrdinalIgnoreCase))
                {
                    error = "sha256 mismatch: " + have;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        // Maintainer helper: write a version.txt describing the running build
        // of DiskMate.exe (version, download url, hash, size, date, notes).
        public static string WriteManifest(string path, string exeUrl, string notesZh, string notesEn)
        {
            // An empty URL or "-" is replaced by the DISKMATE_EXE_URL environment variable when
            // that is set. Missing Chinese notes are taken from the file named by
            // DISKMATE_NOTES_FILE, using the same "@path" form an argument can use.
            if (string.IsNullOrEmpty(exeUrl) || exeUrl == "-")
            {
                string env = Environment.GetEnvironmentVariable("DISKMATE_EXE_URL");
                if (!string.IsNullOrEmpty(env)) exeUrl = env;
            }
            if (string.IsNullOrEmpty(notesZh))
            {
                string env = Environment.GetEnvironmentVariable("DISKMATE_NOTES_FILE");
                if (!string.IsNullOrEmpty(env) && File.Exists(env)) notesZh = "@" + env;
            }
            if (!string.IsNullOrEmpty(notesZh) && notesZh[0] == '@')
            {
                notesZh = File.ReadAllText(notesZh.Substring(1), Encoding.UTF8).Trim();
                // Notes read from a file are also used as the English notes unless English notes
                // were passed.
                if (string.IsNullOrEmpty(notesEn)) notesEn = notesZh;
            }
            string exe = Application.ExecutablePath;
            var info = new FileInfo(exe);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# DiskMate update manifest (generated by DiskMate.exe --writeversion)");
            sb.AppendLine("version=" + AppInfo.Version);
            sb.AppendLine("url=" + (exeUrl ?? ""));
            // The hash and size describe the running executable itself, so the manifest matches
            // the build that wrote it.
            sb.AppendLine("sha256=" + Sha256Of(exe));
            sb.AppendLine("size=" + info.Length);
            sb.AppendLine("date=" + DateTime.Now.ToString("yyyy-MM-dd"));
            // Line breaks become a literal backslash-n so each note stays on one key=value line;
            // Decode reverses this on the reading side.
            if (!string.IsNullOrEmpty(notesZh)) sb.AppendLine("notes.zh=" + notesZh.Replace("\r", "").Replace("\n", "\\n"));
            if (!string.IsNullOrEmpty(notesEn)) sb.AppendLine("notes.en=" + notesEn.Replace("\r", "").Replace("\n", "\\n"));
            // The file is written as UTF-8 without a byte-order mark.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
            return path;
        }

        // Hand the new exe to a small batch script that copies it over ours
        // once we exit (retrying while the file is still locked), relaunches,
        // and deletes itself.
        const string InstallerBat =
            "@echo off\n" +
            "setlocal\n" +
            "set \"NEW=%~1\"\n" +
            "set \"TARGET=%~2\"\n" +
            "set \"LAUNCH=%~3\"\n" +
            "set /a tries=0\n" +
            ":retry\n" +
            "copy /y \"%NEW%\" \"%TARGET%\" >nul 2>nul\n" +
            "if not errorlevel 1 goto done\n" +
            "set /a tries+=1\n" +
            "if %tries% geq 60 goto failed\n" +
            "ping -n 2 127.0.0.1 >nul\n" +
            "goto retry\n" +
            ":done\n" +
            "if /i \"%LAUNCH%\"==\"1\" start \"\" \"%TARGET%\"\n" +
            "del \"%NEW%\" >nul 2>nul\n" +
            "(goto) 2>nul & del \"%~f0\"\n" +
            "exit /b 0\n" +
            ":failed\n" +
            "> \"%NEW%.failed\" echo copy to %TARGET% failed, retried %tries% times\n" +
            "(goto) 2>nul & del \"%~f0\"\n" +
            "exit /b 1\n";

        /// <summary>
        /// The script takes the new exe, the target path and a launch flag of 1. It copies with up
        /// to 60 attempts about a second apart, using ping as the delay. On success it starts the
        /// target and deletes the downloaded file. After 60 failures it writes a ".failed" note
        /// beside the new exe. Either way it deletes itself. This method returns as soon as cmd
        /// starts and does not wait for it.
        /// </summary>
        public static bool RunInstaller(string newExe, out string error)
        {
            error = null;
            try
            {
                string target = Application.ExecutablePath;
                string dir = Path.GetDirectoryName(newExe);
                string bat = WriteInstallerScript(newExe);
                // The whole /c command is wrapped in an extra pair of quotes because cmd strips
                // the outer quotes when a command line begins with a quote. Without them, the
                // quoted script path and arguments would break apart.
                string args = "/c \"\"" + bat + "\" \"" + newExe + "\" \"" + target + "\" 1\"";
                var psi = new ProcessStartInfo("cmd.exe", args) { UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden, WorkingDirectory = dir };
                Process.Start(psi);
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        public static string WriteInstallerScript(string newExe)
        {
            // The script goes next to the downloaded exe under a fixed name, overwriting any
            // earlier copy. It is written as ASCII for cmd.
            string bat = Path.Combine(Path.GetDirectoryName(newExe), "diskmate-update.bat");
            File.WriteAllText(bat, InstallerBat, Encoding.ASCII);
            return bat;
        }

        #endregion
    }

    #region upgrade dialog

    // Confirms that a licence is bound to the account. Draws the tier's own
    // glyph on a glowing badge, then fades in a check mark at the badge's
    // corner — a small "done" animation.
    class UpgradeDialog : DialogShell
    {
        /// <summary>
        /// Timer callbacks raise appear by 0.10 per tick, so the entrance ends after 10 ticks,
        /// about 160 ms at 16 ms each. Opacity, at appear × 2.4, reaches full at about the fifth
        /// tick. The timer keeps running so phase can keep the halo pulsing.
        /// </summary>
        TierKind rank;
        string license;
        readonly Timer anim;
        float appear = 0f;       // 0→1 entrance
        float phase = 0f;        // pulse phase

        public UpgradeDialog(TierKind rank, string license)
        {
            this.rank = rank;
            this.license = license;
            Radius = Theme.P(18);
            ClientSize = new Size(Theme.P(460), Theme.P(262));
            Text = I18n.T("me.vip.ok", "许可证已绑定");
            Build();
            // With animation on, the form starts invisible and the timer fades it in. A failure to
            // set opacity is ignored, leaving the form opaque.
            if (Theme.Anim) { try { Opacity = 0; } catch { } }
            anim = new Timer();
            anim.Interval = 16;
            anim.Tick += delegate
            {
                // The tick stops the timer once the form is disposed, because a tick could still
                // arrive after Close.
                if (IsDisposed) { anim.Stop(); return; }
                appear += 0.10f;
                if (appear >= 1f) appear = 1f;
                phase += 0.09f;
                // Wraps the phase at about 2π so the float does not grow without limit; Sin gives
                // the same pulse after the wrap.
                if (phase > 6.283f) phase -= 6.283f;
                try { Opacity = Math.Min(1.0, appear * 2.4); } catch { }
                Invalidate();
            };
        }

        void Build()
        {
            int W = ClientSize.Width;
            var ok = new FlatButton();
            ok.Kind = BtnKind.Primary;
            ok.Icon = "check";
            ok.Font = Theme.Small;
            ok.Text = I18n.T("me.vip.okBtn", "好");
            ok.Size = new Size(Theme.P(136), Theme.P(40));
            ok.Location = new Point((W - ok.Width) / 2, Theme.P(194));
            ok.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            Controls.Add(ok);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // With animation off, Finish jumps straight to the final frame.
            if (Theme.Anim) anim.Start(); else Finish();
        }

        /// <summary>
        /// Fixes the end state: full entrance, and phase 1.2, which gives a steady pulse of about
        /// 0.97 (sin 1.2 × 0.5 + 0.5). RenderTo uses it to get a fixed frame.
        /// </summary>
        internal void Finish() { anim.Stop(); appear = 1f; phase = 1.2f; try { Opacity = 1; } catch { } Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int W = ClientSize.Width, H = ClientSize.Height;
            float ek = Math.Max(0f, Math.Min(1f, appear));
            // At ek 0.5 this gives eb 0.75, so the badge, wash and check run ahead of linear time.
            float eb = 1f - (1f - ek) * (1f - ek);            // easeOutQuad
            float pulse = (float)(Math.Sin(phase) * 0.5 + 0.5);

            Color deep;
            Color baseC = BaseColor(rank, out deep);

            using (GraphicsPath clip = Theme.Round(new Rectangle(0, 0, W, H), Radius))
            {
                GraphicsState st = g.Save();
                g.SetClip(clip);
                // A top band of 120 units fades from alpha 58 × eb to clear, clipped to the
                // rounded outline so it stays inside the corners.
                Rectangle wash = new Rectangle(0, 0, W, Theme.P(120));
                using (LinearGradientBrush lb = new LinearGradientBrush(wash, Color.FromArgb((int)(58 * eb), baseC), Color.FromArgb(0, baseC), LinearGradientMode.Vertical))
                    g.FillRectangle(lb, wash);
                g.Restore(st);
            }

            int d = Theme.P(64);
            int ax = (W - d) / 2, ay = Theme.P(26);
            Rectangle badgeBox = new Rectangle(ax, ay, d, d);

            for (int i = 1; i <= 3; i++)
            {
                // Three halo rings grow outward. With d at 64, w is 7, 12 and 17, and the alpha
                // (12 + pulse × 26) × eb / i reaches at most 38, 19 and 12. Rings with zero alpha,
                // as early in the entrance, are skipped.
                int w = d * (8 * i) / 100 + 2;
                Color c = i == 1 ? baseC : deep;
                int va = (int)((12 + pulse * 26) * eb / i);
                if (va <= 0) continue;
                using (SolidBrush b = new SolidBrush(Color.FromArgb(va, c)))
                    g.FillEllipse(b, badgeBox.X - w, badgeBox.Y - w, badgeBox.Width + w * 2, badgeBox.Height + w * 2);
            }

            // The badge grows from 84% to 100% of d as eb goes from 0 to 1 and stays centred in
            // badgeBox.
            int bd = (int)(d * (0.84f + 0.16f * eb));
            int bx = badgeBox.X + (d - bd) / 2, by = badgeBox.Y + (d - bd) / 2;
            Rectangle badge = new Rectangle(bx, by, bd, bd);
            using (GraphicsPath bc = Theme.Round(badge, bd / 2))
            {
                LinearGradientMode mode = rank == TierKind.Pro ? LinearGradientMode.Vertical : LinearGradientMode.ForwardDiagonal;
                using (LinearGradientBrush bb = new LinearGradientBrush(badge, baseC, deep, mode))
                    g.FillPath(bb, bc);
            }
            // The Pro badge draws its glyph in dark brown; every other tier draws it in white.
            Color glyphC = rank == TierKind.Pro ? Color.FromArgb(46, 26, 0) : Color.White;
            float gs = bd * 0.50f;
            Tier.DrawGlyph(g, new RectangleF(badge.X + (bd - gs) / 2f, badge.Y + (bd - gs) / 2f, gs, gs), rank, glyphC, "sparkle");

            // 确认 check at the badge's corner, fading in once the badge has formed
            if (eb > 0.35f)
            {
                // The check's progress runs from 0 to 1 as eb goes from 0.35 to 1; e.g. eb 0.675
                // gives 0.5. It drives the alpha and a size from 55% to 100% of 26 units.
                float ch = Math.Min(1f, (eb - 0.35f) / 0.65f);
                int ad = (int)(Theme.P(26) * (0.55f + 0.45f * ch));
                // The check is placed with two thirds of its width over the badge's bottom-right
                // and one third beyond it. A slightly larger Surface-coloured disc behind it
                // separates it from the badge.
                int adx = badge.Right - ad * 2 / 3, ady = badge.Bottom - ad * 2 / 3;
                using (SolidBrush sb = new SolidBrush(Color.FromArgb((int)(255 * ch), Theme.Surface)))
                    g.FillEllipse(sb, adx - Theme.P(2), ady - Theme.P(2), ad + Theme.P(4), ad + Theme.P(4));
                using (SolidBrush ab = new SolidBrush(Color.FromArgb((int)(255 * ch), Theme.Low)))
                    g.FillEllipse(ab, adx, ady, ad, ad);
                using (Pen pen = new Pen(Color.FromArgb((int)(255 * ch), Color.White), Math.Max(1.6f, ad / 7f)))
                {
                    pen.StartCap = LineCap.Round; pen.EndCap = LineCap.Round;
                    g.DrawLines(pen, new PointF[] {
                        new PointF(adx + ad * 0.27f, ady + ad * 0.52f),
                        new PointF(adx + ad * 0.44f, ady + ad * 0.69f),
                        new PointF(adx + ad * 0.75f, ady + ad * 0.34f)});
                }
            }

            string big = I18n.T("me.vip.boundPre", "当前【") + Tier.Label(rank) + I18n.T("me.vip.boundSuf", "】已绑定此账号");
            // All three text lines start 8 units lower and slide into place as ek reaches 1.
            int slide = (int)((1f - ek) * Theme.P(8));
            Theme.DrawPx(g, big, Theme.FPx(18f, FontStyle.Bold), Theme.Text, new Rectangle(Theme.P(28), Theme.P(106) + slide, W - Theme.P(56), Theme.P(28)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, I18n.T("me.license", "许可证") + "  " + license, Theme.FPx(12.5f), Theme.TextSub, new Rectangle(Theme.P(28), Theme.P(140) + slide, W - Theme.P(56), Theme.P(20)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, I18n.T("me.vip.synced", "等级已同步到账号卡与个人中心"), Theme.FPx(11f), Theme.TextSub, new Rectangle(Theme.P(28), Theme.P(164) + slide, W - Theme.P(56), Theme.P(18)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        static Color BaseColor(TierKind kind, out Color deep)
        {
            // Pro and Vip use their own gold pairs. Any other tier falls back to the NetStyle
            // blue-to-violet pair.
            if (kind == TierKind.Pro) { deep = Color.FromArgb(212, 146, 12); return Color.FromArgb(255, 226, 138); }
            if (kind == TierKind.Vip) { deep = Color.FromArgb(244, 158, 11); return Color.FromArgb(255, 214, 104); }
            deep = NetStyle.Violet; return NetStyle.Blue1;
        }

        /// <summary>
        /// Tier 2 maps to Pro, tier 1 to Vip and anything else to Normal. The form is shown, forced
        /// to its final frame and pumped so it paints, then drawn into an ARGB bitmap and saved as
        /// PNG. Failures are printed to the console and not thrown.
        /// </summary>
        internal static void RenderTo(string path, int tier, bool dark)
        {
            try
            {
                Theme.SwitchPalette(dark);
                TierKind k = tier == 2 ? TierKind.Pro : tier == 1 ? TierKind.Vip : TierKind.Normal;
                string lic = k == TierKind.Pro ? "TZ-PRO-2026-9999" : k == TierKind.Vip ? "TZ-VIP-2026-8888" : "TZ-1234-5678-9012";
                using (var f = new UpgradeDialog(k, lic))
                {
                    try { f.Opacity = 1; } catch { }
                    f.Show();
                    Application.DoEvents();
                    f.Finish();
                    Application.DoEvents(); f.Refresh(); Application.DoEvents();
                    int w = f.Width, h = f.Height;
                    using (var bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                    {
                        f.DrawToBitmap(bmp, new Rectangle(0, 0, w, h));
                        using (Graphics bg = Graphics.FromImage(bmp))
                        {
                            // SourceCopy makes the transparent brush replace pixels; the default
                            // blending would leave them unchanged. This clears everything outside
                            // the rounded outline, so the PNG corners are see-through.
                            bg.CompositingMode = CompositingMode.SourceCopy;
                            using (Region outside = new Region(new Rectangle(0, 0, w, h)))
                            {
                                using (GraphicsPath rp = Theme.Round(new Rectangle(0, 0, w, h), f.Radius))
                                {
                                    outside.Exclude(rp);
                                    using (SolidBrush clear = new SolidBrush(Color.Transparent))
                                        bg.FillRegion(clear, outside);
                                }
                            }
                        }
                        bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    f.Close();
                    Console.WriteLine("upgshot: " + path);
                }
            }
            catch (Exception ex) { Console.WriteLine("upgshot failed: " + ex.Message + Environment.NewLine + ex.StackTrace); }
        }
    }
    #endregion
}
