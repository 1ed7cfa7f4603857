using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DiskMate.Tests
{
    // Page 3 (cache cleanup, VIP) entered through MainForm.TestShowPage(3); the scripts run through the cmd.exe
    // stand-in with %TEMP%, %LOCALAPPDATA%, %SystemRoot%, %ProgramData% on throw-away folders; DNS through netsh/ipconfig stand-ins.
    public class CacheNetTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly string[] Vars = { "TEMP", "LOCALAPPDATA", "SystemRoot", "ProgramData" };
        readonly string state, oldState = Environment.GetEnvironmentVariable("DISKMATE_STUB_STATE"), oldPath = Environment.GetEnvironmentVariable("PATH");
        readonly List<string> log = new List<string>();
        MainForm form;

        public CacheNetTests()
        {
            state = TestEnv.Dir("cache-stub-state");
            Environment.SetEnvironmentVariable("DISKMATE_STUB_STATE", state);
            NetTools.Log = s => { lock (log) log.Add(s); };
        }

        public void Dispose()
        {
            if (form != null) { Set(form, "exiting", true); form.Close(); form.Dispose(); }
            NetTools.Log = null;
            Environment.SetEnvironmentVariable("DISKMATE_STUB_STATE", oldState);
            Environment.SetEnvironmentVariable("PATH", oldPath);
        }

        static object Get(object o, string name) { return o.GetType().GetField(name, Any).GetValue(o); }
        static void Set(object o, string name, object v) { o.GetType().GetField(name, Any).SetValue(o, v); }
        static object Call(object o, string name, params object[] a) { return o.GetType().GetMethod(name, Any).Invoke(o, a); }
        static string Const(string name) { return (string)typeof(MainForm).GetField(name, Any).GetValue(null); }
        string[] Log() { lock (log) return log.ToArray(); }

        MainForm Page()
        {
            form = new MainForm();
            form.Show();
            form.TestShowPage(3);
            NetTools.Log = s => { lock (log) log.Add(s); };
            return form;
        }

        // The four script folders under a fresh throw-away root, each filled with the given files/folders.
        static string Sandbox(params string[] entries)
        {
            string root = TestEnv.Dir("cache-sandbox");
            foreach (string v in Vars) { Directory.CreateDirectory(Path.Combine(root, v)); Environment.SetEnvironmentVariable(v, Path.Combine(root, v)); }
            foreach (string e in entries)
            {
                string p = Path.Combine(root, e);
                if (e.EndsWith("/")) Directory.CreateDirectory(p);
                else { Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllText(p, "x"); }
            }
            return root;
        }

        static string Bin(params string[] nameAndBody)
        {
            string bin = TestEnv.Dir("cache-bin");
            for (int i = 0; i < nameAndBody.Length; i += 2)
            {
                string p = Path.Combine(bin, nameAndBody[i]);
                File.WriteAllText(p, "#!/bin/sh\n" + nameAndBody[i + 1] + "\n", Encoding.GetEncoding(936));
                Process.Start("chmod", "+x " + p).WaitForExit();
            }
            return bin;
        }

        // Runs a script on the page and waits for its end; returns the text of a done box (closed at once) or null.
        string Run(string script, string title)
        {
            string box = null;
            var t = new Timer { Interval = 50 };
            t.Tick += (a, b) =>
            {
                foreach (Form m in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                {
                    FieldInfo fi = m.GetType().GetField("msgbox_text", Any);
                    box = fi != null ? (string)fi.GetValue(m) : m.Text;
                    m.Close();
                }
            };
            t.Start();
            try
            {
                Call(form, "RunCacheScript", script, title);
                Assert.True(TestEnv.Pump(() => !(bool)Get(form, "cacheBusy"), 30000));
                TestEnv.Pump(() => box != null, 1500);
            }
            finally { t.Dispose(); }
            return box;
        }

        string Out { get { return ((RichTextBox)Get(form, "txtCacheOut")).Text; } }
        string[] Lines { get { return Out.Replace("\r", "").Split('\n').Where(l => l != "").ToArray(); } }
        static string[] Echoes(string script) { return script.Split('\n').Where(l => l.StartsWith("echo ")).Select(l => l.Substring(5).TrimEnd('\r')).ToArray(); }

        [Fact]
        public void DataScriptEmptiesItsFoldersAndShowsLinesAndExitCode()
        {
            Page();
            string root = Sandbox("TEMP/a.tmp", "TEMP/sub/deep/b.tmp", "SystemRoot/Temp/c", "SystemRoot/Temp/d/e", "LOCALAPPDATA/CrashDumps/x.dmp",
                "ProgramData/Microsoft/Windows/WER/ReportQueue/r1/x", "ProgramData/Microsoft/Windows/WER/ReportArchive/r2/", "LOCALAPPDATA/keep.txt");
            string title = I18n.T("cache.btn.data");
            string box = Run(Const("CacheDataScript"), title);

            foreach (string d in new[] { "TEMP", "SystemRoot/Temp", "LOCALAPPDATA/CrashDumps", "ProgramData/Microsoft/Windows/WER/ReportQueue", "ProgramData/Microsoft/Windows/WER/ReportArchive" })
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, d)));
            Assert.True(File.Exists(Path.Combine(root, "LOCALAPPDATA/keep.txt")));
            string[] lines = Lines;
            Assert.Equal(Echoes(Const("CacheDataScript")), lines.Skip(1).Take(5));
            Assert.Equal(I18n.F("cache.done", 1), lines.Last());
            Assert.Equal(I18n.F("cache.doneShort", title, 1), ((Label)Get(form, "lblCacheState")).Text);
            Assert.Null(((Label)Get(form, "lblCacheState")).Tag);
            Assert.Equal(I18n.T("cache.msg.data"), box);
            Assert.True(((Control)Get(form, "btnCacheData")).Enabled && ((Control)Get(form, "btnCacheLag")).Enabled);
        }

        [Fact]
        public void LagScriptClearsCachesAndFlushesDns()
        {
            Page();
            string root = Sandbox("LOCALAPPDATA/Microsoft/Windows/Explorer/thumbcache_32.db", "LOCALAPPDATA/Microsoft/Windows/Explorer/keep.txt",
                "LOCALAPPDATA/D3DSCache/a/b", "LOCALAPPDATA/D3DSCache/c", "SystemRoot/Prefetch/APP.pf", "SystemRoot/Prefetch/Layout.ini", "LOCALAPPDATA/FontCache/f.dat");
            string box = Run(Const("CacheLagScript"), I18n.T("cache.btn.lag"));

            Assert.Equal(new[] { "keep.txt" }, Directory.GetFiles(Path.Combine(root, "LOCALAPPDATA/Microsoft/Windows/Explorer")).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "LOCALAPPDATA/D3DSCache")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "LOCALAPPDATA/FontCache")));
            Assert.Equal(new[] { "Layout.ini" }, Directory.GetFiles(Path.Combine(root, "SystemRoot/Prefetch")).Select(Path.GetFileName));
            Assert.Single(File.ReadAllLines(Path.Combine(state, "ipconfig.log")));
            foreach (string e in Echoes(Const("CacheLagScript"))) Assert.Contains(e, Out);
            Assert.Equal("lag", Get(form, "cacheKind"));
            Assert.Equal(I18n.T("cache.msg.lag"), box);
        }

        [Fact]
        public void OtherExitCodeShowsNoBoxAndEndLineFollowsAllOutput()
        {
            Page();
            Sandbox();
            var sb = new StringBuilder("@echo off\r\n");
            for (int i = 0; i < 300; i++) sb.Append("echo line " + i + "\r\n");
            sb.Append("exit /b 0\r\n");
            Assert.Null(Run(sb.ToString(), "x"));
            string[] lines = Lines;
            Assert.Equal("line 299", lines[lines.Length - 2]);
            Assert.Equal(I18n.F("cache.done", 0), lines.Last());
        }

        [Fact]
        public void MissingCmdEndsTheRunWithTheFailedState()
        {
            Page();
            Sandbox();
            Environment.SetEnvironmentVariable("PATH", Bin());
            Run(Const("CacheDataScript"), I18n.T("cache.btn.data"));
            Assert.Contains("脚本启动失败：", Out);
            Assert.Equal(I18n.T("cache.failed"), ((Label)Get(form, "lblCacheState")).Text);
            Assert.True(((Control)Get(form, "btnCacheData")).Enabled);
        }

        // After the dialog's own read, two known adapters.
        static List<NetAdapter> Adapters(NetDnsDialog d)
        {
            Assert.True(TestEnv.Pump(() => Get(d, "adapters") != null && !(bool)Get(d, "busy")));
            var list = new List<NetAdapter> { new NetAdapter { Name = "以太网", Ip = "10.0.0.2", Prefix = 24, Dns = "10.0.0.1,10.0.0.9", DnsText = "10.0.0.1 / 10.0.0.9" },
                new NetAdapter { Name = "WLAN", Ip = "10.0.0.2", Prefix = 24 } };
            Set(d, "adapters", list);
            Set(d, "index", 0);
            Call(d, "BindAdapter");
            return list;
        }

        static NetStatus Status(NetDnsDialog d) { return (NetStatus)Get(d, "status"); }

        void Act(NetDnsDialog d, string method, object list)
        {
            Call(d, method);
            Assert.True(TestEnv.Pump(() => !(bool)Get(d, "busy") && Get(d, "adapters") != list, 20000));
            Assert.Equal(NetStatus.State.Ok, Status(d).Kind);
        }

        [Fact]
        public void DnsDialogAppliesPresetGoesBackToDhcpAndFlushes()
        {
            using (var d = new NetDnsDialog())
            {
                d.Show();
                var list = Adapters(d);
                Assert.Equal("10.0.0.9", ((NetInput)Get(d, "inDns2")).Text);
                Assert.Equal(NetTools.NT("当前 DNS：", "目前 DNS：", "Current DNS: ") + "10.0.0.1 / 10.0.0.9", ((NetStatus)Get(d, "strip")).Text);
                Call(d, "PickPreset", 0);
                Act(d, "ApplyDns", list);
                Assert.Equal("223.5.5.5,223.6.6.6", File.ReadAllText(Path.Combine(state, "netsh", "以太网.dns")).Trim());
                Assert.Contains("[完成] 以太网 的 DNS 已改为 223.5.5.5 / 223.6.6.6", Log());

                list = Adapters(d);
                ((FlatButton)Get(d, "btnAdapter")).PerformClick();
                Act(d, "DoAuto", list);
                Assert.Equal("dhcp", File.ReadAllText(Path.Combine(state, "netsh", "WLAN.dns")).Trim());
                Assert.Contains("[DNS] 切换到网卡：WLAN  10.0.0.2", Log());

                Call(d, "DoFlush");
                Assert.True(TestEnv.Pump(() => !(bool)Get(d, "busy")));
                Assert.Equal(NetStatus.State.Ok, Status(d).Kind);
                Assert.Equal(3, File.ReadAllLines(Path.Combine(state, "ipconfig.log")).Length);
            }
        }

        [Fact]
        public void DnsDialogRejectsBadAddressesAndForgetsThePresetOnRebind()
        {
            using (var d = new NetDnsDialog())
            {
                d.Show();
                Adapters(d);
                foreach (string[] pair in new[] { new[] { "dns.local", "" }, new[] { "223.5.5.5", "::1" } })
                {
                    ((NetInput)Get(d, "inDns1")).Text = pair[0];
                    ((NetInput)Get(d, "inDns2")).Text = pair[1];
                    Call(d, "ApplyDns");
                    Assert.Equal(NetStatus.State.Bad, Status(d).Kind);
                }
                Assert.False(Directory.Exists(Path.Combine(state, "netsh")));
                Call(d, "PickPreset", 2);
                Call(d, "BindAdapter");
                Assert.Equal(-1, Get(d, "picked"));
                Assert.DoesNotContain(((NetChip[])Get(d, "chips")), c => c.Selected);
            }
        }

        [Fact]
        public void IpDialogShowsTheFirstAdapter()
        {
            List<NetAdapter> read = NetTools.Read(true);
            using (var d = new NetIpDialog())
            {
                d.Show();
                var ip = (NetStatus)Get(d, "rowIp");
                Assert.True(TestEnv.Pump(() => Get(d, "adapters") != null));
                if (read.Count == 0) { Assert.Equal(NetStatus.State.Bad, ip.Kind); return; }
                Assert.Equal("IPv4：" + read[0].Ip + " / " + read[0].Prefix, ip.Text);
                Assert.EndsWith(read[0].DnsText, ((NetStatus)Get(d, "rowDns")).Text);
                Assert.Contains(Log(), l => l.StartsWith("[WinIP] " + read[0].Name));
            }
        }

        [Fact]
        public void ReadListsUpIpv4AdaptersGatewayFirstWithTheirDnsText()
        {
            List<NetAdapter> list = NetTools.Read(true);
            Assert.Equal(list.Count > 0, NetTools.HasCache);
            if (list.Count > 0) Assert.Same(list, NetTools.Read(false));
            bool noGateway = false;
            foreach (NetAdapter a in list)
            {
                NetworkInterface ni = NetworkInterface.GetAllNetworkInterfaces().Single(n => n.Name == a.Name);
                Assert.Equal(OperationalStatus.Up, ni.OperationalStatus);
                IPAddress ip = IPAddress.Parse(a.Ip);
                Assert.True(ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip));
                Assert.InRange(a.Prefix, 1, 32);
                Assert.Equal(a.Dns == "" ? "—" : a.Dns.Replace(",", " / "), a.DnsText);
                Assert.All(a.Dns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), s => Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(s).AddressFamily));
                bool gw = ni.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork && !g.Address.Equals(IPAddress.Any));
                Assert.False(gw && noGateway);
                noGateway |= !gw;
            }
        }

        [Fact]
        public void CommandFailuresComeBackAsText()
        {
            Environment.SetEnvironmentVariable("PATH", Bin("ipconfig.exe", "exit 3", "netsh.exe", "echo 系统找不到指定的文件。 >&2; exit 1"));
            Assert.Equal("命令返回 3", NetTools.Flush());
            Assert.Contains("[返回] 3 · 命令返回 3", Log());
            lock (log) log.Clear();
            Assert.Equal("系统找不到指定的文件。", NetTools.ApplyDns("以太网", "223.5.5.5", "223.6.6.6"));
            Assert.Equal(new[] { "[命令] netsh.exe interface ip set dns name=\"以太网\" static 223.5.5.5 primary validate=no", "[返回] 1 · 系统找不到指定的文件。" }, Log());

            Environment.SetEnvironmentVariable("PATH", Bin());
            string r = NetTools.DnsDhcp("以太网");
            Assert.NotEqual("", r);
            Assert.Contains("[失败] netsh.exe：" + r, Log());
        }
    }
}
