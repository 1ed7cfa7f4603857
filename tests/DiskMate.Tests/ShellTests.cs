using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using WinTimer = System.Windows.Forms.Timer;

namespace DiskMate.Tests
{
    // Window start, sidebar, language, close (issue 3); home, analyze & clean, big files, log page (issue 4).
    // The clean job deletes for real: only in the run's throw-away home and working folder, seeded here.
    public class ShellTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        static readonly string Home = Environment.GetEnvironmentVariable("HOME"), Data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly string state = TestEnv.Dir("shell-stub-state"), oldState = Environment.GetEnvironmentVariable("DISKMATE_STUB_STATE");
        readonly string oldApi = AppSettings.ApiBase, oldPing = AppSettings.PingTarget;
        MainForm form;
        HttpListener server;

        public ShellTests() { Environment.SetEnvironmentVariable("DISKMATE_STUB_STATE", state); AuthStore.Logout(); }

        public void Dispose()
        {
            if (form != null && !form.IsDisposed)
            {
                TestEnv.Pump(() => !(bool)Get("busy"), 60000);
                Ctl<Banner>("banner").DismissNow();   // no auto-hide tick while the window goes
                Set("exiting", true); form.Close(); form.Dispose();
            }
            if (server != null) server.Close();
            AuthStore.Logout();
            Setting("ApiBase", oldApi); Setting("PingTarget", oldPing);
            Environment.SetEnvironmentVariable("DISKMATE_STUB_STATE", oldState);
        }

