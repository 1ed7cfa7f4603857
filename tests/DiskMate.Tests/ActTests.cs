using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DiskMate.Tests
{
    // Page 6 (system activation), entered behind the VIP gate through MainForm.TestShowPage(6).
    // slmgr runs for real through the stand-in stubs/windows/cscript.exe (never licensed, refuses to activate).
    public class ActTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        const string Key = "ABCDE-12345-67890-FGHIJ-VWXYZ";
        readonly MainForm form;

        public ActTests()
        {
            TestEnv.Dir("act");
            form = new MainForm();
            form.Show();
            form.TestShowPage(6);
        }

        public void Dispose()
        {
            Set("exiting", true);
            form.Close();
            form.Dispose();
        }

        object Get(string name) { return typeof(MainForm).GetField(name, Any).GetValue(form); }
        void Set(string name, object v) { typeof(MainForm).GetField(name, Any).SetValue(form, v); }
        object Call(string name, params object[] args) { return typeof(MainForm).GetMethod(name, Any).Invoke(form, args); }
        static object Static(string name, params object[] args) { return typeof(MainForm).GetMethod(name, Any).Invoke(null, args); }
        static Color Col(string name) { return (Color)typeof(MainForm).GetField(name, Any).GetValue(null); }
        T Ctl<T>(string name) { return (T)Get(name); }
        string Text(string name) { return Ctl<Control>(name).Text; }
        string Out { get { return Text("actOut").Replace("\r", ""); } }
        ActInfoRow[] Rows { get { return ((IList)Get("actRows")).Cast<ActInfoRow>().ToArray(); } }
        FlatButton HeroButton { get { object h = Get("actHero"); return (FlatButton)h.GetType().GetField("Button").GetValue(h); } }

        // Runs a choice of the activation dialog and waits until the worker has handed the page back.
        void Activate(string mode, string value)
        {
            Set("actDetected", true);
            Call("ActRunActivation", new ActPick { Mode = mode, Value = value });
            Assert.True(TestEnv.Pump(() => !(bool)Get("actBusy"), 20000));
            Application.DoEvents();
        }

        [Fact]
        public void IdentifyFillsTheFiveRowsThenShowsTheMainView()
        {
            Assert.Equal("系统激活", Text("lblPageTitle"));
            Assert.True(HeroButton.Visible);
            HeroButton.PerformClick();
            Assert.True(Ctl<Control>("actViewScan").Visible);
            Assert.True(TestEnv.Pump(() => Ctl<Control>("actViewMain").Visible, 20000));
            Assert.Equal(new[] { "UUID", "设备码", "显卡", "系统版本", "安装日期" }, Rows.Select(r => r.Title));
            Assert.Equal(new[] { "未取到（需要在管理员下有 WMI）", "未取到", "未取到", "Windows", "未知" }, Rows.Select(r => r.Value));
            Assert.Equal(new[] { 3, 3, 3, 2, 3 }, Rows.Select(r => r.State));
            Assert.Equal("安装于 未知 · 设备码 未取到", Text("actHeroSub"));
            Assert.Equal("尚未检测", Text("actState"));
            Assert.StartsWith("[就绪] 已识别本机信息", Out);
            Assert.False(Ctl<FlatButton>("btnActGo").Enabled);
            Assert.False((bool)Get("actBusy"));
        }

        [Fact]
        public void DetectReadsSlmgrAndEndsNotActivated()
        {
            Ctl<FlatButton>("btnActDetect").PerformClick();
            Assert.Equal("检测中", Text("actBadge"));
            Assert.False(Ctl<FlatButton>("btnActGo").Enabled);
            Assert.True(TestEnv.Pump(() => (bool)Get("actDetected"), 40000));
            Assert.Equal("未激活", Text("actBadge"));
            Assert.Equal(Theme.High, Ctl<MainForm.PcBadge>("actBadge").Accent);
            Assert.True(Ctl<FlatButton>("btnActGo").Enabled);
            Assert.Equal("检测完成 · 现在可以选择激活方式", Text("actBtnHint"));
            Assert.StartsWith("检测完成 · 用时 ", Text("actState"));
            Assert.Contains("> cscript //nologo slmgr.vbs /dlv\n  描述: 本机不是 Windows，没有 Windows 授权组件\n  许可证状态: 未授权\n", Out);
            Assert.Contains("授权状态    未激活 / 仅剩宽限期", Out);
            Assert.Contains("授权渠道    本机不是 Windows，没有 Windows 授权组件", Out);
            Assert.Contains("部分密钥    未取到", Out);
            Assert.Contains("KMS 主机    无（非 KMS 授权）", Out);
        }

        [Fact]
        public void ProductKeyRunsIpkMaskedAndReportsTheRefusal()
        {
            Activate("key", Key);
            string o = Out;
            Assert.Contains("[激活] 方式：正版产品密钥", o);
            Assert.Contains("> cscript //nologo slmgr.vbs /ipk ABCDE-•••••-•••••-VWXYZ\n", o);
            Assert.Contains("  错误: 本机不是 Windows，不能执行 slmgr /ipk\n", o);
            Assert.Contains("  ✘ 退出码 1\n", o);
            Assert.Contains("> cscript //nologo slmgr.vbs /xpr\n", o);
            Assert.DoesNotContain("/skms", o);
            Assert.DoesNotContain("/ato", o);
            Assert.DoesNotContain("12345", o);
            Assert.Contains("[结果] 激活没有完成", o);
            Assert.Equal("激活命令执行完毕 · 有失败项", Text("actState"));
            Assert.True(Ctl<FlatButton>("btnActGo").Enabled);
        }

        [Fact]
        public void KmsHostGetsTheDefaultPortAndIsRefused()
        {
            Activate("kms", "kms.company.local");
            string o = Out;
            Assert.Contains("[激活] 方式：单位 KMS 服务器", o);
            Assert.Contains("> cscript //nologo slmgr.vbs /skms kms.company.local:1688\n", o);
            Assert.Contains("  错误: 本机不是 Windows，不能执行 slmgr /skms\n", o);
            Assert.Contains("  ✘ 退出码 1\n", o);
            Assert.DoesNotContain("/ipk", o);
            Assert.DoesNotContain("/ato", o);
            Assert.Equal("激活命令执行完毕 · 有失败项", Text("actState"));
        }

        [Fact]
        public void CopyPutsTheOutputOnTheClipboard()
        {
            Call("ActOut", "[就绪] 复制测试", Col("ActOutInfo"), false);
            Ctl<FlatButton>("btnActCopy").PerformClick();
            Assert.Equal(Text("actOut"), Clipboard.GetText());
        }

        [Fact]
        public void RetryReturnsToTheHeroButNotWhileBusy()
        {
            Call("ActSwitchView", 2);
            Set("actDetected", true);
            Ctl<FlatButton>("btnActGo").Enabled = true;
            Set("actBusy", true);
            Ctl<FlatButton>("btnActRetry").PerformClick();
            Assert.True(Ctl<Control>("actViewMain").Visible);
            Set("actBusy", false);
            Ctl<FlatButton>("btnActRetry").PerformClick();
            Assert.True(HeroButton.Visible);
            Assert.False(Ctl<Control>("actViewMain").Visible);
            Assert.False((bool)Get("actDetected"));
            Assert.False(Ctl<FlatButton>("btnActGo").Enabled);
            Assert.Equal("待检测", Text("actBadge"));
        }

        [Fact]
        public void DialogPickSwitchesModeAndReturnsKeyOrKms()
        {
            using (var d = new ActDialog())
            {
                typeof(ActDialog).GetMethod("Build", Any).Invoke(d, null);
                Func<string, object> f = n => typeof(ActDialog).GetField(n, Any).GetValue(d);
                var kms = (ActOption)f("optKms");
                ((TextBox)f("inText")).Text = Key;
                typeof(Control).GetMethod("OnClick", Any).Invoke(kms, new object[] { EventArgs.Empty });
                Assert.True(kms.Selected);
                Assert.False(((ActOption)f("optKey")).Selected);
                Assert.Equal("", ((TextBox)f("inText")).Text);
                ((TextBox)f("inText")).Text = " kms.company.local ";
                ((FlatButton)f("okBtn")).PerformClick();
                var pick = (ActPick)f("result");
                Assert.Equal("kms", pick.Mode);
                Assert.Equal("kms.company.local", pick.Value);
            }
        }

        [Fact]
        public void ScreenshotHooksShowTheScanViewAndRenderTheDialog()
        {
            form.TestShowPage(12);
            Assert.True(Ctl<Control>("actViewScan").Visible);
            Assert.Equal("60%", Text("actScanPct"));
            string png = Path.Combine(TestEnv.Dir("act-shot"), "dialog.png");
            ActDialog.RenderTo(png);
            using (var b = new Bitmap(png)) Assert.Equal(Theme.P(600), b.Width);
        }

        [Fact]
        public void SafeArgKeepsOnlyKeyAndHostCharacters()
        {
            Assert.Equal("ABCDE-12345delx", Static("ActSafeArg", "ABCDE-12345 & del \"x\";|"));
            Assert.Equal("kms..local:1688", Static("ActSafeArg", "kms.例子.local:1688"));
            Assert.Equal("[::1]:1688_a", Static("ActSafeArg", "[::1]:1688_a"));
            Assert.Equal("", Static("ActSafeArg", (object)null));
        }

        [Fact]
        public void MaskHidesTheMiddleOfLongKeysOnly()
        {
            Assert.Equal("ABCDE-•••••-•••••-VWXYZ", Static("ActMask", Key));
            Assert.Equal("kms.a:1688", Static("ActMask", "kms.a:1688"));
            Assert.Equal("", Static("ActMask", ""));
        }

        [Fact]
        public void ActivatedOnlyForALicensedStatus()
        {
            Func<string, string, bool> on = (s, all) => (bool)Static("ActIsActivated", s, all);
            Assert.True(on("Licensed", ""));
            Assert.True(on("已授权", ""));
            Assert.False(on("Unlicensed", ""));
            Assert.False(on("未授权", "已激活"));
            Assert.False(on("Notification", ""));
            Assert.False(on("通知", ""));
            Assert.False(on("Initial grace period", "已激活"));
            Assert.True(on("", "Windows 已永久激活"));
            Assert.False(on("", "本机未授权"));
            Func<string, Color> cls = s => (Color)Static("ActClassify", s);
            Assert.Equal(Col("ActOutWarn"), cls("License Status: Unlicensed"));
            Assert.Equal(Col("ActOutOk"), cls("License Status: Licensed"));
        }

        [Fact]
        public void FieldMatchesTheKeyBeforeTheFirstColon()
        {
            const string dlv = "Name: Windows\r\nRegistered KMS machine name: kms.a:1688\r\nlicense status: Licensed\r\nno colon here\r\nValue: License Status";
            Assert.Equal("kms.a:1688", Static("ActField", dlv, "KMS machine name"));
            Assert.Equal("Licensed", Static("ActField", dlv, "License Status"));
            Assert.Equal("", Static("ActField", dlv, "Partial Product Key"));
            Assert.Equal("", Static("ActField", null, "描述"));
        }
    }
}
