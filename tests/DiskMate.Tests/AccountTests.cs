using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DiskMate.Tests
{
    // stubs/CloudServer on a free loopback port with a throw-away data folder; api= in the throw-away settings.ini points at it.
    public sealed class CloudFixture : IDisposable
    {
        public readonly string Data = TestEnv.Dir("cloud");
        public readonly int Port = FreePort();
        readonly Process proc;

        public CloudFixture()
        {
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/CloudServer/bin/Debug/net48/CloudServer.exe"));
            var ready = new ManualResetEventSlim();
            proc = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " \"" + Data + "\"") { UseShellExecute = false, RedirectStandardOutput = true } };
            proc.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening on")) ready.Set(); };
            proc.Start();
            proc.BeginOutputReadLine();
            if (!ready.Wait(20000)) throw new InvalidOperationException("CloudServer did not start: " + exe);
            Point();
        }

        public void Point() { Api("http://127.0.0.1:" + Port); }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        // AppSettings reads settings.ini once, so its initializer runs again after the edit.
        public static void Api(string url)
        {
            string p = AppSettings.ActivePath;
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            var lines = File.Exists(p) ? File.ReadAllLines(p).Where(l => !l.StartsWith("api=")).ToList() : new List<string>();
            if (url != null) lines.Add("api=" + url);
            File.WriteAllLines(p, lines);
            typeof(AppSettings).TypeInitializer.Invoke(null, null);
        }

        public void Set(string key, string value)
        {
            string p = Path.Combine(Data, "cloud.ini");
            File.WriteAllLines(p, File.ReadAllLines(p).Where(l => !l.StartsWith(key + "=")).Concat(new[] { key + "=" + value }));
        }

        public void Dispose()
        {
            try { proc.Kill(); proc.WaitForExit(5000); } catch { }
            Api(null);
        }
    }

    public class AccountTests : IClassFixture<CloudFixture>
    {
        readonly CloudFixture cloud;
        static int n;
        static string Mail() { return (20000000 + ++n) + "@qq.com"; }
        static string AccountIni { get { return Path.Combine(Path.GetDirectoryName(AppSettings.ActivePath), "account.ini"); } }

        public AccountTests(CloudFixture f)
        {
            cloud = f;
            cloud.Point();
            File.Delete(AccountIni);
            AuthStore.Load();
        }

        string Users { get { return File.ReadAllText(Path.Combine(cloud.Data, "cloud.ini")); } }
        static string SignUp(string mail) { return AuthStore.Register(mail, "secret1", "阿秋", ""); }

        [Fact]
        public void SignInOnlineThenOffline()
        {
            string m = Mail();
            Assert.Null(SignUp(m));
            AuthStore.Logout();
            Assert.Equal("auth.err.nomatch", AuthStore.Login(m, "wrong12"));
            Assert.Null(AuthStore.Login(" " + m + " ", "secret1"));
            Assert.Equal(new object[] { true, m, "阿秋", "normal" }, new object[] { AuthStore.Logged, AuthStore.Email, AuthStore.Display, AuthStore.TierTag });
            AuthStore.Logout();
            CloudFixture.Api("http://127.0.0.1:" + CloudFixture.FreePort()); // back end down
            try
            {
                Assert.Equal("auth.err.nomatch", AuthStore.Login(m, "wrong12"));
                Assert.Equal("auth.err.offline", AuthStore.Login(Mail(), "secret1"));
                Assert.False(AuthStore.Logged);
                Assert.Null(AuthStore.Login(m.ToUpperInvariant(), "secret1"));
                Assert.True(AuthStore.Logged);
                Assert.Equal("auth.err.net", SignUp(Mail()));
            }
            finally { cloud.Point(); }
        }

        [Fact]
        public void RegisterTwiceAndWithLicence()
        {
            string m = Mail();
            Assert.Null(SignUp(m));
            Assert.Contains(m + "\t阿秋\t" + AuthStore.Sha("secret1"), Users);
            Assert.Equal("auth.err.exists", SignUp(m.ToUpperInvariant()));
            string other = Mail();
            Assert.Equal("auth.err.license", AuthStore.Register(other, "secret1", "阿秋", "sybezo-vip-2026-8888"));
            Assert.Equal(m, AuthStore.Email);
            Assert.DoesNotContain(other, Users);
        }

        [Fact]
        public void RefusedLicenceIsNeverStored()
        {
            Assert.Null(SignUp(Mail()));
            Assert.Equal("auth.err.license", AuthStore.BindLicense(" sybezo-pro-2026-9999 "));
            Assert.Equal("", AuthStore.License);
            Assert.Equal(TierKind.Normal, Tier.Current);
            Assert.Contains("license=\n", File.ReadAllText(AccountIni));
            Assert.Equal("auth.err.license", AuthStore.BindLicense("PRO-1")); // too short: no call
        }

        [Fact]
        public void ChangeNickAndPassword()
        {
            string m = Mail();
            Assert.Null(SignUp(m));
            Assert.Equal("auth.err.nicklen", AuthStore.ChangeNick(" 秋 "));
            Assert.Null(AuthStore.ChangeNick("新昵称"));
            Assert.Equal("新昵称", AuthStore.Nick);
            Assert.Contains(m + "\t新昵称\t", Users);
            Assert.Equal("auth.err.oldpass", AuthStore.ChangePassword("wrong12", "newpass1", "newpass1"));
            Assert.Equal("auth.err.pass2", AuthStore.ChangePassword("secret1", "newpass1", "newpass2"));
            Assert.Null(AuthStore.ChangePassword("secret1", "newpass1", "newpass1"));
            AuthStore.Logout();
            Assert.Equal("auth.err.nomatch", AuthStore.Login(m, "secret1"));
            Assert.Null(AuthStore.Login(m, "newpass1"));
        }

        [Fact]
        public void AvatarIsSaved()
        {
            string src = Path.Combine(TestEnv.Dir("avatar"), "a.png");
            using (var b = new Bitmap(300, 200)) b.Save(src, System.Drawing.Imaging.ImageFormat.Png);
            Assert.Null(AvatarStore.Save(src));
            Assert.True(AvatarStore.Has);
            using (Image img = Image.FromFile(AvatarStore.FilePath)) Assert.Equal(new Size(256, 256), img.Size);
        }

        [Fact]
        public void VersionFromServer()
        {
            cloud.Set("version.url", "http://127.0.0.1:" + cloud.Port + "/files/DiskMate.exe");
            cloud.Set("version.version", "1.0.3");
            cloud.Set("version.notes", "修复\\n改进");
            Assert.Equal("1.0.3", VersionFeed.Latest());
            Assert.Equal("修复\r\n改进", VersionFeed.Info.Notes);
            cloud.Set("version.version", "1.0.2");
            Assert.Equal("", VersionFeed.Latest());
            Assert.Null(VersionFeed.Info);
        }

        [Fact]
        public void DownloadAndVerify()
        {
            Environment.SetEnvironmentVariable("TMPDIR", TestEnv.Dir("tmp"));
            Directory.CreateDirectory(Path.Combine(cloud.Data, "files"));
            byte[] bytes = new byte[300000];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(cloud.Data, "files", "DiskMate.exe"), bytes);
            var info = new UpdateInfo { Version = "1.0.3", Url = "http://127.0.0.1:" + cloud.Port + "/files/DiskMate.exe" };
            long last = 0, total = 0;
            string err;
            string file = UpdateService.Download(info, (d, t) => { last = d; total = t; }, null, out err);
            Assert.Null(err);
            Assert.Equal(bytes, File.ReadAllBytes(file));
            Assert.Equal(bytes.Length, total);
            Assert.Equal(total, last);
            Assert.True(UpdateService.Verify(file, info, out err)); // no published hash
            info.Sha256 = new string('0', 64);
            Assert.False(UpdateService.Verify(file, info, out err));
            Assert.StartsWith("sha256 mismatch", err);
            info.Sha256 = UpdateService.Sha256Of(file).ToLowerInvariant();
            Assert.True(UpdateService.Verify(file, info, out err));
        }

        [Fact]
        public void MaintenanceGate()
        {
            cloud.Set("maintenance.on", "1");
            cloud.Set("maintenance.title", "停机维护");
            cloud.Set("maintenance.body", "第一段\\n第二段");
            cloud.Set("maintenance.until", "18:00");
            CloudResp r = CloudGate.FetchMaintenance();
            Assert.Equal(new[] { "停机维护", "第一段\n第二段", "18:00" }, new[] { r.Title, r.Body, r.Until });
            cloud.Set("maintenance.on", "0");
            Assert.Null(CloudGate.FetchMaintenance());
            cloud.Set("maintenance.on", "true");
            CloudFixture.Api("http://127.0.0.1:" + CloudFixture.FreePort());
            try { Assert.Null(CloudGate.FetchMaintenance()); } finally { cloud.Point(); }
        }

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static object F(object o, string n) { return o.GetType().GetField(n, Any).GetValue(o); }
        static object Call(object o, string n, params object[] a) { return o.GetType().GetMethod(n, Any).Invoke(o, a); }

        // Answers the next modal dialog of type T once it shows.
        static void Answer<T>(DialogResult r, Action seen) where T : Form
        {
            var t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += (s, e) => { T d = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible); if (d == null) return; t.Stop(); seen(); d.DialogResult = r; };
            t.Start();
        }

        // Page 10 sign-in and bind, the top card, the tier gate, the version card and log out, in the window.
        [Fact]
        public void WindowAccountJobs()
        {
            string m = Mail();
            Assert.Null(SignUp(m));
            AuthStore.Logout();
            cloud.Set("version.url", "http://127.0.0.1:" + cloud.Port + "/files/DiskMate.exe");
            cloud.Set("version.version", "1.0.3");
            var form = new MainForm();
            try
            {
                form.Show();
                Assert.True(TestEnv.Pump(() => F(form, "CloudUpdate") != null)); // Shown → CheckUpdateCard keeps the UpdateInfo
                cloud.Set("version.version", "1.0.2");
                int dialogs = 0;
                Answer<UpdateDialog>(DialogResult.Cancel, () => dialogs++);
                Call(F(form, "versionCard"), "OnClick", EventArgs.Empty);
                Assert.Equal(1, dialogs);

                form.TestShowPage(10);
                var me = (PersonalPage)F(form, "meView");
                ((AuthField)F(me, "fMail")).Value = m;
                ((AuthField)F(me, "fPass")).Value = "secret1";
                Call(me, "DoLogin");
                var card = (AccountCard)F(form, "accountCard");
                Assert.True(TestEnv.Pump(() => !card.Guest));
                Assert.True(me.Logged);
                Assert.Equal("阿秋", card.UserName);
                Assert.Equal(Theme.Sz(305, 84), card.Size);

                ((TextBox)F(me, "tbLicense")).Text = "SYBEZO-VIP-2026-8888";
                Call(me, "DoBind");
                Assert.Equal(AuthDialog.ErrOf("auth.err.license"), F(me, "memberMsg"));
                Assert.Equal("", AuthStore.License);

                Answer<LockDialog>(DialogResult.Cancel, () => dialogs++);
                Call(form, "OpenGated", 3, TierKind.Vip);
                Assert.Equal(2, dialogs);
                Assert.Equal(10, F(form, "activePage"));
                form.TestShowPage(0);
                Answer<LockDialog>(DialogResult.OK, () => dialogs++);
                Call(form, "OpenGated", 5, TierKind.Pro);
                Assert.Equal(3, dialogs);
                Assert.Equal(10, F(form, "activePage"));

                me.BtnLogout.PerformClick();
                Assert.True(card.Guest);
                Assert.Equal(0, F(form, "activePage"));
                AuthStore.Load();
                Assert.Equal(m, AuthStore.Email);
                Assert.Contains("logged=0", File.ReadAllText(AccountIni));
            }
            finally
            {
                typeof(MainForm).GetField("exiting", Any).SetValue(form, true);
                form.Close();
                form.Dispose();
            }
        }

        [Fact]
        public void ValidateInOrder()
        {
            Assert.Equal("auth.err.email", AuthStore.Validate("a@163.com", "secret1", "secret1", "阿秋", ""));
            Assert.Equal("auth.err.pass", AuthStore.Validate(" 1@QQ.com ", "12345", "12345", "阿秋", ""));
            Assert.Equal("auth.err.pass2", AuthStore.Validate("1@qq.com", "secret1", "secret2", "阿秋", ""));
            Assert.Equal("auth.err.nick", AuthStore.Validate("1@qq.com", "secret1", "secret1", "  ", ""));
            Assert.Equal("auth.err.nicklen", AuthStore.Validate("1@qq.com", "secret1", "secret1", "一二三四五六七", ""));
            Assert.Equal("auth.err.license", AuthStore.Validate("1@qq.com", "secret1", "secret1", "阿秋", "AB CD"));
            Assert.Null(AuthStore.Validate("1@qq.com", "secret1", "secret1", "阿秋", ""));
        }

        [Fact]
        public void ServerCodesMapToErrorKeys()
        {
            Assert.Equal("auth.err.nouser", AuthStore.Login(Mail(), "secret1"));
            Assert.Equal("auth.err.licused", AuthStore.Map("LICUSED"));
            Assert.Equal("auth.err.net", AuthStore.Map("BAD"));
            Assert.Equal("auth.err.net", AuthStore.Map("TEAPOT"));
            Assert.Equal("连不上后台，请检查网络后重试", AuthDialog.ErrText[AuthStore.Map(null)]);
        }

        [Fact]
        public void MiniJsonParses()
        {
            var d = MiniJson.ParseObject(" {\"s\":\"a\\\"\\\\\\/\\n\\u4e2d\\ud83d\\ude00\",\"n\":-12,\"f\":2.9e1,\"b\":true,\"z\":null,\"o\":{\"k\":[1,\"x\",false]},\"e\":[]} ");
            Assert.Equal("a\"\\/\n中\U0001F600", MiniJson.Str(d, "s"));
            Assert.Equal("-12", MiniJson.Str(d, "n"));
            Assert.Equal(29L, MiniJson.Num(d, "f"));
            Assert.Equal("true", MiniJson.Str(d, "b"));
            Assert.Equal("", MiniJson.Str(d, "z"));
            Assert.Equal(new List<object> { 1L, "x", false }, MiniJson.Arr(MiniJson.Obj(d["o"]), "k"));
            Assert.Empty(MiniJson.Arr(d, "e"));
            Assert.Equal("", MiniJson.Str(null, "s"));
            foreach (string bad in new[] { "[1]", "{\"a\":1", "{\"a\":1} x", "{a:1}", "{\"a\":tru}", "" })
                Assert.Null(MiniJson.ParseObject(bad));
        }
    }
}
