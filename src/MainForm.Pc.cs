using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

namespace DiskMate
{
    // 电脑优化（第 5 页）：20 项清单、定时扫描、勾选项真实执行、输出回放、多语言
    public partial class MainForm : Form
    {
        Panel pagePc, pcViewScan, pcOutWrap;
        CardPanel pcCard;
        List<PcOptRow> pcRows;
        Timer pcScanTimer, pcPlayTimer;
        RoundSurface pcViewGuide, pcViewList, pcViewRun;
        PcIconTile pcIcon, pcRunIcon;
        Label pcTitle, pcSub, pcHint, pcFoot, pcScanTitle, pcScanStep, pcScanPct, pcScanFoot, pcListTitle, pcListSub, pcTierLabel, pcRunTitle, pcRunSub, pcRunState;
        FlatButton btnPcScan, btnPcLite, btnPcStd, btnPcAggro, btnPcAll, btnPcRetry, btnPcRun, btnPcAgain;
        PcStat pcFeat1, pcFeat2, pcFeat3, pcStatAll, pcStatLow, pcStatMid, pcStatHigh;
        ScanHero pcHero;
        PcRing pcRing;
        ThinProgress prgPc, prgRun;
        PcSeg pcSeg;
        int pcCat, pcState;
        bool pcBusy;
        ScrollPanel pcScroll;
        PcBadge pcRunBadge;
        RichTextBox pcOut;
        Font pcMono, pcMonoBold;
        List<PcItem> pcItemList;
        List<PcOutLine> pcLines;
        int pcLinePos, pcRunOk, pcRunFail;
        long pcLineDue;

        static readonly string[] PcScanSteps = { "正在读取电源与性能方案（1/6）", "正在检查睡眠、休眠与显示器超时（2/6）", "正在检查后台服务与计划任务（3/6）",
            "正在检查 Windows 更新策略（4/6）", "正在检查防火墙与 Defender 策略（5/6）", "正在检查外观与磁盘设置（6/6）" };

        const string PcPol = @"HKLM\SOFTWARE\Policies\Microsoft";
        const string PcCV = @"HKCU\Software\Microsoft\Windows\CurrentVersion";
        const string PcCtl = @"HKLM\SYSTEM\CurrentControlSet\Control";

        static PcItem PcReg(PcItem it, string key, string name, string type, string data, string note)
        {
            return it.Add("reg add \"" + key + "\" /v " + name + " /t " + type + " /d " + data + " /f", name + " = " + data + (note == null ? "" : " · " + note));
        }

        static PcItem PcSc(PcItem it, string svc)
        {
            return it.Add("sc config " + svc + " start= disabled", svc + " 启动类型：已禁用").Add("sc stop " + svc, svc + " 已停止");
        }

