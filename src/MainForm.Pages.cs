/*
 * Builds, lays out, switches and translates the pages of the main window, and runs the background
 * cleanup scan. ShowPage is the single entry point for page changes: it toggles page and nav
 * visibility, refreshes header text, repositions the header through LayoutHeader and calls
 * per-page enter hooks. The layout methods share fields such as the topbar, banner host and
 * account card, and LayoutMain must be re-run whenever banner visibility or login state changes,
 * because both alter sizes. BeginScan runs BuildScanSteps on a worker task, which feeds AddDir.
 * Every UI update from that task goes back through Ui, and the shared scanCancel flag stops it
 * between and inside steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DiskMate
{
    public partial class MainForm : Form
    {
        // ---------- 构建 ----------
        private void PaintTopbar(object sender, PaintEventArgs e)
        {
            // Skipped until the topbar exists; a rectangle under 8 in either dimension is not
            // painted.
            if (topbar == null) return;
            Rectangle r = topbar.ClientRectangle;
            if (r.Width < 8 || r.Height < 8) return;
            // Fills the whole client area, then draws a one-pixel border along the last row
            // (Height - 1), so the line stays inside the client rectangle.
            using (var bg = new SolidBrush(Theme.Bg)) e.Graphics.FillRectangle(bg, r);
            using (var pen = new Pen(Theme.Border)) e.Graphics.DrawLine(pen, 0, r.Height - 1, r.Width, r.Height - 1);
        }

        private void LayoutHeader(int hostWidth)
        {
            // Bails out unless both the subtitle and last-scan labels exist. Controls are then
            // placed left to right, with x carrying the next free position.
            if (lblPageSub == null || lblLastScan == null) return;
            // 标题紧跟左侧品牌标识之后自动排布，按页面标题宽度取值
            int x = Theme.P(96);
            if (lblPageTitle != null)
            {
                int tw;
                // Measures the current title text, so ApplyPageText must have set the title before
                // this runs; ShowPage keeps that order.
                using (Graphics g = lblPageTitle.CreateGraphics()) tw = Theme.MeasurePx(g, lblPageTitle.Text, lblPageTitle.Font);
                // The last-scan label starts P(22) past the title's right edge but never left of
                // P(96). A very short title therefore still leaves the label at the fixed minimum.
                x = Math.Max(Theme.P(96), Theme.P(94) + tw + Theme.P(22));
                lblPageTitle.Width = x - Theme.P(94);
            }
            if (lblLastScan != null)
            {
                // The label is sized to its measured text plus P(2), and the next control follows
                // P(12) after it.
                int w = TextRenderer.MeasureText(lblLastScan.Text, lblLastScan.Font).Width;
                lblLastScan.SetBounds(x, Theme.P(35), w + Theme.P(2), Theme.P(19));
                x = x + w + Theme.P(2) + Theme.P(12);
            }
            // The rescan button takes space only while visible, which ShowPhase limits to the
            // results phase. Otherwise the admin chip moves left into its slot.
            if (btnRescan != null && btnRescan.Visible)
            {
                btnRescan.SetBounds(x, Theme.P(28), Theme.P(118), Theme.P(34));
                x = x + Theme.P(118) + Theme.P(12);
            }
            if (chipAdmin != null) chipAdmin.SetBounds(x, Theme.P(35), Theme.P(88), Theme.P(24));
            if (pageMark != null) pageMark.SetBounds(Theme.P(26), Theme.P(26), Theme.P(52), Theme.P(52));
            // Keeps the account card above header labels that may now overlap it on narrow
            // windows.
            if (accountCard != null) accountCard.BringToFront();
        }

        private void LayoutMain()
        {
            // Stacks the topbar, the optional banner and the content vertically inside mainHost,
            // then pins the account card to the right of the topbar.
            if (topbar == null || content == null || mainHost == null) return;
            int w = mainHost.Width, h = mainHost.Height;
            int y = Theme.P(0);
            // The topbar is always P(120) high; y then points at the top of the banner area.
            topbar.SetBounds(Theme.P(0), y, w, Theme.P(120)); y += Theme.P(120);
            // 横幅占的区域：有通知栏时露出该高度，隐藏时收起为 0
            int bannerH = bannerHost.Visible ? Theme.P(60) : 0;
            // 内容位于通知栏下方，撑满剩余高度
            content.SetBounds(Theme.P(0), y + bannerH, w, Math.Max(Theme.P(0), h - y - bannerH));
            // 头部内容：标题跟在左侧品牌标识右侧，账号卡始终靠右且上下居中，高度按登录状态自动适配
            if (lblLastScan != null && lblPageSub != null)
            {
                // Sets provisional label widths from the host width, with a floor of P(160);
                // LayoutHeader then shrinks the title to its measured text.
                int lastW = Math.Max(Theme.P(160), w - Theme.P(470));
                lblPageSub.Width = lastW; lblPageTitle.Width = lastW;
                LayoutHeader(w);
                if (pageMark != null) pageMark.SetBounds(Theme.P(26), Theme.P(26), Theme.P(52), Theme.P(52));
            }
            if (accountCard != null)
            {
                // Guest and logged-in cards differ in size, so RefreshAccountCard must re-run this
                // after changing Guest.
                int accW = accountCard.Guest ? Theme.P(275) : Theme.P(305);
                int accH = accountCard.Guest ? Theme.P(58) : Theme.P(84);
                // Centres the card vertically in the P(120) topbar, but never closer than P(10) to
                // the top.
                int accY = Math.Max(Theme.P(10), (Theme.P(120) - accH) / 2);
                accountCard.SetBounds(Math.Max(Theme.P(0), w - Theme.P(26) - accW), accY, accW, accH);
            }
            // The banner host gets a height of 0 when hidden, so the content above starts directly
            // under the topbar.
            bannerHost.SetBounds(Theme.P(0), y, w, bannerH);
        }

        private NavItem MakeNav(string text, string icon)
        {
            // Only adds the item to the sidebar and matches its width; LayoutSidebar later gives
            // it a position.
            var n = new NavItem();
            n.Text = text; n.Icon = icon; n.Width = sidebar.Width;
            sidebar.Controls.Add(n);
            return n;
        }
        // ---------- 功能页 · 按等级限制打开 ----------
        private void OpenGated(int idx, TierKind need)
        {
            // Gated pages first need a login. The sign-in dialog is offered, and the request is
            // dropped if the user is still logged out after it closes.
            if (!AuthStore.Logged)
            {
                Log("功能受限 · " + PageTitleOf(idx) + " 需要 " + Tier.Label(need) + " 等级（未登录）", LogKind.Warn);
                using (var a = new AuthDialog(0)) a.ShowDialog(this);
                // Updates the account card right away, so a login made in the dialog shows before
                // the tier check.
                RefreshAccountCard();
                if (!AuthStore.Logged)
                {
                    Log("未登录 · 已取消打开 " + PageTitleOf(idx), LogKind.Info);
                    return;
                }
            }

            // Tiers compare by order, so any tier at or above the required one opens the page
            // directly.
            if (Tier.Current >= need)
            {
                ShowPage(idx);
                return;
            }
            Log("功能受限 · " + PageTitleOf(idx) + " 需要 " + Tier.Label(need) + " 等级", LogKind.Warn);
            try
            {
                using (var d = new LockDialog(need, PageTitleOf(idx)))
                {
                    // Accepting the lock dialog leads to page 10, the personal center, instead of
                    // the requested page.
                    if (d.ShowDialog(this) == DialogResult.OK)
                    {
                        Log("选择去开通 " + Tier.Label(need), LogKind.Vip);
                        ShowPage(10);
                    }
                    else
                    {
                        Log("稍后再开通 " + Tier.Label(need), LogKind.Info);
                    }
                }
            }
            catch { }
        }

        private string PageTitleOf(int idx)
        {
            // Page indices match ShowPage: 0–8 are the sidebar pages in nav order, 9 is settings
            // and 10 is the personal center. Any other index gives an empty title.
            switch (idx)
            {
                case 0: return I18n.T("nav.home");
                case 1: return I18n.T("nav.clean");
                case 2: return I18n.T("nav.big");
                case 3: return I18n.T("nav.cache");
                case 4: return I18n.T("nav.game");
                case 5: return I18n.T("nav.pc");
                case 6: return PcText.Pick("系统激活", "系統啟用", "Activation");
                case 7: return I18n.T("nav.start", PcText.Pick("启动管理", "啟動管理", "Startup"));
                case 8: return I18n.T("nav.log");
                case 9: return I18n.T("set.title", "软件设置");
                case 10: return I18n.T("me.title", "个人中心");
                default: return "";
            }
        }
        // ---------- 页面 ----------
        private void UpdateAdminChip()
        {
            // Green-style low accent when running as administrator, mid accent otherwise;
            // Invalidate repaints the chip with the new colours.
            bool adm = IsAdmin();
            chipAdmin.Text = adm ? I18n.T("admin.chipYes") : I18n.T("admin.chipNo");
            chipAdmin.Accent = adm ? Theme.Low : Theme.Mid;
            chipAdmin.Soft = adm ? Theme.LowSoft : Theme.MidSoft;
            chipAdmin.Invalidate();
        }

        private void LayoutSidebar()
        {
            // Does nothing until every sidebar control exists, so calls made during construction
            // are harmless.
            if (sidebar == null || navHome == null || navClean == null || navBig == null ||
                navCache == null || navGame == null || navPc == null || navAct == null ||
                navStart == null || navLog == null || dmC == null || dmD == null || lblAdmin == null || lblVersion == null)
                return;
            // 顶部留给 LOGO，导航依次以 44 px 间距排列
            int ny0 = Theme.P(90);
            NavItem[] navs = { navHome, navClean, navBig, navCache, navGame, navPc, navAct, navStart, navLog };
            // Nine nav items, each P(44) below the last. Home sits at P(90), settings at
            // P(90)+8×P(44).
            for (int i = 0; i < 9; i++) { navs[i].Location = new Point(Theme.P(0), ny0); navs[i].Width = sidebar.Width; ny0 += Theme.P(44); }
            // The language button is anchored to the bottom with a P(18) margin. It must be placed
            // before the settings button, which reads its Top.
            if (btnLang != null) { btnLang.Width = sidebar.Width - Theme.P(36); btnLang.Location = new Point(Theme.P(18), sidebar.Height - Theme.P(18) - btnLang.Height); }
            // 设置按钮放在语言按钮上方
            if (btnSet != null) { btnSet.Width = sidebar.Width - Theme.P(36); int ny = (btnLang != null ? btnLang.Top - Theme.P(8) : sidebar.Height - Theme.P(18)) - btnSet.Height; btnSet.Location = new Point(Theme.P(18), ny); }
            // The version card stacks above the settings button with a P(10) gap, so the bottom
            // controls build upward from the sidebar's lower edge.
            if (versionCard != null && btnSet != null) { versionCard.Width = sidebar.Width - Theme.P(36); versionCard.Location = new Point(Theme.P(18), btnSet.Top - Theme.P(10) - versionCard.Height); }
            // The disk meters and admin/version labels stay created but hidden; RefreshDrives
            // still writes values into the meters.
            if (dmC != null) dmC.Visible = false; if (dmD != null) dmD.Visible = false; if (lblAdmin != null) lblAdmin.Visible = false; if (lblVersion != null) lblVersion.Visible = false;
            meterTop = -1000; sidebar.Invalidate();
        }

        private void PaintSidebar(Graphics g)
        {
            // Painting is skipped until the sidebar's meters exist.
            if (dmC == null) return;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Right-edge separator drawn at Width - 1 so it stays inside the sidebar's own area.
            using (var pen = new Pen(Theme.Border)) g.DrawLine(pen, sidebar.Width - 1, 0, sidebar.Width - 1, sidebar.Height);
            // LOGO 位于整个窗口左上角（均匀留白 20px）· 靠左
            var logoRect = new Rectangle(Theme.P(20), Theme.P(24), Theme.P(34), Theme.P(34));
            // Draws the logo, then the brand name and a version string to its right in fixed
            // rectangles.
            Logo.Draw(g, new RectangleF(logoRect.X, logoRect.Y, logoRect.Width, logoRect.Height), Theme.P(10));
            TextRenderer.DrawText(g, "SYLAREX", Theme.F(11.5f, FontStyle.Bold), new Rectangle(Theme.P(62), Theme.P(24), Theme.P(150), Theme.P(24)), Theme.Text, Theme.LeftMid);
            TextRenderer.DrawText(g, "v1.0.2", Theme.Small, new Rectangle(Theme.P(63), Theme.P(46), Theme.P(146), Theme.P(18)), Theme.TextFaint, Theme.LeftMid);
        }

        // ---------- 切换 ----------
        private void ShowPage(int idx)
        {
            // activePage is stored first because Retext later re-shows this index after a language
            // switch.
            activePage = idx;
            LogPage(idx);
            // Hooks audit handling onto the content host on every page change.
            HookAudit(content);
            pageHome.Visible = idx == 0;
            pageClean.Visible = idx == 1;
            // Only one page is visible at a time; indices outside 0–10 hide them all.
            pageBig.Visible = idx == 2; pageCache.Visible = idx == 3; pageGame.Visible = idx == 4; pagePc.Visible = idx == 5; pageAct.Visible = idx == 6; pageStart.Visible = idx == 7; pageLog.Visible = idx == 8;
            pageSet.Visible = idx == 9;
            if (pageMe != null) pageMe.Visible = idx == 10;
            // 仅 idx 0-8 参与导航高亮(navHome..navLog 对应 0-8),9=软件设置 10=个人中心 跳过
            navHome.Active = idx == 0; navClean.Active = idx == 1; navBig.Active = idx == 2;
            navCache.Active = idx == 3; navGame.Active = idx == 4; navPc.Active = idx == 5; navAct.Active = idx == 6; navStart.Active = idx == 7; navLog.Active = idx == 8;
            // Each nav item is repainted so its highlight matches the new Active flags.
            if (navHome != null) navHome.Invalidate();
            if (navClean != null) navClean.Invalidate(); if (navBig != null) navBig.Invalidate();
            if (navCache != null) navCache.Invalidate();
            if (navGame != null) navGame.Invalidate(); if (navPc != null) navPc.Invalidate(); if (navAct != null) navAct.Invalidate(); if (navStart != null) navStart.Invalidate(); if (navLog != null) navLog.Invalidate();
            // 切换页面时同步刷新标题/副标题（避免跨页滞留旧文案）
            ApplyPageText(idx);
            // 左上角品牌标识：每个页面独立区分
            string markKey = "home";
            // Picks the header icon key per page; index 0 and unknown indices keep "home", and
            // pages 5 and 9 share "sliders".
            switch (idx)
            {
                case 1: markKey = "check"; break;
                case 2: markKey = "folder"; break;
                case 3: markKey = "trash"; break;
                case 4: markKey = "gamepad"; break;
                case 5: markKey = "sliders"; break;
                case 6: markKey = "seal"; break;
                case 7: markKey = "bolt"; break;
                case 8: markKey = "list"; break;
                case 9: markKey = "sliders"; break;
                case 10: markKey = "user"; break;
            }
            pageMarkIcon = markKey;
            if (pageMark != null) { pageMark.Icon = markKey; pageMark.Invalidate(); }
            // 软件设置页 · 设置按钮高亮
            if (btnSet != null)
            {
                // The settings button turns Primary only on page 9, because settings has no nav
                // item to highlight.
                btnSet.Kind = (idx == 9) ? BtnKind.Primary : BtnKind.Ghost;
                btnSet.Invalidate();
            }
            if (topbar != null) topbar.Invalidate();
            // Re-run after ApplyPageText, since the header positions depend on the new title
            // width.
            if (mainHost != null) LayoutHeader(mainHost.Width);
            if (idx == 6) ActRelang();
            // Home gets an explicit leave call on every other page, while the other hooks run only
            // on entry.
            if (idx == 0) EnterHome();
            else LeaveHome();
            if (idx == 4) EnterGamePage();
            if (idx == 5) LayoutPcPage();
            if (idx == 7) LayoutStartPage();
            if (idx == 10 && meView != null) meView.Enter();
            // Disk meter values are re-read on every page change.
            RefreshDrives();
        }

        private void ShowPhase(int p)
        {
            // Phase -1 shows the welcome panel, 0 the scanning panel, 1 the results and 3 the
            // working panel. Any other value hides all four.
            phase = p;
            pageWelcome.Visible = p == -1;
            pageScanning.Visible = p == 0;
            pageResults.Visible = p == 1;
            pageWorking.Visible = p == 3;
            btnRescan.Visible = p == 1;
            // The rescan button's visibility changed, so the header is laid out again to close or
            // open its slot.
            if (topbar != null) LayoutHeader(topbar.Width);
        }

        // ---------- 文案（随界面语言） ----------
        private static void Txt(Control c, string key, params object[] args)
        {
            // Null controls are ignored, so callers can pass optional controls.
            if (c == null) return;
            // The key is kept in Tag so ApplyTags can translate the control again after a language
            // switch.
            c.Tag = key;
            string v = args.Length == 0 ? I18n.T(key) : I18n.F(key, args);
            // MetricCard and SearchBox keep their visible text in Title and Placeholder rather
            // than Text, so each type is set separately.
            if (c is MetricCard mc) mc.Title = v;
            else if (c is SearchBox sb) { sb.Placeholder = v; sb.Invalidate(); }
            else c.Text = v;
        }

        private static void ApplyTags(Control root)
        {
            // Walks the whole control tree depth first, translating every control whose Tag holds
            // a non-empty string.
            foreach (Control c in root.Controls)
            {
                string key = c.Tag as string;
                if (!string.IsNullOrEmpty(key))
                {
                    string txt = I18n.T(key);
                    // 没有语言表的占位保留 Designer 里写的默认文字
                    if (string.Equals(txt, key, StringComparison.Ordinal) && !string.IsNullOrEmpty(c.Text)) txt = c.Text;
                    if (c is MetricCard mc) mc.Title = txt;
                    else if (c is SearchBox sb) { sb.Placeholder = txt; sb.Invalidate(); }
                    else c.Text = txt;
                }
                ApplyTags(c);
            }
        }

        private string LangText()
        {
            // Button text such as "<label> · <native language name>" for the current language.
            return I18n.T("lang.label") + " · " + I18n.NativeName(I18n.Lang);
        }

        private void ShowLangMenu()
        {
            var menu = new ContextMenuStrip();
            menu.RenderMode = ToolStripRenderMode.System;
            menu.Font = Theme.Base;
            foreach (string code in I18n.Codes)
            {
                // Copies the loop variable so each click handler captures its own language code.
                string c = code;
                var item = new ToolStripMenuItem(I18n.NativeName(code));
                item.Checked = string.Equals(code, I18n.Lang, StringComparison.OrdinalIgnoreCase);
                // Choosing the current language does nothing; any other choice switches the
                // language and shows an info banner for 4 seconds.
                item.Click += (s, ev) => { if (!string.Equals(c, I18n.Lang, StringComparison.OrdinalIgnoreCase)) { I18n.Set(c); ShowBanner(BannerKind.Info, I18n.T("toast.lang"), 4); } };
                menu.Items.Add(item);
            }
            menu.Closed += (s, ev) => BeginInvoke(new Action(menu.Dispose));   // 点选处理完再释放
            // Opens the menu just below the language button, P(4) under its bottom edge.
            menu.Show(btnLang, new Point(Theme.P(0), btnLang.Height + Theme.P(4)));
        }

        // ---------- 页面标题与副标题（随界面语言） ----------
        private void ApplyPageText(int idx)
        {
            string titleKey, subKey;
            switch (idx)
            {
                case 0: titleKey = "nav.home"; subKey = "page.home.sub"; break;
                case 1: titleKey = "nav.clean"; subKey = "page.clean.sub"; break;
                case 2: titleKey = "nav.big"; subKey = "page.big.sub"; break;
                case 3: titleKey = "nav.cache"; subKey = "page.cache.sub"; break;
                case 4: titleKey = "nav.game"; subKey = "page.game.sub"; break;
                case 5: titleKey = "nav.pc"; subKey = "page.pc.sub"; break;
                case 6: titleKey = "nav.act"; subKey = "page.act.sub"; break;
                case 7: titleKey = "nav.start"; subKey = "page.start.sub"; break;
                // The default branch also catches 9 and 10, which are overwritten below; page 7 is
                // re-set with localized fallbacks for a missing table entry.
                default: titleKey = "nav.log"; subKey = "page.log.sub"; break;
            }
            lblPageTitle.Text = I18n.T(titleKey);
            lblPageSub.Text = I18n.T(subKey);
            // Settings and personal center have no nav key, so their header text comes from their
            // own keys with built-in defaults.
            if (idx == 9) { lblPageTitle.Text = I18n.T("set.title", "软件设置"); lblPageSub.Text = I18n.T("set.headerSub", "常规 · 备份 · 清理 · 外观"); }
            if (idx == 10) { lblPageTitle.Text = I18n.T("me.title", "个人中心"); lblPageSub.Text = I18n.T("me.sub", "账号、许可证与设备信息"); }
            if (idx == 7) { lblPageTitle.Text = I18n.T("nav.start", PcText.Pick("启动管理", "啟動管理", "Startup")); lblPageSub.Text = I18n.T("page.start.sub", PcText.Pick("管理开机自启动项：勾选后一键关闭或恢复，也可以自定义添加一条", "管理開機自啟動項：勾選後一鍵關閉或恢復，也可以自訂新增一條", "Manage startup items: tick to disable, restore, or add your own")); }
        }

        private void OpenAccountDialog()
        {
            // Login state is captured before the dialog so a fresh sign-in can be told apart from
            // an account that was already logged in.
            bool wasLogged = AuthStore.Logged;
            using (var dlg = new AuthDialog()) dlg.ShowDialog(this);
            RefreshAccountCard();
            // Just signed in from the guest card: take the user to Personal Center
            if (!wasLogged && AuthStore.Logged) ShowPage(10);
        }

        private void RefreshAccountCard()
        {
            // Syncs the header card with the login store, then re-lays the main area because the
            // card's size depends on Guest.
            if (accountCard == null) return;
            accountCard.StatusYes = I18n.T("account.on", "已登录");
            accountCard.StatusNo = I18n.T("account.off", "未登录");
            if (AuthStore.Logged)
            {
                // Uses the display name when it is non-empty, otherwise the email.
                accountCard.UserName = AuthStore.Display.Length > 0 ? AuthStore.Display : AuthStore.Email;
                accountCard.Logged = true; accountCard.Guest = false;
                accountCard.Expire = I18n.T("auth.expire.prefix", "到期：") + AuthStore.Expire;
                accountCard.Rank = Tier.Current;
            }
            else
            {
                // Logging out clears the name and expiry and switches the card to its smaller
                // guest layout.
                accountCard.UserName = ""; accountCard.Logged = false; accountCard.Guest = true; accountCard.Expire = "";
            }
            accountCard.Invalidate();
            // Nav items are repainted after login changes, then LayoutMain resizes the card to
            // match the new Guest flag.
            RefreshNavBadges();
            LayoutMain();
        }

        private void RefreshNavBadges()
        {
            // Invalidates each of the nine sidebar nav items that exists.
            var n = new[] { navHome, navClean, navBig, navCache, navGame, navPc, navAct, navStart, navLog };
            for (int i = 0; i < n.Length; i++) { if (n[i] != null) n[i].Invalidate(); }
        }

        private void CheckUpdateCard()
        {
            // Uses the cached update info when present and skips the network lookup.
            if (versionCard == null) return;
            // 已在启动时静默获取过最新信息：直接展示
            if (CloudUpdate != null)
            {
                versionCard.Checking = false;
                versionCard.SetLatest(CloudUpdate.Version);
                return;
            }
            versionCard.Checking = true; versionCard.Invalidate();
            string latest = "";
            // A failed lookup is ignored and leaves latest empty. VersionFeed.Info is still cached
            // when the feed filled it.
            try { latest = VersionFeed.Latest(); } catch { }
            if (VersionFeed.Info != null) CloudUpdate = VersionFeed.Info;
            versionCard.Checking = false;
            versionCard.SetLatest(latest);
        }

        // 启动静默查到新版本后(后台线程)投递到这里:记下、无条件弹更新框
        internal void ApplyCloudUpdate(UpdateInfo info)
        {
            // A null result is ignored. Otherwise the info is cached for later CheckUpdateCard
            // calls, the card is updated and the update dialog is shown every time this runs.
            if (info == null) return;
            CloudUpdate = info;
            if (versionCard != null) { versionCard.Checking = false; versionCard.SetLatest(info.Version); }
            UpdateDialog.Show(this, info);
        }

        private void Retext()
        {
            Text = I18n.T("app.title");
            // Tagged controls are translated first; the hand-set texts below then overwrite any
            // that need arguments or state.
            ApplyTags(this);
            // 切语言后侧栏与标题立即刷新
            ApplyPageText(activePage);
            SetRelang();
            if (navClean != null) navClean.Invalidate(); if (navBig != null) navBig.Invalidate(); if (navGame != null) navGame.Invalidate(); if (navPc != null) navPc.Invalidate(); if (navLog != null) navLog.Invalidate();
            GameRelang();
            PcRelang();
            ActRelang();
            if (btnLang != null) btnLang.Text = LangText();
            if (btnSet != null) btnSet.Text = I18n.T("set.title", "软件设置");
            RefreshAccountCard();
            if (meView != null) meView.RefreshInfo();
            if (versionCard != null) versionCard.Invalidate();
            if (navHome != null) navHome.Invalidate();
            SetHomeText();
            if (lblAdmin != null) lblAdmin.Text = IsAdmin() ? I18n.T("admin.yes") : I18n.T("admin.no");
            if (btnRescan != null) btnRescan.Text = I18n.T("btn.rescan");
            // The empty-list message depends on whether the last scan found nothing at all or a
            // filter hides everything.
            if (lblEmpty != null) lblEmpty.Text = (all.Count == 0) ? I18n.T("empty.none") : I18n.T("empty.filter");
            if (btnSelectLow != null) btnSelectLow.Text = I18n.T("btn.selectLow");
            if (btnSelectNone != null) btnSelectNone.Text = I18n.T("btn.selectNone");
            if (btnBigScan != null) btnBigScan.Text = I18n.T("big.btn");
            // The idle hint is reset only while the big-file list is empty, so a message over
            // existing results stays.
            if (lblBigHint != null && lvBig != null && lvBig.Items.Count == 0) lblBigHint.Text = I18n.T("big.idle");
            UpdateAdminChip();
            UpdateLastScanText();
            if (lvItems != null)
            {
                // Column headers are renamed by index: name, category, size and risk for the
                // cleanup list; size and path for the big-file list.
                lvItems.Columns[0].Text = I18n.T("col.name"); lvItems.Columns[1].Text = I18n.T("col.cat");
                lvItems.Columns[2].Text = I18n.T("col.size"); lvItems.Columns[3].Text = I18n.T("col.risk");
            }
            if (lvBig != null) { lvBig.Columns[0].Text = I18n.T("big.colsize"); lvBig.Columns[1].Text = I18n.T("big.colpath"); }
            // Re-translates the stored scan items, then ShowPage repaints the active page with the
            // new texts.
            foreach (var it in all) LocalizeItem(it);
            ShowPage(activePage);
            // Only in the results phase are the item list, stats, selection and detail panel
            // rebuilt with the translated item texts.
            if (phase == 1) { BindItems(); RefreshStats(); UpdateSelection(); UpdateDetail(); }
            sidebar.Invalidate();
            Invalidate(true);
        }

        private void UpdateLastScanText()
        {
            if (lblLastScan == null) return;
            if (lastScanAt.HasValue)
            {
                // Formats the last scan time as hour and minute, e.g. a scan at 14:05 passes
                // "14:05" into the prefix template.
                lblLastScan.Text = I18n.F("lastScan.prefix", lastScanAt.Value.ToString("HH:mm"));
                return;
            }
            lblLastScan.Text = I18n.T("lastScan.none");
        }

        private static void LocalizeItem(CleanItem it)
        {
            // Items without a key keep their texts. For other items each lookup falls back to the
            // current value, so a missing entry leaves the last text in place.
            if (it == null || string.IsNullOrEmpty(it.Key)) return;
            if (it.Key == "drivers")
            {
                // The drivers item's name is a template filled with its count, and has no fallback
                // text.
                it.Name = I18n.F("item.drivers.name", it.Count);
            }
            else
            {
                it.Name = I18n.T("item." + it.Key + ".name", it.Name);
            }
            it.Category = I18n.T("cat." + it.CatKey, it.Category);
            it.Impact = I18n.T("item." + it.Key + ".impact", it.Impact);
            it.Advice = I18n.T("item." + it.Key + ".advice", it.Advice);
        }

        private void ShowBanner(BannerKind kind, string text, int seconds)
        {
            // Showing the banner makes the host visible and re-runs LayoutMain, which pushes the
            // content down by the banner's P(60) height.
            banner.Show(kind, text, seconds);
            bannerHost.Visible = true;
            LayoutMain();
        }

        // 后台线程把界面更新投递回 UI 线程；窗体已关闭时丢弃
        internal void Ui(Action action)
        {
            try
            {
                // Nothing is posted once the form is disposed or before it has a window handle.
                if (IsDisposed || !IsHandleCreated) return;
                // Disposal is checked again when the action runs, since the form can close between
                // posting and running; exceptions from posting are swallowed.
                BeginInvoke(new Action(() => { if (!IsDisposed) action(); }));
            }
            catch { }
        }

        // =================================================================
        // 核心流程：扫描 → (低风险可一键) → 确认 → 删除达到可见空间释放
        // =================================================================

        // ---------- 日志 ----------
        private void Log(string line)
        {
            // Single-argument form that logs at Info level.
            Log(line, LogKind.Info);
        }

        private void RefreshDrives()
        {
            List<DriveInfo> list = new List<DriveInfo>();
            // Drives that throw while being checked, for example on IsReady, are skipped.
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                try { if (d.IsReady && d.DriveType == DriveType.Fixed) list.Add(d); } catch { }
            }
            DiskMeter[] meters = new[] { dmC, dmD };
            // The first two ready fixed drives, in GetDrives order, fill the two meters. With one
            // such drive, the second meter gets Total and Free of 0.
            for (int i = 0; i < 2; i++)
            {
                var m = meters[i];
                if (i < list.Count) { m.Total = list[i].TotalSize; m.Free = list[i].AvailableFreeSpace; }
                else { m.Total = 0; m.Free = 0; }
                m.Invalidate();
            }
        }

        // ---------- 清理体检 ----------
        private void BeginScan()
        {
            // The busy flag blocks a second scan while one is running; it is cleared only by the
            // completion callback.
            if (busy) return;
            ShowPage(1);
            ShowPhase(0);
            busy = true;
            scanCancel = false;
            // Resets the cancel flag and scan panel texts on the UI thread before the worker
            // starts.
            btnCancelScan.Enabled = true;
            // 按当前语言的文案设置，切语言后界面也能跟随
            lblScanTitle.Text = I18n.T("scan.title");
            lblScanStep.Text = I18n.T("scan.preparing");
            lblScanCount.Text = "";
            progressScan.Value = 0;
            Log("开始扫描 · 清理体检", LogKind.Info);
            // Steps are built on the UI thread and then run in order on a long-running worker
            // task.
            var steps = BuildScanSteps();
            scanTotal = steps.Count;
            Task.Factory.StartNew(() =>
            {
                var found = new List<CleanItem>();
                string err = null;
                bool cancelled = false;
                try
                {
                    for (int i = 0; i < steps.Count; i++)
                    {
                        // Cancellation is checked before each step, and AddDir also checks it
                        // inside a step, throwing OperationCanceledException.
                        if (scanCancel) { cancelled = true; break; }
                        var st = steps[i];
                        // Copies the loop values into locals so each posted progress update keeps
                        // its own step number.
                        int idx = i; int total = steps.Count; string label = st.Label;
                        Ui(() =>
                        {
                            lblScanStep.Text = I18n.F("scan.current", label);
                            lblScanCount.Text = (idx + 1) + " / " + total;
                            // Progress shows completed steps as a fraction, so with 5 steps it
                            // goes 0, 0.2, 0.4, 0.6, 0.8; it does not reach 1 in this loop.
                            progressScan.Value = idx / (double)Math.Max(1, total);
                        });
                        st.Run(found);
                    }
                }
                catch (OperationCanceledException) { cancelled = true; }
                catch (Exception ex) { err = ex.Message; }
                // The result is posted back to the UI thread once; busy is cleared first so every
                // outcome re-enables scanning.
                Ui(() =>
                {
                    busy = false;
                    if (cancelled)
                    {
                        Log("扫描已取消 · 未产生修改", LogKind.Warn);
                        // On cancel or failure the previous results stay in all; the results phase
                        // returns if they are non-empty, otherwise the welcome panel.
                        ShowPhase(all.Count > 0 ? 1 : -1);
                        ShowBanner(BannerKind.Warn, I18n.T("scan.cancelled"), 6);
                        return;
                    }
                    if (err != null)
                    {
                        Log("扫描失败 · " + err, LogKind.Err);
                        ShowPhase(all.Count > 0 ? 1 : -1);
                        ShowBanner(BannerKind.Error, I18n.F("scan.failed", err), 9);
                        return;
                    }
                    AssignRisk(found);
                    // Sorts by size, largest first.
                    found.Sort(delegate(CleanItem a, CleanItem b) { return b.Size.CompareTo(a.Size); });
                    all = found;
                    // A new result set clears the risk filter, the search box and all card
                    // selections, so the list starts unfiltered.
                    filterRisk = -1;
                    search.Clear();
                    cardLow.Selected = false; cardMid.Selected = false;
                    cardHigh.Selected = false; cardTotal.Selected = false;
                    lastScanAt = DateTime.Now;
                    UpdateLastScanText();
                    BindItems();
                    RefreshStats();
                    ShowPhase(1);
                    Log($"扫描完成 · {all.Count} 项，合计 {Theme.Fmt(TotalSize())}", LogKind.Ok);
                    ShowBanner(BannerKind.Success, I18n.F("scan.done", all.Count, Theme.Fmt(TotalSize())), 9);
                });
            }, TaskCreationOptions.LongRunning);
        }
        private void CancelScan()
        {
            // Only sets the flag. The worker sees it before its next step or inside AddDir and
            // MeasureFree, and the button is disabled until the scan ends.
            scanCancel = true;
            lblScanStep.Text = I18n.T("scan.cancelling");
            btnCancelScan.Enabled = false;
        }

        // ---------- 可清理项的采集 ----------
        private void AddDir(List<CleanItem> list, string key, string name, string cat, string[] dirs, string note)
        {
            // A null list adds nothing. Each directory contributes its deletable size, while bytes
            // in blocked files are only counted for the note.
            if (dirs == null) return;
            long size = 0;
            long blockedBytes = 0;
            int blocked = 0;
            var live = new List<string>();
            // 只统计可删除的大小；被占用的部分单独累计，不计入
            foreach (var d in dirs)
            {
                // Throwing here aborts the whole scan; BeginScan's catch turns it into the
                // cancelled path.
                if (scanCancel) throw new OperationCanceledException();
                if (string.IsNullOrEmpty(d) || !Directory.Exists(d)) continue;
                // MeasureFree receives a callback to poll scanCancel, so long directory walks can
                // stop early.
                var fs = Engine.MeasureFree(d, () => scanCancel);
                // A directory with no deletable bytes adds only to the blocked totals and is left
                // out of Targets.
                if (fs.Free <= 0) { blockedBytes += fs.BlockedBytes; blocked += fs.Blocked; continue; }
                size += fs.Free;
                blockedBytes += fs.BlockedBytes;
                blocked += fs.Blocked;
                live.Add(d);
            }
            // No item is added when no directory had deletable content, even if some had blocked
            // files.
            if (live.Count == 0) return;
            if (blocked > 0)
                note = note + "；另有 " + Theme.Fmt(blockedBytes) + " 被占用(" + blocked + " 个文件)无法删除，未计入";
            var it = new CleanItem
            {
                Key = key, Name = name, Category = cat,
                Targets = live.ToArray(), Size = size, Note = note, Kind = "dir"
            };
            // The translation key is derived from the category label before both name and category
            // are looked up, with the given texts as fallbacks.
            it.CatKey = CatKeyOf(cat);
            it.Name = I18n.T("item." + key + ".name", name);
            it.Category = I18n.T("cat." + it.CatKey, cat);
            list.Add(it);
        }

        private static string CatKeyOf(string cat)
        {
            // Maps the five known category labels to short keys; any other label is returned
            // unchanged and used as its own key.
            switch (cat)
            {
                case "临时":
                    return "temp";
                case "开发":
                    return "dev";
                case "应用":
                    return "app";
                case "浏览器":
                    return "browser";
                case "系统":
                    return "sys";
                default:
                    return cat;
            }
        }

        private static string[] CollectBrowserCache(string userData)
        {
            var list = new List<string>();
            // A missing user-data folder yields an empty array.
            if (!Directory.Exists(userData)) return list.ToArray();
            try
            {
                foreach (string prof in Directory.EnumerateDirectories(userData))
                {
                    // Each subfolder except Crashpad is treated as a profile and checked for four
                    // cache folders.
                    if (Path.GetFileName(prof) == "Crashpad") continue;
                    string[] caches = { "Cache", "Code Cache", "GPUCache", Path.Combine("Service Worker", "CacheStorage") };
                    foreach (string c in caches)
                    {
                        string p = Path.Combine(prof, c);
                        if (Directory.Exists(p)) list.Add(p);
                    }
                }
            }
            catch { }
            return list.ToArray();
        }
    }
}