        static void Setting(string name, string v) { typeof(AppSettings).GetProperty(name).SetValue(null, v); }
        object Get(string n) { return typeof(MainForm).GetField(n, Any).GetValue(form); }
        T Ctl<T>(string n) { return (T)Get(n); }
        void Set(string n, object v) { typeof(MainForm).GetField(n, Any).SetValue(form, v); }
        object Call(string n, params object[] a) { return typeof(MainForm).GetMethods(Any).First(m => m.Name == n && m.GetParameters().Length == a.Length).Invoke(form, a); }
        static void Click(Control c) { typeof(Control).GetMethod("OnClick", Any).Invoke(c, new object[] { EventArgs.Empty }); }
        static IEnumerable<Control> Tree(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Tree(x))); }
        string LogText { get { return form.LogBox.Text; } }
        List<CleanItem> All { get { return (List<CleanItem>)Get("all"); } }
        string Explorer { get { string p = Path.Combine(state, "explorer.log"); return File.Exists(p) ? File.ReadAllText(p) : ""; } }
        void Start() { form = new MainForm(); form.Show(); Application.DoEvents(); }
        static void RunMain() { typeof(MainForm).Assembly.GetType("DiskMate.Program").GetMethod("Main", Any).Invoke(null, null); }

        // Answers the next modal dialog of type T (after look) once it shows; inside Application.Run Mono lists
        // an owned dialog only in its owner's OwnedForms.
        void Answer<T>(DialogResult r, Action<T> look = null) where T : Form
        {
            var t = new WinTimer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                if (form == null) form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                T d = Application.OpenForms.OfType<T>().Concat(form == null ? new T[0] : form.OwnedForms.OfType<T>()).FirstOrDefault(f => f.Visible);
                if (d == null) return;
                t.Stop();
                if (look != null) look(d);
                d.DialogResult = r;
            };
            t.Start();
        }

        // A back end on 127.0.0.1 answering "path|json" pairs.
        void Serve(params string[] routes)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            server = new HttpListener();
            server.Prefixes.Add(url + "/");
            server.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = server.GetContext();
                        string hit = routes.FirstOrDefault(x => x.StartsWith(c.Request.Url.AbsolutePath + "|"));
                        byte[] b = Encoding.UTF8.GetBytes(hit == null ? "{\"ok\":false}" : hit.Substring(hit.IndexOf('|') + 1));
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            Setting("ApiBase", url);
        }

        [Fact]
        public void MainStartsTheWindowThenOffersTheNewerVersion()
        {
            Serve("/api/client/maintenance|{\"ok\":true,\"on\":false}",
                "/api/client/version|{\"ok\":true,\"version\":{\"version\":\"9.9.9\",\"url\":\"http://127.0.0.1/x.zip\"}}");
            var seen = new List<object>();
            Answer<UpdateDialog>(DialogResult.Cancel, d =>
            {
                seen.AddRange(new object[] { form.ClientSize, Ctl<Panel>("sidebar").Width, Ctl<Panel>("topbar").Height, Ctl<Panel>("pageHome").Visible,
                    Get("phase"), ((UpdateInfo)Get("CloudUpdate")).Version, form.HasTrayIcon });
                var quit = new WinTimer { Interval = 200 };   // close once the dialog's own loop has ended
                quit.Tick += (a, b) => { if (form.OwnedForms.Any(f => f.Visible)) return; quit.Stop(); Set("exiting", true); form.Close(); };
                quit.Start();
            });
            RunMain();
            Assert.Equal(new object[] { Theme.WindowSize(1288, 853), Theme.P(216), Theme.P(120), true, -1, "9.9.9", true }, seen);
            foreach (string line in new[] { "◆ 程序启动  ", "◆ 管理员权限：", "◆ 版本 1.0.2 · 窗口 " }) Assert.Contains(line, LogText);
            Assert.Contains(Ctl<Badge>("chipAdmin").Text, new[] { I18n.T("admin.chipYes"), I18n.T("admin.chipNo") });
        }

        [Fact]
        public void MaintenanceShowsOnlyItsDialog()
        {
            Serve("/api/client/maintenance|{\"ok\":true,\"on\":true,\"title\":\"维护\",\"body\":\"稍后\"}");
            bool? window = null;
            Answer<MaintenanceDialog>(DialogResult.OK, d => window = Application.OpenForms.OfType<MainForm>().Any());
            RunMain();
            Assert.False(window);
        }

        [Fact]
        public void SidebarOpensOnePageAndSignedOutGatedRowsAskToSignIn()
        {
            Start();
            Click(Ctl<NavItem>("navBig"));
            Assert.True(Ctl<Panel>("pageBig").Visible && Ctl<NavItem>("navBig").Active);
            Assert.False(Ctl<Panel>("pageHome").Visible || Ctl<NavItem>("navHome").Active);
            Assert.Equal(I18n.T("nav.big"), Ctl<Label>("lblPageTitle").Text);
            Assert.Contains("➜ 打开页面 · " + I18n.T("nav.big"), LogText);
            Answer<AuthDialog>(DialogResult.Cancel);
            Click(Ctl<NavItem>("navCache"));
            Assert.True(Ctl<Panel>("pageBig").Visible);
            Assert.Contains("未登录 · 已取消打开 " + I18n.T("nav.cache"), LogText);
        }

        [Fact]
        public void TooLowTierShowsTheLockDialogAndItsGoButtonOpensThePersonalPage()
        {
            Serve("/api/client/login|{\"ok\":true,\"user\":{\"nick\":\"tester\",\"tier\":\"normal\"}}");
            Assert.Null(AuthStore.Login("tester@qq.com", "secret1"));
            Start();
            Answer<LockDialog>(DialogResult.Cancel);
            Click(Ctl<NavItem>("navGame"));
            Assert.True(Ctl<Panel>("pageHome").Visible);
            Assert.Contains("稍后再开通 " + Tier.Label(TierKind.Pro), LogText);
            Answer<LockDialog>(DialogResult.OK);
            Click(Ctl<NavItem>("navPc"));
            Assert.False(Ctl<Panel>("pagePc").Visible);
            Assert.True(Ctl<Panel>("pageMe").Visible);
        }

        [Fact]
        public void LanguageSwitchRetextsTheWindowAndIsSaved()
        {
            TestEnv.ForgetDisposedForms();
            Start();
            try
            {
                form.TestLanguage("en-US");
                Assert.Equal(new[] { "Large Files", I18n.T("nav.home"), I18n.T("home.cpu"), I18n.T("stat.low") },
                    new[] { Ctl<NavItem>("navBig").Text, Ctl<Label>("lblPageTitle").Text, Ctl<HomeTile>("tileCpu").Title, Ctl<MetricCard>("cardLow").Title });
                Assert.Contains("lang=en-US", File.ReadAllText(AppSettings.ActivePath));
            }
            finally { form.TestLanguage("zh-CN"); }
        }

        [Fact]
        public void ClosingAsksThenStaysOrGoesToTheTray()
        {
            Start();
            Answer<ExitDialog>(DialogResult.Cancel);
            form.Close();
            Assert.True(form.Visible);
            Assert.Contains("关闭窗口 · 已取消", LogText);
            Answer<ExitDialog>(DialogResult.Yes);
            form.Close();
            Assert.False(form.IsDisposed || form.Visible);
            Assert.Contains("已缩小到托盘", LogText);
        }

        [Fact]
        public void HomeSamplesFillTheFourTilesOnlyOnTheHomePage()
        {
            Setting("PingTarget", "127.0.0.1");
            Start();
            var net = (List<float>)Get("histNet");
            Assert.True(TestEnv.Pump(() => net.Count >= 2 && ((List<float>)Get("histMem")).Count >= 2));
            Assert.Matches(@"^\d+%$", Ctl<HomeTile>("tileCpu").Value);
            Assert.Matches(@"^\d+%$", Ctl<HomeTile>("tileMem").Value);
            Assert.Equal(new[] { "—", I18n.T("home.gpu.na") }, new[] { Ctl<HomeTile>("tileGpu").Value, Ctl<HomeTile>("tileGpu").Sub });
            Assert.Matches(@"^\d+ ms$", Ctl<HomeTile>("tileNet").Value);
            Assert.Equal(I18n.F("home.net.sub", "127.0.0.1", 0), Ctl<HomeTile>("tileNet").Sub);
            Call("ShowPage", 2);
            Assert.False(Ctl<WinTimer>("homeTimer").Enabled);
            Setting("PingTarget", "");
            Call("SetHomeText");
            Assert.Equal(I18n.T("home.net.na"), Ctl<HomeTile>("tileNet").Sub);
            for (int i = 0; i < 70; i++) Call("Push", net, -1f);
            Assert.Equal(MainForm.HomeHistLen, net.Count);
        }

        static long Fill(string dir, int kb)
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllBytes(Path.Combine(dir, "a.bin"), new byte[kb * 1024]);
            File.WriteAllBytes(Path.Combine(dir, "sub", "b.bin"), new byte[1024]);
            return kb * 1024 + 1024;
        }

        void Driver(string inf, string version, bool inUse = false)
        {
            Directory.CreateDirectory(Path.Combine(state, "pnputil"));
            File.WriteAllText(Path.Combine(state, "pnputil", inf), "Original Name: net1.inf\nDriver Version: " + version + (inUse ? "\nIn Use: yes" : ""));
        }

        static readonly string Chrome = Path.Combine(Data ?? "", "Google", "Chrome", "User Data", "Default", "Cache");

        // Seeds the profile (Windows folders are relative to the working folder here), scans through the page.
        Dictionary<string, long> Scan()
        {
            var seeded = new Dictionary<string, long> {
                { "temp-user", Fill(Path.Combine(Data, "Temp"), 64) }, { "temp-win", Fill("Temp", 32) }, { "prefetch", Fill("Prefetch", 8) },
                { "npm", Fill(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "npm-cache"), 16) },
                { "nuget", Fill(Path.Combine(Home, ".nuget", "packages"), 48) }, { "chrome", Fill(Chrome, 24) },
                { "updaters", Fill(Path.Combine(Data, "myapp-updater"), 4) } };
            Fill(Path.Combine(Data, "NoteUpdateTool"), 8);   // an app whose name holds "update": not a leftover
            Driver("oem1.inf", "01/02/2020 1.0.0.0"); Driver("oem2.inf", "01/02/2021 1.5.0.0", true); Driver("oem3.inf", "03/04/2022 2.0.0.0");
            Start();
            form.TestBeginScan();
            Assert.True(TestEnv.Pump(() => (int)Get("phase") == 1 && !(bool)Get("busy"), 60000));
            return seeded;
        }

        [Fact]
        public void ScanListsTheSeededItemsWithTheirRisksTicksLowRiskAndFilters()
        {
            foreach (var kv in Scan()) Assert.Equal(kv.Value, All.Single(i => i.Key == kv.Key).Size);
            Func<string, CleanItem> item = k => All.Single(i => i.Key == k);
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1 }, new[] { "temp-user", "temp-win", "npm", "nuget", "prefetch", "chrome", "drivers" }.Select(k => item(k).Risk));
            Assert.Equal(2, item("drivers").Count);
            Assert.All(All, i => Assert.Equal(i.Risk == 0, i.Checked));
            Assert.Equal(I18n.F("scan.done", All.Count, Theme.Fmt(All.Sum(i => i.Size))), Ctl<Banner>("banner").Message);
            Assert.Equal(I18n.F("stat.items", All.Count), Ctl<MetricCard>("cardTotal").Sub);
            Func<string[]> rows = () => Ctl<ItemList>("lvItems").Items.Cast<ListViewItem>().Select(r => ((CleanItem)r.Tag).Key).OrderBy(k => k).ToArray();
            Call("SetFilter", 1);
            Assert.Equal(new[] { "chrome", "drivers" }, rows());
            Call("SetFilter", -1);
            ((TextBox)typeof(SearchBox).GetField("input", Any).GetValue(Get("search"))).Text = "npm";
            Assert.Equal(new[] { "npm" }, rows());
        }

        [Fact]
        public void CleanDeletesExactlyTheTickedItemsAndReportsTheFreedSize()
        {
            Scan();
            All.Single(i => i.Key == "drivers").Checked = true;   // oem1 goes, oem2 is in use, oem3 is the newest
            List<CleanItem> ticked = All.Where(i => i.Checked).ToList(), kept = All.Where(i => !i.Checked).ToList();
            Answer<ConfirmDialog>(DialogResult.OK);
            Call("StartClean");
            Assert.True(TestEnv.Pump(() => (int)Get("phase") == 1 && !(bool)Get("busy"), 60000));
            foreach (CleanItem it in ticked) foreach (string t in it.Targets) Assert.Empty(Directory.GetFileSystemEntries(t));
            Assert.Equal(2, Directory.GetFiles(Chrome, "*", SearchOption.AllDirectories).Length);
            Assert.Equal(new[] { "oem2.inf", "oem3.inf" }, Directory.GetFiles(Path.Combine(state, "pnputil")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Contains("旧驱动包：删除 1 个，系统拒绝 1 个", LogText);
            Assert.Equal(kept, All);
            string freed = Theme.Fmt(ticked.Sum(i => i.Size));
            Assert.Contains("✔ 清理完成 · 释放 " + freed + "，", LogText);
            Assert.StartsWith(I18n.F("toast.cleanDone", freed, "|").Split('|')[0], Ctl<Banner>("banner").Message);
        }

        [Fact]
        public void CaptureReadsTheOutputOfAToolThatFloodsStandardError()
        {
            var run = System.Threading.Tasks.Task.Run(() => Engine.Capture("sh", "-c \"head -c 300000 /dev/zero >&2; echo done\"", null));
            Assert.True(run.Wait(20000));
            Assert.Equal("done", run.Result.Trim());
        }

        [Fact]
        public void CancelledScanChangesNothingAndTheNextScanCanBeCancelledAgain()
        {
            Fill(Path.Combine(Data, "Temp"), 1);
            for (int i = 0; i < 4000; i++) File.Create(Path.Combine(Data, "Temp", "sub", "f" + i)).Dispose();   // a slow first step
            Start();
            form.TestBeginScan();
            Call("CancelScan");
            Assert.True(TestEnv.Pump(() => !(bool)Get("busy"), 60000));
            Assert.Equal(-1, (int)Get("phase"));
            Assert.Equal(I18n.T("scan.cancelled"), Ctl<Banner>("banner").Message);
            Assert.Contains("! 扫描已取消 · 未产生修改", LogText);
            form.TestBeginScan();
            Assert.True(Ctl<FlatButton>("btnCancelScan").Enabled);
        }

        [Fact]
        public void BigFilesListsOnlyFilesOverTheThresholdLargestFirstAndRevealsOne()
        {
            string dir = Path.Combine(Home, "Videos");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            Func<string, string> at = n => Path.Combine(dir, n + ".mkv");
            foreach (var f in new[] { Tuple.Create("big", 300), Tuple.Create("mid", 250), Tuple.Create("small", 150) })
                using (var s = File.Create(at(f.Item1))) s.SetLength((long)f.Item2 << 20);
            Start();
            Call("ShowPage", 2);
            Call("StartBigScan");
            Assert.True(TestEnv.Pump(() => !(bool)Get("busy"), 120000));
            ListView lv = Ctl<ListView>("lvBig");
            List<string> rows = lv.Items.Cast<ListViewItem>().Select(r => r.SubItems[1].Text).ToList();
            int big = rows.IndexOf(at("big"));
            Assert.True(big >= 0 && big < rows.IndexOf(at("mid")) && !rows.Contains(at("small")));
            Assert.Equal("300.0 MB", lv.Items[big].SubItems[0].Text);
            Assert.Contains("◦ 大文件扫描 · 命中 " + rows.Count + " 个", LogText);
            lv.Items[big].Selected = true;
            Call("RevealBigFile");
            Assert.True(TestEnv.Pump(() => Explorer.Contains("/select," + at("big"))));
        }

        [Fact]
        public void LogLinesReachThePageInTheirColourAndTheDailyFile()
        {
            Start();
            Call("Log", "壳测试一行", LogKind.Err);
            Click(Ctl<NavItem>("navLog"));
            RichTextBox box = form.LogBox;
            Assert.Contains("图例", box.Text);
            Assert.Contains("✖ 壳测试一行", box.Text);
            box.Select(box.Text.IndexOf("壳测试一行"), 5);
            Assert.Equal(Color.FromArgb(255, 120, 120).ToArgb(), box.SelectionColor.ToArgb());
            string dir = Path.Combine(Data, "DiskMate", "logs"), file = (string)Get("logFile");
            Assert.Equal(Path.Combine(dir, "diskmate-" + DateTime.Now.ToString("yyyyMMdd") + ".log"), file);
            Assert.Contains("] [ERR] 壳测试一行", File.ReadAllText(file));
            Func<string, FlatButton> button = tag => Tree(Ctl<Panel>("pageLog")).OfType<FlatButton>().First(b => (string)b.Tag == tag);
            button("log.open").PerformClick();
            Assert.True(TestEnv.Pump(() => Explorer.Contains(dir)));
            button("log.clear").PerformClick();
            Assert.DoesNotContain("壳测试一行", box.Text);
        }

        [Fact]
        public void ResultToolbarKeepsItsDesignPlacesAndNeverOverlapsWhenNarrow()
        {
            Start();
            Call("ShowPage", 1); Call("ShowPhase", 1);
            Control search = Ctl<Control>("search"), sel = Ctl<Control>("lblSelected"), low = Ctl<Control>("btnSelectLow"), go = Ctl<Control>("btnCleanNow");
            search.Parent.Width = Theme.P(1100);
            Assert.Equal(new[] { Theme.P(300), Theme.P(316), search.Parent.Width }, new[] { search.Width, sel.Left, go.Right });
            search.Parent.Width = Theme.P(560);
            Assert.True(search.Right < sel.Left && sel.Right <= low.Left && low.Right < go.Left);
        }
    }
}
