/*
 * Builds the main window of a disk-cleanup tool and defines what its cleanup scan looks for.
 * BuildScanSteps returns an ordered list of named steps. Each step is a callback that appends
 * CleanItem entries (cache folders, recycle bin, hibernation file, old driver packages) to a
 * shared list. AssignRisk then walks such a list, setting risk, impact and advice per key and
 * pre-checking only risk-0 items. The constructor sets up logging and language, builds the shell
 * (sidebar navigation, top bar, account card, banner, page panels) and the pages, applies the
 * theme and opens page 0. Page indices 0–10 are shared by nav clicks, ShowPage/OpenGated and the
 * F5 handler in OnKeyDown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Security.Principal;

namespace DiskMate {
    public partial class MainForm : Form {
        /// <summary>
        /// Nothing is scanned here. Each ScanStep pairs a localized title with a callback that
        /// takes the shared result list l and appends zero or more items, and the callbacks only do
        /// work when they are invoked.
        /// </summary>
        List<ScanStep> BuildScanSteps() {
            // The five special-folder roots are resolved once, and every callback below captures
            // them, so all steps work from the same paths.
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string win = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            return new List<ScanStep> {
                new ScanStep(I18n.T("step.temp-user"), l => {
                    // Arguments to AddDir are the list, the item key, display name, category,
                    // candidate paths and note. The key string is the one AssignRisk switches on.
                    AddDir(l, "temp-user", "用户临时文件", "临时", new[] { Path.Combine(local, "Temp") }, "程序运行时产生的临时文件，可随时删除");
                }),
                new ScanStep(I18n.T("step.temp-win"), l => {
                    AddDir(l, "temp-win", "系统临时文件", "临时", new[] { Path.Combine(win, "Temp") }, "Windows 临时目录，重启后会自动重建");
                }),

                new ScanStep(I18n.T("step.pkg"), l => {
                    // One item can take several candidate paths: npm is given a roaming and a
                    // local location, and pnpm below gets two store layouts.
                    AddDir(l, "npm", "npm 缓存", "开发", new[] { Path.Combine(roaming, "npm-cache"), Path.Combine(local, "npm-cache") }, "重新安装依赖时会自动重建");
                    AddDir(l, "yarn", "Yarn 缓存", "开发", new[] { Path.Combine(local, "Yarn", "Cache") }, "重新安装依赖时会自动重建");
                    AddDir(l, "pnpm", "pnpm 缓存", "开发", new[] { Path.Combine(local, "pnpm-store"), Path.Combine(local, "pnpm", "store") }, "重新安装依赖时会自动重建");
                }),
                new ScanStep(I18n.T("step.dev"), l => {
                    AddDir(l, "pip", "pip 缓存", "开发", new[] { Path.Combine(local, "pip", "Cache") }, "Python 包缓存");
                    AddDir(l, "nuget", "NuGet 包缓存", "开发", new[] { Path.Combine(profile, ".nuget", "packages") }, ".NET 包缓存");
                    AddDir(l, "gradle", "Gradle 缓存", "开发", new[] { Path.Combine(profile, ".gradle", "caches") }, "Java 构建缓存");
                    AddDir(l, "npminstall", "npm tarball 缓存", "开发", new[] { Path.Combine(profile, ".npminstall_tarball") }, "脚手架下载的包压缩包");
                }),

                new ScanStep(I18n.T("step.crash"), l => {
                    // Per-user crash dumps and the two WER queues under the common data folder are
                    // grouped into a single "crash" item.
                    AddDir(l, "crash", "崩溃转储", "临时", new[] {
                        Path.Combine(local, "CrashDumps"),
                        Path.Combine(common, "Microsoft", "Windows", "WER", "ReportQueue"),
                        Path.Combine(common, "Microsoft", "Windows", "WER", "ReportArchive")
                    }, "程序崩溃时生成的转储文件");
                }),

                new ScanStep(I18n.T("step.updaters"), l => {
                    // Updater folders found by name and the two fixed paths are gathered into one
                    // list first, so they become a single item.
                    var dirs = new List<string>();
                    try {
                        foreach (string d in Directory.EnumerateDirectories(local)) {
                            // Only direct children of the local folder are checked. Lowercasing
                            // makes the match case-insensitive: "Foo-Updater" becomes
                            // "foo-updater" and matches, while "Updater" or "foo-updates" do not.
                            string n = Path.GetFileName(d).ToLowerInvariant();
                            if (n.EndsWith("-updater")) dirs.Add(d);   // 只认「应用名-updater」下载目录，名字带 update 的应用本体不碰
                        }
                    } catch { }
                    // An enumeration error is swallowed by the empty catch, which keeps any
                    // folders added before it. These two fixed paths are appended whether or not
                    // enumeration failed and whether or not they exist.
                    dirs.Add(Path.Combine(local, "Ollama", "updates"));
                    dirs.Add(Path.Combine(local, "electron", "Cache"));
                    AddDir(l, "updaters", "更新器残留安装包", "应用", dirs.ToArray(), "各类应用下载的安装包，装完就没用了");
                }),

                new ScanStep(I18n.T("step.chrome"), l => {
                    // Browser cache paths come from CollectBrowserCache, given the browser's
                    // user-data root, rather than from a fixed list.
                    AddDir(l, "chrome", "Chrome 缓存", "浏览器",
                        CollectBrowserCache(Path.Combine(local, "Google", "Chrome", "User Data")), "需先完全退出 Chrome，否则会被占用");
                }),
                new ScanStep(I18n.T("step.edge"), l => {
                    AddDir(l, "edge", "Edge 缓存", "浏览器",
                        CollectBrowserCache(Path.Combine(local, "Microsoft", "Edge", "User Data")), "需先完全退出 Edge");
                }),

                new ScanStep(I18n.T("step.gfx"), l => {
                    AddDir(l, "thumb", "缩略图 / 图标缓存", "临时", new[] { Path.Combine(local, "Microsoft", "Windows", "Explorer") }, "资源管理器会按需重建");
                    AddDir(l, "d3d", "DirectX 着色器缓存", "临时", new[] { Path.Combine(local, "D3DSCache") }, "游戏与图形程序会按需重建");
                }),
                new ScanStep(I18n.T("step.sys"), l => {
                    AddDir(l, "prefetch", "预读取文件（Prefetch）", "系统", new[] { Path.Combine(win, "Prefetch") }, "首次启动程序会稍慢，之后自动恢复");
                    AddDir(l, "fontcache", "字体缓存", "系统", new[] { Path.Combine(local, "FontCache") }, "系统会按需重新生成");
                }),
                new ScanStep(I18n.T("step.recycle"), l => {
                    // rs stays null if RecycleBinReport throws, so a failed query just yields no
                    // recycle item.
                    Engine.RecycleStat rs = null;
                    try { rs = Engine.RecycleBinReport(); } catch { }  // 不阻塞文件扫描
                    // The item is added only when the reported total is above zero, and that total
                    // becomes its Size.
                    if (rs != null && rs.Total > 0) {
                        l.Add(new CleanItem { Key = "recycle", CatKey = "sys", Name = "回收站", Category = "系统", Size = rs.Total,
                            Note = "清空后无法恢复", Kind = "recycle" });
                    }
                }),
                new ScanStep(I18n.T("step.hiber"), l => {
                    try {
                        // The file is looked for at the root of the drive that holds the system
                        // directory. For C:\Windows\system32, GetPathRoot gives C:\ and the path
                        // becomes C:\hiberfil.sys. Any exception, such as failing to read the
                        // length, is swallowed and no item is added.
                        string hib = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "hiberfil.sys");
                        if (File.Exists(hib)) {
                            l.Add(new CleanItem { Key = "hiber", CatKey = "sys", Name = "休眠文件 hiberfil.sys", Category = "系统", Size = new FileInfo(hib).Length,
                                Note = "关闭后可释放，副作用是快速启动失效", Kind = "hiber" });
                        }
                    } catch { }
                }),
                new ScanStep(I18n.T("step.drivers"), l => {
                    // Only the count and the estimated size of plan.Remove are used. The count
                    // goes into Count and into the name, so 3 entries give "旧驱动包（3 个重复版本）". When
                    // nothing is to be removed, no item is added.
                    var plan = BuildDriverPlan();
                    if (plan.Remove.Count > 0) {
                        l.Add(new CleanItem { Key = "drivers", CatKey = "sys", Count = plan.Remove.Count,
                            Name = "旧驱动包（" + plan.Remove.Count + " 个重复版本）", Category = "系统",
                            Size = plan.EstimatedBytes,
                            Note = "只保留最新版本，正在使用的驱动不会被删", Kind = "drivers" });
                    }
                })
            };
        }

        /// <summary>
        /// Sets Risk, Impact and Advice on each item in place from its Key. Risk 0 covers caches
        /// and temporary data; risk 1 covers browser caches, drivers, hibernation and unknown keys;
        /// risk 2 covers the recycle bin. Every key string passed in BuildScanSteps has its own
        /// case here.
        /// </summary>
        static void AssignRisk(List<CleanItem> list) {
            foreach (var it in list) {
                switch (it.Key) {
                    case "temp-user": case "temp-win":
                        it.Risk = 0;
                        it.Impact = "只删除临时文件，程序下次运行时会自动重建，不涉及任何个人数据。";
                        it.Advice = "放心删，建议每次都勾上。";
                        break;
                    case "npm": case "pip": case "yarn": case "pnpm": case "nuget": case "gradle":
                        it.Risk = 0;
                        it.Impact = "删除的只是包缓存。下次安装依赖会重新下载，耗时变长，但不影响已装好的项目和功能。";
                        it.Advice = "放心删；网络不好时建议保留。";
                        break;
                    case "npminstall":
                        it.Risk = 0;
                        it.Impact = "脚手架下载的压缩包缓存，再次安装时会重新拉取。";
                        it.Advice = "放心删。";
                        break;
                    case "crash":
                        it.Risk = 0;
                        it.Impact = "程序崩溃时生成的转储文件，只在排查崩溃问题时有价值。";
                        it.Advice = "放心删，除非你正在排查某个软件的崩溃。";
                        break;
                    case "updaters":
                        it.Risk = 0;
                        it.Impact = "各类软件下载的安装包，安装完成后就不再使用。";
                        it.Advice = "放心删。";
                        break;
                    case "thumb":
                        it.Risk = 0;
                        it.Impact = "缩略图和图标缓存，资源管理器会按需重建，首次打开图片文件夹会稍慢。";
                        it.Advice = "放心删。";
                        break;
                    case "d3d":
                        it.Risk = 0;
                        it.Impact = "显卡着色器缓存，游戏或图形程序重启后会重新生成。";
                        it.Advice = "放心删；删后首次进游戏可能稍慢。";
                        break;
                    case "prefetch":
                        it.Risk = 0;
                        it.Impact = "系统预读取记录，删除后常用程序首次启动会慢一点，之后自动重建。";
                        it.Advice = "可以删，但收益通常不大。";
                        break;
                    case "fontcache":
                        it.Risk = 0;
                        it.Impact = "字体缓存，系统会按需重建，个别软件首次显示字体可能稍慢。";
                        it.Advice = "放心删。";
                        break;
                    case "edge": case "chrome":
                        it.Risk = 1;
                        it.Impact = "清除网页缓存。书签、密码、登录状态不受影响；离线网页和部分图片需要重新加载。";
                        it.Advice = "先完全退出浏览器再清，否则被占用的文件会被跳过。";
                        break;
                    case "drivers":
                        it.Risk = 1;
                        it.Impact = "删除同型号驱动的历史版本，每个驱动保留最新版。删除后无法回滚到旧驱动，正在使用的驱动会被系统拒绝删除。";
                        it.Advice = "空间紧张时清。清完建议重启一次，确认显示和声音正常。";
                        break;
                    case "hiber":
                        it.Risk = 1;
                        it.Impact = "关闭休眠后不能使用「休眠」，同时「快速启动」失效，开机慢几秒。";
                        it.Advice = "不用休眠的台式机/笔记本可以关，随时能再打开。";
                        break;
                    case "recycle":
                        it.Risk = 2;
                        it.Impact = "回收站里的文件将被永久删除，无法通过任何方式恢复。";
                        it.Advice = "清空前先打开回收站，确认里面没有你还在找的文件。";
                        break;
                    // Keys without a case get middle risk and reuse their own Note as the impact
                    // text, so they start unchecked.
                    default:
                        it.Risk = 1;
                        it.Impact = it.Note;
                        it.Advice = "确认无影响后再删。";
                        break;
                }
                // Checked is assigned unconditionally, so each call overwrites any earlier
                // selection. For example, "npm" (risk 0) becomes checked, while "chrome" (1) and
                // "recycle" (2) become unchecked.
                it.Checked = it.Risk == 0;     // 低风险默认勾选，其余默认不勾
                // Runs only after Risk, Impact, Advice and Checked are all set, so it sees each
                // item's final values.
                LocalizeItem(it);  // 各页面显示英文时，单项风险文案一起翻
            }
        }
        // ---------- 系统激活 ----------
        List<ActInfoRow> actRows = new List<ActInfoRow>();
        Stopwatch actWatch = new Stopwatch(), actPlayWatch = new Stopwatch();
        ActData actData = new ActData();

        /// <summary>
        /// A set, so the same control can be held only once.
        /// </summary>
        readonly HashSet<Control> audited = new HashSet<Control>();
        readonly List<KeyValuePair<LogKind, string>> pendingLog = new List<KeyValuePair<LogKind, string>>();
        string cacheKind = "data";
        readonly List<float> histCpu = new List<float>();
        readonly List<float> histMem = new List<float>();
        readonly List<float> histGpu = new List<float>();
        readonly List<float> histNet = new List<float>();
        /// <summary>
        /// Starts as "home", matching the icon given to pageMark in BuildShell and page 0 shown at
        /// the end of the constructor.
        /// </summary>
        string pageMarkIcon = "home";
        List<CleanItem> all = new List<CleanItem>();
        /// <summary>
        /// Starts at -1, outside the 0–2 range that AssignRisk assigns, so it cannot equal any
        /// item's Risk.
        /// </summary>
        int filterRisk = -1;
        /// <summary>
        /// Starts at -1, the same value the constructor passes to ShowPhase. The Ctrl+F shortcut in
        /// OnKeyDown only acts when this is 1.
        /// </summary>
        int phase = -1;
        Stopwatch pcWatch = new Stopwatch(), pcRunWatch = new Stopwatch();
        readonly List<PcOptRow> startRows = new List<PcOptRow>();
        readonly List<StartItem> startItems = new List<StartItem>();

        public MainForm() {
            // The log folder is created first, and a failed create is ignored. The file name is
            // "diskmate-" plus the local date as yyyyMMdd plus ".log", so each day gets its own
            // file.
            logDir = AppSettings.LogDir;
            try { Directory.CreateDirectory(logDir); } catch { }
            logFile = Path.Combine(logDir, "diskmate-" + DateTime.Now.ToString("yyyyMMdd") + ".log");

            // The saved language is loaded before any I18n.T call below. The Changed handler
            // re-texts the form on every later switch.
            I18n.LoadSaved();
            I18n.Changed += (s, e) => Retext();

            Text = I18n.T("app.title");
            Font = Theme.Base;
            BackColor = Theme.Bg;
            // If the icon can't be extracted, the form keeps its default icon.
            try { Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
            // The minimum is clamped so it never exceeds the starting client size. If WindowSize
            // returned 1000×680 and Theme.P left 1040 and 700 unchanged, MinimumSize would be
            // 1000×680.
            var size = ClientSize = Theme.WindowSize(1288, 853);
            MinimumSize = new Size(Math.Min(Theme.P(1040), size.Width), Math.Min(Theme.P(700), size.Height));
            StartPosition = FormStartPosition.CenterScreen;
            DoubleBuffered = true;
            // With KeyPreview set, OnKeyDown sees keys before the focused child control does, so
            // F5 and Ctrl+F work anywhere on the form.
            KeyPreview = true;
            // WinForms automatic scaling is off; sizes in this class are computed explicitly
            // through Theme.P.
            AutoScaleMode = AutoScaleMode.None;

            // BuildShell runs first because it creates sidebar, mainHost, content and the clean,
            // big, cache, log and personal panels. The theme is applied after the other page
            // builders, and BuildHomePage comes after the theme.
            BuildShell();
            BuildCleanPage();
            BuildBigPage();
            BuildCachePage();
            BuildGamePage();
            BuildPcPage();
            BuildActPage();
            BuildStartPage();
            BuildLogPage();
            BuildSettingsPage();
            Theme.Anim = AppSettings.Animations; ApplyThemeLive(AppSettings.DarkTheme);
            BuildHomePage();
            RefreshDrives();

            // The startup log is written after the window size is set, so the logged width and
            // height are the real ones.
            Log("程序启动  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), LogKind.System);
            Log("管理员权限：" + (IsAdmin() ? "是" : "否"), LogKind.System);
            Log("版本 1.0.2 · 窗口 " + Width + "×" + Height, LogKind.System);

            // Page 0 and phase -1 are shown before the tray is built. HookAudit receives the form
            // last, once every control above exists.
            ShowPage(0);
            ShowPhase(-1);
            AppSettings.PruneLogs();
            BuildTray();
            HookAudit(this);
        }

        /// <summary>
        /// F5 reruns the current page's action: page 2 big-file scan, page 1 cleanup scan, page 4
        /// game hotkey, page 6 activation scan. On any other page nothing runs, but the key is
        /// still marked handled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.KeyCode == Keys.F5) {
                if (activePage == 2) StartBigScan();
                else if (activePage == 1) BeginScan();
                else if (activePage == 4) GameHotkey();
                else if (activePage == 6) ActStartScan();
                e.Handled = true;
            } else if (e.Control && e.KeyCode == Keys.F && activePage == 1 && phase == 1) {
                // Ctrl+F focuses the search box only on page 1 while phase is 1.
                search.FocusInput();
                e.Handled = true;
            }
            // base.OnKeyDown is always called, so KeyDown subscribers still run even after Handled
            // is set.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Any failure in the identity query yields false, so callers see non-admin instead of an
        /// exception.
        /// </summary>
        static bool IsAdmin() {
            try {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            } catch { return false; }
        }

        void BuildShell() {
            sidebar = new Panel { Dock = DockStyle.Left, Width = Theme.P(216), BackColor = Theme.Sidebar };
            sidebar.Paint += (s, e) => PaintSidebar(e.Graphics);
            sidebar.Resize += (s, e) => LayoutSidebar();
            Controls.Add(sidebar);

            // The click handlers below map these buttons to pages 0 home, 1 clean, 2 big, 3 cache,
            // 4 game, 5 pc, 6 activation, 7 startup and 8 log.
            navHome = MakeNav(I18n.T("nav.home"), "home");
            navClean = MakeNav(I18n.T("nav.clean"), "scan");
            navBig = MakeNav(I18n.T("nav.big"), "files");
            navCache = MakeNav(I18n.T("nav.cache"), "trash");
            navGame = MakeNav(I18n.T("nav.game"), "gamepad");
            navPc = MakeNav(I18n.T("nav.pc"), "cpu");
            navAct = MakeNav(PcText.Pick("系统激活", "系統啟用", "Activation"), "seal");
            navStart = MakeNav(I18n.T("nav.start", PcText.Pick("启动管理", "啟動管理", "Startup")), "bolt");
            navLog = MakeNav(I18n.T("nav.log"), "list");

            // The tier set here matches the one passed to OpenGated in each click handler. Home,
            // clean, big and log call ShowPage directly.
            navCache.SetNeed(TierKind.Vip);
            navAct.SetNeed(TierKind.Vip);
            navGame.SetNeed(TierKind.Pro);
            navPc.SetNeed(TierKind.Pro);
            navStart.SetNeed(TierKind.Pro);

            // Tags hold each button's I18n key. navAct gets none; its text comes from PcText.Pick.
            navHome.Tag = "nav.home";
            navClean.Tag = "nav.clean";
            navBig.Tag = "nav.big";
            navCache.Tag = "nav.cache";
            navGame.Tag = "nav.game";
            navPc.Tag = "nav.pc";
            navStart.Tag = "nav.start";
            navLog.Tag = "nav.log";

            navHome.Click += (s, e) => ShowPage(0);
            navClean.Click += (s, e) => ShowPage(1);
            navBig.Click += (s, e) => ShowPage(2);
            navCache.Click += (s, e) => OpenGated(3, TierKind.Vip);
            navGame.Click += (s, e) => OpenGated(4, TierKind.Pro);
            navPc.Click += (s, e) => OpenGated(5, TierKind.Pro);
            navAct.Click += (s, e) => OpenGated(6, TierKind.Vip);
            navStart.Click += (s, e) => OpenGated(7, TierKind.Pro);
            navLog.Click += (s, e) => ShowPage(8);

            btnSet = new FlatButton { Kind = BtnKind.Secondary, Icon = "sliders", Size = new Size(Theme.P(184), Theme.P(34)),
                Font = Theme.Small, Text = I18n.T("set.title", "软件设置") };
            // The settings button opens page 9, which has no nav entry.
            btnSet.Click += (s, e) => ShowPage(9);
            sidebar.Controls.Add(btnSet);

            btnLang = new FlatButton { Kind = BtnKind.Secondary, Size = new Size(Theme.P(184), Theme.P(34)),
                Font = Theme.Small, Text = LangText() };
            btnLang.Click += (s, e) => ShowLangMenu();
            sidebar.Controls.Add(btnLang);

            versionCard = new VersionCard { Size = new Size(Theme.P(184), Theme.P(74)) };
            versionCard.Click += (s, e) => {
                // If an update is already known, its dialog is shown and the click ends; otherwise
                // a new check runs.
                if (CloudUpdate != null) { UpdateDialog.Show(this, CloudUpdate); return; }
                CheckUpdateCard();
            };
            sidebar.Controls.Add(versionCard);

            dmC = new DiskMeter { Letter = 'C' };
            dmD = new DiskMeter { Letter = 'D' };

            lblAdmin = new Label { AutoSize = false, Height = Theme.P(20), ForeColor = Theme.TextSub, Font = Theme.Small,
                Text = IsAdmin() ? I18n.T("admin.yes") : I18n.T("admin.no") };
            lblVersion = new Label { AutoSize = false, Height = Theme.P(16), ForeColor = Theme.TextFaint, Font = Theme.Small,
                Text = "TZ网维系统 1.0.2" };

            // The sidebar is docked left and added first. mainHost fills and is brought to front,
            // and WinForms docks from the back of the z-order forward, so mainHost takes only the
            // space the sidebar leaves.
            mainHost = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg };
            Controls.Add(mainHost);
            mainHost.BringToFront();

            // Unlike the page panels, topbar, bannerHost and content are given no Dock style here.
            topbar = new Panel { BackColor = Theme.Bg };
            topbar.Paint += PaintTopbar;
            mainHost.Controls.Add(topbar);

            pageMark = new PageMark { Icon = "home", BackColor = Theme.Bg };
            topbar.Controls.Add(pageMark);

            lblPageTitle = new Label { AutoSize = false, Location = new Point(Theme.P(94), Theme.P(28)), Size = new Size(Theme.P(520), Theme.P(38)),
                Font = Theme.H1, ForeColor = Theme.Text, BackColor = Theme.Bg, Text = I18n.T("nav.clean") };
            topbar.Controls.Add(lblPageTitle);

            lblPageSub = new Label { AutoSize = false, Location = new Point(Theme.P(94), Theme.P(74)), Size = new Size(Theme.P(620), Theme.P(20)),
                Font = Theme.Small, ForeColor = Theme.TextSub, BackColor = Theme.Bg, Text = "" };
            topbar.Controls.Add(lblPageSub);

            chipAdmin = new Badge { Size = new Size(Theme.P(88), Theme.P(24)), Font = Theme.Small };
            topbar.Controls.Add(chipAdmin);

            btnRescan = new FlatButton { Kind = BtnKind.Secondary };
            Txt(btnRescan, "btn.rescan");
            btnRescan.Icon = "refresh";
            btnRescan.Size = new Size(Theme.P(118), Theme.P(34));
            btnRescan.Visible = false;
            btnRescan.Click += (s, e) => BeginScan();
            topbar.Controls.Add(btnRescan);

            lblLastScan = new Label { AutoSize = true, ForeColor = Theme.TextFaint, Font = Theme.Small, BackColor = Color.Transparent };
            Txt(lblLastScan, "lastScan.none");
            topbar.Controls.Add(lblLastScan);

            accountCard = new AccountCard();
            // The store is loaded before the card is filled. The card starts logged out, and
            // RefreshAccountCard below updates it from the store.
            AuthStore.Load();
            accountCard.UserName = Environment.UserName;
            accountCard.Logged = false;
            accountCard.Expire = "";
            accountCard.StatusYes = I18n.T("account.on", "已登录");
            accountCard.StatusNo = I18n.T("account.off", "未登录");
            accountCard.BackColor = Theme.Bg;
            accountCard.Cursor = Cursors.Hand;
            accountCard.Click += (s, e) => {
                // Logged-in users go to the personal page 10; anyone else gets the account dialog.
                if (AuthStore.Logged) {
                    Log("点击顶栏账号卡 · 进入个人中心", LogKind.Click);
                    ShowPage(10);
                    return;
                }
                Log("点击顶栏账号卡 · 打开账号中心", LogKind.Click);
                OpenAccountDialog();
            };
            topbar.Controls.Add(accountCard);
            // Index 0 brings the account card to the front of topbar's z-order, above the controls
            // added earlier.
            topbar.Controls.SetChildIndex(accountCard, 0);
            RefreshAccountCard();

            // The banner host starts hidden with zero height. Dismissing the banner hides the host
            // again and reruns LayoutMain.
            bannerHost = new Panel { Height = Theme.P(0), Visible = false, BackColor = Theme.Bg,
                Padding = new Padding(Theme.P(24), Theme.P(0), Theme.P(24), Theme.P(12)) };
            mainHost.Controls.Add(bannerHost);

            banner = new Banner { Dock = DockStyle.Fill, Height = Theme.P(48) };
            banner.Dismissed += (s, e) => { bannerHost.Visible = false; LayoutMain(); };
            bannerHost.Controls.Add(banner);

            content = new Panel { BackColor = Theme.Bg, Padding = new Padding(Theme.P(24), Theme.P(0), Theme.P(24), Theme.P(16)) };
            mainHost.Controls.Add(content);

            // Each page panel fills content and starts hidden.
            pageClean = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageClean);
            pageBig = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageBig);
            pageCache = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageCache);
            pageLog = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageLog);
            pageMe = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageMe);

            meView = new PersonalPage { Dock = DockStyle.Fill };
            pageMe.Controls.Add(meView);
            meView.BtnLogout.Click += (s, e) => {
                // The nick is read before Logout so the log line can name the account. An empty
                // nick falls back to a generic label.
                string nick = AuthStore.Nick;
                AuthStore.Logout();
                Log("退出登录 · " + (string.IsNullOrEmpty(nick) ? "当前账号" : nick), LogKind.Warn);
                RefreshAccountCard();
                ShowPage(0);
            };
            meView.LicenseChanged += (s, e) => {
                Log("许可证已绑定 · 当前等级 " + Tier.Label(Tier.Current) + (string.IsNullOrEmpty(AuthStore.License) ? "" : " · " + AuthStore.License), LogKind.Vip);
                RefreshAccountCard();
            };
            meView.LoginSucceeded += (s, e) => {
                Log("登录成功 · " + AuthStore.Nick, LogKind.Ok);
                RefreshAccountCard();
            };
            meView.AuthRequested += mode => {
                // The dialog result is ignored: the card and page info are refreshed however the
                // dialog closed, and the using block disposes it.
                using (var dlg = new AuthDialog(mode)) dlg.ShowDialog(this);
                RefreshAccountCard();
                meView.RefreshInfo();
            };
            meView.AvatarChanged += (s, e) => {
                Log("更新头像 · " + AvatarStore.SavedDir, LogKind.Ok);
                RefreshAccountCard();
            };
            meView.AvatarClicked += (s, e) => Log("点击头像 · 选择新图片", LogKind.Click);
            meView.BtnNick.Click += (s, e) => {
                // Mode 0 is logged as a nickname change and mode 1 as a password change. Refreshes
                // happen only when the dialog returns OK.
                using (var dlg = new ProfileDialog(0)) {
                    if (dlg.ShowDialog(this) == DialogResult.OK) {
                        Log("修改昵称 · " + AuthStore.Nick, LogKind.Ok);
                        RefreshAccountCard();
                        meView.RefreshInfo();
                    }
                }
            };
            meView.BtnPass.Click += (s, e) => {
                using (var dlg = new ProfileDialog(1)) {
                    if (dlg.ShowDialog(this) == DialogResult.OK) {
                        Log("修改密码 · 已保存", LogKind.Ok);
                        RefreshAccountCard();
                        meView.RefreshInfo();
                    }
                }
            };

            // Layout runs once now and then again on every resize of mainHost.
            LayoutSidebar();
            mainHost.Resize += (s, e) => LayoutMain();
            LayoutMain();
            UpdateAdminChip();
            NetTools.WarmAsync();
            // Shown fires only on first display, so the automatic update check waits until the
            // window is visible. It is skipped when VersionCard.ForceLatest is non-empty.
            Shown += (s, e) => {
                if (VersionCard.ForceLatest.Length == 0) CheckUpdateCard();
            };
        }
    }
}
