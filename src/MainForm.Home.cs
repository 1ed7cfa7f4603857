using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DiskMate
{
    public partial class MainForm
    {
        // 首页每张曲线的采样点数（每秒一个，共 60 秒）
        internal const int HomeHistLen = 60;

        // ============== 清理体检 ==============
        bool busy;
        volatile bool scanCancel;
        int scanTotal;
        DateTime? lastScanAt;
        CleanItem current;
        Panel pageWelcome, pageScanning, pageResults, pageWorking;
        Label lblScanTitle, lblScanStep, lblScanCount;
        ThinProgress progressScan;
        FlatButton btnCancelScan;
        Label lblWorkStep, lblWorkCount;
        ThinProgress progressWork;
        MetricCard cardTotal, cardLow, cardMid, cardHigh;
        SearchBox search;
        Label lblSelected;
        FlatButton btnSelectLow, btnSelectNone, btnCleanNow;
        Panel listHost;
        ItemList lvItems;
        Label lblEmpty;
        CardPanel detailCard;
        Panel detailScrollHost, detailScroll;
        FlatScrollbar detailScrollBar;
        Label lblDetName, lblDetSize, lblDetImpact, lblDetAdvice, lblDetPath;
        Badge badgeDetRisk;
        FlatButton btnDetToggle, btnOpenFolder;

        // ============== 大文件 ==============
        FlatButton btnBigScan, btnBigReveal;
        PcSeg segThreshold;
        Label lblBigHint;
        ListView lvBig;
        ListHead lvBigHead;

        // ============== 首页监控 ==============
        Panel pageHome;
        HomeTile tileCpu, tileMem, tileGpu, tileNet;
        System.Windows.Forms.Timer homeTimer;
        PerformanceCounter cpuCounter;
        List<PerformanceCounter> gpuLoad, gpuMem;
        int gpuState;                       // 0 = 还在读取显卡计数器，1 = 可用，-1 = 没有
        float memUsedGb = -1, memTotalGb = -1, vramUsedGb = -1, vramTotalGb = -1;
        volatile bool homeSampling;

        private void BuildHomePage()
        {
            pageHome = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageHome);
            tileCpu = NewTile(Theme.Primary, 100, histCpu);
            tileMem = NewTile(Theme.Low, 100, histMem);
            tileGpu = NewTile(Theme.Mid, 100, histGpu);
            tileNet = NewTile(Theme.High, 0, histNet);
            pageHome.Resize += delegate
            {
                int gap = Theme.P(16);
                int w = Math.Max(0, (pageHome.ClientSize.Width - gap) / 2), h = Math.Max(0, (pageHome.ClientSize.Height - gap) / 2);
                HomeTile[] ts = { tileCpu, tileMem, tileGpu, tileNet };
                for (int i = 0; i < ts.Length; i++) ts[i].SetBounds((i % 2) * (w + gap), (i / 2) * (h + gap), w, h);
            };
            homeTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            homeTimer.Tick += delegate { SampleHome(); };
            Disposed += delegate { homeTimer.Stop(); };
            SetHomeText();
        }

        private HomeTile NewTile(Color accent, float max, List<float> history)
        {
            var t = new HomeTile { Accent = accent, Max = max, History = history };
            pageHome.Controls.Add(t);
            return t;
        }

        private void EnterHome()
        {
            if (homeTimer == null || homeTimer.Enabled) return;
            homeTimer.Start();
            SampleHome();
        }

        private void LeaveHome()
        {
            if (homeTimer != null) homeTimer.Stop();
        }

        private void SetHomeText()
        {
            if (tileCpu == null) return;
            tileCpu.Title = I18n.T("home.cpu"); tileMem.Title = I18n.T("home.mem");
            tileGpu.Title = I18n.T("home.gpu"); tileNet.Title = I18n.T("home.net");
            tileCpu.Value = Pct(Last(histCpu)); tileMem.Value = Pct(Last(histMem)); tileGpu.Value = Pct(Last(histGpu));
            float ms = Last(histNet);
            tileNet.Value = ms < 0 ? "—" : string.Format("{0} ms", ms);
            tileCpu.Sub = I18n.F("home.cpu.sub", Hardware.CpuLogicalCores);
            tileMem.Sub = I18n.F("home.mem.sub", Gb(memUsedGb), Gb(memTotalGb));
            tileGpu.Sub = gpuState == 0 ? I18n.T("home.gpu.wait") : gpuState < 0 ? I18n.T("home.gpu.na") : I18n.F("home.gpu.sub", Gb(vramUsedGb), Gb(vramTotalGb));
            string target = AppSettings.PingTarget;
            int lost = 0;
            foreach (float v in histNet) if (v < 0) lost++;
            tileNet.Sub = ms < 0 || string.IsNullOrEmpty(target) ? I18n.T("home.net.na")
                : I18n.F("home.net.sub", target, (int)Math.Round(100.0 * lost / Math.Max(1, histNet.Count)));
            tileCpu.Invalidate(); tileMem.Invalidate(); tileGpu.Invalidate(); tileNet.Invalidate();
        }

        static float Last(List<float> h) { return h.Count == 0 ? -1f : h[h.Count - 1]; }
        static string Pct(float v) { return v < 0 ? "—" : string.Format("{0:0}%", v); }
        static string Gb(float v) { return v < 0 ? "—" : v.ToString("0.0"); }

        // 每秒一次：在后台取样，取完投递回界面线程；上一次没取完就跳过这一拍
        private void SampleHome()
        {
            if (homeSampling) return;
            homeSampling = true;
            Task.Factory.StartNew(delegate
            {
                try
                {
                    float cpu = -1, mem = -1, memTotal = -1, memUsed = -1, memFree, gpu = -1, vram = -1, vramTotal, ping = -1;
                    try
                    {
                        if (cpuCounter == null) cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                        cpu = cpuCounter.NextValue();
                    }
                    catch { }
                    try { mem = Hardware.MemLoadPercent(); Hardware.Memory(out memTotal, out memUsed, out memFree); } catch { }
                    SampleGpu(out gpu, out vram);
                    vramTotal = Hardware.GpuVramGb();
                    string target = AppSettings.PingTarget;
                    try
                    {
                        if (!string.IsNullOrEmpty(target))
                            using (var p = new Ping())
                            {
                                PingReply r = p.Send(target, 1000);
                                if (r.Status == IPStatus.Success) ping = r.RoundtripTime;
                            }
                    }
                    catch { }
                    Ui(delegate
                    {
                        Push(histCpu, cpu); Push(histMem, mem); Push(histGpu, gpu); Push(histNet, ping);
                        memUsedGb = memUsed; memTotalGb = memTotal; vramUsedGb = vram; vramTotalGb = vramTotal;
                        SetHomeText();
                    });
                }
                finally { homeSampling = false; }
            });
        }

        static void Push(List<float> h, float v)
        {
            h.Add(v);
            while (h.Count > HomeHistLen) h.RemoveAt(0);
        }

        // 显卡：第一次用时列出 "GPU Engine" 的 3D 引擎实例与各显卡的专用显存计数器
        private void SampleGpu(out float load, out float vramGb)
        {
            load = -1; vramGb = -1;
            if (gpuState < 0) return;
            if (gpuLoad == null)
            {
                try
                {
                    var loads = new List<PerformanceCounter>();
                    foreach (string inst in new PerformanceCounterCategory("GPU Engine").GetInstanceNames())
                        if (inst.IndexOf("engtype_3D", StringComparison.OrdinalIgnoreCase) >= 0)
                            loads.Add(new PerformanceCounter("GPU Engine", "Utilization Percentage", inst));
                    var mems = new List<PerformanceCounter>();
                    foreach (string inst in new PerformanceCounterCategory("GPU Adapter Memory").GetInstanceNames())
                        mems.Add(new PerformanceCounter("GPU Adapter Memory", "Dedicated Usage", inst));
                    if (loads.Count == 0) { gpuState = -1; return; }
                    gpuMem = mems; gpuLoad = loads; gpuState = 1;
                }
                catch { gpuState = -1; return; }
            }
            else
            {
                // 之后开始用显卡的进程会新增引擎实例：每次补上新的，去掉已退出的
                try
                {
                    string[] names = new PerformanceCounterCategory("GPU Engine").GetInstanceNames();
                    foreach (PerformanceCounter c in gpuLoad.FindAll(x => Array.IndexOf(names, x.InstanceName) < 0)) { gpuLoad.Remove(c); c.Dispose(); }
                    foreach (string inst in names)
                        if (inst.IndexOf("engtype_3D", StringComparison.OrdinalIgnoreCase) >= 0 && !gpuLoad.Exists(x => x.InstanceName == inst))
                            gpuLoad.Add(new PerformanceCounter("GPU Engine", "Utilization Percentage", inst));
                }
                catch { }
            }
            float sum = 0;
            foreach (PerformanceCounter c in gpuLoad) { try { sum += c.NextValue(); } catch { } }
            load = Math.Min(100f, sum);
            if (gpuMem.Count == 0) return;
            double bytes = 0;
            foreach (PerformanceCounter c in gpuMem) { try { bytes += c.NextValue(); } catch { } }
            vramGb = (float)(bytes / (1024.0 * 1024.0 * 1024.0));
        }

        // ============== 清理体检页：欢迎 / 扫描中 / 结果 / 清理中 ==============
        private void BuildCleanPage()
        {
            pageWelcome = CleanPhasePanel(); pageScanning = CleanPhasePanel();
            pageResults = CleanPhasePanel(); pageWorking = CleanPhasePanel();

            var hero = new ScanHero("scan", I18n.T("welcome.title"), I18n.T("welcome.desc"), I18n.T("welcome.features"),
                I18n.T("welcome.start"), I18n.T("welcome.hint"),
                new string[] { "trash", "files", "cpu" },
                new string[] { I18n.T("step.temp-user"), I18n.T("step.pkg"), I18n.T("step.drivers") },
                new string[] { "check", "warning", "warning" },
                new string[] { I18n.T("risk.low"), I18n.T("risk.mid"), I18n.T("risk.high") },
                new Color[] { Theme.RiskColor(0), Theme.RiskColor(1), Theme.RiskColor(2) });
            Txt(hero.Button, "welcome.start");
            hero.Button.Click += delegate { BeginScan(); };
            pageWelcome.Controls.Add(hero);

            var scan = new ScanStage("scan", true, null);
            lblScanTitle = scan.Title; Txt(lblScanTitle, "scan.title");
            lblScanStep = scan.Step; lblScanCount = scan.Pct; progressScan = scan.Bar;
            btnCancelScan = scan.Cancel; Txt(btnCancelScan, "scan.cancel");
            btnCancelScan.Click += delegate { CancelScan(); };
            Txt(scan.Foot, "welcome.hint");
            pageScanning.Controls.Add(scan);

            BuildResults();

            var work = new ScanStage("trash", false, new PcRing { Caption = I18n.T("work.title") });
            Txt(work.Title, "work.title");
            lblWorkStep = work.Step; lblWorkCount = work.Pct; progressWork = work.Bar;
            Txt(work.Foot, "work.hint");
            pageWorking.Controls.Add(work);

            EventHandler lay = delegate
            {
                int pw = pageClean.ClientSize.Width, ph = pageClean.ClientSize.Height;
                int sw = Math.Min(Theme.P(920), Math.Max(Theme.P(620), pw - Theme.P(24)));
                int sh = Math.Min(Theme.P(610), Math.Max(Theme.P(430), ph - Theme.P(16)));
                Point at = new Point(Math.Max(0, (pw - sw) / 2), Math.Max(0, (ph - sh) / 2));
                hero.Bounds = scan.Bounds = work.Bounds = new Rectangle(at, new Size(sw, sh));
                hero.Relayout(); scan.Relayout(); work.Relayout();
            };
            pageClean.Resize += lay;
            lay(null, EventArgs.Empty);
        }

        private Panel CleanPhasePanel()
        {
            var p = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            pageClean.Controls.Add(p);
            return p;
        }

        // 结果页工具栏：右侧三个按钮，左侧搜索框和已选统计，窄窗口下互不重叠
        private void LayoutToolbar(Panel bar)
        {
            int w = bar.ClientSize.Width, h = bar.Height;
            btnCleanNow.Location = new Point(w - btnCleanNow.Width, (h - btnCleanNow.Height) / 2);
            btnSelectNone.Location = new Point(btnCleanNow.Left - Theme.P(10) - btnSelectNone.Width, (h - btnSelectNone.Height) / 2);
            btnSelectLow.Location = new Point(btnSelectNone.Left - Theme.P(10) - btnSelectLow.Width, (h - btnSelectLow.Height) / 2);
            search.SetBounds(0, Theme.P(10), Math.Max(Theme.P(140), Math.Min(Theme.P(300), btnSelectLow.Left - Theme.P(172))), search.Height);
            int x = search.Right + Theme.P(16);
            lblSelected.SetBounds(x, Theme.P(18), Math.Max(0, btnSelectLow.Left - Theme.P(16) - x), lblSelected.Height);
        }

        private MetricCard NewCard(string title, Color accent)
        {
            return new MetricCard { Title = title, Accent = accent, Cursor = Cursors.Hand };
        }
    }
}
