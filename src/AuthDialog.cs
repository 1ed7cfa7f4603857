/*
 * Hosts the login, registration and account views in one window and rebuilds the form fields in a
 * shared panel each time the mode changes. The tab strip, the link button and the constructor set
 * the mode, and LayoutMode then clears the old fields, sets the captions and calls one of the
 * Build methods. Submit checks input on the UI thread, runs the AuthStore login or register call
 * on a thread-pool thread, and marshals the result back to Finish. Finish either shows an error
 * with a shake or closes with OK after a short pause. OnPaint draws the gradient side panel, and
 * RenderTo renders the dialog offscreen to a PNG with transparent corners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>账号中心：登录 / 注册 / 我的账号 三种模式，同一个窗口承载。</summary>
    internal class AuthDialog : DialogShell
    {
        /// <summary>
        /// These are design-size values, scaled through Theme.P before use. SideW is the width of
        /// the painted left panel, and every form control starts at x 312, to the right of it.
        /// </summary>
        private const int DesignW = 780, DesignH = 520, SideW = 264;

        /// <summary>
        /// The constructors and RenderTo clamp this to 0, 1 or 2, and LayoutMode, Submit and
        /// SetBusy all branch on it.
        /// </summary>
        private int mode; // 0 登录 1 注册 2 我的账号
        private AuthTab seg;
        private Panel formHost;
        /// <summary>
        /// These are recreated by every LayoutMode, and any field the current mode does not use
        /// stays null. In login mode fPass2, fNick and fLic are null, and in the account view all
        /// five are null.
        /// </summary>
        private AuthField fMail, fPass, fPass2, fNick, fLic;
        private AuthMsg msg;
        private FlatButton btnGo, btnLink, btnClose;
        private Label lblTitle, lblSub;
        private Timer enterTimer, shakeTimer;
        /// <summary>
        /// Fade-in progress, which runs from 0 to 1 and drives both Opacity and the vertical slide.
        /// </summary>
        private float enter;
        /// <summary>
        /// shakeStep counts shake ticks, and shakeBase is the Left position that the shake
        /// oscillates around and returns to.
        /// </summary>
        private int shakeStep, shakeBase;
        /// <summary>
        /// True while a background login or register is pending, so Submit ignores repeated Enter
        /// presses and clicks.
        /// </summary>
        private bool busy;

        /// <summary>
        /// Opens the account view when AuthStore reports a logged-in user, and the login view
        /// otherwise.
        /// </summary>
        public AuthDialog() : this(AuthStore.Logged ? 2 : 0) { }

        public AuthDialog(int startMode)
        {
            ClientSize = new Size(Theme.P(DesignW), Theme.P(DesignH));
            BackColor = Theme.Surface;
            Text = I18n.T("auth.title", "账号中心");
            // 2 and 1 are kept and every other value falls back to login, so 5 or -1 opens the
            // login view.
            mode = startMode == 2 ? 2 : (startMode == 1 ? 1 : 0);
            BuildChrome();
            LayoutMode();
            // Starts invisible so the timer in OnShown can fade the window in from zero.
            Opacity = 0;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            enter = 0;
            // Remembers the real Top and drops the window 10 design units lower, and the timer
            // slides it back up.
            int top0 = Top;
            Top = top0 + Theme.P(10);
            enterTimer = new Timer { Interval = 16 };
            enterTimer.Tick += (a, b) =>
            {
                if (IsDisposed) { enterTimer.Stop(); return; }
                // At 0.11 per 16 ms tick, enter reaches 0.99 after nine ticks and passes 1 on the
                // tenth, so the entry takes about 160 ms.
                enter += 0.11f;
                // Snaps to the exact final opacity and position so rounding in the loop cannot
                // leave the window slightly transparent or offset.
                if (enter >= 1) { enter = 1; enterTimer.Stop(); Opacity = 1; Top = top0; return; }
                Opacity = enter;
                // The offset shrinks linearly. With a scale of 1 and enter at 0.55, it is (int)(10
                // × 0.45) = 4 pixels.
                Top = top0 + (int)(Theme.P(10) * (1 - enter));
            };
            enterTimer.Start();
        }

        // ===================================================== Chrome

        private void BuildChrome()
        {
            btnClose = new FlatButton
            {
                Kind = BtnKind.Ghost, Icon = "close", Radius = Theme.P(9), Text = "",
            };
            // Sits at the top-right corner: 732 + 32 = 764 of the 780 design width.
            btnClose.SetBounds(Theme.P(732), Theme.P(14), Theme.P(32), Theme.P(32));
            btnClose.Click += (a, b) => Close();
            Controls.Add(btnClose);

            lblTitle = new Label
            {
                AutoSize = false, BackColor = Color.Transparent,
                Font = Theme.FPx(19f, FontStyle.Bold),
                ForeColor = Theme.Text, TextAlign = ContentAlignment.MiddleLeft,
            };
            lblTitle.SetBounds(Theme.P(312), Theme.P(38), Theme.P(420), Theme.P(32));
            Controls.Add(lblTitle);

            lblSub = new Label
            {
                AutoSize = false, BackColor = Color.Transparent,
                Font = Theme.FPx(11f), ForeColor = Theme.TextSub,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            lblSub.SetBounds(Theme.P(312), Theme.P(70), Theme.P(420), Theme.P(22));
            Controls.Add(lblSub);

            seg = new AuthTab
            {
                Items = new string[] { I18n.T("auth.tabLogin", "登录"), I18n.T("auth.tabReg", "注册") },
                Icons = new string[] { "key", "user" },
            };
            seg.SetBounds(Theme.P(312), Theme.P(100), Theme.P(424), Theme.P(40));
            seg.SelectedChanged += (a, b) =>
            {
                // The check against mode stops a rebuild when Selected is set to the mode already
                // in effect, as LayoutMode and the link handler do. The check against 2 ignores
                // anything outside the two tabs.
                if (seg.Selected != mode && seg.Selected < 2)
                {
                    mode = seg.Selected;
                    LayoutMode();
                }
            };
            Controls.Add(seg);

            formHost = new Panel { BackColor = Theme.Surface };
            // Form fields go in this 204-unit-tall panel (y 158 to 362), which sits just above the
            // message line at 366.
            formHost.SetBounds(Theme.P(312), Theme.P(158), Theme.P(424), Theme.P(204));
            Controls.Add(formHost);

            msg = new AuthMsg();
            msg.SetBounds(Theme.P(312), Theme.P(366), Theme.P(424), Theme.P(22));
            Controls.Add(msg);

            btnGo = new FlatButton { Kind = BtnKind.Primary, Icon = "lock", Radius = Theme.P(11) };
            btnGo.Font = Theme.FPx(13f, FontStyle.Bold);
            btnGo.SetBounds(Theme.P(312), Theme.P(390), Theme.P(424), Theme.P(46));
            btnGo.Click += (a, b) => Submit();
            Controls.Add(btnGo);

            btnLink = new FlatButton { Kind = BtnKind.Link, Radius = Theme.P(8) };
            btnLink.Font = Theme.FPx(11.5f);
            btnLink.SetBounds(Theme.P(312), Theme.P(444), Theme.P(424), Theme.P(24));
            // Switches login (0) to register (1), and any other mode to login. It then syncs the
            // tab strip and rebuilds the form.
            btnLink.Click += (a, b) =>
            {
                mode = mode == 0 ? 1 : 0;
                seg.Selected = mode;
                LayoutMode();
            };
            Controls.Add(btnLink);
        }

        private void LayoutMode()
        {
            // Disposing a control removes it from its parent's collection, which shifts the
            // indices, so the loop runs backwards to keep each index valid. Clear afterwards
            // empties anything that remains.
            for (int i = formHost.Controls.Count - 1; i >= 0; i--) formHost.Controls[i].Dispose();
            formHost.Controls.Clear();
            // Nulled so Submit and RenderTo can tell which fields the new mode actually created.
            fMail = fPass = fPass2 = fNick = fLic = null;
            msg.Clear();
            // Resets the in-flight state so the rebuilt form's button starts enabled.
            busy = false;
            btnGo.Enabled = true;

            switch (mode)
            {
                case 0:
                    lblTitle.Text = I18n.T("auth.login.title", "欢迎回来");
                    lblSub.Text = I18n.T("auth.login.sub", "用注册时的 QQ 邮箱和密码登录");
                    btnGo.Text = I18n.T("auth.loginBtn", "登录");
                    btnGo.Icon = "lock"; btnGo.Kind = BtnKind.Primary;
                    btnLink.Text = I18n.T("auth.toReg", "还没有账号？立即注册");
                    seg.Visible = true; seg.Selected = 0; seg.Invalidate();
                    BuildLogin();
                    break;
                case 1:
                    lblTitle.Text = I18n.T("auth.reg.title", "创建账号");
                    lblSub.Text = I18n.T("auth.reg.sub", "QQ 邮箱注册，许可证绑定本机使用");
                    btnGo.Text = I18n.T("auth.regBtn", "注册并登录");
                    btnGo.Icon = "seal"; btnGo.Kind = BtnKind.Primary;
                    btnLink.Text = I18n.T("auth.toLogin", "已有账号？去登录");
                    seg.Visible = true; seg.Selected = 1; seg.Invalidate();
                    BuildRegister();
                    break;
                default:
                    lblTitle.Text = I18n.T("auth.me.title", "我的账号");
                    lblSub.Text = I18n.T("auth.me.sub", "账号信息与许可证状态");
                    seg.Visible = false;
                    btnGo.Text = I18n.T("auth.logout", "退出登录");
                    btnGo.Icon = "logout"; btnGo.Kind = BtnKind.Secondary;
                    btnLink.Text = I18n.T("auth.close", "关闭");
                    // Removing before adding keeps LinkClose attached only once, however many
                    // times the account view is rebuilt. Removing a handler that is not attached
                    // does nothing.
                    btnLink.Click -= LinkClose;
                    btnLink.Click += LinkClose;
                    BuildAccount();
                    break;
            }
            // In the login and register views the link must switch forms instead of closing the
            // dialog, so LinkClose is detached here.
            if (mode != 2) btnLink.Click -= LinkClose;
            formHost.Invalidate();
            Invalidate();
        }

        private void LinkClose(object sender, EventArgs e) { Close(); }

        /// <summary>
        /// Adds a caption label to formHost. The coordinates are design units relative to the
        /// panel, and the height is fixed at 18.
        /// </summary>
        private Label AddLabel(string text, int x, int y, int w)
        {
            var l = new Label
            {
                AutoSize = false, BackColor = Color.Transparent,
                Font = Theme.FPx(11f), ForeColor = Theme.TextSub,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            l.SetBounds(Theme.P(x), Theme.P(y), Theme.P(w), Theme.P(18));
            l.Text = text;
            formHost.Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Adds a 44-unit-tall input to formHost. The field's Submitted event calls Submit, the
        /// same as the main button.
        /// </summary>
        private AuthField AddField(string icon, string placeholder, bool secret, int x, int y, int w)
        {
            var f = new AuthField { Icon = icon, Placeholder = placeholder, Secret = secret };
            f.SetBounds(Theme.P(x), Theme.P(y), Theme.P(w), Theme.P(44));
            f.Submitted += (a, b) => Submit();
            formHost.Controls.Add(f);
            return f;
        }

        /// <summary>
        /// Stacks each label above its field: label at 0, email field from 20 to 64, password label
        /// at 74, password field from 94, and a faint hint at 146.
        /// </summary>
        private void BuildLogin()
        {
            AddLabel(I18n.T("auth.email", "QQ 邮箱"), 0, 0, 424);
            fMail = AddField("mail", I18n.T("auth.email.ph", "例如 12345678@qq.com"), false, 0, 20, 424);
            AddLabel(I18n.T("auth.pass", "密码"), 0, 74, 424);
            fPass = AddField("lock", I18n.T("auth.pass.ph", "请输入密码"), true, 0, 94, 424);
            var hint = AddLabel(I18n.T("auth.login.hint", "登录状态与许可证会保存在本机"), 0, 146, 424);
            hint.ForeColor = Theme.TextFaint;
            hint.Font = Theme.FPx(10.5f);
            // Pre-fills the last stored email and focuses the password, so a returning user only
            // has to type the password.
            if (AuthStore.Email.Length > 0) fMail.Value = AuthStore.Email;
            fPass.FocusInput();
        }

        /// <summary>
        /// Uses two 208-unit columns with an 8-unit gap (the second starts at 216), which fills the
        /// 424-unit panel, with the email field spanning both columns.
        /// </summary>
        private void BuildRegister()
        {
            AddLabel(I18n.T("auth.email", "QQ 邮箱"), 0, 0, 424);
            fMail = AddField("mail", I18n.T("auth.email.ph", "例如 12345678@qq.com"), false, 0, 20, 424);
            AddLabel(I18n.T("auth.pass", "密码"), 0, 70, 208);
            fPass = AddField("lock", I18n.T("auth.pass.new.ph", "至少 6 位"), true, 0, 90, 208);
            AddLabel(I18n.T("auth.pass2", "确认密码"), 216, 70, 208);
            fPass2 = AddField("lock", I18n.T("auth.pass2.ph", "再次输入密码"), true, 216, 90, 208);
            AddLabel(I18n.T("auth.nick", "昵称"), 0, 140, 208);
            fNick = AddField("user", I18n.T("auth.nick.ph", "2-6 个字，显示在账号卡"), false, 0, 160, 208);
            // Caps typing at 6 characters, matching the placeholder's range.
            fNick.MaxLength = 6;
            AddLabel(I18n.T("auth.license", "许可证"), 216, 140, 208);
            fLic = AddField("key", I18n.T("auth.license.ph", "TZ-XXXX-XXXX-XXXX"), false, 216, 160, 208);
            fMail.FocusInput();
        }

        /// <summary>
        /// Shows a read-only AuthCard, which reads AuthStore on every paint. No input fields are
        /// created, so all field references stay null.
        /// </summary>
        private void BuildAccount()
        {
            var card = new AuthCard();
            card.SetBounds(Theme.P(0), Theme.P(6), Theme.P(424), Theme.P(150));
            formHost.Controls.Add(card);
            var hint = AddLabel(I18n.T("auth.me.hint", "退出后账号仍保留在本机，可随时重新登录"), 0, 166, 424);
            hint.ForeColor = Theme.TextFaint;
            hint.Font = Theme.FPx(10.5f);
        }

        // ===================================================== 提交

        private void Submit()
        {
            // Both the button and every field's Submitted event lead here, so this guard is the
            // only thing stopping a second request while one runs.
            if (busy) return;
            // In the account view the main button logs out, and OK tells the caller that the
            // account state changed.
            if (mode == 2)
            {
                AuthStore.Logout();
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            string err = null;
            if (mode == 0)
            {
                // Login only checks that the fields are present. The email is trimmed but the
                // password is not, so a password made only of spaces passes this check.
                if (fMail.Value.Trim().Length == 0 || fPass.Value.Length == 0) err = "auth.err.empty";
            }
            else err = AuthStore.Validate(fMail.Value, fPass.Value, fPass2.Value, fNick.Value, fLic.Value);
            if (err != null) { Fail(err); return; }

            SetBusy(true);
            // Copies the values and the mode into locals before queuing. The worker then never
            // touches WinForms controls off the UI thread, and a later mode switch cannot change
            // which call it makes.
            string mail = fMail.Value, pass = fPass.Value;
            // fNick and fLic are null in login mode, so empty strings stand in; only Register uses
            // them.
            string nick = fNick != null ? fNick.Value : "", lic = fLic != null ? fLic.Value : "";
            int m = mode;
            // 放到线程池里，界面保持响应。
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                // Runs on a thread-pool thread. A null result means success, and any other value
                // is an error key for Fail.
                string res = m == 0 ? AuthStore.Login(mail, pass) : AuthStore.Register(mail, pass, nick, lic);
                try
                {
                    // BeginInvoke posts Finish onto the UI thread and passes the mode captured at
                    // submit time, so the success text matches the request that was sent.
                    BeginInvoke((MethodInvoker)(() => Finish(m, res)));
                }
                catch { /* 窗口已关 */ }
            });
        }

        private void Finish(int m, string err)
        {
            // The dialog may have been closed and disposed while the request was running.
            if (IsDisposed) return;
            SetBusy(false);
            if (err != null) { Fail(err); return; }
            // Kind 1 selects the success colour and check icon in AuthMsg.
            msg.Show(I18n.T(m == 0 ? "auth.ok.login" : "auth.ok.reg",
                m == 0 ? "登录成功" : "注册成功，已自动登录"), 1);
            btnGo.Icon = "check";
            btnGo.Invalidate();
            // The 760 ms pause leaves the success message and check icon visible before the dialog
            // closes with OK.
            var t = new Timer { Interval = 760 };
            t.Tick += (a, b) => { t.Stop(); DialogResult = DialogResult.OK; Close(); };
            t.Start();
        }

        /// <summary>
        /// Returns localized text for an error key. Keys listed in ErrText use their table text as
        /// the fallback, while null or unknown keys fall back to a generic message, and null is
        /// turned into an empty key first.
        /// </summary>
        internal static string ErrOf(string key)
        {
            string def;
            if (!string.IsNullOrEmpty(key) && ErrText.TryGetValue(key, out def)) return I18n.T(key, def);
            return I18n.T(key ?? "", "请检查填写内容");
        }

        /// <summary>
        /// When busy ends, the button caption is restored from the current mode: the login caption
        /// for 0 and the register caption otherwise.
        /// </summary>
        private void SetBusy(bool on)
        {
            busy = on;
            btnGo.Enabled = !on;
            btnGo.Text = on ? I18n.T("auth.working", "请稍候…")
                : (mode == 0 ? I18n.T("auth.loginBtn", "登 录") : I18n.T("auth.regBtn", "注册并登录"));
            btnGo.Invalidate();
        }

        private void Fail(string key)
        {
            string def;
            // An unknown key still shows the generic fallback text instead of leaving the message
            // line blank.
            if (!ErrText.TryGetValue(key, out def)) def = "请检查填写内容";
            msg.Show(I18n.T(key, def), 2);
            // Stops any earlier shake so two timers never move the window at the same time.
            if (shakeTimer != null) shakeTimer.Stop();
            shakeBase = Left;
            shakeStep = 0;
            shakeTimer = new Timer { Interval = 26 };
            shakeTimer.Tick += (a, b) =>
            {
                if (IsDisposed) { shakeTimer.Stop(); return; }
                shakeStep++;
                // Odd steps move left and even steps move right: −5, +5, −5, +5, −5, +5. On step 7
                // the window returns to shakeBase and the timer stops, after about 7 × 26 = 182
                // ms.
                int d = (shakeStep % 2 == 0) ? Theme.P(5) : -Theme.P(5);
                Left = shakeBase + (shakeStep >= 7 ? 0 : d);
                if (shakeStep >= 7) shakeTimer.Stop();
            };
            shakeTimer.Start();
        }

        // ===================================================== 绘制

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The side panel spans the full window height at the scaled SideW width.
            Rectangle side = new Rectangle(0, 0, Theme.P(SideW), Height);
            int r = Radius;
            using (GraphicsPath p = SidePath(side, r))
            {
                // Clips drawing to the left-rounded path so the gradient, glows and rings follow
                // the window's rounded corners. Clip hands back a new Region, so it is restored
                // afterwards and then disposed.
                Region old = g.Clip;
                g.SetClip(p, CombineMode.Intersect);
                // A 62-degree gradient across the whole panel rectangle. Anything outside the clip
                // is discarded.
                using (LinearGradientBrush b = new LinearGradientBrush(side, NetStyle.Blue1, NetStyle.Violet, 62f))
                    g.FillRectangle(b, side);
                using (SolidBrush glow = new SolidBrush(Color.FromArgb(66, 255, 255, 255)))
                    g.FillEllipse(glow, Theme.P(150), Theme.P(-70), Theme.P(240), Theme.P(240));
                using (SolidBrush glow = new SolidBrush(Color.FromArgb(40, 24, 20, 96)))
                    g.FillEllipse(glow, Theme.P(-90), Theme.P(300), Theme.P(260), Theme.P(260));
                using (Pen ring = new Pen(Color.FromArgb(54, 255, 255, 255), Math.Max(1f, Theme.PF(1.2f))))
                {
                    // Three nested arcs near the lower-left corner, each smaller and shifted
                    // inward. They all start at 200 degrees, with sweeps of 160, 150 and 140.
                    g.DrawArc(ring, Theme.P(-60), Theme.P(330), Theme.P(220), Theme.P(220), 200, 160);
                    g.DrawArc(ring, Theme.P(-30), Theme.P(360), Theme.P(160), Theme.P(160), 200, 150);
                    g.DrawArc(ring, Theme.P(-10), Theme.P(390), Theme.P(110), Theme.P(110), 200, 140);
                }
                g.Clip = old;
                old.Dispose();
            }

            int mark = Theme.P(56);
            // A 56-unit rounded mark at (32, 34), with a translucent fill and border and its text
            // centred inside.
            Rectangle mk = new Rectangle(Theme.P(32), Theme.P(34), mark, mark);
            Theme.FillRound(g, mk, Theme.P(16), Color.FromArgb(64, 255, 255, 255));
            Theme.StrokeRound(g, mk, Theme.P(16), Color.FromArgb(96, 255, 255, 255));
            Theme.DrawPx(g, "TZ", Theme.FPx(20f, FontStyle.Bold), Color.White, mk, Theme.Center);
            Theme.DrawPx(g, "SYLAREX", Theme.FPx(20f, FontStyle.Bold), Color.White,
                new Rectangle(Theme.P(32), Theme.P(102), Theme.P(210), Theme.P(28)), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, I18n.T("auth.side.sub", "账号中心 · 许可证管理"), Theme.FPx(11f), Color.FromArgb(200, 255, 255, 255),
                new Rectangle(Theme.P(32), Theme.P(132), Theme.P(210), Theme.P(20)), TextFormatFlags.VerticalCenter);

            // A divider at y 168 separates the brand block from the feature rows below.
            using (Pen p = new Pen(Color.FromArgb(58, 255, 255, 255), Math.Max(1f, Theme.PF(1f))))
                g.DrawLine(p, Theme.P(32), Theme.P(168), Theme.P(232), Theme.P(168));
            // The feature rows sit 38 units apart, at y 190, 228 and 266.
            DrawFeature(g, "shield", I18n.T("auth.f1", "许可证绑定本机"), 190);
            DrawFeature(g, "seal", I18n.T("auth.f2", "设置随账号保存"), 228);
            DrawFeature(g, "check", I18n.T("auth.f3", "重装后重新登录即恢复"), 266);

            // The footer is anchored to Height − 40, so it stays at the bottom if the window
            // height changes.
            Theme.DrawPx(g, "TZ SYSTEM SUITE · 1.0.2", Theme.FPx(9.5f), Color.FromArgb(120, 255, 255, 255),
                new Rectangle(Theme.P(32), Height - Theme.P(40), Theme.P(210), Theme.P(18)), TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Draws one side-panel row: a 14-unit icon at x 32, with its text at x 56 raised by 3
        /// units to line up with the icon.
        /// </summary>
        private static void DrawFeature(Graphics g, string icon, string text, int y)
        {
            IconPainter.Draw(g, new RectangleF(Theme.P(32), Theme.P(y), Theme.P(14), Theme.P(14)), icon,
                Color.FromArgb(230, 255, 255, 255));
            Theme.DrawPx(g, text, Theme.FPx(11f), Color.FromArgb(225, 255, 255, 255),
                new Rectangle(Theme.P(56), Theme.P(y - 3), Theme.P(190), Theme.P(20)), TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Rounds only the left corners. The path runs from the top-left arc (180° with a 90°
        /// sweep) across the top, down the square right edge, back along the bottom, through the
        /// bottom-left arc (90° to 180°), and CloseFigure joins it to the start.
        /// </summary>
        private static GraphicsPath SidePath(Rectangle r, int radius)
        {
            GraphicsPath p = new GraphicsPath();
            p.AddArc(r.X, r.Y, radius * 2, radius * 2, 180, 90);
            p.AddLine(r.X + radius, r.Y, r.Right, r.Y);
            p.AddLine(r.Right, r.Y, r.Right, r.Bottom);
            p.AddLine(r.Right, r.Bottom, r.X + radius, r.Bottom);
            p.AddArc(r.X, r.Bottom - radius * 2, radius * 2, radius * 2, 90, 90);
            p.CloseFigure();
            return p;
        }

        // ===================================================== 离屏预览

        internal static void RenderTo(string path, bool dark, int startMode)
        {
            try
            {
                Theme.SwitchPalette(dark);
                AuthStore.Load();
                using (AuthDialog d = new AuthDialog())
                {
                    // The default constructor chooses a mode from the login state, so the
                    // requested mode is reapplied here and the form rebuilt.
                    d.mode = startMode == 2 ? 2 : (startMode == 1 ? 1 : 0);
                    d.LayoutMode();
                    // Fills sample text into the register fields so that snapshot does not show
                    // empty inputs.
                    if (startMode == 1 && d.fMail != null)
                    {
                        d.fMail.Value = "12345678@qq.com";
                        d.fNick.Value = "阿秋";
                    }
                    d.Opacity = 1;
                    d.Show();
                    // The DoEvents, Refresh and DoEvents sequence lets pending paint and layout
                    // messages run before the window is captured.
                    Application.DoEvents();
                    d.Refresh();
                    Application.DoEvents();
                    int w = d.Width, h = d.Height;
                    using (Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                    {
                        d.DrawToBitmap(bmp, new Rectangle(0, 0, w, h));
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            // SourceCopy writes the transparent colour directly. With the default
                            // blending, filling with Transparent would leave the pixels unchanged.
                            g.CompositingMode = CompositingMode.SourceCopy;
                            // The corner region is the full rectangle minus the rounded window
                            // shape, so only the four corner slivers are cleared.
                            using (Region corner = new Region(new Rectangle(0, 0, w, h)))
                            {
                                using (GraphicsPath rr = Theme.Round(new Rectangle(0, 0, w, h), d.Radius))
                                    corner.Exclude(rr);
                                using (SolidBrush clear = new SolidBrush(Color.Transparent))
                                    g.FillRegion(clear, corner);
                            }
                        }
                        bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    d.Close();
                    Console.WriteLine("authshot: " + path);
                }
            }
            catch (Exception ex) { Console.WriteLine("authshot failed: " + ex.Message + Environment.NewLine + ex.StackTrace); }
        }

        /// <summary>
        /// Maps each error key to its fallback text, which Fail and ErrOf pass as the default to
        /// I18n.T when there is no translation.
        /// </summary>
        internal static readonly Dictionary<string, string> ErrText = new Dictionary<string, string>
        {
            { "auth.err.empty", "请填写完整信息" },
            { "auth.err.email", "请填写 QQ 邮箱" },
            { "auth.err.pass", "密码至少 6 位" },
            { "auth.err.pass2", "两次输入的密码不一致" },
            { "auth.err.nick", "请填写昵称" },
            { "auth.err.nicklen", "昵称需要 2-6 个字" },
            { "auth.err.license", "许可证格式不正确" },
            { "auth.err.nouser", "账号不存在，请先注册" },
            { "auth.err.nomatch", "账号或密码错误" },
            { "auth.err.oldpass", "原密码不正确" },
            { "auth.err.save", "保存失败，请检查写入权限" },
            { "auth.err.offline", "连不上后台，本机也没有这个账号" },
            { "auth.err.closed", "管理员已关闭注册" },
            { "auth.err.needlic", "本站注册需要许可证" },
            { "auth.err.exists", "该邮箱已注册，请直接登录" },
            { "auth.err.banned", "账号已被封禁，请联系管理员" },
            { "auth.err.frozen", "账号已被冻结，请联系管理员" },
            { "auth.err.licban", "该许可证已被封禁" },
            { "auth.err.licused", "该许可证已绑定其他设备" },
            { "auth.err.net", "连不上后台，请检查网络后重试" },
        };
    }

    // ===================================================== 提示行

    internal class AuthMsg : Control
    {
        /// <summary>
        /// Never null, because Show turns a null value into an empty string.
        /// </summary>
        private string text = "";
        private int kind; // 0 none 1 ok 2 err

        public void Show(string value, int kind) { text = value ?? ""; this.kind = kind; Invalidate(); }
        public void Clear() { text = ""; kind = 0; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The control paints its whole area, so it first clears to its parent's background, or
            // to Theme.Surface when it has no parent.
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            if (text.Length == 0) return;
            // Kind 1 draws in Theme.Low with a check icon, kind 2 in Theme.High with a warning
            // icon, and any other kind in TextSub with a sparkle icon.
            Color c = kind == 1 ? Theme.Low : (kind == 2 ? Theme.High : Theme.TextSub);
            string icon = kind == 1 ? "check" : (kind == 2 ? "warning" : "sparkle");
            // Centres the 14-unit icon vertically: (Height − 14) / 2.
            IconPainter.Draw(g, new RectangleF(0, (Height - Theme.P(14)) / 2f, Theme.P(14), Theme.P(14)), icon, c);
            // The text starts 20 units in, past the icon, and is cut with an ellipsis when it is
            // too long for the line.
            Theme.DrawPx(g, text, Theme.FPx(11.5f), c,
                new Rectangle(Theme.P(20), 0, Width - Theme.P(20), Height),
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    // ===================================================== 账户卡

    internal class AuthCard : Control
    {
        /// <summary>
        /// Has no fields of its own and reads AuthStore on every paint, so after a login or logout
        /// it shows the current account on its next repaint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            // Width − 1 and Height − 1 keep the rounded border stroke inside the control's bounds.
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            // Dark mode uses SurfaceAlt, and light mode uses a fixed near-white.
            Theme.FillRound(g, r, Theme.P(14), Theme.Dark ? Theme.SurfaceAlt : Color.FromArgb(247, 249, 253));
            Theme.StrokeRound(g, r, Theme.P(14), Theme.Border);

            int avSize = Theme.P(52);
            Rectangle av = new Rectangle(Theme.P(20), Theme.P(20), avSize, avSize);
            using (GraphicsPath ap = Theme.Round(av, Theme.P(14)))
            using (LinearGradientBrush b = new LinearGradientBrush(av, NetStyle.Blue1, NetStyle.Violet, LinearGradientMode.ForwardDiagonal))
                g.FillPath(b, ap);
            // The "?" fallback guarantees that Substring(0, 1) has a character to take. A Display
            // of "abc" gives the avatar letter "A".
            string name = AuthStore.Display.Length > 0 ? AuthStore.Display : "?";
            Theme.DrawPx(g, name.Substring(0, 1).ToUpperInvariant(), Theme.FPx(22f, FontStyle.Bold), Color.White, av, Theme.Center);

            // The text column starts 14 units right of the avatar (20 + 52 + 14 = 86 design units)
            // and keeps a 16-unit right margin.
            int tx = av.Right + Theme.P(14);
            int tw = Width - tx - Theme.P(16);
            Theme.DrawPx(g, name, Theme.FPx(14f, FontStyle.Bold), Theme.Text,
                new Rectangle(tx, Theme.P(20), tw, Theme.P(22)),
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            Theme.DrawPx(g, AuthStore.Email, Theme.FPx(11f), Theme.TextSub,
                new Rectangle(tx, Theme.P(44), tw, Theme.P(18)),
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

            // A 74-unit status pill with a dot at its left and the signed-in label after it.
            Rectangle tag = new Rectangle(tx, Theme.P(68), Theme.P(74), Theme.P(22));
            Theme.FillRound(g, tag, Theme.P(11), Theme.LowSoft);
            using (SolidBrush db = new SolidBrush(Theme.Low))
                g.FillEllipse(db, tag.X + Theme.P(8), tag.Y + Theme.P(8), Theme.P(6), Theme.P(6));
            Theme.DrawPx(g, I18n.T("account.on", "已登录"), Theme.FPx(10.5f, FontStyle.Bold), Theme.Low,
                new Rectangle(tag.X + Theme.P(19), tag.Y, tag.Width - Theme.P(20), tag.Height),
                TextFormatFlags.VerticalCenter);

            int y = Theme.P(104);
            // The rows sit at y 104 and 132. An empty license or expiry shows a dash instead of a
            // blank.
            DrawRow(g, "key", I18n.T("auth.license", "许可证"), AuthStore.License.Length > 0 ? AuthStore.License : "—", y);
            DrawRow(g, "clock", I18n.T("auth.expire", "到期时间"), AuthStore.Expire.Length > 0 ? AuthStore.Expire : "—", y + Theme.P(28));
        }

        /// <summary>
        /// Draws an icon at x 20, a label 80 units wide at x 42, and a value from x 126 to 20 units
        /// before the right edge, with an ellipsis when it is too long.
        /// </summary>
        private void DrawRow(Graphics g, string icon, string label, string value, int y)
        {
            IconPainter.Draw(g, new RectangleF(Theme.P(20), y, Theme.P(14), Theme.P(14)), icon, Theme.TextFaint);
            Theme.DrawPx(g, label, Theme.FPx(11f), Theme.TextSub,
                new Rectangle(Theme.P(42), y - Theme.P(3), Theme.P(80), Theme.P(20)), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, value, Theme.FPx(11.5f, FontStyle.Bold), Theme.Text,
                new Rectangle(Theme.P(126), y - Theme.P(3), Width - Theme.P(146), Theme.P(20)),
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