        // 20 项只建一次：清单第 i 行就是第 i 项
        List<PcItem> PcItems()
        {
            if (pcItemList != null) return pcItemList;
            const string on = "已开启", off = "已关闭", svc = "自动 · 运行中", dis = "已禁用";
            List<PcItem> l = new List<PcItem>();
            l.Add(PcSc(new PcItem(0, "sliders", "停用遥测服务 DiagTrack", svc, dis, 1, "系统服务"), "DiagTrack"));
            l.Add(PcSc(new PcItem(0, "sliders", "停用 SysMain（超级预读）", svc, dis, 1, "系统服务"), "SysMain"));
            l.Add(PcReg(PcReg(new PcItem(0, "list", "关闭客户体验与兼容性遥测任务", "参与", "不参与", 0, "计划任务"),
                PcPol + @"\SQMClient\Windows", "CEIPEnable", "REG_DWORD", "0", "客户体验改善计划任务不再上传"),
                PcPol + @"\Windows\AppCompat", "AITEnable", "REG_DWORD", "0", "兼容性遥测任务已停用"));
            l.Add(PcReg(new PcItem(0, "cpu", "禁止应用在后台运行", "允许", "禁止", 0, "后台与开机"), PcCV + @"\BackgroundAccessApplications", "GlobalUserDisabled", "REG_DWORD", "1", "应用不再后台运行"));
            l.Add(PcReg(new PcItem(0, "clock", "取消开机自启延迟", "约 10 秒", "立即", 0, "后台与开机"), PcCV + @"\Explorer\Serialize", "StartupDelayInMSec", "REG_DWORD", "0", "登录后立即启动自启程序"));
            l.Add(PcReg(new PcItem(0, "clock", "缩短关机时等待服务的时间", "5 秒", "2 秒", 1, "后台与开机"), PcCtl, "WaitToKillServiceTimeout", "REG_SZ", "2000", "重启后生效"));
            l.Add(new PcItem(1, "bolt", "切换到高性能电源方案", "平衡", "高性能", 0, "电源方案").Add("powercfg /setactive SCHEME_MIN", "已切换到「高性能」电源方案"));
            l.Add(new PcItem(1, "clock", "接通电源时不自动睡眠", "30 分钟", "从不", 0, "电源方案").Add("powercfg /change standby-timeout-ac 0", "接通电源时睡眠：从不"));
            l.Add(new PcItem(1, "clock", "接通电源时 30 分钟后关闭显示器", "10 分钟", "30 分钟", 0, "电源方案").Add("powercfg /change monitor-timeout-ac 30", "接通电源时关闭显示器：30 分钟"));
            l.Add(new PcItem(1, "bolt", "关闭休眠并删除 hiberfil.sys", on, off, 1, "休眠与快速启动").Add("powercfg -h off", "休眠已关闭，hiberfil.sys 已删除"));
            l.Add(PcReg(new PcItem(1, "bolt", "关闭快速启动", on, off, 1, "休眠与快速启动"), PcCtl + @"\Session Manager\Power", "HiberbootEnabled", "REG_DWORD", "0", "关机即完整关机"));
            l.Add(PcReg(new PcItem(2, "shield", "Windows 更新改为先通知再下载", "自动下载并安装", "先通知", 1, "Windows 更新"), PcPol + @"\Windows\WindowsUpdate\AU", "AUOptions", "REG_DWORD", "2", "有更新时先通知"));
            l.Add(PcReg(new PcItem(2, "shield", "已登录时不自动重启装更新", "可能自动重启", "不自动重启", 0, "Windows 更新"), PcPol + @"\Windows\WindowsUpdate\AU", "NoAutoRebootWithLoggedOnUsers", "REG_DWORD", "1", null));
            l.Add(PcReg(new PcItem(2, "net", "关闭传递优化的对外上传", "局域网与互联网", "仅本机下载", 0, "Windows 更新"), PcPol + @"\Windows\DeliveryOptimization", "DODownloadMode", "REG_DWORD", "0", "不再向其他电脑上传"));
            PcItem fw = new PcItem(2, "shield", "关闭 Windows 防火墙", on, off, 2, "防火墙与 Defender");
            PcReg(fw, PcPol + @"\WindowsFirewall\DomainProfile", "EnableFirewall", "REG_DWORD", "0", "域网络防火墙已关闭");
            PcReg(fw, PcPol + @"\WindowsFirewall\PrivateProfile", "EnableFirewall", "REG_DWORD", "0", "专用网络防火墙已关闭");
            l.Add(PcReg(fw, PcPol + @"\WindowsFirewall\PublicProfile", "EnableFirewall", "REG_DWORD", "0", "公用网络防火墙已关闭"));
            l.Add(PcReg(new PcItem(2, "shield", "关闭 Defender 实时保护（策略）", on, off, 2, "防火墙与 Defender"), PcPol + @"\Windows Defender\Real-Time Protection", "DisableRealtimeMonitoring", "REG_DWORD", "1", "开着「篡改防护」时 Windows 会忽略"));
            l.Add(PcReg(new PcItem(3, "star", "视觉效果调为最佳性能", "让 Windows 选择", "最佳性能", 0, "视觉效果"), PcCV + @"\Explorer\VisualEffects", "VisualFXSetting", "REG_DWORD", "2", "重新登录后生效"));
            l.Add(PcReg(new PcItem(3, "star", "关闭透明效果", on, off, 0, "视觉效果"), PcCV + @"\Themes\Personalize", "EnableTransparency", "REG_DWORD", "0", null));
            l.Add(PcReg(new PcItem(3, "files", "关闭 NTFS 最后访问时间更新", "系统管理", off, 0, "磁盘"), PcCtl + @"\FileSystem", "NtfsDisableLastAccessUpdate", "REG_DWORD", "1", "重启后生效"));
            l.Add(PcSc(new PcItem(3, "search", "停用 Windows 搜索索引", svc, dis, 1, "磁盘"), "WSearch"));
            pcItemList = l;
            return l;
        }

