using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DiskMate
{
    public partial class MainForm
    {
        // ============== 游戏加速页：字段、11 项优化、批量执行 ==============

        private Panel pageGame;
        private CardPanel gameGateIntroCard;
        private GameHeroBadge gateBadge;
        private ScanHero gateHero;
        private PcRing gateRing;
        private ScanStage gateStage, gameGateScanCard;
        private Label lblGateScanTitle, lblGateScanStep, lblGateScanCount, lblGateScanHint;
        private ThinProgress prgGate;
        private System.Windows.Forms.Timer gateTimer;
        private int gateElapsed, gateHold, gateDur;
        private bool gateDone, gameScanFinished, gameBusy, gameScanned;
        private int gameScanTotal, gameScanOk;
        private int gameFilter;
        private List<GameFix> gameFixes;

        const string GameMM = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Multimedia\SystemProfile";
        const string GameSvc = @"SYSTEM\CurrentControlSet\Services";
        const string GameGpu = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers";
        const string GameMetricsKey = @"Control Panel\Desktop\WindowMetrics";
        const string GameExplorerKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
        const string GameBarKey = @"Software\Microsoft\GameBar";
        const string GameCfgKey = @"System\GameConfigStore";
        const string GameDvrKey = @"SOFTWARE\Policies\Microsoft\Windows\GameDVR";
        const string GameDnsKey = GameSvc + @"\Dnscache\Parameters";
        const string GameNicKey = GameSvc + @"\Tcpip\Parameters\Interfaces";
        static readonly string[] GameSvcNames = { "SysMain", "WSearch", "DiagTrack" };
        static readonly string[] GameShaderDirs = { "D3DSCache", Path.Combine("NVIDIA", "DXCache"), Path.Combine("NVIDIA", "GLCache"), Path.Combine("AMD", "DxCache") };
        const long GameShaderLimit = 512L * 1024 * 1024;

        [DllImport("psapi.dll")]
        static extern bool EmptyWorkingSet(IntPtr h);

        private void BuildGameFixes()
        {
            Color c1 = Theme.Primary, c2 = Color.FromArgb(139, 92, 246), c3 = Theme.Low, c4 = Theme.Mid;
            gameFixes = new List<GameFix>
            {
                NewGameFix("bolt", c1, 0, "高性能电源方案|高效能電源計劃|High-performance power plan",
                    "让 CPU 保持高频，减少掉帧|讓 CPU 維持高頻，減少掉幀|Keeps the CPU at full clock to cut frame drops", FixPowerCheck, FixPowerApply),
                NewGameFix("gpu", c1, 1, "硬件加速 GPU 计划|硬體加速 GPU 排程|Hardware-accelerated GPU scheduling",
                    "显卡自行安排渲染，降低延迟|顯示卡自行排程繪製，降低延遲|The GPU schedules its own work for lower latency", FixGpuCheck, FixGpuApply),
                NewGameFix("sparkle", c1, 0, "关闭系统动画|關閉系統動畫|Turn off system animations",
                    "窗口与任务栏不再播放动画|視窗與工作列不再播放動畫|Windows and taskbar stop animating", FixAnimCheck, FixAnimApply),
                NewGameFix("sliders", c2, 1, "后台服务改为手动|背景服務改為手動|Background services to manual",
                    "这几个服务不再随开机运行|這幾個服務不再隨開機執行|These services stop starting with Windows", FixSvcCheck, FixSvcApply),
                NewGameFix("list", c2, 1, "关闭后台窗口程序|關閉背景視窗程式|Close background apps",
                    "请求关闭除微信、QQ 外的窗口程序|請求關閉微信、QQ 以外的視窗程式|Asks apps other than WeChat and QQ to close", FixAppsCheck, FixAppsApply),
                NewGameFix("gamepad", c3, 0, "开启游戏模式、关闭后台录制|開啟遊戲模式、關閉背景錄製|Game Mode on, background capture off",
                    "系统优先照顾游戏，录制不再占用显卡|系統優先照顧遊戲，錄製不再佔用顯示卡|Windows favours the game; capture stops using the GPU", FixModeCheck, FixModeApply),
                NewGameFix("cpu", c3, 0, "提升游戏调度优先级|提升遊戲排程優先順序|Raise game scheduling priority",
                    "提高游戏线程的 CPU 与 GPU 优先级|提高遊戲執行緒的 CPU 與 GPU 優先順序|Higher CPU and GPU priority for games", FixPrioCheck, FixPrioApply),
                NewGameFix("net", c3, 0, "降低网络延迟|降低網路延遲|Lower network latency",
                    "小数据包立即发出，不再合包限流|小封包立即送出，不再合併節流|Small packets leave at once, without batching or throttling", FixNetCheck, FixNetApply),
                NewGameFix("search", c3, 0, "DNS 失败结果不缓存|DNS 失敗結果不快取|Don't cache failed DNS lookups",
                    "解析失败不再被记住|解析失敗不再被記住|Failed lookups are not remembered", FixDnsCheck, FixDnsApply),
                NewGameFix("trash", c4, 0, "清理着色器缓存|清理著色器快取|Clear shader cache",
                    "清掉堆积的缓存，游戏按需重建|清掉堆積的快取，遊戲按需重建|Clears piled-up caches; games rebuild them", FixShaderCheck, FixShaderApply),
                NewGameFix("refresh", c4, 0, "整理内存占用|整理記憶體佔用|Trim memory use",
                    "让后台程序交出闲置内存|讓背景程式交出閒置記憶體|Background apps hand back idle memory", FixMemCheck, FixMemApply),
            };
        }

        static GameFix NewGameFix(string icon, Color accent, int risk, string titles, string descs, Func<GameFix, bool> check, Func<GameFix, string> apply)
        {
            return new GameFix { Icon = icon, Accent = accent, Risk = risk, Titles = titles.Split('|'), Descs = descs.Split('|'), Check = check, Apply = apply };
        }

        // ---------- 注册表小工具：检测只读打开，执行用 CreateSubKey 写入 ----------
        static object GameRegGet(RegistryKey root, string path, string name)
        {
            using (RegistryKey k = root.OpenSubKey(path)) return k == null ? null : k.GetValue(name);
        }

        static void GameRegPut(RegistryKey root, string path, string name, object v)
        {
            using (RegistryKey k = root.CreateSubKey(path)) k.SetValue(name, v, v is string ? RegistryValueKind.String : RegistryValueKind.DWord);
        }

        static bool GameDw(object v, int want) { return v is int && (int)v == want; }
        static string GameNow(string v) { return GT("当前：", "目前：", "Now: ") + v; }
        static string GameOnOff(bool on) { return on ? GT("开", "開", "on") : GT("关", "關", "off"); }

        // 1 电源方案
        static readonly Regex GameGuidRx = new Regex("[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}");
        static bool FixPowerCheck(GameFix f)
        {
            string s = Engine.Capture("powercfg.exe", "/getactivescheme", Engine.Oem) ?? "";
            int a = s.LastIndexOf('('), b = s.LastIndexOf(')');
            f.Note = a >= 0 && b > a ? GameNow(s.Substring(a + 1, b - a - 1)) : "";
            Match m = GameGuidRx.Match(s);
            string g = m.Success ? m.Value.ToLowerInvariant() : "";
            return g == "8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c" || g == "e9a42b02-d5df-448d-aa00-03f14749eb61";
        }

        static string FixPowerApply(GameFix f)
        {
            StringBuilder sb = new StringBuilder();
            int rc = Engine.Run("powercfg.exe", "/setactive SCHEME_MIN", sb, Engine.Oem, 30000);
            if (rc != 0 || !FixPowerCheck(f))
                throw new InvalidOperationException(sb.ToString().Trim().Split('\n')[0].Trim());
            return GT("已切换到高性能", "已切換到高效能", "Switched to high performance");
        }

        // 2 GPU 计划
        static bool FixGpuCheck(GameFix f)
        {
            object v = GameRegGet(Registry.LocalMachine, GameGpu, "HwSchMode");
            f.Note = GameNow(v == null ? GT("未设置", "未設定", "not set") : GameDw(v, 2) ? GT("开启", "開啟", "on") : GT("关闭", "關閉", "off"));
            return GameDw(v, 2);
        }

        static string FixGpuApply(GameFix f)
        {
            GameRegPut(Registry.LocalMachine, GameGpu, "HwSchMode", 2);
            return GT("已开启，重启后生效", "已開啟，重新開機後生效", "Turned on; applies after a restart");
        }

        // 3 系统动画
        static bool FixAnimCheck(GameFix f)
        {
            bool off = string.Equals(GameRegGet(Registry.CurrentUser, GameMetricsKey, "MinAnimate") as string, "0")
                && GameDw(GameRegGet(Registry.CurrentUser, GameExplorerKey, "TaskbarAnimations"), 0);
            f.Note = GameNow(off ? GT("关闭", "關閉", "off") : GT("开启", "開啟", "on"));
            return off;
        }

        static string FixAnimApply(GameFix f)
        {
            GameRegPut(Registry.CurrentUser, GameMetricsKey, "MinAnimate", "0");
            GameRegPut(Registry.CurrentUser, GameExplorerKey, "TaskbarAnimations", 0);
            return GT("已关闭，注销后生效", "已關閉，登出後生效", "Turned off; applies after you sign out");
        }

        // 4 后台服务
        static List<string> GameAutoServices()
        {
            List<string> list = new List<string>();
            foreach (string n in GameSvcNames)
                if (GameDw(GameRegGet(Registry.LocalMachine, GameSvc + "\\" + n, "Start"), 2)) list.Add(n);
            return list;
        }

        static bool FixSvcCheck(GameFix f)
        {
            List<string> auto = GameAutoServices();
            f.Note = GameNow(GT("自动启动：", "自動啟動：", "Auto-start: ") + (auto.Count > 0 ? string.Join("、", auto) : GT("无", "無", "none")));
            return auto.Count == 0;
        }

        static string FixSvcApply(GameFix f)
        {
            List<string> auto = GameAutoServices();
            foreach (string n in auto) GameRegPut(Registry.LocalMachine, GameSvc + "\\" + n, "Start", 3);
            return string.Format(GT("已改为手动：{0}，重启后生效", "已改為手動：{0}，重新開機後生效", "Set to manual: {0}; applies after a restart"), string.Join("、", auto));
        }

        // 5 后台窗口程序
        static List<Process> GameWindowApps()
        {
            List<Process> list = new List<Process>();
            int me = Process.GetCurrentProcess().Id;
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    if (p.Id == me || p.MainWindowHandle == IntPtr.Zero) continue;
                    string n = p.ProcessName.ToLowerInvariant();
                    if (Array.IndexOf(GameKeepNames, n) < 0 && Array.IndexOf(GameProtectNames, n) < 0) list.Add(p);
                }
                catch { }
            }
            return list;
        }

        static bool FixAppsCheck(GameFix f)
        {
            List<Process> apps = GameWindowApps();
            List<string> names = new List<string>();
            for (int i = 0; i < apps.Count && i < 3; i++) names.Add(apps[i].ProcessName);
            f.Note = GameNow(string.Format(GT("{0} 个窗口程序", "{0} 個視窗程式", "{0} windowed apps"), apps.Count) + (names.Count > 0 ? "：" + string.Join("、", names) : ""));
            return apps.Count == 0;
        }

        static string FixAppsApply(GameFix f)
        {
            List<Process> apps = GameWindowApps();
            foreach (Process p in apps) try { p.CloseMainWindow(); } catch { }
            foreach (Process p in apps) try { p.WaitForExit(3000); } catch { }
            return string.Format(GT("已请求关闭 {0} 个程序", "已要求關閉 {0} 個程式", "Asked {0} apps to close"), apps.Count);
        }

        // 6 游戏模式与后台录制
        static bool FixModeCheck(GameFix f)
        {
            bool mode = GameDw(GameRegGet(Registry.CurrentUser, GameBarKey, "AutoGameModeEnabled"), 1);
            bool dvrOff = GameDw(GameRegGet(Registry.CurrentUser, GameCfgKey, "GameDVR_Enabled"), 0)
                && GameDw(GameRegGet(Registry.LocalMachine, GameDvrKey, "AllowGameDVR"), 0);
            f.Note = GameNow(GT("游戏模式 ", "遊戲模式 ", "Game Mode ") + GameOnOff(mode) + " · " + GT("录制 ", "錄製 ", "capture ") + GameOnOff(!dvrOff));
            return mode && dvrOff;
        }

        static string FixModeApply(GameFix f)
        {
            GameRegPut(Registry.CurrentUser, GameBarKey, "AutoGameModeEnabled", 1);
            GameRegPut(Registry.CurrentUser, GameCfgKey, "GameDVR_Enabled", 0);
            GameRegPut(Registry.LocalMachine, GameDvrKey, "AllowGameDVR", 0);
            return GT("已开启游戏模式并关闭录制", "已開啟遊戲模式並關閉錄製", "Game Mode on, capture off");
        }

        // 7 调度优先级
        static bool FixPrioCheck(GameFix f)
        {
            object sr = GameRegGet(Registry.LocalMachine, GameMM, "SystemResponsiveness");
            f.Note = GameNow(string.Format(GT("系统保留 {0}%", "系統保留 {0}%", "{0}% reserved"), sr is int ? (int)sr : 20));
            string t = GameMM + @"\Tasks\Games";
            return sr is int && (int)sr <= 10
                && GameDw(GameRegGet(Registry.LocalMachine, t, "GPU Priority"), 8)
                && GameDw(GameRegGet(Registry.LocalMachine, t, "Priority"), 6)
                && string.Equals(GameRegGet(Registry.LocalMachine, t, "Scheduling Category") as string, "High");
        }

        static string FixPrioApply(GameFix f)
        {
            string t = GameMM + @"\Tasks\Games";
            GameRegPut(Registry.LocalMachine, GameMM, "SystemResponsiveness", 10);
            GameRegPut(Registry.LocalMachine, t, "GPU Priority", 8);
            GameRegPut(Registry.LocalMachine, t, "Priority", 6);
            GameRegPut(Registry.LocalMachine, t, "Scheduling Category", "High");
            return GT("已提升游戏优先级", "已提升遊戲優先順序", "Game priority raised");
        }

        // 8 网络延迟：有地址的网卡
        static List<string> GameNics()
        {
            List<string> list = new List<string>();
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(GameNicKey))
            {
                if (k == null) return list;
                foreach (string sub in k.GetSubKeyNames())
                    using (RegistryKey s = k.OpenSubKey(sub))
                    {
                        if (s == null) continue;
                        string[] ips = s.GetValue("IPAddress") as string[];
                        if (GameNicAddr(s.GetValue("DhcpIPAddress") as string) || (ips != null && ips.Length > 0 && GameNicAddr(ips[0])))
                            list.Add(GameNicKey + "\\" + sub);
                    }
            }
            return list;
        }

        static bool GameNicAddr(string ip) { return !string.IsNullOrEmpty(ip) && ip != "0.0.0.0"; }

        static bool FixNetCheck(GameFix f)
        {
            bool unthrottled = GameDw(GameRegGet(Registry.LocalMachine, GameMM, "NetworkThrottlingIndex"), unchecked((int)0xFFFFFFFF));
            int todo = 0;
            foreach (string nic in GameNics())
                if (!GameDw(GameRegGet(Registry.LocalMachine, nic, "TcpAckFrequency"), 1) || !GameDw(GameRegGet(Registry.LocalMachine, nic, "TCPNoDelay"), 1)) todo++;
            f.Note = GameNow(GT("限流 ", "節流 ", "throttling ") + GameOnOff(!unthrottled) + " · " + string.Format(GT("{0} 个网卡待调整", "{0} 個網卡待調整", "{0} adapters to tune"), todo));
            return unthrottled && todo == 0;
        }

        static string FixNetApply(GameFix f)
        {
            GameRegPut(Registry.LocalMachine, GameMM, "NetworkThrottlingIndex", unchecked((int)0xFFFFFFFF));
            List<string> nics = GameNics();
            foreach (string nic in nics)
            {
                GameRegPut(Registry.LocalMachine, nic, "TcpAckFrequency", 1);
                GameRegPut(Registry.LocalMachine, nic, "TCPNoDelay", 1);
            }
            return string.Format(GT("已关闭限流，调整 {0} 个网卡", "已關閉節流，調整 {0} 個網卡", "Throttling off, {0} adapters tuned"), nics.Count);
        }

        // 9 DNS 失败缓存
        static bool FixDnsCheck(GameFix f)
        {
            object v = GameRegGet(Registry.LocalMachine, GameDnsKey, "MaxNegativeCacheTtl");
            f.Note = GameNow(GT("失败缓存 ", "失敗快取 ", "failed-lookup cache ") + (v is int ? string.Format(GT("{0} 秒", "{0} 秒", "{0} s"), (int)v) : GT("默认", "預設", "default")));
            return GameDw(v, 0);
        }

        static string FixDnsApply(GameFix f)
        {
            GameRegPut(Registry.LocalMachine, GameDnsKey, "MaxNegativeCacheTtl", 0);
            string r = NetTools.Flush();
            if (r != "") throw new InvalidOperationException(r);
            return GT("已设置并清空解析缓存", "已設定並清空解析快取", "Set, and the DNS cache flushed");
        }

        // 10 着色器缓存
        static long GameShaderSize()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            long sum = 0;
            foreach (string d in GameShaderDirs) sum += Engine.DirSize(Path.Combine(root, d));
            return sum;
        }

        static bool FixShaderCheck(GameFix f)
        {
            long size = GameShaderSize();
            f.Note = GameNow(Theme.Fmt(size));
            return size < GameShaderLimit;
        }

        static string FixShaderApply(GameFix f)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            long freed = 0;
            foreach (string d in GameShaderDirs) freed += Engine.ClearDir(Path.Combine(root, d), null);
            return GT("已释放 ", "已釋放 ", "Freed ") + Theme.Fmt(freed);
        }

        // 11 内存占用
        static bool FixMemCheck(GameFix f)
        {
            float load = Hardware.MemLoadPercent();
            f.Note = GameNow(string.Format(GT("内存占用 {0}%", "記憶體佔用 {0}%", "memory in use {0}%"), load >= 0 ? ((int)Math.Round(load)).ToString() : "—"));
            return load >= 0 && load < 75;
        }

        static string FixMemApply(GameFix f)
        {
            int n = 0, me = Process.GetCurrentProcess().Id;
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    string name = p.ProcessName.ToLowerInvariant();
                    if (p.Id == me || Array.IndexOf(GameKeepNames, name) >= 0 || Array.IndexOf(GameProtectNames, name) >= 0) continue;
                    if (EmptyWorkingSet(p.Handle)) n++;
                }
                catch { }
                finally { p.Dispose(); }
            }
            return string.Format(GT("已整理 {0} 个进程", "已整理 {0} 個處理程序", "Trimmed {0} processes"), n);
        }

        // ---------- 批量执行：GameRunWindow 显示每项的进度与结果 ----------
        private void RunGameBatch(List<GameFix> fixes, bool userStarted)
        {
            if (gameBusy) return;
            gameBusy = true;
            btnGameScan.Enabled = false;
            btnGameAll.Enabled = false;
            btnGameRun.Enabled = false;
            prgGame.Visible = true;
            prgGame.Marquee = false;
            prgGame.Value = 0;
            Log((userStarted ? "游戏优化：开始执行 " : "游戏优化：重试失败项 ") + fixes.Count + " 项", LogKind.Click);
            GameRunWindow win = new GameRunWindow(fixes, this);
            win.Show(this);
            Stopwatch sw = Stopwatch.StartNew();
            Action<Action> post = delegate(Action a)
            {
                try { BeginInvoke(new Action(delegate { if (!win.IsDisposed) a(); })); } catch { }
            };

            new Thread(delegate()
            {
                int n = fixes.Count, ok = 0, fail = 0;
                List<GameFix> failed = new List<GameFix>();
                for (int i = 0; i < n; i++)
                {
                    GameFix f = fixes[i];
                    int done = i + 1;
                    SetFixState(f, 2, null);
                    post(delegate { win.MarkRunning(f); });
                    string msg;
                    bool good = true;
                    try { msg = f.Apply(f) ?? ""; }
                    catch (Exception ex)
                    {
                        good = false;
                        msg = ex is UnauthorizedAccessException || ex is SecurityException
                            ? GT("需要管理员权限", "需要系統管理員權限", "Needs administrator rights") : ex.Message;
                    }
                    bool now = false;
                    if (good) { try { now = f.IsDone(); } catch { now = false; } }
                    SetFixState(f, good ? (now ? 4 : 5) : 3, null);
                    if (good) ok++; else { fail++; failed.Add(f); }
                    double secs = sw.Elapsed.TotalSeconds;
                    post(delegate
                    {
                        win.MarkResult(f, good, msg);
                        win.SetProgress(done, n, secs);
                        Log(f.Title + "：" + (good ? "成功" : "失败") + (msg.Length > 0 ? " · " + msg : ""), good ? LogKind.Ok : LogKind.Err);
                    });
                    UpdateProgress(done / (double)n, string.Format(GT("正在优化 {0} / {1}", "正在優化 {0} / {1}", "Applying {0} of {1}"), done, n));
                }
                double total = sw.Elapsed.TotalSeconds;
                try
                {
                    BeginInvoke(new Action(delegate
                    {
                        if (!win.IsDisposed)
                        {
                            win.SetDone(ok, fail, total);
                            if (fail > 0) win.SetRetryAction(() => RunGameBatch(failed, false));
                            List<string> parts = new List<string>();
                            if (fixes.Exists(x => x.State == 5))
                                parts.Add(GT("部分项目需重启或注销后生效", "部分項目需重新開機或登出後生效", "Some changes apply after a restart or sign-out"));
                            if (fail > 0 && !IsAdmin())
                                parts.Add(GT("未以管理员身份运行", "未以系統管理員身分執行", "Not running as administrator"));
                            win.SetNotice(string.Join(" · ", parts));
                        }
                        gameBusy = false;
                        btnGameScan.Enabled = true;
                        btnGameAll.Enabled = true;
                        prgGame.Visible = false;
                        ApplyGameFilter();
                        UpdateGameSelection();
                        SetGameState(string.Format(GT("完成：成功 {0} 项，失败 {1} 项", "完成：成功 {0} 項，失敗 {1} 項", "Done: {0} applied, {1} failed"), ok, fail));
                        Log("游戏优化完成：成功 " + ok + " 项，失败 " + fail + " 项", fail > 0 ? LogKind.Warn : LogKind.Ok);
                    }));
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        private void GameRelang()
        {
            if (btnGameRun == null) return;
            btnGameRun.Text = GameText.T("run");
            btnGameScan.Text = GT("重新扫描", "重新掃描", "Rescan");
            if (!gameScanned) SetGameState(GameText.T(gameBusy ? "scanning" : "idle"));
            UpdateGameSelection();
            RefreshGameChips();
            GameGateRelang();
        }
    }
}
