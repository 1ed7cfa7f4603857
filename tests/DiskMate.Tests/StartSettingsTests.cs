using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DiskMate.Tests
{
    // Startup manager (page 7, entered behind the PRO gate through MainForm.TestShowPage), settings (page 9), tray and close.
    // The registry is Mono's emulated one under the test HOME; the backup folder is a fresh folder per test.
    public class StartSettingsTests : IDisposable
    {
        const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";
        readonly MainForm form;
        readonly string bk;

        public StartSettingsTests()
        {
            bk = TestEnv.Dir("start-backup");
            AppSettings.BackupDir = bk;
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Run)) foreach (string n in k.GetValueNames()) k.DeleteValue(n);
            form = new MainForm();
            form.Show();
        }

        public void Dispose()
        {
            Set("exiting", true);
            form.Close();
            form.Dispose();
            Unhook(form);
            AppSettings.AutoStart = AppSettings.TrayOnStart = false;
            AppSettings.BackupDir = AppSettings.DefaultBackupDir;
            AppSettings.BackupKeep = 10; AppSettings.LogDays = 30; AppSettings.Animations = true; AppSettings.ThemeMode = "light";
            AppSettings.Save();
            Theme.Anim = true;
            if (Theme.Dark) Theme.SwitchPalette(false);
        }

        object Get(string name) { return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
        void Set(string name, object v) { typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, v); }
        object Call(string name) { return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(form, null); }
        T Ctl<T>(string name) { return (T)Get(name); }
        PcOptRow[] Rows { get { return ((IList)Get("startRows")).Cast<PcOptRow>().ToArray(); } }
        PcOptRow Row(string title, string source = "用户启动项（HKCU）") { return Rows.Single(r => r.Title == title && r.Target == source); }
        string[] Index() { string p = Path.Combine(AppSettings.BackupDir, "index.txt"); return File.Exists(p) ? File.ReadAllLines(p) : new string[0]; }
        static string RunValue(string name) { using (RegistryKey k = Registry.CurrentUser.OpenSubKey(Run)) return k == null ? null : k.GetValue(name) as string; }
        static void SetRun(string name, string cmd) { using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Run)) k.SetValue(name, cmd); }
        // A disposed form must not stay on the static I18n.Changed (a later language switch would retext it).
        static void Unhook(MainForm f)
        {
            EventHandler all = (EventHandler)typeof(I18n).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (all != null) foreach (Delegate h in all.GetInvocationList()) if (h.Target == f) I18n.Changed -= (EventHandler)h;
        }
        static void Reload() { typeof(AppSettings).TypeInitializer.Invoke(null, null); }

        void Scan()
        {
            form.TestShowPage(7);
            Call("StartScanGo");
            Assert.True(TestEnv.Pump(() => (int)Get("startState") == 2));
        }


        // Runs `act`, which opens a modal dialog of the given type; `onOpen` handles it on the UI loop.
        static void WithDialog(string type, Action<Form> onOpen, Action act)
        {
            Timer t = new Timer { Interval = 50 };
            t.Tick += delegate
            {
                Form d = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == type && f.Visible);
                if (d != null) onOpen(d);
            };
            t.Start();
            try { act(); } finally { t.Stop(); t.Dispose(); }
        }

        [Fact]
        public void RunValueIsListedDisabledIntoTheBackupAndRestored()
        {
            const string cmd = "\"/opt/demo/app.exe\" --silent";
            SetRun("DmDemo", cmd);
            Scan();
            Assert.Equal("已开启", Row("DmDemo").RiskLabel);
            Row("DmDemo").Selected = true;
            bool repainted = false;
            Ctl<PcStat>("startStatOff").Invalidated += delegate { repainted = true; };
            Call("StartDisableSelected");
            Assert.True(repainted);
            Assert.Null(RunValue("DmDemo"));
            Assert.Equal(new[] { "HKCU|HKCU|64|" + Run + "|DmDemo|用户启动项（HKCU）|" + cmd + "|" }, Index());
            Assert.Equal("已关闭", Row("DmDemo").RiskLabel);
            Assert.Equal("1", Ctl<PcStat>("startStatOff").Value);
            Row("DmDemo").Selected = true;
            Call("StartEnableSelected");
            Assert.Equal(cmd, RunValue("DmDemo"));
            Assert.Empty(Index());
            Assert.Equal("已开启", Row("DmDemo").RiskLabel);
        }

        [Fact]
        public void AddStaysOpenOnEmptyBoxesThenWritesHkcuRun()
        {
            Scan();
            bool stayed = false;
            string before = null, after = null;
            WithDialog("StartupAddDialog", d =>
            {
                FlatButton ok = d.Controls.OfType<FlatButton>().Single(b => b.Text == "添加");
                FieldInfo preview = d.GetType().GetField("lblPreview", BindingFlags.NonPublic | BindingFlags.Instance);
                if (before == null) { before = ((Label)preview.GetValue(d)).Text; ok.PerformClick(); return; }
                stayed = !d.IsDisposed && (double)d.GetType().GetField("flash", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d) > 0;
                d.GetType().GetMethod("DemoFill").Invoke(d, new object[] { "MyTool", "/opt/tool/run.sh --tray" });
                after = ((Label)preview.GetValue(d)).Text;
                ok.PerformClick();
            }, () => Call("StartAddCustom"));
            Assert.Equal("填写名称和命令后，这里显示将写入的内容", before);
            Assert.True(stayed);
            Assert.Equal("HKCU\\" + Run + "\nMyTool = /opt/tool/run.sh --tray", after);
            Assert.Equal("/opt/tool/run.sh --tray", RunValue("MyTool"));
            Assert.Equal("已开启", Row("MyTool").RiskLabel);
        }

        [Fact]
        public void SettingsAreSavedAndReadBackKeepingLang()
        {
            string ini = AppSettings.ActivePath;
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            string had = File.Exists(ini) ? File.ReadAllText(ini) : "";
            File.WriteAllText(ini, "lang=zh-CN\nlogDays=13\nnote=kept\n");
            Reload();
            Assert.Equal(30, AppSettings.LogDays);   // 13 is not one of 7/30/90/0
            form.TestShowPage(30);
            Ctl<PcSeg>("segLog").Selected = 0;
            Ctl<PcSeg>("segKeep").Selected = 3;
            Ctl<PcSwitch>("swTray").On = true;
            Ctl<PcSwitch>("swAuto").On = true;
            Assert.Equal("\"" + Application.ExecutablePath + "\"", RunValue("SYLAREX"));
            form.TestSaveSettings();
            Assert.StartsWith("✔", Ctl<Label>("setFoot").Text);
            string[] lines = File.ReadAllLines(ini);
            Assert.Equal("lang=zh-CN", lines[0]);
            Assert.Contains("note=kept", lines);
            Assert.Equal("logDays=7", lines.Single(l => l.StartsWith("logDays=")));
            AppSettings.LogDays = 90; AppSettings.BackupKeep = 10; AppSettings.TrayOnStart = false;
            Reload();
            Assert.Equal(7, AppSettings.LogDays);
            Assert.Equal(0, AppSettings.BackupKeep);
            Assert.True(AppSettings.TrayOnStart);
            Ctl<PcSwitch>("swAuto").On = false;
            Assert.Null(RunValue("SYLAREX"));
            File.WriteAllText(ini, had);   // other tests' lines (api=) come back
            Reload();
        }

        [Fact]
        public void ThemeSegmentRecoloursLiveAndSaves()
        {
            form.TestShowPage(30);
            Ctl<PcSeg>("segTheme").Selected = 1;
            Assert.True(Theme.Dark);
            Assert.Equal(Theme.Bg, Ctl<Panel>("pageSet").BackColor);
            Assert.Contains("theme=dark", File.ReadAllLines(AppSettings.ActivePath));
            Ctl<PcSeg>("segTheme").Selected = 0;
            Assert.False(Theme.Dark);
            Assert.Equal(Theme.Bg, Ctl<Panel>("pageSet").BackColor);
        }

        [Fact]
        public void CloseChoosesTrayOrStays()
        {
            WithDialog("ExitDialog", d =>
            {
                Control min = d.Controls.Cast<Control>().First(c => c.GetType().Name == "ExitCard");
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(min, new object[] { EventArgs.Empty });
            }, () => form.Close());
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
            Call("RestoreFromTray");
            WithDialog("ExitDialog", d => { d.DialogResult = DialogResult.Cancel; }, () => form.Close());
            Assert.True(form.Visible);
        }

        [Fact]
        public void SavedTrayAndLookAreAppliedAtStart()
        {
            AppSettings.TrayOnStart = true; AppSettings.ThemeMode = "dark"; AppSettings.Animations = false;
            MainForm f2 = new MainForm();
            try
            {
                f2.Show();
                Application.DoEvents();
                Assert.False(f2.Visible);
                Assert.True(Theme.Dark);
                Assert.False(Theme.Anim);
            }
            finally
            {
                typeof(MainForm).GetField("exiting", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f2, true);
                ((NotifyIcon)typeof(MainForm).GetField("tray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f2)).Dispose();
                f2.Close(); f2.Dispose(); Unhook(f2);
            }
        }

        [Fact]
        public void UnwritableBackupFolderLeavesTheItemOn()
        {
            File.WriteAllText(Path.Combine(bk, "blocker"), "");
            AppSettings.BackupDir = Path.Combine(bk, "blocker", "sub");
            SetRun("DmKeep", "keep.exe");
            Scan();
            Row("DmKeep").Selected = true;
            Call("StartDisableSelected");
            Assert.Equal("keep.exe", RunValue("DmKeep"));
            Assert.Equal("已开启", Row("DmKeep").RiskLabel);
        }

        [Fact]
        public void RestoreDropsOnlyItsOwnLinesAndPutsFilesBack()
        {
            string folder = Path.Combine(bk, "startup"), moved = Path.Combine(bk, "files", "120000000_Twin.lnk");
            Directory.CreateDirectory(Path.GetDirectoryName(moved));
            File.WriteAllText(moved, "shortcut");
            string hklm = "HKLM|HKLM|32|" + Run + "|Twin|系统启动项（32 位）|twin32.exe|";
            File.WriteAllLines(Path.Combine(bk, "index.txt"), new[] {
                "HKCU|HKCU|64|" + Run + "|Twin|用户启动项（HKCU）|twin.exe|", hklm,
                "F|-|-|" + folder + "|Twin.lnk|用户启动文件夹|" + Path.Combine(folder, "Twin.lnk") + "|" + moved });
            Scan();
            Assert.Equal(3, Rows.Count(r => r.RiskLabel == "已关闭"));
            foreach (PcOptRow r in Rows) r.Selected = r.Title == "Twin.lnk" || r.Title == "Twin" && r.Target == "用户启动项（HKCU）";
            Call("StartEnableSelected");
            Assert.Equal("twin.exe", RunValue("Twin"));
            Assert.Equal("shortcut", File.ReadAllText(Path.Combine(folder, "Twin.lnk")));
            Assert.False(File.Exists(moved));
            Assert.Equal(new[] { hklm }, Index());
            Assert.Equal("已关闭", Row("Twin", "系统启动项（32 位）").RiskLabel);
        }

        [Fact]
        public void DisablePrunesTheOldestBackupsToTheKeepCount()
        {
            AppSettings.BackupKeep = 5;
            string moved = Path.Combine(bk, "files", "1_old.lnk");
            Directory.CreateDirectory(Path.GetDirectoryName(moved));
            File.WriteAllText(moved, "");
            File.WriteAllLines(Path.Combine(bk, "index.txt"), new[] { "F|-|-|/x|old.lnk|用户启动文件夹|/x/old.lnk|" + moved }
                .Concat(Enumerable.Range(1, 5).Select(i => "HKCU|HKCU|64|" + Run + "|Old" + i + "|用户启动项（HKCU）|old.exe|")));
            SetRun("DmNew", "new.exe");
            Scan();
            Row("DmNew").Selected = true;
            Call("StartDisableSelected");
            string[] idx = Index();
            Assert.Equal(5, idx.Length);
            Assert.StartsWith("HKCU|HKCU|64|" + Run + "|Old2|", idx[0]);
            Assert.Contains("|DmNew|", idx[4]);
            Assert.False(File.Exists(moved));
            Assert.Equal(5, Rows.Length);
        }

        [Fact]
        public void ResetMovesBackupsToTheDefaultFolder()
        {
            string from = Path.Combine(bk, "custom"), to = AppSettings.DefaultBackupDir;
            if (Directory.Exists(to)) Directory.Delete(to, true);
            string moved = Path.Combine(from, "files", "1_a.lnk");
            Directory.CreateDirectory(Path.GetDirectoryName(moved));
            File.WriteAllText(moved, "a");
            string clash = Path.Combine(from, "files", "2_b.lnk"), clashRow = "F|-|-|/x|b.lnk|用户启动文件夹|/x/b.lnk|" + clash;
            File.WriteAllText(clash, "b");
            Directory.CreateDirectory(Path.Combine(to, "files"));
            File.WriteAllText(Path.Combine(to, "files", "2_b.lnk"), "other");   // cannot be moved: its row keeps the old path
            string reg = "HKCU|HKCU|64|" + Run + "|A|用户启动项（HKCU）|a.exe|";
            File.WriteAllLines(Path.Combine(from, "index.txt"), new[] { reg, "F|-|-|/x|a.lnk|用户启动文件夹|/x/a.lnk|" + moved, clashRow });
            AppSettings.BackupDir = from;
            form.TestShowPage(30);
            WithDialog("PcConfirm", d => { d.DialogResult = DialogResult.OK; }, () => Call("ResetAllSettings"));
            Assert.Equal(to, AppSettings.BackupDir);
            Assert.Equal(to, Ctl<Label>("setPath").Text);
            Assert.Equal(new[] { reg, "F|-|-|/x|a.lnk|用户启动文件夹|/x/a.lnk|" + Path.Combine(to, "files", "1_a.lnk"), clashRow }, Index());
            Assert.Equal("a", File.ReadAllText(Path.Combine(to, "files", "1_a.lnk")));
            Assert.Equal("b", File.ReadAllText(clash));
            Assert.False(File.Exists(Path.Combine(from, "index.txt")));
        }

        [Fact]
        public void LogDaysPrunesOnlyOldDiskmateLogs()
        {
            Directory.CreateDirectory(AppSettings.LogDir);
            string old = Path.Combine(AppSettings.LogDir, "diskmate-20000101.log"), other = Path.Combine(AppSettings.LogDir, "keep-20000101.log");
            string fresh = Path.Combine(AppSettings.LogDir, "diskmate-fresh.log");
            foreach (string f in new[] { old, other, fresh }) File.WriteAllText(f, "x");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-8));
            File.SetLastWriteTime(other, DateTime.Now.AddDays(-8));
            form.TestShowPage(30);
            Ctl<PcSeg>("segLog").Selected = 0;
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(other) && File.Exists(fresh));
            File.Delete(other); File.Delete(fresh);
        }
    }
}