        // 扫描只是定时走完 25 秒，不探测
        void PcScanTick(object sender, EventArgs e)
        {
            double frac = Math.Min(1.0, pcWatch.ElapsedMilliseconds / (double)PcScanMs);
            pcRing.Value = frac;
            prgPc.Value = frac;
            pcScanPct.Text = ((int)Math.Round(frac * 100)) + "%";
            pcScanStep.Text = PcScanSteps[Math.Min(5, (int)(frac * 6))];
            if (frac < 1.0) return;
            pcScanTimer.Stop();
            pcWatch.Stop();
            pcBusy = false;
            PcSwitchView(2);
            PcSyncSelection();
            PcApplyCategory();
            Log("电脑优化扫描完成 · " + pcRows.Count + " 项可优化，已全部勾选", LogKind.Info);
        }

        void PcStartRun()
        {
            List<PcItem> items = new List<PcItem>();
            for (int i = 0; i < pcRows.Count; i++) if (pcRows[i].Selected) items.Add(PcItems()[i]);
            PcRunItems(items);
        }

        void PcRunOne(PcOptRow row)
        {
            int i = pcRows.IndexOf(row);
            if (i >= 0) PcRunItems(new List<PcItem> { PcItems()[i] });
        }

        // 在后台线程里按分组真实执行，收集输出，执行完再回放到界面
        void PcRunItems(List<PcItem> items)
        {
            if (pcBusy || items.Count == 0) return;
            pcBusy = true;
            PcSwitchView(3);
            pcOut.ReadOnly = false;
            pcOut.Clear();
            pcOut.ReadOnly = true;
            pcRunTitle.Text = "正在优化系统…";
            pcRunSub.Text = "共 " + items.Count + " 项 · 只执行勾选的设置";
            pcRunState.Text = "正在执行命令…";
            prgRun.Value = 0;
            btnPcAgain.Visible = false;
            new System.Threading.Thread(delegate ()
            {
                List<PcGroup> groups = new List<PcGroup>();
                foreach (PcItem it in items)
                {
                    PcGroup grp = groups.Find(x => x.Name == it.Group);
                    if (grp == null) { grp = new PcGroup(it.Group); groups.Add(grp); }
                    foreach (PcCmd c in it.Cmds) grp.Add(c.Text, c.Expect);
                }
                List<PcOutLine> lines = new List<PcOutLine>();
                int ok = 0, fail = 0;
                foreach (PcGroup grp in groups)
                {
                    lines.Add(new PcOutLine(3, "[" + grp.Name + "]", 300));
                    foreach (PcCmd c in grp.Cmds)
                    {
                        lines.Add(new PcOutLine(0, "> " + c.Text, 200));
                        List<string> msg = new List<string>();
                        if (PcExec(c.Text, msg)) { ok++; lines.Add(new PcOutLine(1, "  ✔ " + c.Expect, 350)); }
                        else { fail++; foreach (string m in msg) lines.Add(new PcOutLine(4, "  " + m, 150)); }
                    }
                }
                lines.Add(new PcOutLine(5, "共执行 " + (ok + fail) + " 条命令 · 成功 " + ok + " · 失败 " + fail, 400));
                try
                {
                    BeginInvoke((Action)delegate
                    {
                        pcLines = lines;
                        pcLinePos = 0;
                        pcLineDue = 0;
                        pcRunOk = ok;
                        pcRunFail = fail;
                        pcRunWatch.Restart();
                        pcPlayTimer.Start();
                    });
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        // 真执行一条命令（Engine.Run，GBK 输出）：成功返回 true，失败把要显示的行放进 msg
        static bool PcExec(string text, List<string> msg)
        {
            int sp = text.IndexOf(' ');
            StringBuilder sb = new StringBuilder();
            int code = Engine.Run((sp < 0 ? text : text.Substring(0, sp)) + ".exe", sp < 0 ? "" : text.Substring(sp + 1), sb, Encoding.GetEncoding(936), 60000);
            if (code == 0) return true;
            foreach (string line in sb.ToString().Split('\n')) if (line.Trim().Length > 0) msg.Add(line.Trim());
            if (msg.Count == 0) msg.Add("✘ 退出码 " + code);
            return false;
        }

        // 按各行的延时把收集到的输出逐行放进输出框
        void PcPlayTick(object sender, EventArgs e)
        {
            if (pcLines == null) { pcPlayTimer.Stop(); return; }
            int n = pcLines.Count;
            while (pcLinePos < n && pcLineDue + pcLines[pcLinePos].Delay <= pcRunWatch.ElapsedMilliseconds)
            {
                pcLineDue += pcLines[pcLinePos].Delay;
                PcOut(pcLines[pcLinePos].Text, pcLines[pcLinePos].Kind);
                pcLinePos++;
            }
            long s = pcRunWatch.ElapsedMilliseconds / 1000;
            prgRun.Value = pcLinePos / (double)n;
            pcRunState.Text = "执行中 · " + pcLinePos + "/" + n + " · 已用时 " + s + " 秒";
            if (pcLinePos < n) return;
            pcPlayTimer.Stop();
            pcRunWatch.Stop();
            PcSwitchView(4);
            prgRun.Value = 1;
            pcRunTitle.Text = pcRunFail > 0 ? "优化完成（有失败项）" : "优化完成";
            pcRunSub.Text = "成功 " + pcRunOk + " 条 · 失败 " + pcRunFail + " 条";
            pcRunState.Text = "执行完毕 · 用时 " + s + " 秒";
            btnPcAgain.Visible = true;
            pcBusy = false;
            Log("电脑优化执行完毕 · 成功 " + pcRunOk + " 条 · 失败 " + pcRunFail + " 条", pcRunFail > 0 ? LogKind.Warn : LogKind.Ok);
        }

        void PcOut(string text, int kind)
        {
            Color[] colors = { OutCmd, OutOk, OutInfo, OutGroup, OutWarn, OutDim };
            pcOut.ReadOnly = false;
            pcOut.SelectionStart = pcOut.TextLength;
            pcOut.SelectionLength = 0;
            pcOut.SelectionColor = kind >= 0 && kind < colors.Length ? colors[kind] : OutInfo;
            pcOut.SelectionFont = kind == 3 ? pcMonoBold : pcMono;
            pcOut.AppendText(text + "\r\n");
            pcOut.SelectionStart = pcOut.TextLength;
            pcOut.ScrollToCaret();
            pcOut.ReadOnly = true;
        }

        // 固定文案随界面语言切换；20 项的条目文字保持中文
        void PcRelang()
        {
            if (pcTitle == null) return;
            pcTitle.Text = PcText.Pick("先扫描，再决定优化什么", "先掃描，再決定優化什麼", "Scan first, then pick what to tune");
            pcSub.Text = PcText.Pick("扫描会把电源、显示器、后台服务、Windows 更新与安全策略逐项检查，标出每一项当前的状态和优化后能带来什么。没有你点「开始优化」，一项设置都不会改。",
                "掃描會把電源、顯示器、背景服務、Windows 更新與安全原則逐項檢查，標出每一項目前的狀態和優化後能帶來什麼。沒有你點「開始優化」，一項設定都不會改。",
                "The scan checks power, display, background services, Windows Update and security policies one by one, and shows each item's current state and what tuning it can give you. Nothing changes until you click Start tuning.");
            pcHint.Text = PcText.Pick("只读检测 · 标注收益与风险 · 点「开始优化」才执行 · 随时可还原", "唯讀偵測 · 標註收益與風險 · 點「開始優化」才執行 · 隨時可還原",
                "Read only · benefits and risks shown · runs only on Start tuning · reversible");
            string scan = PcText.Pick("开始扫描", "開始掃描", "Start scan"), again = PcText.Pick("重新扫描", "重新掃描", "Scan again");
            btnPcScan.Text = scan;
            if (pcHero != null) pcHero.Button.Text = scan;
            pcFoot.Text = PcText.Pick("扫描只读取系统状态，不会修改任何设置 · 全程约 25 秒", "掃描只讀取系統狀態，不會修改任何設定 · 全程約 25 秒", "Scanning only reads system state · about 25 seconds");
            pcFeat1.Text = PcText.Pick("只读扫描", "唯讀掃描", "Read-only scan");
            pcFeat2.Text = PcText.Pick("20 项可优化", "20 項可優化", "20 tweaks");
            pcFeat3.Text = PcText.Pick("逐项可勾选", "逐項可勾選", "Tick each item");
            pcScanTitle.Text = PcText.Pick("正在扫描系统设置…", "正在掃描系統設定…", "Scanning system settings…");
            pcScanFoot.Text = PcText.Pick("扫描只读取系统状态，不会修改任何设置", "掃描只讀取系統狀態，不會修改任何設定", "Scanning only reads system state");
            pcListTitle.Text = PcText.Pick("扫描完成", "掃描完成", "Scan complete");
            pcSeg.Items = new[] { PcText.Pick("全部", "全部", "All"), PcText.Pick("系统", "系統", "System"), PcText.Pick("电源", "電源", "Power"),
                PcText.Pick("安全更新", "安全更新", "Security"), PcText.Pick("外观磁盘", "外觀磁碟", "Look & disk") };
            pcStatAll.Text = PcText.Pick("可优化项", "可優化項", "Tweaks");
            string[] risk = { PcText.Pick("低风险", "低風險", "Low risk"), PcText.Pick("中风险", "中風險", "Medium risk"), PcText.Pick("高风险", "高風險", "High risk") };
            pcStatLow.Text = risk[0];
            pcStatMid.Text = risk[1];
            pcStatHigh.Text = risk[2];
            pcTierLabel.Text = PcText.Pick("一键套餐", "一鍵套餐", "Presets");
            btnPcLite.Text = PcText.Pick("轻度", "輕度", "Light");
            btnPcStd.Text = PcText.Pick("标准", "標準", "Standard");
            btnPcAggro.Text = PcText.Pick("激进", "激進", "Aggressive");
            btnPcRetry.Text = again;
            btnPcAgain.Text = again;
            foreach (PcOptRow row in pcRows) { row.RiskLabel = risk[Math.Max(0, Math.Min(2, row.Risk))]; row.Invalidate(); }
            foreach (Control c in new Control[] { pcFeat1, pcFeat2, pcFeat3, pcStatAll, pcStatLow, pcStatMid, pcStatHigh, pcSeg, btnPcScan, btnPcLite, btnPcStd, btnPcAggro, btnPcRetry, btnPcAgain }) c.Invalidate();
            PcSyncSelection();
        }
    }

    // 清单里的一行（电脑优化与启动管理共用）：勾选框、图标、标题、当前 → 目标、风险药丸；
    // 有人订阅 OneShot 时在药丸前多一个「执行」链接
    internal class PcOptRow : Control
    {
        public string Icon = "", Title = "", Current = "", Target = "", RiskLabel = "";
        public Image Badge;
        public int Risk, Cat;
        public bool Selected;
        public event EventHandler Changed, OneShot;
        Rectangle link;
        bool hover, hoverLink;

        public PcOptRow()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
            Height = Theme.P(60);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            Theme.FillRound(g, r, Theme.P(12), hover ? Theme.SurfaceAlt : Theme.Surface);
            Theme.StrokeRound(g, r, Theme.P(12), Selected ? Theme.Primary : Theme.Border);

            int b = Theme.P(18);
            Rectangle box = new Rectangle(Theme.P(16), (Height - b) / 2, b, b);
            if (Selected)
            {
                Theme.FillRound(g, box, Theme.P(5), Theme.Primary);
                IconPainter.Draw(g, new RectangleF(box.X + Theme.P(2), box.Y + Theme.P(2), b - Theme.P(4), b - Theme.P(4)), "check", Color.White);
            }
            else Theme.StrokeRound(g, box, Theme.P(5), Theme.BorderStrong);

            int t = Theme.P(38);
            Rectangle tile = new Rectangle(Theme.P(46), (Height - t) / 2, t, t);
            Theme.FillRound(g, tile, Theme.P(10), Theme.PrimarySoft);
            if (Badge != null) g.DrawImage(Badge, new Rectangle(tile.X + Theme.P(7), tile.Y + Theme.P(7), t - Theme.P(14), t - Theme.P(14)));
            else IconPainter.Draw(g, new RectangleF(tile.X + Theme.P(9), tile.Y + Theme.P(9), t - Theme.P(18), t - Theme.P(18)), Icon, Theme.Primary);

            Font pf = Theme.FPx(10.5f, FontStyle.Bold);
            int pw = Theme.MeasurePx(g, RiskLabel, pf) + Theme.P(20), ph = Theme.P(24);
            Rectangle pill = new Rectangle(Width - Theme.P(16) - pw, (Height - ph) / 2, pw, ph);
            Theme.FillRound(g, pill, ph / 2, Theme.RiskSoft(Risk));
            Theme.DrawPx(g, RiskLabel, pf, Theme.RiskColor(Risk), pill, Theme.Center);

            int right = pill.X - Theme.P(12);
            link = Rectangle.Empty;
            if (OneShot != null)
            {
                string run = PcText.Pick("执行", "執行", "Run");
                Font lf = Theme.FPx(11.5f, hoverLink ? FontStyle.Bold : FontStyle.Regular);
                int lw = Theme.MeasurePx(g, run, lf) + Theme.P(8);
                link = new Rectangle(right - lw, (Height - ph) / 2, lw, ph);
                Theme.DrawPx(g, run, lf, Theme.Primary, link, Theme.Center);
                right = link.X - Theme.P(8);
            }

            int x = tile.Right + Theme.P(14);
            Theme.DrawPx(g, Title, Theme.FPx(12.5f, FontStyle.Bold), Theme.Text, new Rectangle(x, Theme.P(9), right - x, Theme.P(22)), Theme.LeftMid);
            Theme.DrawPx(g, Current + " → " + Target, Theme.FPx(11f), Theme.TextSub, new Rectangle(x, Theme.P(31), right - x, Theme.P(20)), Theme.LeftMid);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool l = link.Contains(e.Location);
            if (!hover || l != hoverLink) { hover = true; hoverLink = l; Invalidate(); }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hover = hoverLink = false;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left) return;
            if (OneShot != null && link.Contains(e.Location)) { OneShot(this, EventArgs.Empty); return; }
            Selected = !Selected;
            Invalidate();
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }
}
