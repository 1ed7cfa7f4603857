using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DiskMate.Tests
{
    // Game boost page (page 4): reached behind the PRO gate only through MainForm.TestShowPage(4).
    public class GameTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly string[] HkcuKeys = { @"Control Panel\Desktop\WindowMetrics", @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", @"Software\Microsoft\GameBar", @"System\GameConfigStore" };
        static readonly string[] HklmKeys = { @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers", @"SOFTWARE\Policies\Microsoft\Windows\GameDVR", @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Multimedia\SystemProfile",
            @"SYSTEM\CurrentControlSet\Services\SysMain", @"SYSTEM\CurrentControlSet\Services\WSearch", @"SYSTEM\CurrentControlSet\Services\DiagTrack",
            @"SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces" };
        static readonly string Local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        static readonly int[] Todo = { 0, 1, 2, 5, 6, 7, 8 }, Optimal = { 3, 4, 9 };

        static object Get(object o, string name) { return o.GetType().GetField(name, Any).GetValue(o); }
        static void Set(object o, string name, object v) { o.GetType().GetField(name, Any).SetValue(o, v); }
        static object Call(object o, string name, params object[] a) { return o.GetType().GetMethod(name, Any).Invoke(o, a); }
        static List<GameFix> Fixes(MainForm f) { return (List<GameFix>)Get(f, "gameFixes"); }
        static bool Busy(MainForm f) { return (bool)Get(f, "gameBusy"); }

        // Fresh registry keys, stand-in state and shader folders, then the page open behind the gate hook.
        static MainForm Open()
        {
            CloseRunWindows();
            foreach (string k in HkcuKeys) Registry.CurrentUser.DeleteSubKeyTree(k, false);
            foreach (string k in HklmKeys) Registry.LocalMachine.DeleteSubKeyTree(k, false);
            string ps = Path.Combine(Environment.GetEnvironmentVariable("DISKMATE_STUB_STATE"), "powercfg");
            if (Directory.Exists(ps)) Directory.Delete(ps, true);
            foreach (string d in new[] { "D3DSCache", "NVIDIA", "AMD" }) if (Directory.Exists(Path.Combine(Local, d))) Directory.Delete(Path.Combine(Local, d), true);
            var f = new MainForm();
            I18n.Lang = "zh-CN";   // the texts below are checked in Chinese, whatever a saved setting says
            f.Show();
            f.TestShowPage(4);
            return f;
        }

        static void Scan(MainForm f)
        {
            Call(f, "StartGameScan");
            Assert.True(TestEnv.Pump(() => !Busy(f) && (bool)Get(f, "gameScanned")));
            Call(f, "ShowGameWork");
        }

        static void CloseRunWindows()
        {
            foreach (Form w in Application.OpenForms.OfType<GameRunWindow>().ToList()) w.Close();
        }

        [Fact]
        public void GateScanOnFreshFoldersSplitsTodoAndOptimal()
        {
            using (var f = Open())
            {
                Assert.True(((Panel)Get(f, "gameGateIntro")).Visible);
                Assert.False(((CardPanel)Get(f, "gameBar")).Visible);
                Call(f, "StartGameGateScan");
                Set(f, "gateDur", 100);
                Assert.True(TestEnv.Pump(() => ((Control)Get(f, "gameScroll")).Visible, 20000));
                List<GameFix> fx = Fixes(f);
                Assert.Equal(11, fx.Count);
                foreach (int i in Todo) Assert.True(fx[i].State == 0 && fx[i].Checked, fx[i].Title + " " + fx[i].Note);
                foreach (int i in Optimal) Assert.True(fx[i].State == 1 && !fx[i].Checked, fx[i].Title + " " + fx[i].Note);
                int todo = Todo.Length + (fx[10].State == 0 ? 1 : 0);
                Assert.Equal(string.Format("可优化 {0} 项，已最优 {1} 项", todo, 11 - todo), ((Label)Get(f, "lblGateScanStep")).Text);
                // cards laid out afresh: every to-do card above every optimal one
                var cards = (List<GameCard>)Get(f, "gameCards");
                Func<GameCard, int> at = c => c.Top * 10000 + c.Left;
                Assert.True(cards.Where(c => c.Fix.State == 0).Max(at) < cards.Where(c => c.Fix.State == 1).Min(at));
            }
        }

        [Fact]
        public void ApplyingTheTodoFixesEndsThemAppliedAndRescanShowsOptimal()
        {
            using (var f = Open())
            {
                Scan(f);
                List<GameFix> fx = Fixes(f);
                fx[10].Checked = false;   // memory load depends on the host
                Call(f, "RunGameFixes");
                Assert.True(TestEnv.Pump(() => !Busy(f), 60000));
                foreach (int i in Todo) Assert.True(fx[i].State == 4, fx[i].Title + " " + fx[i].State + " " + fx[i].Note);
                Assert.Equal("完成：成功 7 项，失败 0 项", ((Label)Get(f, "lblGameState")).Text);
                Assert.Single(Application.OpenForms.OfType<GameRunWindow>());
                CloseRunWindows();
                Scan(f);
                foreach (int i in Todo.Concat(Optimal)) Assert.Equal(1, fx[i].State);
            }
        }

        [Fact]
        public void FailingFixLandsInFailedAndRetryRerunsOnlyIt()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            using (var f = Open())
            {
                Scan(f);
                List<GameFix> fx = Fixes(f);
                try
                {
                    Environment.SetEnvironmentVariable("PATH", string.Join(":", path.Split(':').Where(p => !File.Exists(Path.Combine(p, "powercfg.exe")))));
                    Call(f, "RunGameBatch", new List<GameFix> { fx[0], fx[2] }, true);
                    Assert.True(TestEnv.Pump(() => !Busy(f), 30000));
                }
                finally { Environment.SetEnvironmentVariable("PATH", path); }
                Assert.Equal(3, fx[0].State);
                Assert.Equal(4, fx[2].State);
                Call(f, "SetGameFilter", 1);
                Assert.True(((List<GameCard>)Get(f, "gameCards"))[0].Visible);
                GameRunWindow win = Application.OpenForms.OfType<GameRunWindow>().Single();
                var rows = (List<GameRunItem>)Get(win, "items");
                Assert.Equal(new[] { 3, 2 }, rows.Select(r => r.State));
                Assert.NotEqual("", rows[0].Msg);
                Call(win, "CopyResult");
                Assert.StartsWith("[!!] 高性能电源方案  " + rows[0].Msg, Clipboard.GetText());
                Rectangle retry = (Rectangle)Get(win, "retryRect");
                Call(win, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, retry.X + 4, retry.Y + 4, 0));
                Assert.True(win.IsDisposed);
                GameRunWindow again = Application.OpenForms.OfType<GameRunWindow>().Single();
                Assert.Same(fx[0], ((List<GameRunItem>)Get(again, "items")).Single().Fix);
                Assert.True(TestEnv.Pump(() => !Busy(f), 30000));
                Assert.Equal(4, fx[0].State);
                CloseRunWindows();
            }
        }

        [Fact]
        public void FilterChipsShowMatchingCardsAndTheEmptyNote()
        {
            using (var f = Open())
            {
                Scan(f);
                List<GameFix> fx = Fixes(f);
                var cards = (List<GameCard>)Get(f, "gameCards");
                var chips = (FlatButton[])Get(f, "gameChips");
                Call(f, "SetGameFilter", 2);
                Assert.Equal(fx.Where(x => x.State == 1), cards.Where(c => c.Visible).Select(c => c.Fix));
                Assert.Equal("已最优 " + fx.Count(x => x.State == 1), chips[2].Text);
                Call(f, "SetGameFilter", 1);
                Assert.Equal(fx.Where(x => x.State == 0), cards.Where(c => c.Visible).Select(c => c.Fix));
                Assert.False(((Label)Get(f, "lblGameEmpty")).Visible);
                foreach (GameFix x in fx) x.State = 1;
                Call(f, "ApplyGameFilter");
                Assert.True(((Label)Get(f, "lblGameEmpty")).Visible);
            }
        }

        [Fact]
        public void TickingCardsOnlyTicksTodoFixes()
        {
            using (var f = Open())
            {
                Scan(f);
                var cards = (List<GameCard>)Get(f, "gameCards");
                var run = (FlatButton)Get(f, "btnGameRun");
                Call(f, "ToggleAllGame");
                Assert.False(run.Enabled);
                Call(cards[3], "OnClick", EventArgs.Empty);   // optimal: no tick
                Assert.False(cards[3].Fix.Checked);
                Call(cards[0], "OnClick", EventArgs.Empty);
                Assert.True(cards[0].Fix.Checked && run.Enabled);
                Assert.Equal("已选 1 项", ((Label)Get(f, "lblGameState")).Text);
            }
        }

        [Fact]
        public void LanguageSwitchRetextsThePage()
        {
            string lang = I18n.Lang;
            using (var f = Open())
            {
                try
                {
                    I18n.Lang = "en-US";
                    Call(f, "Retext");
                    Assert.Equal("Apply tweaks", ((FlatButton)Get(f, "btnGameRun")).Text);
                    Assert.Equal("Not scanned yet", ((Label)Get(f, "lblGameState")).Text);
                    Assert.Equal("High-performance power plan", Fixes(f)[0].Title);
                    Assert.Equal("All 0", ((FlatButton[])Get(f, "gameChips"))[0].Text);
                }
                finally { I18n.Lang = lang; }
            }
        }

        [Fact]
        public void RanksAndFilterMembershipFollowTheStateTable()
        {
            // state: -1, 0, 1, 2, 3, 4, 5
            int[] rank = { 2, 0, 3, 2, 1, 3, 2 };
            int[] tab = { 0, 1, 2, 0, 1, 2, 1 };
            using (var f = new MainForm())
                for (int s = -1; s <= 5; s++)
                {
                    var fix = new GameFix { State = s };
                    Assert.Equal(rank[s + 1], (int)Call(f, "GameRank", fix));
                    for (int k = 1; k <= 2; k++) Assert.Equal(tab[s + 1] == k, (bool)Call(f, "MatchFilter", fix, k));
                }
        }

        [Fact]
        public void NetworkFixTunesOnlyAddressedAdapters()
        {
            using (var f = Open())
            {
                string nics = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\";
                using (var k = Registry.LocalMachine.CreateSubKey(nics + "{a}")) k.SetValue("DhcpIPAddress", "0.0.0.0");
                using (var k = Registry.LocalMachine.CreateSubKey(nics + "{b}")) k.SetValue("IPAddress", new[] { "10.1.2.3" }, RegistryValueKind.MultiString);
                GameFix net = Fixes(f)[7];
                Assert.False(net.IsDone());
                Assert.Contains("1 个网卡待调整", net.Note);
                Assert.Equal("已关闭限流，调整 1 个网卡", net.Apply(net));
                Assert.True(net.IsDone());
                Assert.Null(Registry.LocalMachine.OpenSubKey(nics + "{a}").GetValue("TCPNoDelay"));
            }
        }

        [Fact]
        public void ServiceFixOnlyTouchesAutoStartServices()
        {
            using (var f = Open())
            {
                string svc = @"SYSTEM\CurrentControlSet\Services\";
                using (var k = Registry.LocalMachine.CreateSubKey(svc + "WSearch")) k.SetValue("Start", 2);
                using (var k = Registry.LocalMachine.CreateSubKey(svc + "SysMain")) k.SetValue("Start", 4);
                GameFix fix = Fixes(f)[3];
                Assert.False(fix.IsDone());
                Assert.Contains("已改为手动：WSearch", fix.Apply(fix));
                Assert.Equal(3, Registry.LocalMachine.OpenSubKey(svc + "WSearch").GetValue("Start"));
                Assert.Equal(4, Registry.LocalMachine.OpenSubKey(svc + "SysMain").GetValue("Start"));
                Assert.True(fix.IsDone());
            }
        }

        [Fact]
        public void ShaderFixTriggersAtHalfAGigabyteAndClears()
        {
            using (var f = Open())
            {
                string dir = Path.Combine(Local, "NVIDIA", "DXCache");
                Directory.CreateDirectory(dir);
                using (var s = File.Create(Path.Combine(dir, "big.bin"))) s.SetLength(512L * 1024 * 1024);
                GameFix fix = Fixes(f)[9];
                Assert.False(fix.IsDone());
                Assert.Equal("已释放 512.0 MB", fix.Apply(fix));
                Assert.True(fix.IsDone());
                Assert.True(Directory.Exists(dir));
            }
        }

        [Fact]
        public void RunWindowDoesNotScrollWhenAllRowsFit()
        {
            var fixes = new List<GameFix>();
            for (int i = 0; i < 5; i++) fixes.Add(new GameFix { Titles = new[] { "a", "a", "a" } });
            using (var w = new GameRunWindow(fixes, null))
            {
                Call(w, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 200, -120));
                Assert.Equal(0, (int)Get(w, "scrollY"));
            }
        }
    }
}
