/*
 * Builds and drives the PC optimization page: one rounded card holds four stacked views (the
 * ScanHero intro, the ScanStage progress view, the checkable result list and the run output), and
 * PcSwitchView shows one of them while recording the state in pcState. BuildPcPage creates the
 * panel and card, calls the four builders, wires the scan and play timers and lays everything out.
 * LayoutPcPage sizes the card from the page and then places every control at fixed design-pixel
 * offsets scaled by Theme.P. Every row change goes through PcSyncSelection, which updates the
 * select-all and run buttons, the list subtitle and, through PcSyncStats, the risk and category
 * counts. PcStartScan resets selection and progress, switches to the scan view and starts the
 * stopwatch and scan timer. A screenshot helper and a UI-free self-test scan also live here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace DiskMate
{
    public partial class MainForm : Form
    {
        // 截图用：把界面直接推到指定页面的某个示意状态
        private void TestShowStage(int idx)
        {
            // Each index from 9 to 16 jumps to one page and view and writes fixed progress values
            // and counters straight into the controls, so nothing is actually measured. Index 16
            // is the exception: it runs a real PcStartScan, pumps messages every 20 ms until
            // pcState reaches 2, then ticks the first four rows. Any other index falls through to
            // the pump loop.
            if (idx == 9) { ShowPage(1); ShowPhase(0); progressScan.Value = 0.42; lblScanCount.Text = "6 / 14"; }
            else if (idx == 10) { ShowPage(1); ShowPhase(3); progressWork.Value = 0.66; lblWorkCount.Text = "9 / 13"; }
            else if (idx == 11) { ShowPage(5); PcSwitchView(1); if (prgPc != null) prgPc.Value = 0.44; if (pcRing != null) { pcRing.Value = 0.44; pcRing.Caption = "扫描中"; } if (pcScanPct != null) pcScanPct.Text = "44%"; }
            else if (idx == 12) { ShowPage(6); ActSwitchView(1); if (prgActScan != null) prgActScan.Value = 0.60; if (actRing != null) actRing.Value = 0.60; if (actScanPct != null) actScanPct.Text = "60%"; }
            else if (idx == 13) { ShowPage(4); EnterGamePage(); StartGameGateScan(); if (gateRing != null) gateRing.Value = 0.5; if (prgGate != null) prgGate.Value = 0.5; lblGateScanCount.Text = "5 / 11"; }
            else if (idx == 14) { ShowPage(7); StartSwitchView(1); if (startRing != null) startRing.Value = 0.52; if (startStage != null) { startStage.Bar.Value = 0.52; startStage.Pct.Text = "52%"; startStage.Step.Text = "正在读取用户与公共「启动」文件夹"; } }
            else if (idx == 15) { ShowPage(7); StartScanDone(); for (int i = 0; i < startRows.Count && i < 3; i++) { startRows[i].Selected = true; startRows[i].Invalidate(); } StartSyncStatus(); }
            else if (idx == 16) { ShowPage(5); PcStartScan(); for (int i = 0; pcState != 2; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); } for (int i = 0; i < pcRows.Count && i < 4; i++) { pcRows[i].Selected = true; pcRows[i].Invalidate(); } PcSyncSelection(); }
            // Pumping messages 40 times with 20 ms sleeps (about 0.8 s) lets timers tick and
            // pending layout and paint messages run before the capture.
            for (int i = 0; i < 40; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            // Refresh repaints the form and its children synchronously, so the screen matches the
            // forced state at once.
            Refresh();
        }

        // 自检：直接跑一遍「专项清理」里所有扫描项，返回扫到的项（按大小降序）。
        // 不触碰界面，只用来验证扫描逻辑可以正常执行。
        public List<CleanItem> SelfTestScan()
        {
            // Every scan step appends into this one shared list.
            List<CleanItem> list = new List<CleanItem>();
            foreach (ScanStep st in BuildScanSteps())
            {
                // An exception from one step is swallowed so the remaining steps still run, and
                // any items that step added before it threw stay in the list.
                try { st.Run(list); } catch { /* 单项出错不影响其余项 */ }
            }
            // Risk is assigned over the combined list before sorting, so ordering never depends on
            // risk.
            AssignRisk(list);
            // Descending by Size: sizes 10, 300 and 50 come out as 300, 50, 10. List.Sort is not
            // stable, so items of equal size may appear in any order.
            list.Sort(delegate (CleanItem a, CleanItem b) { return b.Size.CompareTo(a.Size); });
            return list;
        }

        // ------------------------------------------------------ 电脑优化
        // 「先扫描，再决定优化什么」。
        //
        // 先扫描：逐项只读检测系统设置，扫完出一份清单，每项标出当前状态、优化后的效果和风险等级。
        // 每次扫描后所有项默认全选，随时可以单独调整。
        // 套餐只是一键勾选，勾完还得再点「开始优化」才会执行。

        private static int PcScanMs { get { return 25000; } }

        /// <summary>
        /// pagePc starts hidden and is added to content; everything else is built inside pcCard.
        /// </summary>
        private void BuildPcPage()
        {
            pagePc = new Panel();
            pagePc.Dock = DockStyle.Fill;
            pagePc.BackColor = Theme.Bg;
            pagePc.Visible = false;
            content.Controls.Add(pagePc);
            // Every resize of the page recomputes the whole card layout, including row positions
            // in the list.
            pagePc.Resize += delegate { LayoutPcPage(); };

            pcCard = new CardPanel();
            pcCard.Radius = Theme.P(18);
            pagePc.Controls.Add(pcCard);

            // pcRows must exist before BuildPcList, which appends one row per item to it.
            pcRows = new List<PcOptRow>();

            BuildPcGuide();
            BuildPcScan();
            BuildPcList();
            BuildPcRun();

            // The scan timer fires every 40 ms into PcScanTick; it is only started by PcStartScan.
            pcScanTimer = new Timer();
            pcScanTimer.Interval = 40;
            pcScanTimer.Tick += PcScanTick;

            pcPlayTimer = new Timer();
            // A Windows Forms timer cannot tick faster than the system timer resolution, so a 1 ms
            // interval effectively means as often as the message loop allows.
            pcPlayTimer.Interval = 1;
            pcPlayTimer.Tick += PcPlayTick;

            // Layout runs before the first view switch so every view already has its bounds when
            // it becomes visible.
            LayoutPcPage();
            PcSwitchView(0);
            // PcRelang runs last, after all labels and buttons it may touch have been created.
            PcRelang();
        }

        /// <summary>
        /// AutoSize is off so a label's size comes only from SetBounds in LayoutPcPage. UseMnemonic
        /// is off so an ampersand in the text is drawn literally. The Surface back color matches
        /// the card.
        /// </summary>
        private Label PcLabel(Font font, Color color, string text, ContentAlignment align)
        {
            return new Label { AutoSize = false, BackColor = Theme.Surface, ForeColor = color, Font = font, Text = text, TextAlign = align, UseMnemonic = false };
        }

        private FlatButton PcButton(string text, string icon, BtnKind kind, int w, int h)
        {
            FlatButton b = new FlatButton();
            b.Kind = kind;
            b.Text = text;
            b.Icon = icon;
            b.Radius = Theme.P(10);
            b.Font = Theme.FPx(12.5f, FontStyle.Regular);
            // w and h are design pixels; Theme.P scales them, in the same way as every position in
            // LayoutPcPage.
            b.Size = new Size(Theme.P(w), Theme.P(h));
            return b;
        }

        // 引导页
        private void BuildPcGuide()
        {
            // pcViewGuide is fully populated, but PcSwitchView always sets it hidden; in state 0
            // the visible intro is pcHero.
            pcViewGuide = new RoundSurface();
            pcViewGuide.BackColor = Theme.Surface;
            pcCard.Controls.Add(pcViewGuide);

            pcIcon = new PcIconTile();
            pcIcon.Icon = "bolt";
            pcViewGuide.Controls.Add(pcIcon);

            pcTitle = PcLabel(Theme.FPx(21f, FontStyle.Bold), Theme.Text, "先扫描，再决定优化什么", ContentAlignment.MiddleCenter);
            pcViewGuide.Controls.Add(pcTitle);

            pcSub = PcLabel(Theme.FPx(12.5f, FontStyle.Regular), Theme.TextSub, "扫描会把电源、显示器、后台服务、Windows 更新与安全策略逐项检查，标出每一项当前的状态和优化后能带来什么。没有你点「开始优化」，一项设置都不会改。", ContentAlignment.MiddleCenter);
            pcViewGuide.Controls.Add(pcSub);

            pcHint = PcLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.Primary, "只读检测 · 标注收益与风险 · 点「开始优化」才执行 · 随时可还原", ContentAlignment.MiddleCenter);
            pcViewGuide.Controls.Add(pcHint);

            btnPcScan = PcButton("开始扫描", "scan", BtnKind.Primary, 224, 48);
            btnPcScan.Click += delegate { PcStartScan(); };
            pcViewGuide.Controls.Add(btnPcScan);

            pcFoot = PcLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "扫描只读取系统状态，不会修改任何设置 · 全程约 25 秒", ContentAlignment.MiddleCenter);
            pcViewGuide.Controls.Add(pcFoot);

            // These chips carry an empty value, so only the dot and text are set.
            pcFeat1 = PcStatChip(Theme.Primary, "只读扫描", "");
            pcFeat2 = PcStatChip(Theme.RiskColor(0), "20 项可优化", "");
            pcFeat3 = PcStatChip(Theme.RiskColor(1), "逐项可勾选", "");
            pcViewGuide.Controls.Add(pcFeat1);
            pcViewGuide.Controls.Add(pcFeat2);
            pcViewGuide.Controls.Add(pcFeat3);

            // The arrays pair up by position: three feature icons with three feature lines, and
            // three chip icons with three chip texts and three dot colors.
            pcHero = new ScanHero("bolt", "先扫描，再决定优化什么",
                "把电源、显示器、后台服务、Windows 更新与安全策略逐项查一遍，标出每项现在的状态、优化后的效果和风险等级。没有点「开始优化」，一项设置都不会改。",
                "只读检测 · 收益与风险一起标 · 随时可还原", "开始扫描", "扫描只读取系统状态，不会修改任何设置 · 全程约 25 秒",
                new[] { "sliders", "clock", "shield" }, new[] { "系统服务、计划任务与开机自启精简", "电源方案、睡眠、休眠与显示器超时", "Windows 更新、防火墙与 Defender 策略" },
                new[] { "search", "list", "check" }, new[] { "只读扫描", "20 项可优化", "逐项可勾选" }, new[] { Theme.Primary, Theme.RiskColor(0), Theme.RiskColor(1) });
            // Both the hero button and the guide button go through PcStartScan, which ignores
            // clicks while a scan is busy.
            pcHero.Button.Click += delegate { PcStartScan(); };
            pcCard.Controls.Add(pcHero);
        }

        // 扫描中：圆环显示进度，下面一行在说查到哪一项了
        private void BuildPcScan()
        {
            // The ring is handed to the ScanStage but also kept in pcRing, so progress code can
            // set its value directly.
            pcRing = new PcRing();
            pcRing.Caption = "扫描中";
            // The stage exposes its Title, Step, Bar, Pct and Foot controls; the fields below
            // alias them rather than creating new ones.
            ScanStage stage = new ScanStage("sliders", false, pcRing);
            stage.Name = "pcScanStage";
            stage.Visible = false;
            pcViewScan = stage;
            pcCard.Controls.Add(pcViewScan);

            pcScanTitle = stage.Title;
            pcScanTitle.Text = "正在扫描系统设置…";

            pcScanStep = stage.Step;
            pcScanStep.Text = "正在读取电源与性能方案";

            prgPc = stage.Bar;
            pcScanPct = stage.Pct;

            pcScanFoot = stage.Foot;
            pcScanFoot.Text = "扫描只读取系统状态，不会修改任何设置";
        }

        // 扫完出来的清单：逐项可勾选，分类筛选和一键套餐在最上面
        private void BuildPcList()
        {
            pcViewList = new RoundSurface();
            pcViewList.BackColor = Theme.Surface;
            pcViewList.Visible = false;
            pcCard.Controls.Add(pcViewList);

            pcListTitle = PcLabel(Theme.FPx(19f, FontStyle.Bold), Theme.Text, "扫描完成", ContentAlignment.MiddleCenter);
            pcViewList.Controls.Add(pcListTitle);

            pcListSub = PcLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.TextSub, "", ContentAlignment.MiddleCenter);
            pcViewList.Controls.Add(pcListSub);

            pcSeg = new PcSeg();
            // Index 0 means all; index k from 1 to 4 matches rows whose Cat is k - 1 in
            // PcApplyCategory, so these entries must stay in Cat order 0 to 3.
            pcSeg.Items = new[] { "全部", "系统", "电源", "安全更新", "外观磁盘" };
            pcSeg.Icons = new[] { "list", "sliders", "bolt", "shield", "star" };
            // The selected index is copied into pcCat first, because PcApplyCategory reads pcCat,
            // not the control.
            pcSeg.SelectedChanged += delegate { pcCat = pcSeg.Selected; PcApplyCategory(); };
            pcViewList.Controls.Add(pcSeg);

            pcStatAll = PcStatChip(Theme.Primary, "可优化项", "0");
            pcStatLow = PcStatChip(Theme.RiskColor(0), "低风险", "0");
            pcStatMid = PcStatChip(Theme.RiskColor(1), "中风险", "0");
            pcStatHigh = PcStatChip(Theme.RiskColor(2), "高风险", "0");
            pcViewList.Controls.Add(pcStatAll);
            pcViewList.Controls.Add(pcStatLow);
            pcViewList.Controls.Add(pcStatMid);
            pcViewList.Controls.Add(pcStatHigh);

            pcTierLabel = PcLabel(Theme.FPx(10.5f, FontStyle.Regular), Theme.TextFaint, "一键套餐", ContentAlignment.MiddleRight);
            pcViewList.Controls.Add(pcTierLabel);

            btnPcLite = PcChip("轻度");
            btnPcLite.Click += delegate { PcApplyPackage(0); };
            pcViewList.Controls.Add(btnPcLite);
            btnPcStd = PcChip("标准");
            btnPcStd.Click += delegate { PcApplyPackage(1); };
            pcViewList.Controls.Add(btnPcStd);
            btnPcAggro = PcChip("激进");
            btnPcAggro.Click += delegate { PcApplyPackage(2); };
            pcViewList.Controls.Add(btnPcAggro);

            pcScroll = new ScrollPanel();
            pcScroll.BackColor = Theme.Surface;
            pcScroll.AutoScroll = true;
            pcViewList.Controls.Add(pcScroll);

            // Rows are added to the scroll panel and to pcRows in the same order, and that order
            // is the display order.
            foreach (PcItem it in PcItems())
            {
                PcOptRow row = new PcOptRow();
                row.Icon = it.Icon;
                row.Title = it.Title;
                row.Current = it.Current;
                row.Target = it.Target;
                row.Risk = it.Risk;
                row.Cat = it.Cat;
                // Risk 2 is high and 1 is medium; any other value, including negatives, is
                // labelled low, as PcSyncStats counts it.
                row.RiskLabel = it.Risk == 2 ? "高风险" : (it.Risk == 1 ? "中风险" : "低风险");
                row.Changed += delegate { PcSyncSelection(); };
                // row is declared inside the loop body, so each OneShot handler passes its own row
                // to PcRunOne.
                row.OneShot += delegate { PcRunOne(row); };
                pcScroll.Controls.Add(row);
                pcRows.Add(row);
            }

            btnPcAll = PcButton("全选", "", BtnKind.Secondary, 84, 40);
            btnPcAll.Font = Theme.FPx(12f, FontStyle.Regular);
            btnPcAll.Click += delegate { PcToggleAll(); };
            pcViewList.Controls.Add(btnPcAll);

            btnPcRetry = PcButton("重新扫描", "refresh", BtnKind.Secondary, 104, 44);
            btnPcRetry.Font = Theme.FPx(12f, FontStyle.Regular);
            btnPcRetry.Click += delegate { PcStartScan(); };
            pcViewList.Controls.Add(btnPcRetry);

            btnPcRun = PcButton("开始优化", "bolt", BtnKind.Primary, 152, 44);
            btnPcRun.Font = Theme.FPx(13f, FontStyle.Regular);
            btnPcRun.Click += delegate { PcStartRun(); };
            pcViewList.Controls.Add(btnPcRun);
        }

        private PcStat PcStatChip(Color dot, string text, string value)
        {
            return new PcStat { Dot = dot, Text = text, Value = value };
        }

        private FlatButton PcChip(string text)
        {
            FlatButton b = new FlatButton();
            b.Kind = BtnKind.Secondary;
            b.Text = text;
            b.Radius = Theme.P(9);
            b.Font = Theme.FPx(11f, FontStyle.Regular);
            b.Size = new Size(Theme.P(62), Theme.P(28));
            return b;
        }

        // 分类筛选：0 为全部，其余只显示对应分类的行
        private void PcApplyCategory()
        {
            // Rows are the scroll width minus 18 design pixels, but never narrower than 320.
            int w = Math.Max(Theme.P(320), pcScroll.Width - Theme.P(18));
            int y = 0;
            foreach (PcOptRow row in pcRows)
            {
                // With pcCat 2 only rows with Cat 1 are shown; hidden rows are skipped and take no
                // vertical space.
                bool show = pcCat == 0 || row.Cat == pcCat - 1;
                row.Visible = show;
                if (show)
                {
                    // AutoScrollPosition.Y is zero or negative, so adding it positions rows
                    // relative to the current scroll offset; scrolled down 100 px, the first
                    // visible row is placed at -100.
                    row.SetBounds(0, y + pcScroll.AutoScrollPosition.Y, w, Theme.P(60));
                    // Rows are 60 tall on a 68 pitch, leaving an 8 pixel gap; after three shown
                    // rows y is 204.
                    y += Theme.P(68);
                }
            }
            // A zero width means only vertical scrolling is enabled; the height is the total pitch
            // of the shown rows.
            pcScroll.AutoScrollMinSize = new Size(0, Math.Max(0, y));
            pcScroll.Invalidate();
        }

        // 套餐就是一键勾选：风险不超过所选档位的项全勾，其余不勾——
        // 具体勾了哪些还是在清单里看得见，用户随时能改
        private void PcApplyPackage(int level)
        {
            foreach (PcOptRow row in pcRows)
            {
                // Level 0 selects only risk 0, level 1 risk 0 and 1, and level 2 every row with
                // risk up to 2. Rows hidden by the category filter are changed too.
                row.Selected = row.Risk <= level;
                row.Invalidate();
            }
            PcSyncSelection();
        }

        private void PcToggleAll()
        {
            int cnt = 0;
            foreach (PcOptRow row in pcRows) if (row.Selected) cnt++;
            // If any row is unselected, everything gets selected; only when all are selected does
            // it clear them. With 19 of 20 selected, all 20 become selected.
            bool all = cnt < pcRows.Count;
            foreach (PcOptRow row in pcRows) { row.Selected = all; row.Invalidate(); }
            PcSyncSelection();
        }

        // 顶部总览条按风险等级计数，分类栏按分类计数
        private void PcSyncStats()
        {
            // Returns until BuildPcList has created the stat chips.
            if (pcStatAll == null) return;
            // Rows with a Cat outside 0 to 3 still count toward the total and their risk tally but
            // toward no category.
            int[] catc = new int[4];
            int lo = 0, mid = 0, hi = 0;
            foreach (PcOptRow row in pcRows)
            {
                // Any risk other than 1 or 2 counts as low, matching the row label.
                if (row.Risk == 2) hi++; else if (row.Risk == 1) mid++; else lo++;
                if (row.Cat >= 0 && row.Cat < 4) catc[row.Cat]++;
            }
            pcStatAll.Value = pcRows.Count.ToString();
            pcStatLow.Value = lo.ToString();
            pcStatMid.Value = mid.ToString();
            pcStatHigh.Value = hi.ToString();
            pcStatAll.Invalidate(); pcStatLow.Invalidate(); pcStatMid.Invalidate(); pcStatHigh.Invalidate();
            // Counts index 0 is the total, aligned with the "all" entry in pcSeg.Items.
            if (pcSeg != null) { pcSeg.Counts = new[] { pcRows.Count, catc[0], catc[1], catc[2], catc[3] }; pcSeg.Invalidate(); }
        }

        private void PcSyncSelection()
        {
            if (pcRows == null) return;
            int cnt = 0;
            foreach (PcOptRow row in pcRows) if (row.Selected) cnt++;
            // The comparison is greater-or-equal, so with zero rows the button reads as
            // deselect-all.
            if (btnPcAll != null) { btnPcAll.Text = cnt >= pcRows.Count ? "全不选" : "全选"; btnPcAll.Invalidate(); }
            if (btnPcRun != null)
            {
                // With 5 rows checked the button shows the count 5 and is enabled; with none it
                // shows the plain text and is disabled.
                btnPcRun.Text = cnt > 0 ? "开始优化（" + cnt + "）" : "开始优化";
                btnPcRun.Enabled = cnt > 0;
                btnPcRun.Invalidate();
            }
            // The subtitle is only rewritten while the list view is current, so the text set
            // during a scan is left alone.
            if (pcListSub != null && pcState == 2)
            {
                pcListSub.Text = cnt > 0 ? "已勾选 " + cnt + " / " + pcRows.Count + " 项 · 只执行勾选部分，未勾选的一项设置都不会改" : "没有勾选任何项 · 先勾选要执行的项再点「开始优化」";
                // An empty selection turns the subtitle to the Theme.High color as a prompt to
                // check something.
                pcListSub.ForeColor = cnt > 0 ? Theme.TextSub : Theme.High;
            }
            PcSyncStats();
        }

        // 执行中 / 执行完
        private void BuildPcRun()
        {
            pcViewRun = new RoundSurface();
            pcViewRun.BackColor = Theme.Surface;
            pcViewRun.Visible = false;
            pcCard.Controls.Add(pcViewRun);

            pcRunIcon = new PcIconTile();
            pcRunIcon.Icon = "bolt";
            pcViewRun.Controls.Add(pcRunIcon);

            pcRunTitle = PcLabel(Theme.FPx(17f, FontStyle.Bold), Theme.Text, "正在优化系统…", ContentAlignment.MiddleLeft);
            pcViewRun.Controls.Add(pcRunTitle);

            pcRunSub = PcLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.TextSub, "", ContentAlignment.MiddleLeft);
            pcViewRun.Controls.Add(pcRunSub);

            pcRunBadge = new PcBadge();
            pcViewRun.Controls.Add(pcRunBadge);

            // The wrapper paints the rounded frame, and the borderless text box sits inset inside
            // it.
            pcOutWrap = new Panel();
            pcOutWrap.BackColor = Theme.Surface;
            pcOutWrap.Paint += PcOutWrapPaint;
            pcViewRun.Controls.Add(pcOutWrap);

            pcOut = new RichTextBox();
            pcOut.BorderStyle = BorderStyle.None;
            pcOut.BackColor = OutBg;
            pcOut.ForeColor = OutInfo;
            // The monospace fonts are sized in pixels directly rather than through Theme.FPx.
            pcMono = new Font("Consolas", 13f, FontStyle.Regular, GraphicsUnit.Pixel);
            pcMonoBold = new Font("Consolas", 13f, FontStyle.Bold, GraphicsUnit.Pixel);
            pcOut.Font = pcMono;
            pcOut.ReadOnly = true;
            pcOut.WordWrap = true;
            pcOut.ScrollBars = RichTextBoxScrollBars.Vertical;
            // URL detection and tab stop are off, so the output stays plain, read-only text that
            // keyboard focus skips.
            pcOut.DetectUrls = false;
            pcOut.TabStop = false;
            pcOutWrap.Controls.Add(pcOut);

            prgRun = new ThinProgress();
            prgRun.BackColor = Theme.Surface;
            prgRun.Value = 0;
            pcViewRun.Controls.Add(prgRun);

            pcRunState = PcLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "", ContentAlignment.MiddleLeft);
            pcViewRun.Controls.Add(pcRunState);

            btnPcAgain = PcButton("重新扫描", "refresh", BtnKind.Secondary, 124, 40);
            btnPcAgain.Font = Theme.FPx(12f, FontStyle.Regular);
            btnPcAgain.Visible = false;
            btnPcAgain.Click += delegate { PcStartScan(); };
            pcViewRun.Controls.Add(btnPcAgain);
        }

        private void PcOutWrapPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Subtracting one keeps the outline inside the control, and Math.Max stops a zero or
            // negative rectangle before layout has sized the wrapper.
            Theme.FillRound(e.Graphics, new Rectangle(0, 0, Math.Max(1, pcOutWrap.Width - 1), Math.Max(1, pcOutWrap.Height - 1)), Theme.P(12), OutBg);
            // The outline color has alpha 30, so it is a faint edge over the fill.
            Theme.StrokeRound(e.Graphics, new Rectangle(0, 0, Math.Max(1, pcOutWrap.Width - 1), Math.Max(1, pcOutWrap.Height - 1)), Theme.P(12), Color.FromArgb(30, 60, 90, 140));
        }

        // ------ 版式：所有状态都排在同一张卡片上 ------

        private void LayoutPcPage()
        {
            if (pagePc == null || pcCard == null) return;
            // Card width keeps a 56-pixel margin and is clamped to between 420 and 920: a
            // 1000-wide page gives 920 and a 600-wide page gives 544 (at a scale of 1).
            int cw = Math.Min(Theme.P(920), Math.Max(Theme.P(420), pagePc.Width - Theme.P(56)));
            // Height works the same way, with a 36-pixel margin clamped to between 380 and 610.
            int ch = Math.Min(Theme.P(610), Math.Max(Theme.P(380), pagePc.Height - Theme.P(36)));
            int cx = Math.Max(0, (pagePc.Width - cw) / 2);
            // The card is raised 4 pixels above center; if the page is smaller than the card,
            // Math.Max pins it to the top-left and the card overflows right and down.
            int cy = Math.Max(0, (pagePc.Height - ch) / 2 - Theme.P(4));
            pcCard.SetBounds(cx, cy, cw, ch);

            // 所有状态叠在同一张圆角卡片上
            Panel[] views = new[] { pcViewGuide, pcViewScan, pcViewList, pcViewRun };
            for (int i = 0; i < views.Length; i++)
            {
                if (views[i] == null) continue;
                // Every view gets the full card rectangle because the views are stacked and only
                // one is visible.
                views[i].SetBounds(0, 0, cw, ch);
                views[i].BackColor = Theme.Surface;
                // The hero is resized inside the loop, so once per non-null view; each pass sets
                // the same bounds.
                if (pcHero != null) { pcHero.SetBounds(0, 0, cw, ch); pcHero.Relayout(); }
                ScanStage stg = views[i] as ScanStage;
                if (stg != null) stg.Relayout();
                // 各页圆角和卡片一致，圆角外露出的是页面底色
                RoundSurface rs = views[i] as RoundSurface;
                // Rounded views copy the card radius and paint the page color outside their
                // corners, so the card's rounded edge stays visible.
                if (rs != null) { rs.Radius = pcCard.Radius; rs.BackdropColor = pagePc.BackColor; rs.Invalidate(); }
            }

            int mid = cw / 2;

            // 引导页
            bool withHero = views[1] is ScanStage;
            // Guide view controls are positioned even though that view is kept hidden.
            if (pcIcon != null) pcIcon.SetBounds(mid - Theme.P(32), Theme.P(44), Theme.P(64), Theme.P(64));
            if (pcTitle != null) pcTitle.SetBounds(Theme.P(24), Theme.P(126), cw - Theme.P(48), Theme.P(34));
            if (pcSub != null) pcSub.SetBounds(Theme.P(64), Theme.P(168), cw - Theme.P(128), Theme.P(50));
            if (pcHint != null) pcHint.SetBounds(Theme.P(24), Theme.P(228), cw - Theme.P(48), Theme.P(22));
            if (btnPcScan != null) btnPcScan.SetBounds(mid - Theme.P(112), Theme.P(262), Theme.P(224), Theme.P(48));
            if (pcFoot != null) pcFoot.SetBounds(Theme.P(24), Theme.P(326), cw - Theme.P(48), Theme.P(20));
            if (pcFeat1 != null)
            {
                // Three 150-wide chips plus two 10-pixel gaps total 470; on a 920 card they start
                // at 225, and the offsets of 160 are one chip plus one gap.
                int total = (Theme.P(150) * 3) + (Theme.P(10) * 2);
                int fx = (cw - total) / 2;
                pcFeat1.SetBounds(fx, Theme.P(368), Theme.P(150), Theme.P(28));
                pcFeat2.SetBounds(fx + Theme.P(160), Theme.P(368), Theme.P(150), Theme.P(28));
                pcFeat3.SetBounds(fx + Theme.P(320), Theme.P(368), Theme.P(150), Theme.P(28));
            }

            // 扫描中（扫描页是 ScanStage 时由它自己排版）
            if (pcRing != null && !withHero) pcRing.SetBounds(mid - Theme.P(62), Theme.P(54), Theme.P(124), Theme.P(124));
            // withHero is true whenever pcViewScan is a ScanStage, which is how BuildPcScan builds
            // it, so these manual bounds are skipped and the stage's Relayout places its parts.
            if (pcScanTitle != null && !withHero) pcScanTitle.SetBounds(Theme.P(24), Theme.P(196), cw - Theme.P(48), Theme.P(30));
            if (pcScanStep != null && !withHero) pcScanStep.SetBounds(Theme.P(24), Theme.P(230), cw - Theme.P(48), Theme.P(24));
            if (prgPc != null && !withHero) prgPc.SetBounds(mid - Theme.P(220), Theme.P(266), Theme.P(440), Theme.P(10));
            if (pcScanPct != null && !withHero) pcScanPct.SetBounds(Theme.P(24), Theme.P(284), cw - Theme.P(48), Theme.P(20));
            if (pcScanFoot != null && !withHero) pcScanFoot.SetBounds(Theme.P(24), Theme.P(320), cw - Theme.P(48), Theme.P(20));

            // 清单
            if (pcListTitle != null) pcListTitle.SetBounds(Theme.P(24), Theme.P(14), cw - Theme.P(48), Theme.P(28));
            if (pcListSub != null) pcListSub.SetBounds(Theme.P(24), Theme.P(44), cw - Theme.P(48), Theme.P(20));
            if (pcSeg != null) pcSeg.SetBounds(Theme.P(24), Theme.P(72), cw - Theme.P(48), Theme.P(38));

            int sx = Theme.P(24);
            int sy = Theme.P(124);
            if (pcStatAll != null)
            {
                // The stat chips run left to right from x = 24 with widths 104, 90, 90 and 90 and
                // 8-pixel gaps.
                pcStatAll.SetBounds(sx, sy, Theme.P(104), Theme.P(28));
                sx += Theme.P(112);
                pcStatLow.SetBounds(sx, sy, Theme.P(90), Theme.P(28));
                sx += Theme.P(98);
                pcStatMid.SetBounds(sx, sy, Theme.P(90), Theme.P(28));
                sx += Theme.P(98);
                pcStatHigh.SetBounds(sx, sy, Theme.P(90), Theme.P(28));
            }

            // The package chips are right-aligned: the aggressive chip ends 24 pixels from the
            // right edge, the others sit 68 and 136 to its left, and the label is 60 wide and 8
            // pixels to the left of those.
            int tx = cw - Theme.P(24) - Theme.P(62);
            if (btnPcAggro != null)
            {
                btnPcAggro.SetBounds(tx, sy, Theme.P(62), Theme.P(28));
                btnPcStd.SetBounds(tx - Theme.P(68), sy, Theme.P(62), Theme.P(28));
                btnPcLite.SetBounds(tx - Theme.P(136), sy, Theme.P(62), Theme.P(28));
            }
            if (pcTierLabel != null) pcTierLabel.SetBounds(tx - Theme.P(136) - Theme.P(8) - Theme.P(60), sy, Theme.P(60), Theme.P(28));

            if (pcScroll != null)
            {
                // Scroll height is ch - 242, floored at 140 and capped at 340: ch 610 gives 368,
                // capped to 340; ch 380 gives 138, raised to 140. The rows are then re-laid for
                // the new width.
                pcScroll.SetBounds(Theme.P(20), Theme.P(162), cw - Theme.P(40), Math.Min(Math.Max(Theme.P(140), ch - Theme.P(162) - Theme.P(80)), Theme.P(340)));
                PcApplyCategory();
            }
            // From the right edge the bottom row is a 24 margin, the 152-wide run button, a 12
            // gap, the 104-wide retry button, a 12 gap, then the 84-wide select-all button.
            if (btnPcAll != null) btnPcAll.SetBounds(cw - Theme.P(24) - Theme.P(152) - Theme.P(12) - Theme.P(104) - Theme.P(12) - Theme.P(84), ch - Theme.P(60), Theme.P(84), Theme.P(40));
            if (btnPcRun != null) btnPcRun.SetBounds(cw - Theme.P(24) - Theme.P(152), ch - Theme.P(64), Theme.P(152), Theme.P(44));
            if (btnPcRetry != null) btnPcRetry.SetBounds(cw - Theme.P(24) - Theme.P(152) - Theme.P(12) - Theme.P(104), ch - Theme.P(62), Theme.P(104), Theme.P(40));

            // 执行中 / 执行完
            if (pcRunIcon != null) pcRunIcon.SetBounds(Theme.P(22), Theme.P(20), Theme.P(52), Theme.P(52));
            if (pcRunTitle != null) pcRunTitle.SetBounds(Theme.P(86), Theme.P(22), cw - Theme.P(86) - Theme.P(140), Theme.P(28));
            if (pcRunSub != null) pcRunSub.SetBounds(Theme.P(86), Theme.P(52), cw - Theme.P(86) - Theme.P(140), Theme.P(20));
            if (pcRunBadge != null) pcRunBadge.SetBounds(cw - Theme.P(22) - Theme.P(104), Theme.P(34), Theme.P(104), Theme.P(24));
            // The output box starts at y = 88 and leaves 102 pixels below for the progress bar,
            // status line and button, with a minimum height of 160.
            if (pcOutWrap != null) pcOutWrap.SetBounds(Theme.P(20), Theme.P(88), cw - Theme.P(40), Math.Max(Theme.P(160), ch - Theme.P(88) - Theme.P(102)));
            // pcOut is a child of pcOutWrap, so these coordinates are inside the wrapper, inset 14
            // horizontally and 12 vertically; the wrapper's bounds were set just above.
            if (pcOut != null) pcOut.SetBounds(Theme.P(14), Theme.P(12), Math.Max(Theme.P(60), pcOutWrap.Width - Theme.P(28)), Math.Max(Theme.P(60), pcOutWrap.Height - Theme.P(24)));
            if (prgRun != null) prgRun.SetBounds(Theme.P(20), ch - Theme.P(94), cw - Theme.P(40), Theme.P(8));
            if (pcRunState != null) pcRunState.SetBounds(Theme.P(20), ch - Theme.P(80), cw - Theme.P(20) - Theme.P(160), Theme.P(20));
            if (btnPcAgain != null) btnPcAgain.SetBounds(cw - Theme.P(24) - Theme.P(124), ch - Theme.P(64), Theme.P(124), Theme.P(40));
        }

        // 把各状态切到「同一张卡片」
        private void PcSwitchView(int state)
        {
            // pcState values: 0 intro, 1 scanning, 2 list, and 3 or 4 both show the run view.
            pcState = state;
            // The guide panel is always hidden; pcHero stands in for it in state 0.
            pcViewGuide.Visible = false;
            if (pcHero != null) pcHero.Visible = state == 0;
            pcViewScan.Visible = state == 1;
            pcViewList.Visible = state == 2;
            pcViewRun.Visible = state == 3 || state == 4;
            // States 0 to 2 reset the badge so the next run view starts from these defaults;
            // states 3 and 4 keep whatever the run set.
            if (state == 0 || state == 1 || state == 2)
            {
                pcRunBadge.Text = "真实执行";
                pcRunBadge.Accent = Theme.High;
                pcRunBadge.Soft = Theme.HighSoft;
                pcRunBadge.ForeColor = Theme.High;
            }
            pcCard.Invalidate();
        }

        private void PcStartScan()
        {
            // While pcBusy is set, further calls return at once, so the start, retry and again
            // buttons cannot start a second scan on top of a running one.
            if (pcBusy) return;
            pcBusy = true;
            // Every row is selected before a scan, so each scan result starts fully checked.
            foreach (PcOptRow r in pcRows) { r.Selected = true; r.Invalidate(); }
            // This sync runs before the view switch, while pcState still holds the previous view.
            PcSyncSelection();
            PcSwitchView(1);
            pcRing.Value = 0;
            prgPc.Value = 0;
            pcScanPct.Text = "0%";
            // The scan view's text and progress are reset to the first step before the timer
            // starts ticking.
            pcScanStep.Text = "正在读取电源与性能方案（1/6）";
            pcScanTitle.Text = "正在扫描系统设置…";
            // Reset followed by Start makes the elapsed time count from zero for this scan.
            pcWatch.Reset();
            pcWatch.Start();
            // The timer starts last, after all state and controls are reset, so its first tick
            // sees a clean scan.
            pcScanTimer.Start();
        }
    }
}
