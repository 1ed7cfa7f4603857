/*
 * Builds and drives the game tuning page of the main form: an entry gate with an intro screen and
 * a timed scan animation, then a toolbar over a grid of cards, one card per GameFix. The start
 * button or F5 starts the animation and StartGameScan together, and a background thread calls
 * IsDone on each fix, sets State to 1 (already done) or 0 (can be applied) and posts card
 * refreshes back through BeginInvoke. The shared flags gameBusy, gameScanned and gameScanFinished
 * keep the parts in step: the animation stops at 90% until the scan reports finished, and the
 * toolbar stays locked while busy. After a two second hold ShowGameWork reveals the cards, and
 * RunGameFixes hands the ticked, not yet applied fixes to RunGameBatch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Pipes;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DiskMate
{
    public partial class MainForm
    {
        #region 网吧游戏加速

        private PcRing gameRing;
        private ThinProgress prgGame;
        private Label lblGameState, lblGameDesc, lblGameEmpty;
        private CardPanel gameBar, gameSeg;
        /// <summary>
        /// The three filter chips inside gameSeg; each passes its own index 0, 1 or 2 to
        /// SetGameFilter.
        /// </summary>
        private FlatButton[] gameChips;
        private FlatButton btnGameAll, btnGameRun, btnGameScan;
        private ScrollPanel gameScroll;
        /// <summary>
        /// One card per entry of gameFixes, in the order BuildGamePage creates them; LayoutGamePage
        /// decides the order on screen.
        /// </summary>
        private List<GameCard> gameCards;
        /// <summary>
        /// Two full-page panels on pageGame: the intro with the start button, and the scan progress
        /// view. At most one is shown at a time.
        /// </summary>
        private Panel gameGateIntro, gameGateScan;
        private Label lblGateTitle, lblGateDesc, lblGateHint, lblGateFeatures;
        private FlatButton btnGameGateStart;

        /// <summary>入口引导 + 扫描面板</summary>
        private void BuildGameGate()
        {
            // The intro card is laid out against a 700 px wide design, so positions are centred
            // with (700 - width) / 2 before LayoutGameGate adjusts them to the real card width.
            Color pageBg = Theme.Bg;
            gameGateIntro = new Panel { Dock = DockStyle.Fill, BackColor = pageBg, Visible = false };
            pageGame.Controls.Add(gameGateIntro);

            gameGateIntroCard = new CardPanel { Radius = Theme.P(18) };
            gameGateIntro.Controls.Add(gameGateIntroCard);

            gateBadge = new GameHeroBadge { Location = new Point((Theme.P(700) - Theme.P(60)) / 2, Theme.P(34)) };
            gameGateIntroCard.Controls.Add(gateBadge);

            lblGateTitle = new Label
            {
                AutoSize = false, BackColor = Theme.Surface,
                TextAlign = ContentAlignment.MiddleCenter, Font = Theme.F(17.5f, FontStyle.Bold),
                ForeColor = Theme.Text, Location = new Point(0, Theme.P(106)), Size = new Size(Theme.P(700), Theme.P(36)),
                Text = GT("先扫描，再决定优化什么", "先掃描，再決定優化什麼", "Scan first, then pick what to tune"),
            };
            gameGateIntroCard.Controls.Add(lblGateTitle);

            lblGateDesc = new Label
            {
                AutoSize = false, BackColor = Theme.Surface,
                TextAlign = ContentAlignment.TopCenter, ForeColor = Theme.TextSub, Font = Theme.F(9f),
                Location = new Point(Theme.P(46), Theme.P(148)), Size = new Size(Theme.P(608), Theme.P(48)),
                Text = GT("扫描会把电源、显卡、后台服务、网络与内存相关的设置逐项检查，并标出每一项当前的状态和优化后能带来什么。没有你的勾选，一项设置都不会改。",
                          "掃描會把電源、顯卡、背景服務、網路與記憶體相關的設定逐項檢查，並標出每一項目前的狀態和優化後能帶來什麼。沒有你的勾選，一項設定都不會改。",
                          "The scan checks power, graphics, background services, network and memory settings one by one, and shows each item's current state and what tuning it can give you. Nothing changes until you tick it."),
            };
            gameGateIntroCard.Controls.Add(lblGateDesc);

            lblGateFeatures = new Label
            {
                AutoSize = false, BackColor = Theme.Surface,
                TextAlign = ContentAlignment.MiddleCenter, ForeColor = Theme.Primary, Font = Theme.Small,
                Location = new Point(0, Theme.P(204)), Size = new Size(Theme.P(700), Theme.P(24)),
                Text = GT("只读检测 · 标注收益与风险 · 勾选后才执行 · 随时可还原",
                          "唯讀偵測 · 標註收益與風險 · 勾選後才執行 · 隨時可還原",
                          "Read only · benefits and risks shown · apply only what you tick · reversible"),
            };
            gameGateIntroCard.Controls.Add(lblGateFeatures);

            btnGameGateStart = new FlatButton
            {
                Kind = BtnKind.Primary, Icon = "scan",
                Text = GT("开始扫描", "開始掃描", "Start scan"),
                Size = new Size(Theme.P(196), Theme.P(46)), Radius = 11, Font = Theme.F(10.5f, FontStyle.Bold),
                Location = new Point((Theme.P(700) - Theme.P(196)) / 2, Theme.P(246)),
            };
            // Both this button and the ScanHero button below start the same gated scan.
            btnGameGateStart.Click += delegate { StartGameGateScan(); };
            gameGateIntroCard.Controls.Add(btnGameGateStart);

            lblGateHint = new Label
            {
                AutoSize = false, BackColor = Theme.Surface,
                TextAlign = ContentAlignment.MiddleCenter, ForeColor = Theme.TextFaint, Font = Theme.Small,
                Location = new Point(0, Theme.P(306)), Size = new Size(Theme.P(700), Theme.P(22)),
                Text = GT("扫描只读取系统状态，不会修改任何设置 · 按 F5 也可以开始",
                          "掃描只讀取系統狀態，不會修改任何設定 · 按 F5 也可以開始",
                          "Scanning only reads system state · press F5 to start"),
            };
            gameGateIntroCard.Controls.Add(lblGateHint);
            // The intro card stays hidden, so the ScanHero added below is what the intro panel
            // shows. The card is still sized and relabelled by LayoutGameGate and GameGateRelang.
            gameGateIntroCard.Visible = false;


            gateHero = new ScanHero("gamepad",
                "先扫描，再决定优化什么",
                "检查后台进程、显卡与电源方案、系统动画、网络延迟和内存占用，逐项给出当前状态和优化后的效果。没有你的勾选，一项设置都不会改。",
                "只读检测 · 标注收益与风险 · 勾选后才执行 · 随时可还原",
                "开始扫描",
                "扫描只读取系统状态，不会修改任何设置 · 全程约 15 秒",
                new string[] { "bolt", "gpu", "net" },
                new string[] {
                    "后台进程、开机自启与内存占用",
                    "显卡模式、电源方案与系统动画",
                    "网络延迟、DNS 与游戏模式策略",
                },
                new string[] { "search", "list", "check" },
                new string[] {
                    "只读扫描", "逐项可勾选", "改完可还原",
                },
                new Color[] { Theme.Primary, Theme.RiskColor(0), Theme.RiskColor(1) });
            gateHero.Button.Click += delegate { StartGameGateScan(); };
            gameGateIntro.Controls.Add(gateHero);

            // Scan view: a ScanStage wrapping the ring. The label, bar and count fields below are
            // aliases of the stage's own parts, so later updates through these names change the
            // stage directly.
            gameGateScan = new Panel { Dock = DockStyle.Fill, BackColor = pageBg, Visible = false };
            pageGame.Controls.Add(gameGateScan);

            gateRing = new PcRing { Caption = "扫描中", Size = new Size(Theme.P(124), Theme.P(124)) };
            gateStage = new ScanStage("gamepad", false, gateRing) { Name = "gateScanStage" };
            gameGateScanCard = gateStage;
            gameGateScan.Controls.Add(gameGateScanCard);
            lblGateScanTitle = gateStage.Title;
            lblGateScanTitle.Text = GT("正在扫描可优化项", "正在掃描可優化項", "Scanning for tweaks");
            lblGateScanStep = gateStage.Step;
            lblGateScanStep.Text = GT("正在读取电源与显卡设置…", "正在讀取電源與顯卡設定…", "Reading power and graphics settings…");
            prgGate = gateStage.Bar;
            lblGateScanCount = gateStage.Pct;
            // Placeholder total until StartGameGateScan writes the real count of gameFixes.
            lblGateScanCount.Text = "0 / 11";
            lblGateScanHint = gateStage.Foot;
            lblGateScanHint.Text = GT("扫描只读取系统状态，不会修改任何设置", "掃描只讀取系統狀態，不會修改任何設定", "Scanning only reads system state");

            LayoutGameGate();
            // The page's Resize event re-centres both gate cards. BuildGamePage hooks a separate
            // handler for the card grid.
            pageGame.Resize += (s, ee) => LayoutGameGate();
        }

        private void LayoutGameGate()
        {
            // Returns early if the gate is not built yet, because the Resize handler can fire
            // before that.
            if (pageGame == null || gameGateIntroCard == null || gameGateScanCard == null) return;
            // Page size is clamped to at least 320 by 240 scaled pixels, so a collapsed page still
            // yields positive card sizes.
            int pw = Math.Max(Theme.P(320), pageGame.ClientSize.Width);
            int ph = Math.Max(Theme.P(240), pageGame.ClientSize.Height);

            // The intro card is at most 700 by 372 and shrinks with a 12 px side and 8 px vertical
            // margin. The scan card stays between 620 and 920 wide and 430 and 610 high. For
            // example, pw = 800 gives a scan width of min(920, max(620, 776)) = 776, and pw = 500
            // gives 620, wider than the page.
            gameGateIntroCard.Size = new Size(Math.Min(Theme.P(700), pw - Theme.P(24)), Math.Min(Theme.P(372), ph - Theme.P(16)));
            gameGateScanCard.Size = new Size(Math.Min(Theme.P(920), Math.Max(Theme.P(620), pw - Theme.P(24))), Math.Min(Theme.P(610), Math.Max(Theme.P(430), ph - Theme.P(16))));
            // Max(0, ...) keeps a card that is larger than the page pinned to the top left instead
            // of at a negative offset; with pw = 500 and width 620 the left edge becomes 0, not
            // -60.
            gameGateIntroCard.Location = new Point(Math.Max(0, (pw - gameGateIntroCard.Width) / 2), Math.Max(0, (ph - gameGateIntroCard.Height) / 2));
            gameGateScanCard.Location = new Point(Math.Max(0, (pw - gameGateScanCard.Width) / 2), Math.Max(0, (ph - gameGateScanCard.Height) / 2));
            if (gateHero != null)
            {
                // The ScanHero uses the same size rules as the scan card, so the intro and scan
                // views line up when switching between them.
                int sw = Math.Min(Theme.P(920), Math.Max(Theme.P(620), pw - Theme.P(24)));
                int sh = Math.Min(Theme.P(610), Math.Max(Theme.P(430), ph - Theme.P(16)));
                gateHero.Size = new Size(sw, sh);
                gateHero.Location = new Point(Math.Max(0, (pw - sw) / 2), Math.Max(0, (ph - sh) / 2));
                gateHero.Relayout();
            }
            int cw = gameGateIntroCard.Width;
            lblGateTitle.Width = cw;
            lblGateFeatures.Width = cw;
            lblGateHint.Width = cw;
            // The description keeps a 46 px inset on each side, 92 in total, matching its Left
            // below.
            lblGateDesc.Width = cw - Theme.P(92);
            lblGateDesc.Left = Theme.P(46);
            btnGameGateStart.Left = (cw - btnGameGateStart.Width) / 2;
            gateBadge.Left = (cw - gateBadge.Width) / 2;
            gameGateScanCard.Relayout();
        }

        /// <summary>进游戏页：先显示扫描引导（开始按钮），待用户确认再扫描</summary>
        private void EnterGamePage()
        {
            // Nothing is done before BuildGameGate has run.
            if (gameGateIntro == null) return;
            // Leaves a running gated scan on screen rather than resetting it to the intro when the
            // page is entered again.
            if (gameBusy && gameGateScan != null && gameGateScan.Visible) return;
            if (gameBar != null) gameBar.Visible = false;
            gameGateIntro.Visible = true;
            gameGateScan.Visible = false;
            if (gameScroll != null) gameScroll.Visible = false;
            gameGateIntro.BringToFront();
            gameGateScan.BringToFront();
            // After a completed scan the buttons read as a rescan. gameScanned is cleared again
            // whenever StartGameScan begins.
            btnGameGateStart.Text = gameScanned ? GT("重新扫描", "重新掃描", "Scan again") : GT("开始扫描", "開始掃描", "Start scan");
            if (gateHero != null) gateHero.Button.Text = gameScanned ? "重新扫描" : "开始扫描";
        }

        /// <summary>「开始扫描」+F5：隐藏引导，开始扫描动画并做真实扫描，满足条件后进入优化面板</summary>
        private void StartGameGateScan()
        {
            // gameBusy blocks a second scan while the worker thread from StartGameScan is still
            // running.
            if (gameGateIntro == null || gameBusy) return;
            if (gameBar != null) gameBar.Visible = false;
            gameGateIntro.Visible = false;
            gameGateScan.Visible = true;
            gameGateScan.BringToFront();

            // Resets all animation state; gateDone decides whether GateTick is still animating or
            // counting the final hold.
            gateElapsed = 0; gateHold = 0; gateDone = false;
            gameScanFinished = false;
            gameScanTotal = 0; gameScanOk = 0;
            // gateDur is the animation length in ms, from 4000 to 10000, since Next's upper bound
            // is exclusive.
            gateDur = 4000 + new Random(Environment.TickCount).Next(0, 6001); // 随机 4-10s
            gateRing.Caption = "扫描中"; gateRing.Value = 0;
            prgGate.Value = 0;
            lblGateScanTitle.Text = GT("正在扫描可优化项", "正在掃描可優化項", "Scanning for tweaks"); lblGateScanTitle.ForeColor = Theme.Text;
            lblGateScanStep.Text = GT("正在读取电源与显卡设置…", "正在讀取電源與顯卡設定…", "Reading power and graphics settings…");
            // The total falls back to 11 when gameFixes is null; otherwise it is the real number
            // of fixes.
            lblGateScanCount.Text = "0 / " + (gameFixes == null ? 11 : gameFixes.Count).ToString();

            // The timer and its Tick handler are created once and reused, so repeated scans never
            // attach GateTick twice. A 33 ms interval is about 30 frames per second.
            if (gateTimer == null) { gateTimer = new System.Windows.Forms.Timer { Interval = 33 }; gateTimer.Tick += GateTick; }
            gateTimer.Start();

            // 同时开始真实扫描；只有扫描结束（gameScanFinished）后才允许到 100%
            StartGameScan();
        }

        /// <summary>
        /// Timer tick on the UI thread that advances the fake progress, switches step text by
        /// phase, and after completion waits 2000 ms before opening the tuning panel.
        /// </summary>
        private void GateTick(object sender, EventArgs e)
        {
            gateElapsed += 33;
            // t is the share of gateDur elapsed, capped at 1. For example, with gateDur 6000 and
            // 3000 ms elapsed, t = 0.5 and p = 0.45, which shows the network step.
            float t = Math.Min(1f, (float)gateElapsed / gateDur);

            // 动画在扫描真正结束之前最多走到 90%；真实扫描结束后才推到 100%
            float p = 0.9f * t;
            // Full progress needs both the timed animation to end and GameScanMarkFinished to have
            // run. If the scan is slow, p holds at 0.9 and the text stays on "Almost there".
            if (gameScanFinished && t >= 1f) p = 1f;

            if (!gateDone)
            {
                gateRing.Value = p;
                prgGate.Value = p;
                // 日志随阶段切换
                if (p < 0.20f) lblGateScanStep.Text = GT("正在读取电源与显卡设置…", "正在讀取電源與顯卡設定…", "Reading power and graphics settings…");
                else if (p < 0.45f) lblGateScanStep.Text = GT("正在检查后台服务与计划任务…", "正在檢查背景服務與排程工作…", "Checking background services and tasks…");
                else if (p < 0.70f) lblGateScanStep.Text = GT("正在核对网络与调度参数…", "正在核對網路與排程參數…", "Checking network and scheduler settings…");
                else if (p < 0.90f) lblGateScanStep.Text = GT("正在统计着色器缓存与内存占用…", "正在統計著色器快取與記憶體佔用…", "Measuring shader cache and memory usage…");
                else lblGateScanStep.Text = GT("马上就要好了…", "馬上就要好了…", "Almost there…");

                // The count follows the bar: p = 0.45 with 11 fixes gives round(4.95) = 5, so the
                // label shows "5 / 11".
                int count = (int)Math.Round(p * (gameFixes == null ? 11 : gameFixes.Count));
                lblGateScanCount.Text = count + " / " + (gameFixes == null ? 11 : gameFixes.Count).ToString();

                if (p >= 1f)
                {
                    gateDone = true; gateHold = 0;
                    gateRing.Caption = "已完成"; gateRing.Value = 1;
                    prgGate.Value = 1;
                    lblGateScanTitle.Text = GT("扫描完成", "掃描完成", "Scan complete"); lblGateScanTitle.ForeColor = Theme.Low;
                    // Shows the totals the scan thread passed to GameScanMarkFinished: fixes still
                    // to apply, and fixes already in place.
                    lblGateScanStep.Text = string.Format(GT("可优化 {0} 项，已最优 {1} 项", "可優化 {0} 項，已最佳 {1} 項", "{0} to apply, {1} already optimal"), gameScanTotal, gameScanOk);
                    lblGateScanCount.Text = (gameFixes == null ? 11 : gameFixes.Count).ToString() + " / " + (gameFixes == null ? 11 : gameFixes.Count).ToString();
                    lblGateScanHint.Text = GT("正在打开优化面板…", "正在開啟優化面板…", "Opening the tweak panel…");
                }
            }
            else
            {
                // After completion the result stays on screen for 2000 ms (about 61 ticks) before
                // the panel switch.
                gateHold += 33;
                if (gateHold >= 2000) { gateTimer.Stop(); ShowGameWork(); }
            }
        }

        /// <summary>用已缓存的真实扫描结果进入优化面板（不重新采集，避免再扫一遍）</summary>
        private void ShowGameWork()
        {
            // Only shows the state already stored on each GameFix by StartGameScan; no fix is
            // checked again.
            if (gameGateIntro != null) gameGateIntro.Visible = false;
            if (gameGateScan != null) gameGateScan.Visible = false;
            if (gameBar != null) gameBar.Visible = true;
            if (gameScroll != null)
            {
                // The scroll panel is made visible before LayoutGamePage. A child control's
                // Visible reads false while its parent is hidden, and the layout skips cards that
                // are not visible.
                gameScroll.Visible = true;
                LayoutGamePage();
                gameScroll.AutoScrollPosition = new Point(0, 0);
                // The scroll reset is queued again with BeginInvoke so it also runs after the
                // messages already pending from the layout just done.
                BeginInvoke(new MethodInvoker(delegate { gameScroll.AutoScrollPosition = new Point(0, 0); }));
            }
            lblGateScanHint.Text = GT("扫描只读取系统状态，不会修改任何设置", "掃描只讀取系統狀態，不會修改任何設定", "Scanning only reads system state");
            UpdateGameSelection();
        }

        /// <summary>加速页 F5：引导界面 → 开始扫描；已优化面板 → 重新扫描</summary>
        private void GameHotkey()
        {
            // F5 on the intro starts the gated scan. On the tuning panel it rescans directly
            // without the animation, and while the scan view is showing it does nothing.
            if (gameGateIntro != null && gameGateIntro.Visible) { StartGameGateScan(); return; }
            if (gameGateScan == null || !gameGateScan.Visible) StartGameScan();
        }

        /// <summary>
        /// Called on the UI thread by the scan thread's final callback. It lets GateTick reach 100%
        /// and supplies the totals for the completion text.
        /// </summary>
        private void GameScanMarkFinished(int total, int ok)
        {
            gameScanFinished = true;
            gameScanTotal = total;
            gameScanOk = ok;
        }

        /// <summary>
        /// Reapplies every gate text in the current language, then re-centres, since text length
        /// does not change the fixed label sizes here.
        /// </summary>
        private void GameGateRelang()
        {
            // Nothing is done before the gate has been built.
            if (lblGateTitle == null) return;
            lblGateTitle.Text = GT("先扫描，再决定优化什么", "先掃描，再決定優化什麼", "Scan first, then pick what to tune");
            lblGateDesc.Text = GT("扫描会把电源、显卡、后台服务、网络与内存相关的设置逐项检查，并标出每一项当前的状态和优化后能带来什么。没有你的勾选，一项设置都不会改。",
                                  "掃描會把電源、顯卡、背景服務、網路與記憶體相關的設定逐項檢查，並標出每一項目前的狀態和優化後能帶來什麼。沒有你的勾選，一項設定都不會改。",
                                  "The scan checks power, graphics, background services, network and memory settings one by one, and shows each item's current state and what tuning it can give you. Nothing changes until you tick it.");
            lblGateFeatures.Text = GT("只读检测 · 标注收益与风险 · 勾选后才执行 · 随时可还原",
                                      "唯讀偵測 · 標註收益與風險 · 勾選後才執行 · 隨時可還原",
                                      "Read only · benefits and risks shown · apply only what you tick · reversible");
            lblGateHint.Text = GT("扫描只读取系统状态，不会修改任何设置 · 按 F5 也可以开始", "掃描只讀取系統狀態，不會修改任何設定 · 按 F5 也可以開始", "Scanning only reads system state · press F5 to start");
            lblGateScanHint.Text = GT("扫描只读取系统状态，不会修改任何设置", "掃描只讀取系統狀態，不會修改任何設定", "Scanning only reads system state");
            btnGameGateStart.Text = gameScanned ? GT("重新扫描", "重新掃描", "Scan again") : GT("开始扫描", "開始掃描", "Start scan");
            if (gateHero != null) gateHero.Button.Text = gameScanned ? "重新扫描" : "开始扫描";
            // The scan title follows gateDone, so switching language mid-scan keeps the right
            // phase.
            lblGateScanTitle.Text = gateDone ? GT("扫描完成", "掃描完成", "Scan complete") : GT("正在扫描可优化项", "正在掃描可優化項", "Scanning for tweaks");
            LayoutGameGate();
        }


        /// <summary>
        /// Builds the page in a fixed order: toolbar, scroll panel, the fixes and their cards, then
        /// the gate panels on top.
        /// </summary>
        private void BuildGamePage()
        {
            pageGame = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Bg, Visible = false };
            content.Controls.Add(pageGame);

            gameBar = new CardPanel { Radius = Theme.P(14) };
            pageGame.Controls.Add(gameBar);

            gameSeg = new CardPanel { Radius = Theme.P(11), Shadow = false, FillColor = Color.FromArgb(240, 243, 248), BorderColor = Theme.Border, BackColor = Color.FromArgb(240, 243, 248), Size = Theme.Sz(292, 38), Location = Theme.Pt(14, 16) };
            gameBar.Controls.Add(gameSeg);
            // The loop copies i into id because the anonymous delegate captures a variable; a
            // shared loop variable would make every chip pass 3.
            gameChips = new FlatButton[3];
            for (int i = 0; i < 3; i++)
            {
                FlatButton ch = new FlatButton { Kind = BtnKind.Ghost, Radius = 9, Font = Theme.FPx(11f), Size = Theme.Sz(92, 30), Location = Theme.Pt(4 + i * 96, 4) };
                int id = i;
                ch.Click += delegate { SetGameFilter(id); };
                gameSeg.Controls.Add(ch);
                gameChips[i] = ch;
            }

            btnGameAll = new FlatButton { Kind = BtnKind.Secondary, Icon = "check", Text = GameText.T("all"), Font = Theme.Small, Size = Theme.Sz(104, 38), Location = Theme.Pt(324, 16) };
            btnGameAll.Click += delegate { ToggleAllGame(); };
            gameBar.Controls.Add(btnGameAll);

            btnGameRun = new FlatButton { Kind = BtnKind.Primary, Icon = "sparkle", Text = GameText.T("run"), Font = Theme.SmallBold, Size = Theme.Sz(128, 38), Location = Theme.Pt(440, 16) };
            // Run stays disabled until UpdateGameSelection finds at least one ticked fix.
            btnGameRun.Enabled = false;
            btnGameRun.Click += delegate { RunGameFixes(); };
            gameBar.Controls.Add(btnGameRun);

            btnGameScan = new FlatButton { Kind = BtnKind.Ghost, Icon = "scan", Text = GT("重新扫描", "重新掃描", "Rescan"), Font = Theme.Small, Size = Theme.Sz(112, 38), Location = Theme.Pt(578, 16) };
            btnGameScan.Click += delegate { StartGameScan(); };
            gameBar.Controls.Add(btnGameScan);

            lblGameState = new Label
            {
                AutoSize = false, TextAlign = ContentAlignment.MiddleRight, ForeColor = Theme.TextSub, Font = Theme.Small,
                Text = GameText.T("idle"), Location = Theme.Pt(698, 16), Size = Theme.Sz(200, 38), BackColor = Theme.Surface,
            };
            gameBar.Controls.Add(lblGameState);

            // The bar is hidden until a scan starts; LayoutGamePage gives it its real width along
            // the bottom of the toolbar.
            prgGame = new ThinProgress { Visible = false, Size = new Size(400, Theme.P(4)) };
            gameBar.Controls.Add(prgGame);

            gameScroll = new ScrollPanel { AutoScroll = true, BackColor = Theme.Bg };
            pageGame.Controls.Add(gameScroll);

            lblGameEmpty = new Label
            {
                AutoSize = false, BackColor = Theme.Bg, ForeColor = Theme.TextFaint, Font = Theme.FPx(12f),
                TextAlign = ContentAlignment.MiddleCenter, Visible = false,
            };
            gameScroll.Controls.Add(lblGameEmpty);

            // BuildGameFixes must run before the card loop, since it fills gameFixes.
            BuildGameFixes();

            gameCards = new List<GameCard>();
            foreach (GameFix f in gameFixes)
            {
                GameCard c = new GameCard();
                c.Fix = f;
                // Ticking a card updates the Run and All buttons and the count of selected fixes.
                c.Toggled += delegate { UpdateGameSelection(); };
                gameScroll.Controls.Add(c);
                gameCards.Add(c);
            }

            // 入口引导（占位动画 + 4-10s 随机扫描进度）
            BuildGameGate();

            pageGame.Resize += delegate { LayoutGamePage(); };
            LayoutGamePage();
        }

        /// <summary>把加速卡片排成等宽网格</summary>
        private void LayoutGamePage()
        {
            // Places the toolbar controls at scaled fixed positions, then fills the scroll panel
            // with the visible cards in GameRank order.
            if (pageGame == null || gameBar == null || gameScroll == null || gameCards == null) return;
            int pw = Math.Max(Theme.P(320), pageGame.ClientSize.Width);
            int ph = Math.Max(Theme.P(260), pageGame.ClientSize.Height);
            int barH = Theme.P(74);
            gameBar.SetBounds(0, 0, pw, barH);
            // The scroll area starts 6 px below the 74 px bar and is at least 120 px high.
            gameScroll.SetBounds(0, barH + Theme.P(6), pw, Math.Max(Theme.P(120), ph - barH - Theme.P(16)));
            if (gameSeg != null) gameSeg.SetBounds(Theme.P(14), Theme.P(16), Theme.P(292), Theme.P(38));
            if (gameChips != null)
                for (int i = 0; i < gameChips.Length; i++)
                    if (gameChips[i] != null) gameChips[i].SetBounds(Theme.P(4 + i * 96), Theme.P(4), Theme.P(92), Theme.P(30));
            if (btnGameAll != null) btnGameAll.SetBounds(Theme.P(324), Theme.P(16), Theme.P(104), Theme.P(38));
            if (btnGameRun != null) btnGameRun.SetBounds(Theme.P(440), Theme.P(16), Theme.P(128), Theme.P(38));
            if (btnGameScan != null) btnGameScan.SetBounds(Theme.P(578), Theme.P(16), Theme.P(112), Theme.P(38));
            if (lblGameState != null)
            {
                int sx = Theme.P(698);
                lblGameState.SetBounds(sx, Theme.P(16), Math.Max(Theme.P(80), pw - sx - Theme.P(16)), Theme.P(38));
            }
            if (prgGame != null) prgGame.SetBounds(Theme.P(16), barH - Theme.P(9), Math.Max(Theme.P(80), pw - Theme.P(32)), Theme.P(4));
            int gap = Theme.P(12);
            // Two columns once the scroll area is at least 700 px wide. Card width comes from the
            // page width: pw = 1000 at 100% scale with two columns gives (1000 - 56 - 36) / 2 =
            // 454.
            int cols = gameScroll.ClientSize.Width >= Theme.P(700) ? 2 : 1;
            int cardW = (pw - Theme.P(56) - gap * (cols + 1)) / cols;
            int cardH = Theme.P(104);
            int shown = 0;
            // A selection sort by GameRank: each pass picks the visible, not yet placed card with
            // the lowest rank. Tag marks placed cards, and guard limits the passes to the card
            // count. On equal ranks the earlier card wins because the test is strictly less than.
            for (int guard = 0; guard < gameCards.Count; guard++)
            {
                int pick = -1, bestRank = int.MaxValue;
                for (int i = 0; i < gameCards.Count; i++)
                {
                    GameCard cc = gameCards[i];
                    // Cards hidden by the filter are skipped, so they take no grid slot.
                    if (!cc.Visible || cc.Tag != null) continue;
                    int rk = GameRank(cc.Fix);
                    if (rk < bestRank) { bestRank = rk; pick = i; }
                }
                if (pick < 0) break;
                GameCard card = gameCards[pick];
                // shown counts placed cards, so row and column follow rank order. For example, the
                // fifth card with two columns goes to row 2, column 0.
                card.Tag = GameCard.Placed;
                int r = shown / cols, c = shown % cols;
                card.SetBounds(gap + c * (cardW + gap), gap + r * (cardH + gap), cardW, cardH);
                shown++;
            }
            // Tags are cleared after each pass so the next layout finds every card unplaced again.
            for (int i = 0; i < gameCards.Count; i++) gameCards[i].Tag = null;
            // The rows are rounded up: 5 cards in 2 columns give 3 rows, and content height 12 + 3
            // × 116 = 360 at 100% scale.
            int rows = (shown + cols - 1) / cols;
            int realContentH = Math.Max(Theme.P(120), gap + rows * (cardH + gap));
            // Only the height is set, so the panel scrolls vertically and never sideways.
            gameScroll.AutoScrollMinSize = new Size(0, realContentH);
            if (lblGameEmpty != null)
                lblGameEmpty.SetBounds(gap, gap + Theme.P(40), Math.Max(Theme.P(120), pw - gap * 2 - Theme.P(30)), Theme.P(28));
        }

        private void SetGameState(string text)
        {
            if (lblGameState != null) lblGameState.Text = text;
        }

        /// <summary>
        /// Writes the new state and note on the calling thread, then repaints that fix's card on
        /// the UI thread. A null note keeps the previous note.
        /// </summary>
        private void SetFixState(GameFix fix, int state, string note)
        {
            fix.State = state;
            if (note != null) fix.Note = note;
            try
            {
                BeginInvoke(new Action(delegate
                {
                    foreach (GameCard c in gameCards)
                        if (c.Fix == fix) c.Invalidate();
                }));
            }
            catch { }
        }

        /// <summary>
        /// Posts to the UI thread, turning the bar from marquee to a fixed value and setting the
        /// status text.
        /// </summary>
        private void UpdateProgress(double v, string text)
        {
            try
            {
                BeginInvoke(new Action(delegate
                {
                    if (prgGame != null) { prgGame.Marquee = false; prgGame.Value = v; }
                    SetGameState(text);
                }));
            }
            catch { }
        }

        /// <summary>
        /// Only fixes with State 0 count as eligible; fixes already applied (1) or not yet scanned
        /// (-1) are ignored.
        /// </summary>
        private void UpdateGameSelection()
        {
            if (gameFixes == null || btnGameRun == null) return;
            int eligible = 0, sel = 0;
            foreach (GameFix f in gameFixes)
            {
                if (f.State != 0) continue;
                eligible++;
                if (f.Checked) sel++;
            }
            // The All button offers "unselect all" only when every eligible fix is ticked and
            // there is at least one.
            if (btnGameAll != null) btnGameAll.Text = (eligible > 0 && sel == eligible) ? GameText.T("unall") : GameText.T("all");
            // While busy, the Run button and status text are left to the running operation.
            if (!gameBusy)
            {
                btnGameRun.Enabled = sel > 0;
                if (gameScanned)
                    SetGameState(string.Format(GT("已选 {0} 项", "已選 {0} 項", "{0} selected"), sel));
            }
            foreach (GameCard c in gameCards) c.Invalidate();
        }

        private void ToggleAllGame()
        {
            if (gameBusy || !gameScanned || gameFixes == null) return;
            int eligible = 0, sel = 0;
            foreach (GameFix f in gameFixes)
            {
                if (f.State != 0) continue;
                eligible++;
                if (f.Checked) sel++;
            }
            // Unticks all only when every eligible fix is already ticked. For example, 3 of 7
            // ticked ticks all 7; 7 of 7 unticks them. With no eligible fix, want is true but
            // nothing changes.
            bool want = !(sel == eligible && eligible > 0);
            foreach (GameFix f in gameFixes)
                if (f.State == 0) f.Checked = want;
            // SyncCheck moves the changed Checked values into each card's check box before the
            // counts are refreshed.
            foreach (GameCard c in gameCards) c.SyncCheck();
            UpdateGameSelection();
        }

        /// <summary>
        /// Requires gameFixes to exist. Locks the toolbar, marks each fix unscanned (State -1),
        /// then checks the fixes on a background thread.
        /// </summary>
        private void StartGameScan()
        {
            if (gameBusy || gameFixes == null) return;
            gameBusy = true;
            gameScanned = false;
            gameScanFinished = false;
            btnGameScan.Enabled = false;
            btnGameAll.Enabled = false;
            btnGameRun.Enabled = false;
            prgGame.Visible = true;
            prgGame.Marquee = true;
            SetGameState(GameText.T("scanning"));

            foreach (GameFix f in gameFixes)
            {
                // All earlier results and ticks are cleared so no card shows a stale state while
                // the thread runs.
                f.State = -1;
                f.Checked = false;
                f.Note = "";
            }
            foreach (GameCard c in gameCards) { c.SyncCheck(); c.Invalidate(); }

            // A background thread, so an open scan does not keep the process alive on exit.
            new Thread(delegate()
            {
                int ok = 0, todo = 0;
                foreach (GameFix f in gameFixes)
                {
                    bool done = false;
                    // A fix whose IsDone throws is treated as not done, so it shows State 0 and
                    // stays ticked for applying.
                    try { done = f.IsDone(); } catch { done = false; }
                    f.State = done ? 1 : 0;
                    // Fixes not yet in place are pre-ticked, so Run applies all of them unless the
                    // user unticks some.
                    f.Checked = !done;
                    if (done) ok++; else todo++;
                    try
                    {
                        // Each fix's card is refreshed as soon as that fix is checked, so cards
                        // update one by one.
                        BeginInvoke(new Action(delegate
                        {
                            foreach (GameCard c in gameCards)
                                if (c.Fix == f) { c.SyncCheck(); c.Invalidate(); }
                        }));
                    }
                    catch { }
                }
                try
                {
                    // The final UI callback clears gameBusy and sets gameScanned, then passes the
                    // totals to the gate animation and reapplies the active filter. Run is enabled
                    // later by UpdateGameSelection if anything is ticked.
                    BeginInvoke(new Action(delegate
                    {
                        gameBusy = false;
                        gameScanned = true;
                        prgGame.Marquee = false;
                        prgGame.Value = 0;
                        prgGame.Visible = false;
                        btnGameScan.Enabled = true;
                        btnGameAll.Enabled = true;
                        SetGameState(string.Format(GT("已扫描 {0} 项", "已掃描 {0} 項", "{0} scanned"), todo));
                        GameScanMarkFinished(todo, ok);
                        UpdateGameSelection();
                        ApplyGameFilter();
                    }));
                }
                catch { }
            }){IsBackground=true}.Start();
        }

        private void RunGameFixes()
        {
            // Runs only after a completed scan and never while busy.
            if (gameBusy || !gameScanned || gameFixes == null) return;
            List<GameFix> picked = new List<GameFix>();
            foreach (GameFix f in gameFixes)
                if (f.Checked && f.State == 0) picked.Add(f);
            if (picked.Count == 0)
            {
                SetGameState(GameText.T("none"));
                return;
            }
            RunGameBatch(picked, true);
        }
        #endregion
    }
}
