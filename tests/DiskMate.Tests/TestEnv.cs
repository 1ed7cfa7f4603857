using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono wants one thread at a time: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiskMate.Tests
{
    // Throw-away folders for every test: test.runsettings points HOME, XDG_*, MONO_REGISTRY_PATH and the
    // stand-ins' state at /tmp/diskmate-test (laid out by stubs/build.sh), so no test touches a real home.
    internal static class TestEnv
    {
        public static readonly string Root = "/tmp/diskmate-test";

        static TestEnv()
        {
            if (!(Environment.GetEnvironmentVariable("HOME") ?? "").StartsWith(Root))
                throw new InvalidOperationException("tests must run through test.runsettings (HOME under " + Root + ")");
            Directory.CreateDirectory(Path.Combine(Root, "work"));
            Environment.CurrentDirectory = Path.Combine(Root, "work");
        }

        // A fresh, empty folder under the run folder.
        public static string Dir(string name)
        {
            string d = Path.Combine(Root, "work", name);
            if (Directory.Exists(d)) Directory.Delete(d, true);
            Directory.CreateDirectory(d);
            return d;
        }

        // Every MainForm subscribes to the static I18n.Changed and the program never needs to let go (it has one window);
        // tests make many, so before a language switch the disposed ones of earlier tests are taken off.
        public static void ForgetDisposedForms()
        {
            var f = typeof(I18n).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static);
            var all = f.GetValue(null) as EventHandler;
            if (all == null) return;
            foreach (Delegate h in all.GetInvocationList())
                if (h.Target is Control && ((Control)h.Target).IsDisposed) I18n.Changed -= (EventHandler)h;
        }

        // Pumps the UI until done() holds or the time runs out; returns done().
        public static bool Pump(Func<bool> done, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
            return done();
        }
    }
}
