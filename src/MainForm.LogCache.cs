using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DiskMate
{
    public partial class MainForm
    {
    // ============== 系统激活：扫描本机信息 ==============

        private static string ActGpu()
        {
            List<string> gpus = new List<string>();
            try
            {
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}"))
                {
                    if (k != null)
                    {
                        foreach (string sub in k.GetSubKeyNames())
                        {
                            if (sub.Length != 4) continue;
                            try
                            {
                                using (RegistryKey sk = k.OpenSubKey(sub))
                                {
                                    if (sk == null) continue;
                                    object v = sk.GetValue("DriverDesc");
                                    string name = v == null ? "" : v.ToString().Trim();
                                    if (name.Length > 0 && !gpus.Contains(name)) gpus.Add(name);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
            if (gpus.Count == 0)
            {
                string outx = ActShell("wmic.exe", "path win32_VideoController get name", 5000);
                foreach (string line in outx.Replace("\r", "").Split('\n'))
                {
                    string s = line.Trim();
                    if (s.Length > 3 && !s.StartsWith("Name", StringComparison.OrdinalIgnoreCase))
                        gpus.Add(s);
                }
            }
            if (gpus.Count == 0) return "未取到";
            if (gpus.Count > 2) return gpus[0] + " + " + gpus[1] + " 等 " + gpus.Count + " 项";
            return string.Join(" + ", gpus.ToArray());
        }

        private static string ActSysName()
        {
            string name = ActReg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            string disp = ActReg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");
            string build = ActReg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
            string ubr = ActReg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "UBR");
            if (string.IsNullOrEmpty(name)) name = "Windows";
            int bn;
            if (int.TryParse(build, out bn) && bn >= 22000)
                name = name.Replace("Windows 10", "Windows 11");
            string s = name;
            if (!string.IsNullOrEmpty(disp)) s += " " + disp;
            if (!string.IsNullOrEmpty(build)) s += " · Build " + build + (string.IsNullOrEmpty(ubr) ? "" : "." + ubr);
            return s;
        }

        private static string ActInstallDate()
        {
            long secs;
            if (long.TryParse(ActReg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallDate"), out secs) && secs > 0)
            {
                try
                {
                    DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secs).ToLocalTime();
                    return d.ToString("yyyy-MM-dd HH:mm");
                }
                catch { }
            }
            string outx = ActShell("wmic.exe", "os get installdate /value", 6000);
            foreach (string line in outx.Replace("\r", "").Split('\n'))
            {
                string s = line.Trim();
                if (!s.StartsWith("InstallDate=", StringComparison.OrdinalIgnoreCase)) continue;
                string d = s.Substring(12).Trim();
                if (d.Length >= 14)
                {
                    try
                    {
                        DateTime dt = new DateTime(int.Parse(d.Substring(0, 4)), int.Parse(d.Substring(4, 2)), int.Parse(d.Substring(6, 2)),
                                                    int.Parse(d.Substring(8, 2)), int.Parse(d.Substring(10, 2)), int.Parse(d.Substring(12, 2)));
                        return dt.ToString("yyyy-MM-dd HH:mm");
                    }
                    catch { }
                }
            }
            return "未知";
        }

        private static string ActShell(string file, string args, int timeoutMs)
        {
            try
            {
                ProcessStartInfo si = new ProcessStartInfo(file, args);
                si.UseShellExecute = false;
                si.RedirectStandardOutput = true;
                si.RedirectStandardError = true;
                si.CreateNoWindow = true;
                si.StandardOutputEncoding = Encoding.GetEncoding(936);
                si.StandardErrorEncoding = Encoding.GetEncoding(936);
                using (Process p = new Process())
                {
                    p.StartInfo = si;
                    p.Start();
                    p.BeginErrorReadLine();
                    // 边等边读：超时后结束进程，输出随之读完
                    var read = p.StandardOutput.ReadToEndAsync();
                    if (!p.WaitForExit(timeoutMs))
                        try { p.Kill(); } catch { }
                    string o = read.Result;
                    return (o == null ? "" : o).Trim();
                }
            }
            catch { return ""; }
        }

        // ============== 多语言：系统激活 ==============

        private void ActRelang()
        {
            if (navAct != null) { navAct.Text = PcText.Pick("系统激活", "系統啟用", "Activation"); navAct.Invalidate(); }
            if (activePage != 6) return;
            lblPageTitle.Text = PcText.Pick("系统激活", "系統啟用", "Activation");
            lblPageSub.Text = PcText.Pick("先扫描本机信息，再检测授权状态；确认后才允许激活", "先掃描本機資訊，再檢測授權狀態；確認後才允許啟用", "Scan the machine, check licence status, then activate");
        }

    // ============== 活动监视（日志） ==============
    // 仿 DiskGenius 的"活动监视"：把扫描 / 删除 / 报错都记下来，
    // 清理失败时能看到原因。日志只记录用户操作与结果，不含隐私数据。

        internal RichTextBox LogBox { get { return txtLog; } }

        private void FlushPendingLog()
        {
            if (pendingLog.Count == 0) return;
            KeyValuePair<LogKind, string>[] buf = pendingLog.ToArray();
            pendingLog.Clear();
            // 这些行记下时已落过盘，冲进日志框时不再写一遍
            string file = logFile;
            logFile = null;
            try { foreach (KeyValuePair<LogKind, string> e in buf) Log(e.Value, e.Key); }
            finally { logFile = file; }
        }

        // 给每种动静一个固定角标 + 固定颜色，grep 的日志文件能直接按 [标记] 过滤
        private static string LogMark(LogKind kind)
        {
            switch (kind)
            {
                case LogKind.System: return "◆";
                case LogKind.Nav: return "➜";
                case LogKind.Click: return "▸";
                case LogKind.Ok: return "✔";
                case LogKind.Warn: return "!";
                case LogKind.Err: return "✖";
                case LogKind.Vip: return "★";
                case LogKind.Data: return "◦";
                default: return "·";
            }
        }

        private static string LogTag(LogKind kind)
        {
            switch (kind)
            {
                case LogKind.System: return "SYS";
                case LogKind.Nav: return "PAGE";
                case LogKind.Click: return "CLICK";
                case LogKind.Ok: return "OK";
                case LogKind.Warn: return "WARN";
                case LogKind.Err: return "ERR";
                case LogKind.Vip: return "VIP";
                case LogKind.Data: return "DATA";
                default: return "INFO";
            }
        }

        private static Color LogColor(LogKind kind)
        {
            switch (kind)
            {
                case LogKind.System: return Color.FromArgb(140, 152, 170);
                case LogKind.Nav: return Color.FromArgb(110, 168, 255);
                case LogKind.Click: return Color.FromArgb(120, 214, 228);
                case LogKind.Ok: return Color.FromArgb(92, 214, 140);
                case LogKind.Warn: return Color.FromArgb(245, 196, 100);
                case LogKind.Err: return Color.FromArgb(255, 120, 120);
                case LogKind.Vip: return Color.FromArgb(255, 206, 110);
                case LogKind.Data: return Color.FromArgb(176, 196, 222);
                default: return Color.FromArgb(214, 219, 226);
            }
        }

        // 追加一条日志：屏幕上是带颜色的一行，落盘的是去了角标、换成 [标记] 的纯文本
        private void Log(String line, LogKind kind)
        {
            string stamp = DateTime.Now.ToString("HH:mm:ss");
            string shown = "[" + stamp + "] " + LogMark(kind) + " " + line;
            if (txtLog == null || txtLog.IsDisposed)
            {
                // 换窗的瞬间日志框有时是空壳，先记下来等会儿冲进去，一条都不丢
                if (pendingLog.Count < 400) pendingLog.Add(new KeyValuePair<LogKind, string>(kind, line));
            }
            if (txtLog != null && !txtLog.IsDisposed)
            {
                try
                {
                    if (txtLog.TextLength > LogMaxChars)
                    {
                        // 日志太长时删掉最前面的 600 行
                        int keep = txtLog.GetFirstCharIndexFromLine(600);
                        if (keep > 0)
                        {
                            txtLog.Select(0, keep);
                            txtLog.SelectedText = "";
                        }
                    }
                    txtLog.SelectionStart = txtLog.TextLength;
                    txtLog.SelectionLength = 0;
                    txtLog.SelectionColor = LogColor(kind);
                    txtLog.AppendText(shown + Environment.NewLine);
                    txtLog.SelectionColor = txtLog.ForeColor;
                    txtLog.SelectionStart = txtLog.TextLength;
                    txtLog.ScrollToCaret();
                }
                catch { }
            }
            // 落盘的是纯文本，角标留给屏幕看个颜色，别让 grep 日志文件里全是符号
            try { if (!string.IsNullOrEmpty(logFile)) File.AppendAllText(logFile, "[" + stamp + "] [" + LogTag(kind) + "] " + line + Environment.NewLine, Encoding.UTF8); }
            catch { }
        }

        // 日志框顶上贴一行图例，颜色就是图例本身
        private void LogLegend()
        {
            if (txtLog == null) return;
            LogKind[] ks = new LogKind[] { LogKind.System, LogKind.Nav, LogKind.Click, LogKind.Ok, LogKind.Warn, LogKind.Err, LogKind.Vip, LogKind.Data };
            string[] tag = new string[] { " 系统 ", " 页面 ", " 点击 ", " 成功 ", " 提醒 ", " 错误 ", " 会员 ", " 数据 " };
            try
            {
                txtLog.SelectionStart = txtLog.TextLength;
                txtLog.SelectionColor = Color.FromArgb(110, 118, 132);
                txtLog.AppendText("图例  ");
                for (int i = 0; i < ks.Length; i++)
                {
                    txtLog.SelectionStart = txtLog.TextLength;
                    txtLog.SelectionColor = LogColor(ks[i]);
                    txtLog.AppendText(LogMark(ks[i]) + tag[i] + "  ");
                }
                txtLog.SelectionStart = txtLog.TextLength;
                txtLog.SelectionColor = Color.FromArgb(110, 118, 132);
                txtLog.AppendText(Environment.NewLine + new string('-', 92) + Environment.NewLine);
                txtLog.SelectionColor = txtLog.ForeColor;
            }
            catch { }
        }

        // 把页面上所有按钮、勾选框、单选按钮、链接挂上「点击审计」
        private void HookAudit(Control root)
        {
            if (root == null) return;
            Control[] all;
            try
            {
                Control.ControlCollection cs = root.Controls;
                all = new Control[cs.Count];
                cs.CopyTo(all, 0);
            }
            catch { return; }
            foreach (Control c in all)
            {
                try
                {
                    if (!audited.Contains(c))
                    {
                        if (c is FlatButton || c is Button || c is CheckBox || c is RadioButton || c is LinkLabel)
                        {
                            audited.Add(c);
                            c.Click += new EventHandler(AuditClick);
                        }
                    }
                    if (c.HasChildren) HookAudit(c);
                }
                catch { }
            }
        }

        private void AuditClick(object sender, EventArgs e)
        {
            try
            {
                Control c = sender as Control;
                if (c == null) return;
                string txt = (c.Text == null ? "" : c.Text.Trim()).Replace("\r", " ").Replace("\n", " ");
                if (txt.Length == 0)
                {
                    FlatButton fb = c as FlatButton;
                    if (fb != null && !string.IsNullOrEmpty(fb.Icon)) txt = fb.Icon;
                }
                if (txt.Length == 0) txt = c.GetType().Name;
                string where = PageTitleOf(activePage);
                if (string.IsNullOrEmpty(where)) where = "界面";
                Log("点击「" + txt + "」 · " + where, LogKind.Click);
            }
            catch { }
        }

        internal void SelfTestClick()
        {
            // 给日志页上第一个带文字的按钮触发一次程序化点击，方便自检确认审计挂载成功
            try
            {
                foreach (Control page in pageLog.Controls)
                {
                    foreach (Control c in page.Controls)
                    {
                        FlatButton fb = c as FlatButton;
                        if (fb != null && !string.IsNullOrEmpty(fb.Text))
                        {
                            fb.PerformClick();
                            try { bannerHost.Visible = false; LayoutMain(); } catch { }
                            Log("自检 · 已触发一次按钮点击", LogKind.Ok);
                            return;
                        }
                    }
                }
            }
            catch { }
        }

        internal void DemoLog()
        {
            Log("演示 · 扫描完成，发现 12.4 GB 可清理项", LogKind.Ok);
            Log("演示 · 缓存清理需要 VIP 等级，请先开通", LogKind.Warn);
            Log("演示 · 删除失败：文件被占用（0x80070020）", LogKind.Err);
            Log("演示 · 已绑定 PRO 许可证，等级立即生效", LogKind.Vip);
            Log("演示 · C: 可用 388.6 GB / 500.0 GB", LogKind.Data);
        }

        // 把页面切换单独成一行，方便看出用户走过的路径
        private void LogPage(int idx)
        {
            string t = PageTitleOf(idx);
            if (idx == 0) t = I18n.T("nav.home");
            else if (idx == 1) t = I18n.T("nav.clean");
            else if (idx == 2) t = I18n.T("nav.big");
            else if (idx == 8) t = I18n.T("nav.log");
            else if (idx == 9) t = I18n.T("set.title", "软件设置");
            else if (idx == 10) t = I18n.T("me.title", "个人中心");
            if (string.IsNullOrEmpty(t)) t = "页面 " + idx;
            Log("打开页面 · " + t, LogKind.Nav);
        }

    // ============== 缓存清理 / 网络工具（Windows CMD） ==============
    // 设计目标：
    // 1) UI 线程不阻塞 —— 进程结束靠 Exited 事件回调，不在 UI 线程等待；
    // 2) 命令输出实时流到页面 —— BeginOutputReadLine/BeginErrorReadLine；
    // 3) 命令输出按 OEM 936（GBK）解码；中文 Windows 下 cmd 默认走 GBK；
    // 4) 同一时刻只允许一个清理任务跑；状态栏 + 按钮同步禁用提供视觉反馈；
    // 5) 退出码 1（网管版历来统一"成功"）算成功，弹框提示；其他退出码显示具体数字。

        private void BuildCachePage()
        {
            // 顶部命令按钮区
            Panel head = new Panel();
            head.BackColor = Theme.Bg;
            pageCache.Controls.Add(head);

            btnCacheData = new FlatButton(); btnCacheData.Kind = BtnKind.Primary; btnCacheData.Icon = "trash"; Txt(btnCacheData, "cache.btn.data");
            btnCacheData.Size = new Size(Theme.P(150), Theme.P(38));
            btnCacheData.Location = new Point(Theme.P(0), Theme.P(10));
            btnCacheData.Click += (a, b) => RunCacheScript(CacheDataScript, I18n.T("cache.btn.data"));
            head.Controls.Add(btnCacheData);

            btnCacheLag = new FlatButton(); btnCacheLag.Kind = BtnKind.Secondary; btnCacheLag.Icon = "refresh"; Txt(btnCacheLag, "cache.btn.lag");
            btnCacheLag.Size = new Size(Theme.P(150), Theme.P(38));
            btnCacheLag.Location = new Point(Theme.P(164), Theme.P(10));
            btnCacheLag.Click += (a, b) => RunCacheScript(CacheLagScript, I18n.T("cache.btn.lag"));
            head.Controls.Add(btnCacheLag);

            btnCacheIp = new FlatButton(); btnCacheIp.Kind = BtnKind.Secondary; btnCacheIp.Icon = "net"; Txt(btnCacheIp, "cache.btn.ip");
            btnCacheIp.Size = new Size(Theme.P(132), Theme.P(38));
            btnCacheIp.Location = new Point(Theme.P(328), Theme.P(10));
            btnCacheIp.Click += (a, b) => { using (NetIpDialog d = new NetIpDialog()) d.ShowDialog(this); };
            head.Controls.Add(btnCacheIp);

            btnCacheDns = new FlatButton(); btnCacheDns.Kind = BtnKind.Secondary; btnCacheDns.Icon = "search"; Txt(btnCacheDns, "cache.btn.dns");
            btnCacheDns.Size = new Size(Theme.P(150), Theme.P(38));
            btnCacheDns.Location = new Point(Theme.P(474), Theme.P(10));
            btnCacheDns.Click += (a, b) => { using (NetDnsDialog d = new NetDnsDialog()) d.ShowDialog(this); };
            head.Controls.Add(btnCacheDns);

            lblCacheState = new Label();
            lblCacheState.AutoSize = false;
            lblCacheState.ForeColor = Theme.TextSub;
            lblCacheState.Location = new Point(Theme.P(640), Theme.P(16));
            lblCacheState.Size = new Size(Theme.P(420), Theme.P(26));
            Txt(lblCacheState, "cache.idle");
            head.Controls.Add(lblCacheState);

            // 输出区：占满剩余
            CardPanel outCard = new CardPanel();
            outCard.Padding = new Padding(Theme.P(14), Theme.P(12), Theme.P(14), Theme.P(12));
            pageCache.Controls.Add(outCard);

            txtCacheOut = new RichTextBox();
            txtCacheOut.ReadOnly = true;
            txtCacheOut.WordWrap = false;
            txtCacheOut.ScrollBars = RichTextBoxScrollBars.Both;
            txtCacheOut.BorderStyle = BorderStyle.None;
            txtCacheOut.BackColor = Theme.Surface;
            txtCacheOut.ForeColor = Theme.Text;
            txtCacheOut.Font = new Font("Consolas", 9f, FontStyle.Regular);
            txtCacheOut.Dock = DockStyle.Fill;
            outCard.Controls.Add(txtCacheOut);

            head.Resize += (a, b) => { lblCacheState.Width = Math.Max(Theme.P(120), head.ClientSize.Width - lblCacheState.Left); };
            EventHandler layout = (a, b) =>
            {
                int w = Math.Max(Theme.P(320), pageCache.ClientSize.Width);
                int h = Math.Max(Theme.P(220), pageCache.ClientSize.Height);
                head.SetBounds(0, 0, w, Theme.P(62));
                outCard.SetBounds(0, Theme.P(62), w, h - Theme.P(62));
                lblCacheState.Width = Math.Max(Theme.P(120), w - lblCacheState.Left);
            };
            pageCache.Resize += layout; layout(null, EventArgs.Empty);

            // 网络工具和软件进程共用同一条输出：这里挂一个 Log 落到清理输出框
            NetTools.Log = new Action<string>(AppendNetLog);
        }

        private void OutLine(string line, Color color)
        {
            if (txtCacheOut == null || txtCacheOut.IsDisposed) return;
            txtCacheOut.SelectionStart = txtCacheOut.TextLength;
            txtCacheOut.SelectionLength = 0;
            txtCacheOut.SelectionColor = color;
            txtCacheOut.AppendText(line + "\r\n");
            txtCacheOut.SelectionStart = txtCacheOut.TextLength;
            txtCacheOut.SelectionLength = 0;
            txtCacheOut.ScrollToCaret();
        }

        // 网络日志是跨线程来的（异步回调），先跳回 UI 线程再写
        private void AppendNetLog(string line)
        {
            if (string.IsNullOrEmpty(line) || !this.IsHandleCreated) return;
            Color c = Theme.TextSub;
            if (line.StartsWith("[命令]")) c = Theme.Primary;
            else if (line.StartsWith("[完成]")) c = Theme.Low;
            else if (line.StartsWith("[失败]") || line.StartsWith("[返回]")) c = Theme.High;
            else if (line.StartsWith("[WinIP]") || line.StartsWith("[DNS]")) c = Theme.Text;
            try { this.BeginInvoke(new Action(() => OutLine(line, c))); } catch { }
        }

        private void RunCacheScript(string script, string title)
        {
            if (cacheBusy) { return; }
            cacheBusy = true;
            cacheKind = script == CacheDataScript ? "data" : "lag";
            btnCacheData.Enabled = false; btnCacheLag.Enabled = false;
            txtCacheOut.Clear();
            lblCacheState.Tag = null;
            lblCacheState.Text = I18n.F("cache.running", title);
            OutLine("> " + title + "  " + DateTime.Now.ToString("HH:mm:ss"), Theme.PrimaryDark);

            string tempPath = Path.Combine(Path.GetTempPath(), "tz_cache_" + (script == CacheDataScript ? "data" : "lag") + ".cmd");
            // 批处理必须写成系统 OEM 编码（中文 936=GBK）；用户输出走 cmd /c 拿回的字节后再用同一编码解
            try { File.WriteAllText(tempPath, script, Encoding.GetEncoding(936)); }
            catch (Exception ex) { txtCacheOut.AppendText("脚本写入失败：" + ex.Message + "\r\n"); FinishCacheRun(I18n.T("cache.failed")); return; }

            ProcessStartInfo si = new ProcessStartInfo("cmd.exe", "/c \"\"" + tempPath + "\"\"");
            si.UseShellExecute = false;
            si.CreateNoWindow = true;
            si.RedirectStandardOutput = true;
            si.RedirectStandardError = true;
            try { si.StandardOutputEncoding = Encoding.GetEncoding(936); si.StandardErrorEncoding = Encoding.GetEncoding(936); } catch { }

            if (cacheProc != null) cacheProc.Dispose();
            cacheProc = new Process();
            cacheProc.StartInfo = si;
            int ends = 0;
            EventHandler exited = null;
            cacheProc.OutputDataReceived += (sender, e) => { if (e.Data != null) AppendCacheLine(e.Data); else exited(null, null); };
            cacheProc.ErrorDataReceived += (sender, e) => { if (e.Data != null) AppendCacheLine(e.Data); else exited(null, null); };
            cacheProc.EnableRaisingEvents = true;
            cacheProc.Exited += exited = (a, b) =>
            {
                if (System.Threading.Interlocked.Increment(ref ends) < 3) return;
                int code = -1;
                try { code = cacheProc.ExitCode; } catch { }
                AppendCacheLine("");
                AppendCacheLine(I18n.F("cache.done", code));
                FinishCacheRun(I18n.F("cache.doneShort", title, code));
                if (code == 1) ShowCacheDoneBox(cacheKind);
            };
            try { cacheProc.Start(); } catch (Exception ex) { txtCacheOut.AppendText("脚本启动失败：" + ex.Message + "\r\n"); FinishCacheRun(I18n.T("cache.failed")); return; }
            cacheProc.BeginOutputReadLine();
            cacheProc.BeginErrorReadLine();
        }

        private void AppendCacheLine(string line)
        {
            if (line == null) return;
            if (!this.IsHandleCreated) return;
            try { this.BeginInvoke(new Action(() => { if (txtCacheOut != null && !txtCacheOut.IsDisposed) OutLine(line, Theme.Text); })); } catch { }
        }

        private void FinishCacheRun(string state)
        {
            try
            {
                this.BeginInvoke(new Action(() =>
                {
                    cacheBusy = false;
                    if (btnCacheData != null) btnCacheData.Enabled = true;
                    if (btnCacheLag != null) btnCacheLag.Enabled = true;
                    if (lblCacheState != null) lblCacheState.Text = state;
                }));
            }
            catch { }
        }

        private void ShowCacheDoneBox(string kind)
        {
            string msg = I18n.T(kind == "lag" ? "cache.msg.lag" : "cache.msg.data");
            try { this.BeginInvoke(new Action(() => MessageBox.Show(this, msg, "SYLAREX", MessageBoxButtons.OK, MessageBoxIcon.Information))); }
            catch { }
        }

    // ============== 游戏检查 ==============

        // 顶上的 0=全部 1=可优化 2=已最优
        private bool MatchFilter(GameFix fix, int filter)
        {
            if (filter == 1) return fix.State == 0 || fix.State == 3 || fix.State == 5;
            if (filter == 2) return fix.State == 1 || fix.State == 4;
            return true;
        }

        private void SetGameFilter(int filter)
        {
            if (gameFilter == filter) return;
            gameFilter = filter;
            ApplyGameFilter();
        }

        // 按栏目盖章显示 / 藏起，再把这一栏的项目排好位置
        private void ApplyGameFilter()
        {
            if (gameCards == null) return;
            foreach (GameCard card in gameCards)
                card.Visible = card.Fix != null && MatchFilter(card.Fix, gameFilter);
            RefreshGameChips();
            LayoutGamePage();
        }

        private int GameCount(int filter)
        {
            int n = 0;
            if (gameFixes == null) return 0;
            foreach (GameFix fix in gameFixes)
            {
                if (fix.State == -1) continue;
                if (MatchFilter(fix, filter)) n++;
            }
            return n;
        }

        private void RefreshGameChips()
        {
            if (gameChips == null) return;
            string[] txt = new string[] { string.Format(GT("全部 {0}", "全部 {0}", "All {0}"), GameCount(0)),
                                          string.Format(GT("可优化 {0}", "可優化 {0}", "Tune {0}"), GameCount(1)),
                                          string.Format(GT("已最优 {0}", "已最佳 {0}", "Fine {0}"), GameCount(2)) };
            for (int i = 0; i < gameChips.Length; i++)
            {
                FlatButton b = gameChips[i];
                if (b == null) continue;
                b.Text = txt[i];
                bool on = gameFilter == i;
                b.Kind = on ? BtnKind.Primary : BtnKind.Secondary;
                b.Active = false;               // 选中靠实心底色说话，不再另画一圈描边
                b.Font = Theme.FPx(11f, on ? FontStyle.Bold : FontStyle.Regular);
                b.Invalidate();
            }
            int bad = GameCount(1);
            if (lblGameEmpty != null)
            {
                bool show = gameFilter == 1 && bad == 0 && gameScanned;
                lblGameEmpty.Visible = show;
                lblGameEmpty.Text = GT("这一栏现在是空的 —— 本机没有需要优化的项，系统状态已经很干净了", "這一欄現在是空的 —— 本機沒有需要優化的項目，系統狀態已經很乾淨了", "Nothing here — your system is already clean");
            }
        }

        private static int GameRank(GameFix fix)
        {
            if (fix == null) return 4;
            if (fix.State == 0) return 0;
            if (fix.State == 3) return 1;
            if (fix.State == 5) return 2;
            if (fix.State == 1 || fix.State == 4) return 3;
            return 2;
        }

        private static string GT(string cn, string tw, string en) { return GameText.Pick(cn, tw, en); }
    }
}
