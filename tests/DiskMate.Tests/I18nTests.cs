using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace DiskMate.Tests
{
    public class I18nTests : IDisposable
    {
        static readonly string Local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYLAREX");
        static readonly string Ini = Path.Combine(Local, "settings.ini");

        public I18nTests()
        {
            Assert.StartsWith(TestEnv.Root, Ini);
            TestEnv.ForgetDisposedForms();
            Clean();
        }

        public void Dispose()
        {
            Clean();
            I18n.Lang = "zh-CN";
        }

        static void Clean()
        {
            if (Directory.Exists(Ini)) Directory.Delete(Ini);
            if (File.Exists(Ini)) File.Delete(Ini);
            string roam = I18n.FallbackSettingsPath;
            if (File.Exists(roam)) File.Delete(roam);
            typeof(AppSettings).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Reload();
        }

        // AppSettings reads its file once, in the static constructor: run it again.
        static void Reload() { typeof(AppSettings).TypeInitializer.Invoke(null, null); }

        [Fact]
        public void T_FallsBackToEnglishThenKeyOrFallback()
        {
            I18n.Lang = "de-DE";
            Assert.Equal("Autostart", I18n.T("nav.start"));
            Assert.Equal("Activation", I18n.T("nav.act"));      // only zh-CN, zh-TW, en-US carry it
            Assert.Equal("no.such.key", I18n.T("no.such.key"));
            Assert.Equal("fb", I18n.T("no.such.key", "fb"));
            I18n.Lang = "zh-TW";
            Assert.Equal("系統啟用", I18n.T("nav.act"));
            I18n.Set("xx-XX");
            Assert.Equal("zh-CN", I18n.Lang);
        }

        [Fact]
        public void Values_KeepTrailingSpaceAndNameSylarex()
        {
            I18n.Lang = "en-US";
            Assert.Equal("Expires: ", I18n.T("auth.expire.prefix"));
            Assert.Equal("New version: ", I18n.T("ver.latest.prefix"));
            Assert.Equal("Close SYLAREX", I18n.T("exit.title"));
            Assert.Contains(@"\SYLAREX\settings.ini", I18n.T("set.sub"));
            foreach (string code in I18n.Codes)
            {
                I18n.Lang = code;
                Assert.DoesNotContain("TZ", I18n.T("exit.title"));
                Assert.NotEqual("page.start.sub", I18n.T("page.start.sub"));
            }
        }

        [Fact]
        public void Save_KeepsLangAndOtherLines_AndReadsBack()
        {
            I18n.Set("ja-JP");
            File.AppendAllText(Ini, "api=http://127.0.0.1:9\n");
            AppSettings.LogDays = 7;
            AppSettings.ThemeMode = "dark";
            AppSettings.Save();
            Assert.True(AppSettings.VerifySaved());
            I18n.Set("ko-KR");                                  // I18n keeps AppSettings' lines in turn
            string text = File.ReadAllText(Ini);
            Assert.Contains("lang=ko-KR", text);
            Assert.Contains("logDays=7", text);

            Reload();
            I18n.Lang = "zh-CN";
            I18n.LoadSaved();
            Assert.Equal("ko-KR", I18n.Lang);
            Assert.Equal(7, AppSettings.LogDays);
            Assert.True(AppSettings.DarkTheme);
            Assert.Equal("http://127.0.0.1:9", AppSettings.ApiBase);
        }

        [Fact]
        public void Load_BadValuesGiveDefaults()
        {
            Directory.CreateDirectory(Local);
            File.WriteAllText(Ini, "logDays=8\nbackupKeep=abc\nanim=yes\ntheme=purple\nrecycle=1\nbackupDir=\n");
            Reload();
            Assert.Equal(30, AppSettings.LogDays);
            Assert.Equal(10, AppSettings.BackupKeep);
            Assert.True(AppSettings.Animations);
            Assert.Equal("light", AppSettings.ThemeMode);
            Assert.True(AppSettings.UseRecycle);
            Assert.Equal(AppSettings.DefaultBackupDir, AppSettings.BackupDir);
            Assert.Equal("", AppSettings.PingTarget);
        }

        [Fact]
        public void TrySaveRaw_FallsBackToAppDataWhenLocalIsBlocked()
        {
            Directory.CreateDirectory(Ini);                     // a folder where the file should be
            Assert.True(AppSettings.TrySaveRaw("lang=en-US\n"));
            Assert.Equal(I18n.FallbackSettingsPath, AppSettings.ActivePath);
            Assert.Equal("lang=en-US\n", File.ReadAllText(I18n.FallbackSettingsPath));
        }

        [Fact]
        public void MigrateBackups_MovesFilesAndRewritesPaths()
        {
            string from = TestEnv.Dir("bk-from"), to = Path.Combine(TestEnv.Dir("bk-to"), "new");
            string moved = Path.Combine(from, "files", "1_a.lnk");
            Directory.CreateDirectory(Path.GetDirectoryName(moved));
            File.WriteAllText(moved, "x");
            File.WriteAllText(Path.Combine(from, "index.txt"), "F|-|-|dir|a.lnk|src|cmd|" + moved + "\nHKCU|64|Foo|cmd|\n");
            AppSettings.MigrateBackups(from, to);
            Assert.True(File.Exists(Path.Combine(to, "files", "1_a.lnk")));
            Assert.False(File.Exists(Path.Combine(from, "index.txt")));
            string[] rows = File.ReadAllLines(Path.Combine(to, "index.txt"));
            Assert.Equal("F|-|-|dir|a.lnk|src|cmd|" + Path.Combine(to, "files", "1_a.lnk"), rows[0]);
            Assert.Equal("HKCU|64|Foo|cmd|", rows[1]);
        }

        [Fact]
        public void PruneLogs_DeletesOnlyOldLogs()
        {
            Directory.CreateDirectory(AppSettings.LogDir);
            string old = Path.Combine(AppSettings.LogDir, "diskmate-20000101.log"), fresh = Path.Combine(AppSettings.LogDir, "diskmate-new.log");
            File.WriteAllText(old, "");
            File.WriteAllText(fresh, "");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-31));
            AppSettings.LogDays = 30;
            AppSettings.PruneLogs();
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
            File.Delete(fresh);
        }
    }
}
