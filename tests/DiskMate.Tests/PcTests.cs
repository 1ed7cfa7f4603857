using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DiskMate.Tests
{
    // Page 5 (PC tweaks), entered behind the PRO gate through MainForm.TestShowPage(5).
    // The commands run for real against the stand-ins (stubs/windows), whose state goes to a fresh folder.
    public class PcTests : IDisposable
    {
        readonly MainForm form;
        readonly string state, oldState = Environment.GetEnvironmentVariable("DISKMATE_STUB_STATE");

        public PcTests()
        {
            state = TestEnv.Dir("pc-stub-state");
            Environment.SetEnvironmentVariable("DISKMATE_STUB_STATE", state);
            form = new MainForm();
            form.Show();
            form.TestShowPage(5);
        }

        public void Dispose()
        {
            Set("exiting", true);
            form.Close();
            form.Dispose();
            Environment.SetEnvironmentVariable("DISKMATE_STUB_STATE", oldState);
        }

        object Get(string name) { return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
        void Set(string name, object v) { typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, v); }
        object Call(string name, params object[] args) { return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args); }
        T Ctl<T>(string name) { return (T)Get(name); }
        PcOptRow[] Rows { get { return ((IList)Get("pcRows")).Cast<PcOptRow>().ToArray(); } }
        string Out { get { return Ctl<RichTextBox>("pcOut").Text; } }
        string Text(string label) { return Ctl<Control>(label).Text; }
        string Stub(string file) { string p = Path.Combine(state, file); return File.Exists(p) ? File.ReadAllText(p) : ""; }

        // Runs the ticked rows (or one row) and waits for the played-back result (state 4).
        void Run(params int[] rows)
        {
            foreach (PcOptRow r in Rows) r.Selected = false;
            foreach (int i in rows) Rows[i].Selected = true;
            Call("PcStartRun");
            Assert.True(TestEnv.Pump(() => (int)Get("pcState") == 4, 30000));
        }

        [Fact]
        public void ScanEndsOnTheListWithAllRowsTicked()
        {
            Assert.DoesNotContain(Rows, r => r.Selected);
            form.TestShowPage(16);   // scans, loops until the list shows, then ticks rows 0-3 again
            Assert.Equal(2, (int)Get("pcState"));
            Assert.False((bool)Get("pcBusy"));
            Assert.Equal(20, Rows.Length);
            Assert.All(Rows, r => Assert.True(r.Selected));
            Assert.Equal(1.0, Ctl<ThinProgress>("prgPc").Value);
            Assert.Equal("100%", Text("pcScanPct"));
            Assert.Equal("正在检查外观与磁盘设置（6/6）", Text("pcScanStep"));
            Assert.Equal(new[] { 20, 6, 5, 5, 4 }, Ctl<PcSeg>("pcSeg").Counts);
            Assert.Equal(new[] { "20", "11", "7", "2" }, new[] { "pcStatAll", "pcStatLow", "pcStatMid", "pcStatHigh" }.Select(n => Ctl<PcStat>(n).Value));
            Assert.StartsWith("已勾选 20 / 20 项", Text("pcListSub"));
        }

        [Fact]
        public void CategoryFilterShowsOnlyItsRowsStackedFromTheTop()
        {
            Call("PcSwitchView", 2);
            PcSeg seg = Ctl<PcSeg>("pcSeg");
            seg.Selected = 3;
            PcOptRow[] shown = Rows.Where(r => r.Visible).ToArray();
            Assert.Equal(5, shown.Length);
            Assert.All(shown, r => Assert.Equal(2, r.Cat));
            Assert.Equal(Enumerable.Range(0, 5).Select(i => i * 68), shown.Select(r => r.Top - shown[0].Top));
            seg.Selected = 0;
            Assert.Equal(20, Rows.Count(r => r.Visible));
        }

        [Fact]
        public void ScrolledListReflowsRowsFromTheContentTop()
        {
            Call("PcSwitchView", 2);
            ScrollPanel scroll = Ctl<ScrollPanel>("pcScroll");
            scroll.SetScroll(300);
            Assert.True(scroll.AutoScrollPosition.Y < 0);
            Call("PcApplyCategory");
            Assert.Equal(scroll.AutoScrollPosition.Y, Rows[0].Top);
        }

        [Fact]
        public void PackagesTickRowsUpToTheirRiskAndRunNothing()
        {
            int[] expect = { 11, 18, 20 };
            for (int level = 0; level < 3; level++)
            {
                Call("PcApplyPackage", level);
                Assert.Equal(expect[level], Rows.Count(r => r.Selected));
                Assert.All(Rows, r => Assert.Equal(r.Risk <= level, r.Selected));
            }
            Assert.Empty(Directory.GetFileSystemEntries(state));
        }

        [Fact]
        public void RunningTickedRowsShowsEachCommandAndResultAndLeavesTheRestAlone()
        {
            Run(3, 6, 19);
            string o = Out;
            Assert.Contains("[后台与开机]", o);
            Assert.Contains("> reg add \"HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\BackgroundAccessApplications\" /v GlobalUserDisabled /t REG_DWORD /d 1 /f", o);
            Assert.Contains("  ✔ GlobalUserDisabled = 1 · 应用不再后台运行", o);
            Assert.Contains("> powercfg /setactive SCHEME_MIN", o);
            Assert.Contains("  ✔ 已切换到「高性能」电源方案", o);
            Assert.Contains("  ✔ WSearch 启动类型：已禁用", o);
            Assert.Contains("  ✔ WSearch 已停止", o);
            Assert.Contains("共执行 4 条命令 · 成功 4 · 失败 0", o);
            Assert.True(o.IndexOf("[后台与开机]") < o.IndexOf("[电源方案]") && o.IndexOf("[电源方案]") < o.IndexOf("[磁盘]"));
            Assert.Equal("优化完成", Text("pcRunTitle"));
            Assert.Equal("成功 4 条 · 失败 0 条", Text("pcRunSub"));
            Assert.True(Ctl<Control>("btnPcAgain").Visible);
            Assert.False((bool)Get("pcBusy"));
            Assert.Equal("HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\BackgroundAccessApplications|GlobalUserDisabled|REG_DWORD|1\n", Stub("reg/values.txt"));
            Assert.Equal("active=8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c\n", Stub("powercfg/state.txt"));
            Assert.Equal(new[] { "WSearch.txt" }, Directory.GetFiles(Path.Combine(state, "sc")).Select(Path.GetFileName));
            Assert.Contains("state=STOPPED", Stub("sc/WSearch.txt"));
        }

        [Fact]
        public void RunOneRunsOnlyThatRowAndRefusesASecondWhileBusy()
        {
            Rows[0].Selected = true;
            Call("PcRunOne", Rows[9]);
            Call("PcRunOne", Rows[7]);
            Assert.True(TestEnv.Pump(() => (int)Get("pcState") == 4, 30000));
            Assert.Contains("> powercfg -h off", Out);
            Assert.Contains("共执行 1 条命令 · 成功 1 · 失败 0", Out);
            Assert.Equal("hibernate=off\n", Stub("powercfg/state.txt"));
            Assert.True(Rows[0].Selected);
            Assert.False(Directory.Exists(Path.Combine(state, "sc")));
        }

        [Fact]
        public void NothingTickedRunsNothing()
        {
            Call("PcSwitchView", 2);
            Call("PcSyncSelection");
            Assert.False(Ctl<Control>("btnPcRun").Enabled);
            Call("PcStartRun");
            Assert.Equal(2, (int)Get("pcState"));
            Assert.False((bool)Get("pcBusy"));
        }

        [Fact]
        public void AFailingCommandShowsItsStdoutAndCountsAsFailed()
        {
            Run(0);
            Run(0);   // DiagTrack is stopped now: sc stop fails with 1062 and reports it on stdout
            Assert.Contains("  ✔ DiagTrack 启动类型：已禁用", Out);
            Assert.Contains("  [SC] ControlService 失败 1062:", Out);
            Assert.Contains("  服务尚未启动。", Out);
            Assert.DoesNotContain("✔ DiagTrack 已停止", Out);
            Assert.Equal("优化完成（有失败项）", Text("pcRunTitle"));
            Assert.Equal("成功 1 条 · 失败 1 条", Text("pcRunSub"));
        }

        [Fact]
        public void AMissingProgramFailsEachCommandWithTheStartError()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", TestEnv.Dir("pc-empty-path"));
            try { Run(2); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            Assert.Contains("共执行 2 条命令 · 成功 0 · 失败 2", Out);
            Assert.DoesNotContain("✔", Out);
            Assert.False(Directory.Exists(Path.Combine(state, "reg")));
        }

        [Fact]
        public void RelangRewordsFixedTextsButKeepsItemTexts()
        {
            try
            {
                I18n.Lang = "en-US";   // I18n.Set would also retext the forms of earlier tests
                Call("PcRelang");
                Assert.Equal("System", Ctl<PcSeg>("pcSeg").Items[1]);
                Assert.Equal("Light", Text("btnPcLite"));
                Assert.Equal("Start scan", Ctl<ScanHero>("pcHero").Button.Text);
                Assert.Equal("Medium risk", Rows[0].RiskLabel);
                Assert.Equal("停用遥测服务 DiagTrack", Rows[0].Title);
            }
            finally { I18n.Lang = "zh-CN"; Call("PcRelang"); }
            Assert.Equal("系统", Ctl<PcSeg>("pcSeg").Items[1]);
            Assert.Equal("中风险", Rows[0].RiskLabel);
        }
    }
}
