/*
 * Builds the main form's scan-results page, its detail side card, the large-file page and the
 * run-log page, and runs the large-file search. Each Build method creates its controls and hooks
 * Resize handlers that place children by hand, so layout follows the parent's size instead of
 * docking. On the results page, stat-card clicks, the search box, header sorting and check toggles
 * feed SetFilter, BindItems, UpdateSelection and UpdateDetail, and the shared current item drives
 * the detail card. The large-file scan walks folders on a background task, shares busy and
 * scanCancel with the rest of the form, and passes progress and the final list to Ui delegates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DiskMate
{
    public partial class MainForm : Form
    {
        // ═══════════════════════ 扫描结果页 ═════════════════════
        private void BuildResults()
        {
            // 统计卡行
            Panel stats = new Panel();
            // The stat row is P(116) tall. pageResults.Resize below puts the toolbar at P(116) and
            // the body at P(176), so these heights must change together.
            stats.Height = Theme.P(116);
            stats.BackColor = Theme.Bg;
            pageResults.Controls.Add(stats);

            // Each card is created with empty text and then gets its label from Txt by key. The
            // colour passed marks the risk level the card stands for.
            cardTotal = NewCard("", Theme.Primary); Txt(cardTotal, "stat.total");
            cardLow   = NewCard("", Theme.Low);     Txt(cardLow,   "stat.low");
            cardMid   = NewCard("", Theme.Mid);     Txt(cardMid,   "stat.mid");
            cardHigh  = NewCard("", Theme.High);    Txt(cardHigh,  "stat.high");
            stats.Controls.Add(cardTotal);
            stats.Controls.Add(cardLow);
            stats.Controls.Add(cardMid);
            stats.Controls.Add(cardHigh);
            stats.Resize += delegate
            {
                // The four cards share the row in equal widths with three gaps between them, and
                // each is never narrower than P(150).
                MetricCard[] cs = { cardTotal, cardLow, cardMid, cardHigh };
                int gap = Theme.P(12);
                // Worked example: if P(12) were 12 and the row 1000 wide, each card gets (1000 -
                // 36) / 4 = 241. A narrow row still gives P(150) per card, so cards can run past
                // the right edge.
                int cw = Math.Max(Theme.P(150), (stats.Width - gap * 3) / 4);
                for (int i = 0; i < cs.Length; i++)
                    cs[i].Bounds = new Rectangle(i * (cw + gap), Theme.P(6), cw, Theme.P(96));
            };
            // Card clicks set filterRisk: -1 shows everything, and 0, 1 and 2 pick the low, mid
            // and high levels. Clicking the card of the level already active returns to -1. For
            // example, a mid-card click while filterRisk is 1 calls SetFilter(-1).
            cardTotal.Click += delegate { SetFilter(-1); };
            cardLow.Click   += delegate { SetFilter(filterRisk == 0 ? -1 : 0); };
            cardMid.Click   += delegate { SetFilter(filterRisk == 1 ? -1 : 1); };
            cardHigh.Click  += delegate { SetFilter(filterRisk == 2 ? -1 : 2); };

            // 工具栏
            Panel bar = new Panel();
            bar.Height = Theme.P(60);
            bar.BackColor = Theme.Bg;
            pageResults.Controls.Add(bar);

            search = new SearchBox();
            search.Location = new Point(Theme.P(0), Theme.P(10));
            search.Size = new Size(Theme.P(300), Theme.P(38));
            Txt(search, "search.ph");
            // Typing rebinds the list only while phase is 1. In any other phase a query change
            // does not trigger BindItems.
            search.QueryChanged += delegate { if (phase == 1) BindItems(); };
            bar.Controls.Add(search);

            lblSelected = new Label();
            lblSelected.AutoSize = false;
            lblSelected.Location = new Point(Theme.P(316), Theme.P(18));
            lblSelected.Size = new Size(Theme.P(300), Theme.P(22));
            lblSelected.Font = Theme.Bold;
            lblSelected.ForeColor = Theme.Text;
            Txt(lblSelected, "sel.none");
            bar.Controls.Add(lblSelected);

            // The toolbar buttons get only a size here. LayoutToolbar places them each time the
            // bar is resized.
            btnSelectLow = new FlatButton(); btnSelectLow.Kind = BtnKind.Secondary; Txt(btnSelectLow, "btn.selectLow");
            btnSelectLow.Size = new Size(Theme.P(108), Theme.P(36));
            btnSelectLow.Click += delegate { SelectOnlyLow(); };
            bar.Controls.Add(btnSelectLow);

            btnSelectNone = new FlatButton(); btnSelectNone.Kind = BtnKind.Secondary; Txt(btnSelectNone, "btn.selectNone");
            btnSelectNone.Size = new Size(Theme.P(96), Theme.P(36));
            btnSelectNone.Click += delegate { SelectNone(); };
            bar.Controls.Add(btnSelectNone);

            btnCleanNow = new FlatButton(); btnCleanNow.Kind = BtnKind.Primary; Txt(btnCleanNow, "btn.clean");
            btnCleanNow.Size = new Size(Theme.P(156), Theme.P(38));
            // Starts disabled, and nothing in this builder enables it, so it stays off until other
            // code sets Enabled.
            btnCleanNow.Enabled = false;
            btnCleanNow.Click += delegate { StartClean(); };
            bar.Controls.Add(btnCleanNow);

            bar.Resize += delegate { LayoutToolbar(bar); };

            // 列表 + 详情
            Panel body = new Panel();
            body.BackColor = Theme.Bg;
            pageResults.Controls.Add(body);

            CardPanel listCard = new CardPanel();
            listCard.Padding = new Padding(Theme.P(12), Theme.P(2), Theme.P(8), Theme.P(10));
            body.Controls.Add(listCard);
            listHost = new Panel();
            listHost.Dock = DockStyle.Fill;
            listHost.BackColor = Theme.Surface;
            listCard.Controls.Add(listHost);

            lvItems = new ItemList();
            lvItems.SelectedIndexChanged += delegate { UpdateDetail(); };
            // Toggling a check box refreshes both the selection summary and the detail card, in
            // that order.
            lvItems.CheckedChanged += delegate { UpdateSelection(); UpdateDetail(); };
            lvItems.ColumnClick += delegate(object s, ColumnClickEventArgs e)
            {
                // 同列再点反向;第 2 列首次点击降序
                if (lvItems.SortColumn == e.Column)
                    lvItems.SortDesc = !lvItems.SortDesc;
                else { lvItems.SortColumn = e.Column; lvItems.SortDesc = (e.Column == 2); }
                // Any header click rebuilds the list through BindItems, so the new SortColumn and
                // SortDesc take effect.
                BindItems();
            };
            lvItems.DoubleClick += delegate
            {
                // Double-click toggles the check on the item in current and then runs the same
                // refresh sequence as btnDetToggle. Invalidate is needed because the list draws
                // its own rows.
                if (current != null) { current.Checked = !current.Checked; lvItems.Invalidate(); UpdateSelection(); UpdateDetail(); }
            };
            listHost.Controls.Add(lvItems);
            lvItems.AttachHost(listHost);   // 自绘滚动条贴列表右缘

            lblEmpty = new Label();
            lblEmpty.AutoSize = false;
            lblEmpty.TextAlign = ContentAlignment.MiddleCenter;
            lblEmpty.ForeColor = Theme.TextFaint;
            lblEmpty.BackColor = Theme.Surface;
            lblEmpty.Visible = false;
            Txt(lblEmpty, "empty.filter");
            listCard.Controls.Add(lblEmpty);
            listCard.Resize += delegate
            {
                // The empty-state label sits P(30) above the vertical middle of the list card. Its
                // width is the card width minus P(40), but never below P(50).
                lblEmpty.Bounds = new Rectangle(Theme.P(12), listCard.Height / 2 - Theme.P(30),
                                                Math.Max(Theme.P(50), listCard.Width - Theme.P(40)), Theme.P(40));
            };

            Panel detailHost = new Panel();
            detailHost.BackColor = Theme.Bg;
            detailHost.Padding = new Padding(Theme.P(12), Theme.P(0), Theme.P(0), Theme.P(0));
            body.Controls.Add(detailHost);
            detailCard = new CardPanel();
            detailCard.Dock = DockStyle.Fill;
            detailCard.Padding = new Padding(Theme.P(22));
            detailHost.Controls.Add(detailCard);
            BuildDetailPanel();

            body.Resize += delegate
            {
                // The detail column is P(356) wide, or P(320) when the body is narrower than
                // P(720). The list takes the remaining width, keeps a P(4) gap, and is never below
                // P(200).
                int detW = Theme.P(356);
                if (body.Width < Theme.P(720)) detW = Theme.P(320);
                detailHost.Bounds = new Rectangle(Math.Max(Theme.P(0), body.Width - detW), Theme.P(0), detW, body.Height);
                int listW = Math.Max(Theme.P(200), body.Width - detW - Theme.P(4));
                listCard.Bounds = new Rectangle(Theme.P(0), Theme.P(0), listW, body.Height);
                // The risk column is hidden by giving it width 0 when the list is narrower than
                // P(640).
                int riskW = listW >= Theme.P(640) ? Theme.P(100) : 0;
                lvItems.Columns[1].Width = riskW;
                // Column 0 absorbs the leftover width after the risk column and the fixed P(104),
                // P(88) and P(36) amounts, with a minimum of P(170).
                lvItems.Columns[0].Width = Math.Max(Theme.P(170), listW - riskW - Theme.P(104) - Theme.P(88) - Theme.P(36));
            };

            // 扫描页整体布局
            pageResults.Resize += delegate
            {
                // The three bands stack from the top: stats 0 to P(116), toolbar P(116) to P(176),
                // and the body below that. The body is never shorter than P(160), even if that
                // runs past the page bottom.
                int w = pageResults.Width, h = pageResults.Height;
                stats.SetBounds(Theme.P(0), Theme.P(0), w, Theme.P(116));
                bar.SetBounds(Theme.P(0), Theme.P(116), w, Theme.P(60));
                body.SetBounds(Theme.P(0), Theme.P(176), w, Math.Max(Theme.P(160), h - Theme.P(176)));
            };
        }

        private Label SectionLabel(string text)
        {
            // Creates the small, faint, auto-sized caption used above each detail section.
            return new Label { Text = text, Font = Theme.Small, ForeColor = Theme.TextFaint, AutoSize = true };
        }

        // ═══════════════════════ 详情面板(右卡片) ═════════════════════
        private void BuildDetailPanel()
        {
            // 滚动区(自定义定位,滚动条贴右缘;用不显眼的自绘条代替原生条)
            detailScrollHost = new Panel();
            detailScrollHost.BackColor = Theme.Surface;
            detailCard.Controls.Add(detailScrollHost);
            detailScroll = new ScrollPanel();
            detailScroll.BackColor = Theme.Surface;
            detailScroll.AutoScroll = true;
            detailScrollHost.Controls.Add(detailScroll);
            // The custom bar is bound to detailScrollHost and reads its scroll state from
            // detailScroll through PanelSource.
            detailScrollBar = new FlatScrollbar(detailScrollHost, new PanelSource((ScrollPanel)detailScroll));
            detailScrollHost.Resize += delegate
            {
                int vsb = SystemInformation.VerticalScrollBarWidth;
                // detailScroll is made wider than its host by the system scroll-bar width. The
                // host clips that strip, so the native bar stays out of sight and the flat bar
                // shows instead.
                detailScroll.SetBounds(0, 0, detailScrollHost.ClientSize.Width + vsb, detailScrollHost.ClientSize.Height);
            };

            // Detail items are stacked at fixed offsets inside the scroll panel: title at 0, name
            // at P(20), badge and size at P(68) to P(72), impact at P(112), advice at P(216) and
            // path at P(298). Changing one label's height means shifting everything below it.
            Label t = SectionLabel("");
            Txt(t, "det.title");
            t.Location = new Point(Theme.P(0), Theme.P(0));
            detailScroll.Controls.Add(t);

            lblDetName = new Label();
            lblDetName.Location = new Point(Theme.P(0), Theme.P(20));
            lblDetName.Size = new Size(Theme.P(280), Theme.P(46));
            lblDetName.Font = Theme.H2;
            lblDetName.ForeColor = Theme.Text;
            Txt(lblDetName, "det.nothing");
            detailScroll.Controls.Add(lblDetName);

            badgeDetRisk = new Badge();
            badgeDetRisk.Location = new Point(Theme.P(0), Theme.P(72));
            badgeDetRisk.Size = new Size(Theme.P(74), Theme.P(24));
            // The risk badge starts hidden, while the detail card shows the det.nothing text.
            badgeDetRisk.Visible = false;
            detailScroll.Controls.Add(badgeDetRisk);

            lblDetSize = new Label();
            // The size label sits to the right of the badge, starting at x = P(82).
            lblDetSize.Location = new Point(Theme.P(82), Theme.P(68));
            lblDetSize.Size = new Size(Theme.P(198), Theme.P(30));
            lblDetSize.Font = Theme.Num;
            lblDetSize.ForeColor = Theme.Text;
            lblDetSize.Text = "";
            detailScroll.Controls.Add(lblDetSize);

            Label imp = SectionLabel("");
            Txt(imp, "det.impact");
            imp.Location = new Point(Theme.P(0), Theme.P(112));
            detailScroll.Controls.Add(imp);
            lblDetImpact = new Label();
            lblDetImpact.Location = new Point(Theme.P(0), Theme.P(134));
            lblDetImpact.Size = new Size(Theme.P(280), Theme.P(76));
            lblDetImpact.ForeColor = Theme.TextSub;
            Txt(lblDetImpact, "det.hint");
            detailScroll.Controls.Add(lblDetImpact);

            Label adv = SectionLabel("");
            Txt(adv, "det.advice");
            adv.Location = new Point(Theme.P(0), Theme.P(216));
            detailScroll.Controls.Add(adv);
            lblDetAdvice = new Label();
            lblDetAdvice.Location = new Point(Theme.P(0), Theme.P(238));
            lblDetAdvice.Size = new Size(Theme.P(280), Theme.P(56));
            lblDetAdvice.ForeColor = Theme.TextSub;
            lblDetAdvice.Text = "";
            detailScroll.Controls.Add(lblDetAdvice);

            Label pth = SectionLabel("");
            Txt(pth, "det.path");
            pth.Location = new Point(Theme.P(0), Theme.P(298));
            detailScroll.Controls.Add(pth);
            lblDetPath = new Label();
            lblDetPath.Location = new Point(Theme.P(0), Theme.P(320));
            lblDetPath.Size = new Size(Theme.P(280), Theme.P(72));
            lblDetPath.Font = Theme.Small;
            lblDetPath.ForeColor = Theme.TextFaint;
            lblDetPath.Text = "";
            detailScroll.Controls.Add(lblDetPath);

            // Both action buttons are added to detailCard, not to the scroll panel. They stay
            // pinned at the bottom while the detail text scrolls.
            btnDetToggle = new FlatButton();
            btnDetToggle.Kind = BtnKind.Primary;
            Txt(btnDetToggle, "det.add");
            btnDetToggle.Size = new Size(Theme.P(280), Theme.P(40));
            btnDetToggle.Visible = false;
            btnDetToggle.Click += delegate
            {
                // The button acts only when an item is current. Otherwise the click does nothing.
                if (current != null)
                {
                    current.Checked = !current.Checked;
                    lvItems.Invalidate();
                    UpdateSelection();
                    UpdateDetail();
                }
            };
            detailCard.Controls.Add(btnDetToggle);

            btnOpenFolder = new FlatButton();
            btnOpenFolder.Kind = BtnKind.Secondary;
            Txt(btnOpenFolder, "det.open");
            btnOpenFolder.Icon = "folder";
            btnOpenFolder.Size = new Size(Theme.P(280), Theme.P(36));
            btnOpenFolder.Visible = false;
            btnOpenFolder.Click += delegate { OpenCurrentFolder(); };
            detailCard.Controls.Add(btnOpenFolder);

            // Because LayoutDetail runs only on detailCard resize, a later change to
            // btnDetToggle.Visible does not move the scroll area until the card is resized or
            // LayoutDetail is called.
            detailCard.Resize += delegate { LayoutDetail(); };
        }

        /// <summary>操作按钮定位在卡片底部,滚动区高度据此裁剪。</summary>
        private void LayoutDetail()
        {
            // Guard for resize events that fire before BuildDetailPanel has created the scroll
            // panel.
            if (detailCard == null || detailScroll == null) return;
            // The content width equals the card width minus the P(22) padding on each side, with a
            // floor of P(120).
            int w = Math.Max(Theme.P(120), detailCard.Width - Theme.P(44));
            btnDetToggle.Width = w;
            btnOpenFolder.Width = w;
            // The toggle button sits P(96) above the card bottom and the open-folder button P(50)
            // above it. That leaves P(10) between the P(40) and P(36) button heights.
            btnDetToggle.Location = new Point(Theme.P(22), detailCard.Height - Theme.P(96));
            btnOpenFolder.Location = new Point(Theme.P(22), detailCard.Height - Theme.P(50));
            int avail = detailCard.Height - Theme.P(12);
            // When the toggle is visible, the scroll area must end 14 above its top, less another
            // P(14) margin. If the toggle is hidden, the area runs to P(12) from the bottom, so it
            // covers the space where the buttons would sit.
            if (btnDetToggle.Visible) avail = btnDetToggle.Top - 14;
            int sh = avail - Theme.P(14);
            // A very short card still gives the scroll area P(60) of height, which may overlap the
            // buttons.
            if (sh < Theme.P(60)) sh = Theme.P(60);
            detailScrollHost.SetBounds(Theme.P(22), Theme.P(14), w, sh);
            int vsb = SystemInformation.VerticalScrollBarWidth;
            // As in the host's Resize handler, the inner panel is widened by the scroll-bar width
            // so the native bar is clipped away.
            detailScroll.SetBounds(0, 0, w + vsb, sh);
            // Text labels are kept 18 narrower than the content so wrapped text does not reach the
            // right edge, with a minimum width of 80.
            int tw = Math.Max(80, w - 18);
            lblDetName.Width = tw; lblDetImpact.Width = tw; lblDetAdvice.Width = tw;
            lblDetPath.Width = tw;
            // The size label starts at x = P(82), so it is P(82) narrower than the other labels.
            lblDetSize.Width = Math.Max(Theme.P(60), tw - Theme.P(82));
        }

        // ═══════════════════════ 大文件页 ═════════════════════
        private void BuildBigPage()
        {
            Panel bar = new Panel();
            bar.Height = Theme.P(62);
            bar.BackColor = Theme.Bg;
            pageBig.Controls.Add(bar);

            btnBigScan = new FlatButton();
            btnBigScan.Kind = BtnKind.Primary;
            Txt(btnBigScan, "big.btn");
            btnBigScan.Size = new Size(Theme.P(140), Theme.P(38));
            btnBigScan.Location = new Point(Theme.P(0), Theme.P(10));
            btnBigScan.Click += delegate { StartBigScan(); };
            bar.Controls.Add(btnBigScan);

            segThreshold = new PcSeg();
            // The selected index picks an entry of BigThresholds in StartBigScan. Index 1 is the
            // starting choice.
            segThreshold.Items = new string[] { "100 MB", "200 MB", "500 MB", "1 GB" };
            segThreshold.Size = new Size(Theme.P(300), Theme.P(38));
            segThreshold.Location = new Point(Theme.P(152), Theme.P(10));
            segThreshold.Selected = 1;
            bar.Controls.Add(segThreshold);

            lblBigHint = new Label();
            lblBigHint.AutoSize = false;
            lblBigHint.Location = new Point(Theme.P(466), Theme.P(14));
            lblBigHint.Size = new Size(Theme.P(520), Theme.P(30));
            lblBigHint.ForeColor = Theme.TextSub;
            Txt(lblBigHint, "big.idle");
            bar.Controls.Add(lblBigHint);

            btnBigReveal = new FlatButton();
            btnBigReveal.Kind = BtnKind.Secondary;
            Txt(btnBigReveal, "big.open");
            btnBigReveal.Icon = "folder";
            btnBigReveal.Size = new Size(Theme.P(120), Theme.P(36));
            btnBigReveal.Location = new Point(Theme.P(840), Theme.P(11));
            btnBigReveal.Click += delegate { RevealBigFile(); };
            bar.Controls.Add(btnBigReveal);
            bar.Resize += delegate
            {
                // Keeps the reveal button flush with the bar's right edge. The hint label
                // stretches up to P(20) before the button, with a minimum of P(120).
                btnBigReveal.Location = new Point(bar.Width - btnBigReveal.Width, Theme.P(12));
                lblBigHint.Width = Math.Max(Theme.P(120), btnBigReveal.Left - Theme.P(20) - lblBigHint.Left);
            };

            CardPanel card = new CardPanel();
            card.Padding = new Padding(Theme.P(12), Theme.P(2), Theme.P(8), Theme.P(10));
            pageBig.Controls.Add(card);
            lvBig = new ListView();
            lvBig.Dock = DockStyle.Fill;
            lvBig.View = View.Details;
            lvBig.FullRowSelect = true;
            lvBig.BorderStyle = BorderStyle.None;
            lvBig.Font = Theme.Base;
            lvBig.BackColor = Theme.Surface;
            lvBig.ForeColor = Theme.Text;
            lvBig.ShowItemToolTips = true;
            // Column 1 holds the full path, which RevealBigFile reads back from SubItems[1].
            lvBig.Columns.Add(I18n.T("big.colsize"), Theme.P(110), HorizontalAlignment.Right);
            lvBig.Columns.Add(I18n.T("big.colpath"), Theme.P(700));
            lvBig.DoubleClick += delegate { RevealBigFile(); };
            Panel bigHost = new Panel();
            bigHost.Dock = DockStyle.Fill;
            bigHost.BackColor = Theme.Surface;
            card.Controls.Add(bigHost);
            // Docking is removed and the native header is hidden, so the list can be placed under
            // the ListHead strip drawn above it.
            lvBig.Dock = DockStyle.None;
            lvBig.HeaderStyle = ColumnHeaderStyle.None;
            bigHost.Controls.Add(lvBig);
            lvBigHead = new ListHead();
            lvBigHead.Target = lvBig;
            bigHost.Controls.Add(lvBigHead);
            // The list is widened by this amount so bigHost clips its native vertical scroll bar,
            // and the FlatScrollbar takes its place.
            int sbw = SystemInformation.VerticalScrollBarWidth;
            bigHost.Resize += delegate
            {
                int hh = Theme.P(26);
                lvBigHead.SetBounds(0, 0, bigHost.ClientSize.Width, hh);
                // The header strip takes the top P(26). The list fills the rest, and its height is
                // clamped to 0 when the host is shorter than the header.
                lvBig.Bounds = new Rectangle(0, hh, bigHost.ClientSize.Width + sbw, Math.Max(0, bigHost.ClientSize.Height - hh));
                lvBigHead.Invalidate();
            };
            { int hh = Theme.P(26);
              // Applies the same placement once right away, so header and list have bounds before
              // the first bigHost Resize event.
              lvBigHead.SetBounds(0, 0, bigHost.Width, hh);
              lvBig.Bounds = new Rectangle(0, hh, bigHost.Width + sbw, Math.Max(0, bigHost.Height - hh)); }
            new FlatScrollbar(bigHost, new ListViewSource(lvBig));
            ListViewFit.Attach(lvBig, 1, 20);
            // The custom header draws the list's columns, so it is repainted whenever a column
            // width or the list size changes.
            lvBig.ColumnWidthChanged += delegate { lvBigHead.Invalidate(); };
            lvBig.Resize += delegate { lvBigHead.Invalidate(); };

            // Lays out the bar and card with minimum sizes of P(320) by P(220). It repeats the
            // reveal-button and hint placement because the bar's own handler fires only if the
            // bar's size actually changes.
            EventHandler lay = delegate
            {
                int w = Math.Max(Theme.P(320), pageBig.ClientSize.Width);
                int ph = Math.Max(Theme.P(220), pageBig.ClientSize.Height);
                bar.SetBounds(0, 0, w, Theme.P(62));
                card.SetBounds(0, Theme.P(62), w, ph - Theme.P(62));
                btnBigReveal.Location = new Point(w - btnBigReveal.Width, Theme.P(12));
                lblBigHint.Width = Math.Max(Theme.P(120), btnBigReveal.Left - Theme.P(20) - lblBigHint.Left);
            };
            pageBig.Resize += lay;
            // Runs once immediately so the page is laid out before any resize happens.
            lay(null, EventArgs.Empty);
        }

        private void StartBigScan()
        {
            // busy is shared with the rest of the form. The scan does not start while it is set,
            // and only the final Ui delegate clears it.
            if (busy) return;
            busy = true;
            scanCancel = false;
            btnBigScan.Enabled = false;
            btnBigScan.Text = I18n.T("big.scanning");
            btnBigScan.Invalidate();
            lblBigHint.Text = I18n.T("big.scanning");
            // The hint's Tag is reset to null when a scan starts.
            lblBigHint.Tag = null;
            // Math.Max turns a Selected value of -1 into index 0, so there is always a valid
            // threshold.
            long threshold = BigThresholds[Math.Max(0, segThreshold.Selected)];

            // The whole walk runs on a long-running task so the form stays responsive. found and
            // scanned are touched only by this task until the final Ui delegate reads them.
            Task.Factory.StartNew(delegate
            {
                List<KeyValuePair<string, long>> found = new List<KeyValuePair<string, long>>();
                List<string> roots = new List<string>();
                roots.Add(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                roots.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                roots.Add(@"C:\Program Files");
                roots.Add(@"C:\Program Files (x86)");
                Stack<string> dirs = new Stack<string>();
                // Roots that do not exist are skipped. If none exist, the loop ends at once and an
                // empty list is shown.
                foreach (string r in roots) if (Directory.Exists(r)) dirs.Push(r);
                long scanned = 0;
                long iter = 0;
                // A stack makes the walk depth-first. scanCancel is checked once per folder, so a
                // cancel takes effect after the current folder's files.
                while (dirs.Count > 0 && !scanCancel)
                {
                    string d = dirs.Pop();
                    try
                    {
                        foreach (string fp in Directory.EnumerateFiles(d))
                        {
                            try
                            {
                                FileInfo f = new FileInfo(fp);
                                scanned++;
                                // Only files strictly larger than the threshold are kept. A file
                                // exactly at the threshold is not listed. A file that throws while
                                // being read is skipped but not counted.
                                if (f.Length > threshold) found.Add(new KeyValuePair<string, long>(fp, f.Length));
                            }
                            catch { }
                        }
                    }
                    catch { }
                    // Progress is posted after every 40th folder, not every file, so a folder
                    // holding many files gives no update until it is done.
                    if ((++iter % 40) == 0)
                    {
                        // Copying the count into n gives the delegate the value from this moment,
                        // not a value the loop has changed since.
                        long n = scanned;
                        Ui(delegate
                        {
                            lblBigHint.Text = I18n.F("big.progress", n, found.Count);
                        });
                    }
                    try
                    {
                        foreach (string sub in Directory.EnumerateDirectories(d))
                        {
                            try
                            {
                                DirectoryInfo di = new DirectoryInfo(sub);
                                // Reparse points such as junctions and symbolic links are not
                                // followed, which keeps the walk from looping or re-entering the
                                // same tree.
                                if ((di.Attributes & FileAttributes.ReparsePoint) != 0) continue;
                                // Any folder named WinSxS is skipped by name at any depth,
                                // whatever its case.
                                if (di.Name.Equals("WinSxS", StringComparison.OrdinalIgnoreCase)) continue;
                                dirs.Push(sub);
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                // Sorts largest first by comparing b to a. Entries with equal sizes have no fixed
                // order.
                found.Sort(delegate (KeyValuePair<string, long> a, KeyValuePair<string, long> b) { return b.Value.CompareTo(a.Value); });
                Ui(delegate
                {
                    // BeginUpdate and EndUpdate wrap the refill so the list redraws once, not
                    // after every added row.
                    lvBig.BeginUpdate();
                    lvBig.Items.Clear();
                    foreach (KeyValuePair<string, long> kv in found)
                    {
                        ListViewItem li = new ListViewItem(new string[] { Theme.Fmt(kv.Value), kv.Key });
                        li.ToolTipText = kv.Key + "\n" + Theme.Fmt(kv.Value);
                        lvBig.Items.Add(li);
                    }
                    lvBig.EndUpdate();
                    // A cancelled scan still lists what was found, but the hint shows the cancel
                    // text in place of the totals.
                    lblBigHint.Text = scanCancel ? I18n.T("big.cancel") : I18n.F("big.done", scanned, found.Count, Theme.Fmt(threshold));
                    Log(string.Format("大文件扫描 · 命中 {0} 个", found.Count), LogKind.Data);
                    // Clearing busy and re-enabling the button happen only here, after the list is
                    // filled.
                    busy = false;
                    btnBigScan.Enabled = true;
                    Txt(btnBigScan, "big.btn");
                    btnBigScan.Invalidate();
                });
            }, TaskCreationOptions.LongRunning);
        }

        private void RevealBigFile()
        {
            if (lvBig.SelectedItems.Count == 0) return;
            // Explorer opens the file's folder with the file selected. The path is quoted so
            // spaces survive, and any failure to launch is ignored.
            try { Process.Start("explorer.exe", "/select,\"" + lvBig.SelectedItems[0].SubItems[1].Text + "\""); }
            catch { }
        }

        // ═══════════════════════ 运行日志页 ═════════════════════
        private void BuildLogPage()
        {
            Panel bar = new Panel();
            bar.Height = Theme.P(52);
            bar.BackColor = Theme.Bg;
            pageLog.Controls.Add(bar);

            FlatButton bCopy = new FlatButton(); bCopy.Kind = BtnKind.Secondary; Txt(bCopy, "log.copy");
            bCopy.Size = new Size(Theme.P(104), Theme.P(36));
            bCopy.Location = new Point(Theme.P(0), Theme.P(4));
            // Copies the whole log text, and shows a success banner with a value of 4 only if the
            // copy did not throw.
            bCopy.Click += delegate { try { Clipboard.SetText(txtLog.Text); ShowBanner(BannerKind.Success, I18n.T("log.copied"), 4); } catch { } };
            bar.Controls.Add(bCopy);

            FlatButton bOpen = new FlatButton(); bOpen.Kind = BtnKind.Secondary; Txt(bOpen, "log.open");
            bOpen.Icon = "folder";
            bOpen.Size = new Size(Theme.P(140), Theme.P(36));
            bOpen.Location = new Point(Theme.P(114), Theme.P(4));
            // The log folder path is quoted for Explorer. Launch errors are ignored.
            bOpen.Click += delegate { try { Process.Start("explorer.exe", "\"" + logDir + "\""); } catch { } };
            bar.Controls.Add(bOpen);

            FlatButton bClear = new FlatButton(); bClear.Kind = BtnKind.Secondary; Txt(bClear, "log.clear");
            bClear.Size = new Size(Theme.P(104), Theme.P(36));
            bClear.Location = new Point(Theme.P(264), Theme.P(4));
            bClear.Click += delegate { txtLog.Clear(); };
            bar.Controls.Add(bClear);

            CardPanel card = new CardPanel();
            card.Padding = new Padding(Theme.P(1));
            // The card fill matches the text box background, so the P(1) padding shows only as a
            // thin border in BorderColor.
            card.FillColor = Color.FromArgb(26, 29, 34);
            card.BorderColor = Color.FromArgb(40, 44, 52);
            pageLog.Controls.Add(card);

            txtLog = new RichTextBox();
            txtLog.Dock = DockStyle.Fill;
            txtLog.ReadOnly = true;
            txtLog.BorderStyle = BorderStyle.None;
            txtLog.BackColor = Color.FromArgb(26, 29, 34);
            txtLog.ForeColor = Color.FromArgb(214, 219, 226);
            txtLog.Font = Theme.Mono;
            txtLog.WordWrap = false;
            card.Controls.Add(txtLog);
            // Reading Handle forces the rich text box's window to exist now, before
            // FlushPendingLog writes queued lines into it.
            IntPtr logHandle = txtLog.Handle;

            pageLog.Resize += delegate
            {
                bar.SetBounds(Theme.P(0), Theme.P(0), pageLog.Width, Theme.P(52));
                card.SetBounds(Theme.P(0), Theme.P(52), pageLog.Width, Math.Max(Theme.P(120), pageLog.Height - Theme.P(52)));
            };
            // Queued log lines are written only after txtLog exists, and the legend follows them.
            FlushPendingLog();
            LogLegend();
        }
    }
}
