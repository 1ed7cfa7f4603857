/*
 * Renders a custom-painted account page in two modes: a centred login card when nobody is logged
 * in, and a header, two info cards and a membership card with a licence box when someone is. Enter
 * and RefreshInfo copy account data from AuthStore and Tier into public fields, then call Relayout
 * and SyncMemberVisible. Relayout caches card geometry in fields that OnPaint and the real child
 * controls share. Two WinForms timers drive the effects: anim raises the entrance value from 0 to
 * 1, and pulse advances a sine phase used by every glow. Login runs on the thread pool and its
 * result is marshalled back with BeginInvoke; licence binding and avatar picking run on the UI
 * thread and raise events to the host.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace DiskMate {
    /// <summary>
    /// Draws itself with double buffering and hosts real controls (buttons, auth fields, a licence
    /// TextBox) on top of the painted cards, so the painted rectangles and the control bounds must
    /// be kept in step through Relayout.
    /// </summary>
    internal class PersonalPage : Control {
        public readonly FlatButton BtnLogout;
        public readonly FlatButton BtnNick;
        public readonly FlatButton BtnPass;
        /// <summary>
        /// Membership tier copied from Tier.Current by RefreshInfo; it chooses badge colours, glow
        /// ring width and tier tags in the paint methods.
        /// </summary>
        public TierKind Rank;
        /// <summary>
        /// enter is the entrance progress from 0 to 1 that fades and lifts the cards; phase is the
        /// angle fed to Math.Sin for all pulsing glows.
        /// </summary>
        private float enter, phase;
        /// <summary>
        /// anim ticks every 16 ms until enter reaches 1; pulse ticks every 70 ms and keeps running
        /// so the glows keep breathing.
        /// </summary>
        private readonly System.Windows.Forms.Timer anim, pulse;
        /// <summary>
        /// Layout cache written only by Relayout: card width and left edge, header and sub-card
        /// rows, member card top, and the licence input box rectangle (inX, inY, inW) that the
        /// TextBox and the painted frame both use.
        /// </summary>
        private int cardW, x0, headerH, headerTop, subTop, subH, memberTop, inX, inY, inW;
        private readonly Panel hostBind;
        private readonly TextBox tbLicense;
        private readonly FlatButton BtnBind;
        private int memberMsgKind; // 0 普通 1 成功 2 错误
        /// <summary>
        /// Set by the licence TextBox Enter and Leave handlers; PaintMemberCard uses it to draw the
        /// focus ring and the primary-coloured border.
        /// </summary>
        private bool inFocus;
        /// <summary>
        /// Assigned during PaintHeaderCard, so hit testing in the mouse handlers uses the avatar
        /// position from the most recent paint, including the entrance offset.
        /// </summary>
        private Rectangle avatarRect;
        private bool hoverAvatar;

        public event Action<int> AuthRequested;               // 0 登录 / 1 注册
        public event EventHandler LoginSucceeded;              // 在当前页直接登录
        public event EventHandler LicenseChanged;              // 绑定许可证（升级）
        public event EventHandler AvatarChanged;               // 修改了头像
        public event EventHandler AvatarClicked;               // 点击头像

        // ---- 未登录时的登录卡片 ----
        public bool Logged;
        private AuthField fMail, fPass;
        private FlatButton BtnLogin, BtnToReg;
        /// <summary>
        /// True while a login request is in flight; DoLogin returns early so Enter in the password
        /// field and the button cannot start a second request.
        /// </summary>
        private bool loginBusy;
        /// <summary>
        /// Error text shown in the login card in place of the hint line; an empty string means no
        /// error.
        /// </summary>
        private string loginErr = "";
        /// <summary>
        /// Vertical position and height of the login card, computed in Relayout and reused by
        /// OnPaint so the painted card sits behind the auth fields.
        /// </summary>
        private int loginCardTop, loginCardH;

        public string Nick = "", Mail = "", License = "", Expire = "", Device = "";
        private string memberMsg = "";

        /// <summary>
        /// Creates every child control up front and hides the login and member sets;
        /// SyncMemberVisible later decides which set shows.
        /// </summary>
        public PersonalPage() {
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer lets the full-page
            // redraws on every timer tick run without background flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Bg;
            BtnLogout = new FlatButton();
            BtnLogout.Kind = BtnKind.Danger;
            BtnLogout.Icon = "logout";
            BtnLogout.Font = Theme.Small;
            BtnLogout.Text = I18n.T("me.logout", "退出登录");
            BtnNick = new FlatButton();
            BtnNick.Kind = BtnKind.Secondary;
            BtnNick.Icon = "user";
            BtnNick.Font = Theme.Small;
            BtnNick.Text = I18n.T("me.edit.nick", "修改昵称");
            BtnPass = new FlatButton();
            BtnPass.Kind = BtnKind.Secondary;
            BtnPass.Icon = "lock";
            BtnPass.Font = Theme.Small;
            BtnPass.Text = I18n.T("me.edit.pass", "修改密码");
            Controls.Add(BtnLogout);
            Controls.Add(BtnNick);
            Controls.Add(BtnPass);

            // 未登录用的登录卡片（初始隐藏，由 SyncMemberVisible 切换）
            fMail = new AuthField { Icon = "mail", Placeholder = I18n.T("auth.mail.ph", "QQ 邮箱"), Visible = false };
            fPass = new AuthField { Icon = "lock", Placeholder = I18n.T("auth.pass.ph", "登录密码"), Secret = true, Visible = false };
            // Submitting the password field and clicking the login button both go through DoLogin,
            // so the validation and busy guard apply to both.
            fPass.Submitted += (a, b) => DoLogin();
            BtnLogin = new FlatButton { Kind = BtnKind.Primary, Font = Theme.Small, Text = I18n.T("auth.loginBtn", "登 录"), Visible = false };
            BtnLogin.Click += (a, b) => DoLogin();
            BtnToReg = new FlatButton { Kind = BtnKind.Secondary, Font = Theme.Small, Text = I18n.T("auth.toReg", "注册新账号"), Visible = false };
            // Passes 1 to ask the host for the registration flow, following the event's 0/1
            // convention.
            BtnToReg.Click += (a, b) => { if (AuthRequested != null) AuthRequested(1); };
            Controls.Add(fMail);
            Controls.Add(fPass);
            Controls.Add(BtnLogin);
            Controls.Add(BtnToReg);

            // 许可证输入框 —— 真正的 TextBox，可以右键/Ctrl+V 粘贴
            hostBind = new Panel { BackColor = Theme.Surface, Visible = false };
            // Borderless, non-autosized so Relayout can give it an exact 22 px-scaled height
            // centred inside the painted 44 px-scaled input frame.
            tbLicense = new TextBox {
                BorderStyle = BorderStyle.None, AutoSize = false,
                Font = Theme.FPx(12.5f), BackColor = Theme.SurfaceAlt, ForeColor = Theme.Text, Visible = false
            };
            // Only repaints the page; the focus ring is painted by PaintMemberCard, not by the
            // TextBox.
            tbLicense.Enter += (a, b) => { inFocus = true; Invalidate(); };
            tbLicense.Leave += (a, b) => { inFocus = false; Invalidate(); };
            // SuppressKeyPress keeps the Enter key from reaching the TextBox, then binding runs as
            // if the button were clicked.
            tbLicense.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; DoBind(); } };
            BtnBind = new FlatButton {
                Kind = BtnKind.Primary, Font = Theme.Small,
                Text = I18n.T("me.vip.bind", "绑定许可证")
            };
            BtnBind.Click += (a, b) => DoBind();
            hostBind.Controls.Add(BtnBind);
            Controls.Add(hostBind);
            Controls.Add(tbLicense);

            // Each tick adds 0.11 to enter: after 8 ticks it is 0.88, after 9 it is 0.99, and the
            // 10th tick clamps it to 1 and stops the timer.
            anim = new System.Windows.Forms.Timer { Interval = 16 };
            anim.Tick += (a, b) => {
                if (IsDisposed) { anim.Stop(); return; }
                // SyncMemberVisible is called each tick so the real controls appear at the tick
                // where enter first reaches 0.9, which is the 9th.
                enter += 0.11f;
                if (enter >= 1f) { enter = 1f; anim.Stop(); }
                SyncMemberVisible();
                Invalidate();
            };
            // Advances phase by 0.14 every 70 ms and skips repainting while the page is hidden.
            pulse = new System.Windows.Forms.Timer { Interval = 70 };
            pulse.Tick += (a, b) => {
                if (IsDisposed) { pulse.Stop(); return; }
                phase += 0.14f;
                // Subtracting a fixed amount keeps phase bounded; the same amount is used as the
                // divisor when phase is turned into a 0..1 fraction for Tier.Draw.
                if (phase > 6.283f) phase -= 6.283f;
                if (Visible) Invalidate();
            };
            Relayout();
        }

        /// <summary>
        /// Call when the page is shown: it restarts the entrance from 0 and reloads account data
        /// before layout and visibility are recomputed.
        /// </summary>
        public void Enter() {
            enter = 0;
            RefreshInfo();
            // With animation turned off in Theme, enter jumps straight to 1, so the cards are
            // drawn opaque and the controls are visible at once.
            if (Theme.Anim) {
                anim.Start();
                pulse.Start();
            } else {
                enter = 1;
            }
            Relayout();
            SyncMemberVisible();
            Invalidate();
        }

        /// <summary>
        /// Pulls every displayed value from AuthStore, Tier and the machine name, and reapplies
        /// localized texts and theme colours to the child controls, so it also serves after a
        /// language or theme change.
        /// </summary>
        public void RefreshInfo() {
            Logged = AuthStore.Logged;
            loginErr = "";
            Nick = AuthStore.Display;
            Mail = AuthStore.Email;
            License = AuthStore.License;
            Expire = AuthStore.Expire;
            // The device column always shows this machine's name, whatever account is loaded.
            Device = Environment.MachineName;
            Rank = Tier.Current;
            BtnLogout.Text = I18n.T("me.logout", "退出登录");
            BtnNick.Text = I18n.T("me.edit.nick", "修改昵称");
            BtnPass.Text = I18n.T("me.edit.pass", "修改密码");
            BtnBind.Text = I18n.T("me.vip.bind", "绑定许可证");
            BtnBind.Font = Theme.Small;
            hostBind.BackColor = Theme.Surface;
            tbLicense.BackColor = Theme.SurfaceAlt;
            tbLicense.ForeColor = Theme.Text;
            tbLicense.Font = Theme.FPx(12.5f);
            // Reading Handle creates the TextBox window if it does not exist yet; the localized
            // hint is passed to Native.SetCue with that handle.
            Native.SetCue(tbLicense.Handle, I18n.T("me.vip.ph", "粘贴许可证密钥，如 SYBEZO-VIP-2026-8888"));
            Relayout();
            SyncMemberVisible();
            Invalidate();
        }

        /// <summary>
        /// Ends the entrance at full opacity and stops both timers, so the glows freeze at the
        /// current phase.
        /// </summary>
        public void SkipAnimation() {
            enter = 1;
            anim.Stop();
            pulse.Stop();
            SyncMemberVisible();
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            Relayout();
        }

        /// <summary>
        /// Computes all geometry from Width, Height and Theme.P scaling; OnPaint reads the cached
        /// values, so any change here must be matched in the paint methods that use the same
        /// offsets.
        /// </summary>
        private void Relayout() {
            // Card width is clamped between 320 and 1000 scaled pixels; for example Width 1200
            // gives 1000, and Width 200 gives 320.
            cardW = Math.Min(Theme.P(1000), Math.Max(Theme.P(320), Width));
            // Centres the card; with Width 1200 and cardW 1000, x0 is 100, and when the card is
            // wider than the control, x0 is clamped to 0 and the card overflows to the right.
            x0 = Math.Max(0, (Width - cardW) / 2);
            headerH = Theme.P(178);
            headerTop = Theme.P(6);
            subH = Theme.P(168);
            subTop = headerTop + headerH + Theme.P(16);
            int actY = subTop + subH + Theme.P(20);
            int gap = Theme.P(12);
            // Button widths follow their localized text (see BtnWidth); the null checks let this
            // method work with whichever buttons exist when it runs.
            int wNick = BtnNick == null ? Theme.P(132) : BtnWidth(BtnNick, 132);
            int wPass = BtnPass == null ? Theme.P(132) : BtnWidth(BtnPass, 132);
            int wLogout = BtnLogout == null ? Theme.P(136) : BtnWidth(BtnLogout, 136);
            if (BtnNick != null) { BtnNick.Size = new Size(wNick, Theme.P(38)); BtnNick.Location = new Point(x0, actY); }
            if (BtnPass != null) { BtnPass.Size = new Size(wPass, Theme.P(38)); BtnPass.Location = new Point(x0 + wNick + gap, actY); }
            if (BtnLogout != null) { BtnLogout.Size = new Size(wLogout, Theme.P(38)); BtnLogout.Location = new Point(x0 + wNick + wPass + gap * 2, actY); }
            memberTop = actY + Theme.P(38) + Theme.P(18);
            inX = x0 + Theme.P(24);
            inY = memberTop + Theme.P(82);
            // The input frame leaves room for the 112-wide bind button and margins; with cardW
            // 1000 and unit scaling, inW is 1000 - 60 - 112 = 828.
            inW = Math.Max(Theme.P(240), cardW - Theme.P(60) - Theme.P(112));
            // The TextBox sits 16 in from the frame's left and is centred vertically: (44 - 22) /
            // 2 = 11 below inY.
            if (tbLicense != null) tbLicense.SetBounds(inX + Theme.P(16), inY + (Theme.P(44) - Theme.P(22)) / 2, Math.Max(Theme.P(80), inW - Theme.P(30)), Theme.P(22));
            // The bind button host starts 12 after the frame; with x0 100 and inW 828 it spans
            // 964..1076, ending 24 before the card's right edge.
            if (hostBind != null) hostBind.SetBounds(inX + inW + Theme.P(12), inY, Theme.P(112), Theme.P(44));
            // BtnBind fills its host panel, with minimum sizes of 40 by 20 scaled pixels.
            if (BtnBind != null) BtnBind.SetBounds(0, 0, Math.Max(Theme.P(40), hostBind.Width), Math.Max(Theme.P(20), hostBind.Height));

            // 未登录登录卡片的位置
            int cw = Math.Min(Theme.P(560), Math.Max(Theme.P(320), cardW));
            // The login card is narrower, between 320 and 560, and centred on its own; OnPaint
            // repeats this calculation to draw it.
            int cx0 = Math.Max(0, (Width - cw) / 2);
            loginCardH = Theme.P(398);
            // Centres the 398-high card vertically with a 20 upward bias, never closer than 20 to
            // the top; for Height 800, top is (800 - 398) / 2 - 20 = 181.
            loginCardTop = Math.Max(Theme.P(20), (Height - loginCardH) / 2 - Theme.P(20));
            if (fMail != null) {
                int iw = cw - Theme.P(72);
                int fx = cx0 + Theme.P(36);
                fMail.SetBounds(fx, loginCardTop + Theme.P(186), iw, Theme.P(46));
                fPass.SetBounds(fx, loginCardTop + Theme.P(242), iw, Theme.P(46));
                // Splits the row into two equal buttons with a 12 gap; with cw 560, iw is 488 and
                // each button is 238 wide.
                int bw = (iw - Theme.P(12)) / 2;
                BtnLogin.SetBounds(fx, loginCardTop + Theme.P(304), bw, Theme.P(42));
                BtnToReg.SetBounds(fx + bw + Theme.P(12), loginCardTop + Theme.P(304), bw, Theme.P(42));
            }
        }

        /// <summary>
        /// Width is the measured text plus 66 scaled pixels for icon and padding, but never below
        /// the scaled minimum passed in.
        /// </summary>
        private int BtnWidth(FlatButton btn, int min) {
            int textW = TextRenderer.MeasureText(btn.Text ?? "", btn.Font, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding).Width;
            // For example, text measuring 70 with unit scaling gives max(132, 136) = 136.
            return Math.Max(Theme.P(min), textW + Theme.P(66));
        }

        /// <summary>
        /// Logged-out mode paints only the login card and returns; logged-in mode paints four
        /// cards, each fading in at its own point in the entrance.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Theme.Bg);
            // Maps the sine of phase into 0..1 for the glow intensity.
            float pulseVal = (float)Math.Sin(phase) * 0.5f + 0.5f;
            // Cards start 16 scaled pixels lower and slide up to their layout position as enter
            // reaches 1.
            int rise = (int)((1f - enter) * Theme.P(16));
            // The child controls are not lifted by rise; they are hidden until enter reaches 0.9,
            // by which time the offset is at most about 1.6 scaled pixels.
            if (!Logged) {
                // The login card reaches full opacity when enter is 0.7; at enter 0.35 it is at
                // half alpha, about 127.
                float loginProg = Math.Max(0, Math.Min(1f, enter / 0.7f));
                int cw = Math.Min(Theme.P(560), Math.Max(Theme.P(320), cardW));
                int cx0 = Math.Max(0, (Width - cw) / 2);
                PaintLoginCard(g, new Rectangle(cx0, loginCardTop + rise, cw, loginCardH), pulseVal, (int)(loginProg * 255));
                return;
            }
            // The header starts fading in at enter 0.27 and is opaque at 1; at enter 0.55 the
            // value is 0.28 / 0.73, about 0.38, giving alpha about 98.
            float headerVal = Math.Max(0, Math.Min(1f, (enter - 0.27f) / 0.73f));
            float secVal = Math.Max(0, Math.Min(1f, (enter - 0.45f) / 0.55f));
            Rectangle hdr = new Rectangle(x0, headerTop + rise, cardW, headerH);
            PaintHeaderCard(g, hdr, pulseVal, (int)(headerVal * 255));
            int gap = Theme.P(16);
            // Splits the row into two cards with a 16 gap; cardW 1000 gives 492 each.
            int halfW = (cardW - gap) / 2;
            Rectangle sec = new Rectangle(x0, subTop + rise, halfW, subH);
            Rectangle lic = new Rectangle(x0 + halfW + gap, subTop + rise, halfW, subH);
            PaintSecurityCard(g, sec, (int)(secVal * 255));
            PaintLicenseCard(g, lic, (int)(secVal * 255));
            Rectangle mem = new Rectangle(x0, memberTop + rise, cardW, Theme.P(164));
            PaintMemberCard(g, mem, (int)(secVal * 255));
        }

        // ---------------- 未登录 ----------------

        private void PaintLoginCard(Graphics graphics, Rectangle r, float pulse, int alpha) {
            // Below alpha 5 the card is practically invisible, so painting is skipped; the other
            // card painters use the same cutoff.
            if (alpha <= 4) return;
            NetStyle.Shadow(graphics, r, Theme.P(18), 18);
            Theme.FillRound(graphics, r, Theme.P(18), Color.FromArgb(alpha, Theme.Surface));
            // Clips to the rounded card outline so the top gradient band does not spill past the
            // corners; Save and Restore put the previous clip back.
            using (GraphicsPath path = Theme.Round(r, Theme.P(18))) {
                GraphicsState s = graphics.Save();
                graphics.SetClip(path);
                Rectangle hl = new Rectangle(r.X, r.Y, r.Width, Theme.P(160));
                using (LinearGradientBrush lb = new LinearGradientBrush(hl,
                    Color.FromArgb((int)(alpha * 0.16f), Theme.Primary), Color.FromArgb(0, NetStyle.Violet),
                    LinearGradientMode.Vertical)) {
                    graphics.FillRectangle(lb, hl);
                }
                graphics.Restore(s);
            }
            Theme.StrokeRound(graphics, r, Theme.P(18), Color.FromArgb((int)(alpha * 0.9f), Theme.Border));
            // 图标
            int icon = Theme.P(72);
            Rectangle ic = new Rectangle(r.X + (r.Width - icon) / 2, r.Y + Theme.P(34), icon, icon);
            // Glow alpha swings between 14 and 36 with the pulse and is then scaled by the card's
            // fade.
            using (SolidBrush glow = new SolidBrush(Color.FromArgb((int)((14 + pulse * 22) * (alpha / 255f)), Theme.Primary)))
                graphics.FillEllipse(glow, ic.X - Theme.P(8), ic.Y - Theme.P(8), ic.Width + Theme.P(16), ic.Height + Theme.P(16));
            using (GraphicsPath ip = Theme.Round(ic, icon / 2))
            using (LinearGradientBrush ib = new LinearGradientBrush(ic, Theme.Primary, NetStyle.Violet, LinearGradientMode.ForwardDiagonal)) {
                graphics.FillPath(ib, ip);
            }
            IconPainter.Draw(graphics, new RectangleF(ic.X + Theme.P(21), ic.Y + Theme.P(21), Theme.P(30), Theme.P(30)),
                "user", Color.FromArgb(alpha, Color.White));
            Theme.DrawPx(graphics, I18n.T("me.guest.title", "还没有登录"), Theme.FPx(19f, FontStyle.Bold),
                Color.FromArgb(alpha, Theme.Text), new Rectangle(r.X, r.Y + Theme.P(118), r.Width, Theme.P(28)), Theme.Center);
            Theme.DrawPx(graphics, I18n.T("me.guest.sub", "用 QQ 邮箱和密码登录，或直接注册新账号"), Theme.FPx(11.5f, FontStyle.Regular),
                Color.FromArgb(alpha, Theme.TextSub), new Rectangle(r.X + Theme.P(24), r.Y + Theme.P(150), r.Width - Theme.P(48), Theme.P(22)), Theme.Center);
            // An error replaces the hint line in the same spot, with word wrap and a 40-high box
            // so longer server messages fit.
            if (loginErr.Length > 0) {
                Theme.DrawPx(graphics, loginErr, Theme.FPx(11f, FontStyle.Regular),
                    Color.FromArgb(alpha, Theme.High), new Rectangle(r.X + Theme.P(24), r.Y + Theme.P(352), r.Width - Theme.P(48), Theme.P(40)),
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            } else {
                Theme.DrawPx(graphics, I18n.T("me.guest.tip", "登录后才能绑定许可证、同步昵称与设备信息"), Theme.FPx(11f, FontStyle.Regular),
                    Color.FromArgb((int)(alpha * 0.85f), Theme.TextFaint), new Rectangle(r.X + Theme.P(24), r.Y + Theme.P(358), r.Width - Theme.P(48), Theme.P(22)), Theme.Center);
            }
        }

        /// <summary>
        /// Validates input on the UI thread, then calls AuthStore.Login on a pool thread so the
        /// window stays responsive while it runs.
        /// </summary>
        private void DoLogin() {
            if (loginBusy) return;
            string mail = fMail == null ? "" : fMail.Value.Trim();
            string pass = fPass == null ? "" : fPass.Value;
            // The email is trimmed but the password is used exactly as typed; either being empty
            // shows an error and nothing is sent.
            if (mail.Length == 0 || pass.Length == 0) {
                loginErr = I18n.T("auth.err.empty", "请填写完整信息");
                Invalidate();
                return;
            }
            // The busy flag and disabled button are set before queuing the work and are reset only
            // in the marshalled callback.
            loginBusy = true;
            loginErr = "";
            if (BtnLogin != null) { BtnLogin.Enabled = false; BtnLogin.Text = I18n.T("auth.working", "请稍候…"); }
            Invalidate();
            // AuthStore.Login returns an error code string, or null or empty on success; the code
            // is turned into display text by AuthDialog.ErrOf.
            ThreadPool.QueueUserWorkItem(delegate {
                string err = AuthStore.Login(mail, pass);
                try {
                    // BeginInvoke moves the result back to the UI thread; if it throws, for
                    // example because the window handle is gone, the exception is swallowed and
                    // the result is dropped.
                    BeginInvoke(new MethodInvoker(() => {
                        loginBusy = false;
                        if (BtnLogin != null) { BtnLogin.Enabled = true; BtnLogin.Text = I18n.T("auth.loginBtn", "登 录"); }
                        // On failure the entered email and password stay in the fields so the user
                        // can correct them.
                        if (!string.IsNullOrEmpty(err)) {
                            loginErr = AuthDialog.ErrOf(err);
                            Invalidate();
                            return;
                        }
                        loginErr = "";
                        // Only the password is cleared; RefreshInfo then reads the new login
                        // state, which switches the page to member mode through SyncMemberVisible.
                        if (fPass != null) fPass.Value = "";
                        // RefreshInfo runs before LoginSucceeded is raised, so handlers see this
                        // page already updated.
                        RefreshInfo();
                        if (LoginSucceeded != null) LoginSucceeded(this, EventArgs.Empty);
                    }));
                } catch { }
            });
        }

        /// <summary>
        /// Paints the membership card around the real licence TextBox and bind button; the input
        /// frame uses the cached inX/inY/inW, not r, so it does not take the entrance offset.
        /// </summary>
        private void PaintMemberCard(Graphics graphics, Rectangle r, int alpha) {
            if (alpha <= 4) return;
            NetStyle.Shadow(graphics, r, Theme.P(16), 16);
            Theme.FillRound(graphics, r, Theme.P(16), Color.FromArgb(alpha, Theme.Surface));
            // Pro and Vip share a gold accent for the top band and halo; every other tier uses the
            // theme primary colour.
            Color tierColor = Rank == TierKind.Pro || Rank == TierKind.Vip
                ? Color.FromArgb(247, 197, 58) : Theme.Primary;
            using (GraphicsPath path = Theme.Round(r, Theme.P(16))) {
                GraphicsState s = graphics.Save();
                graphics.SetClip(path);
                Rectangle strip = new Rectangle(r.X, r.Y, r.Width, Theme.P(96));
                using (LinearGradientBrush lb = new LinearGradientBrush(strip,
                    Color.FromArgb((int)(alpha * 0.2f), tierColor), Color.FromArgb(0, tierColor),
                    LinearGradientMode.Vertical)) {
                    graphics.FillRectangle(lb, strip);
                }
                graphics.Restore(s);
            }
            Theme.StrokeRound(graphics, r, Theme.P(16), Color.FromArgb((int)(alpha * 0.9f), Theme.Border));
            int badge = Theme.P(48);
            Rectangle bd = new Rectangle(r.X + Theme.P(24), r.Y + Theme.P(22), badge, badge);
            Color markFrom, markTo, glyph;
            string glyphKind;
            // Each tier gets its own badge gradient, glyph colour and glyph name; any tier other
            // than Pro or Vip falls to the default style.
            switch (Rank) {
                case TierKind.Pro:
                    markFrom = Color.FromArgb(alpha, 255, 240, 186);
                    markTo = Color.FromArgb(alpha, 214, 148, 20);
                    glyph = Color.FromArgb(alpha, 44, 28, 2);
                    glyphKind = "bolt";
                    break;
                case TierKind.Vip:
                    markFrom = Color.FromArgb(alpha, 255, 214, 104);
                    markTo = Color.FromArgb(alpha, 244, 158, 11);
                    glyph = Color.FromArgb(alpha, 112, 60, 0);
                    glyphKind = "star";
                    break;
                default:
                    markFrom = Color.FromArgb(alpha, Theme.Primary);
                    markTo = Color.FromArgb(alpha, NetStyle.Violet);
                    glyph = Color.FromArgb(alpha, Color.White);
                    glyphKind = "sparkle";
                    break;
            }
            using (GraphicsPath badgePath = Theme.Round(bd, Theme.P(14))) {
                // Halo alpha ranges from 16 to 50 with the pulse, scaled by the card's fade.
                float br = (float)Math.Sin(phase) * 0.5f + 0.5f;
                using (SolidBrush halo = new SolidBrush(Color.FromArgb((int)((16 + br * 34) * (alpha / 255f)), tierColor)))
                    graphics.FillEllipse(halo, bd.X - Theme.P(6), bd.Y - Theme.P(6), bd.Width + Theme.P(12), bd.Height + Theme.P(12));
                using (LinearGradientBrush lb = new LinearGradientBrush(bd,
                    markFrom, markTo, LinearGradientMode.ForwardDiagonal)) {
                    graphics.FillPath(lb, badgePath);
                }
            }
            Tier.DrawGlyph(graphics, new RectangleF(bd.X + Theme.P(15), bd.Y + Theme.P(15), Theme.P(18), Theme.P(18)),
                Rank, glyph, glyphKind);

            int tx = r.X + Theme.P(84);
            Theme.DrawPx(graphics, I18n.T("me.vip.title", "会员开通"), Theme.FPx(15f, FontStyle.Bold),
                Color.FromArgb(alpha, Theme.Text), new Rectangle(tx, r.Y + Theme.P(18), Theme.P(200), Theme.P(24)),
                TextFormatFlags.VerticalCenter);
            Theme.DrawPx(graphics, I18n.T("me.vip.sub", "输入许可证密钥，绑定后自动升级为 VIP 或 PRO"), Theme.FPx(11f, FontStyle.Regular),
                Color.FromArgb(alpha, Theme.TextSub),
                new Rectangle(tx, r.Y + Theme.P(44), Math.Max(Theme.P(120), r.Right - tx - Theme.P(160)), Theme.P(18)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            string tierCaption = I18n.T("me.vip.cur", "当前等级");
            int tagH = Theme.P(20);
            float tagFont = 10.5f;
            // The tier tag is right-aligned 24 in from the card edge, and its measured width
            // decides where the caption goes.
            int tagW = Tier.Width(graphics, Rank, tagH, tagFont);
            // tagX includes an extra 8 gap and is kept at least 40, so the caption stays inside
            // the card on very narrow widths.
            int tagX = Math.Max(Theme.P(40), r.Right - Theme.P(24) - tagW - Theme.P(8));
            // The caption box ends 4 to the right of the measured text so it finishes at tagX,
            // just before the tag.
            int labelW = Theme.MeasurePx(graphics, tierCaption, Theme.FPx(10.5f));
            Theme.DrawPx(graphics, tierCaption, Theme.FPx(10.5f),
                Color.FromArgb(alpha, Theme.TextFaint),
                new Rectangle(tagX - labelW - Theme.P(4), r.Y + Theme.P(20), labelW + Theme.P(4), tagH),
                TextFormatFlags.VerticalCenter);
            // The last two arguments are derived from the pulse: a sine-based value between -0.1
            // and 0.8, and phase scaled to about 0..1.
            Tier.Draw(graphics, r.Right - Theme.P(24) - tagW, r.Y + Theme.P(20), Rank, tagH, tagFont, alpha,
                0.35f + 0.45f * (float)Math.Sin(phase), phase / 6.283f);

            // Painted frame behind the borderless TextBox; it is the same rectangle Relayout used
            // to place the box.
            Rectangle inr = new Rectangle(inX, inY, inW, Theme.P(44));
            Theme.FillRound(graphics, inr, Theme.P(12), Color.FromArgb(alpha, Theme.SurfaceAlt));
            // The focus ring is 2 pixels outside the frame with a slightly larger corner radius so
            // it follows the outline.
            if (inFocus) {
                Rectangle g0 = new Rectangle(inr.X - Theme.P(2), inr.Y - Theme.P(2), inr.Width + Theme.P(4), inr.Height + Theme.P(4));
                Theme.StrokeRound(graphics, g0, Theme.P(14), Color.FromArgb((int)(alpha * 0.32f), Theme.Primary));
            }
            Theme.StrokeRound(graphics, inr, Theme.P(12), Color.FromArgb((int)(alpha * 0.95f), inFocus ? Theme.Primary : Theme.BorderStrong));
            // A status message takes the hint line's place below the input until the next message
            // replaces it.
            if (memberMsg.Length > 0) {
                // Kind 1 uses the Low colour with a check icon, kind 2 the High colour with a
                // warning icon, and anything else the faint colour with a clock icon.
                Color c = memberMsgKind == 1 ? Theme.Low : (memberMsgKind == 2 ? Theme.High : Theme.TextFaint);
                IconPainter.Draw(graphics, new RectangleF(inr.X + Theme.P(2), inr.Bottom + Theme.P(9), Theme.P(13), Theme.P(13)),
                    memberMsgKind == 1 ? "check" : (memberMsgKind == 2 ? "warning" : "clock"), Color.FromArgb(alpha, c));
                Theme.DrawPx(graphics, memberMsg, Theme.FPx(11f, FontStyle.Regular),
                    Color.FromArgb(alpha, c), new Rectangle(inr.X + Theme.P(20), inr.Bottom + Theme.P(7), Math.Max(Theme.P(80), cardW - Theme.P(48)), Theme.P(17)),
                    TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            } else {
                // Without a message, the localized hint is drawn again under the box in a fainter
                // colour.
                Theme.DrawPx(graphics, I18n.T("me.vip.ph", "粘贴许可证密钥，如 SYBEZO-VIP-2026-8888"), Theme.FPx(10.5f, FontStyle.Regular),
                    Color.FromArgb((int)(alpha * 0.75f), Theme.TextFaint), new Rectangle(inr.X + Theme.P(2), inr.Bottom + Theme.P(7), Math.Max(Theme.P(80), cardW - Theme.P(48)), Theme.P(17)),
                    TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Binds a licence on the UI thread and reports the outcome in the member card; nothing is
        /// locked, so repeated Enter presses bind again.
        /// </summary>
        private void DoBind() {
            // This normalized copy is only used to tell whether the key equals the current
            // licence; for example " abc 123 " becomes "ABC123".
            string key = (tbLicense.Text ?? "").Trim().ToUpperInvariant().Replace(" ", "");
            // An empty key never counts as the same licence, so an empty input goes through the
            // normal bind path and its result.
            bool same = key.Length > 0 && key == AuthStore.License;
            // The raw TextBox text is what goes to AuthStore, which returns null on success or an
            // error code.
            string err = AuthStore.BindLicense(tbLicense.Text);
            if (err == null) {
                // Rebinding the current licence shows a neutral message and no upgrade dialog; a
                // new licence shows a success message with the tier label read from AuthStore
                // after binding.
                memberMsgKind = same ? 0 : 1;
                memberMsg = same
                    ? I18n.T("me.vip.same", "该许可证已在当前账号生效")
                    : I18n.T("me.vip.ok", "许可证已绑定") + " · " + Tier.Label(Tier.FromLicense(AuthStore.License));
                // The input is cleared only on success; on failure the text stays so it can be
                // edited.
                tbLicense.Text = "";
                RefreshInfo();
                // LicenseChanged is raised after RefreshInfo, so the page already shows the new
                // tier when the host reacts.
                if (LicenseChanged != null) LicenseChanged(this, EventArgs.Empty);
                Invalidate();
                // The modal upgrade dialog opens last, after the page has been refreshed and
                // repainted.
                if (!same) ShowUpgrade();
            } else {
                memberMsgKind = 2;
                memberMsg = AuthDialog.ErrOf(err);
                Invalidate();
            }
        }

        /// <summary>
        /// Lets the user choose an image file and hands it to AvatarStore; the outcome is shown in
        /// the member card's message line.
        /// </summary>
        private void PickAvatar() {
            using (OpenFileDialog dlg = new OpenFileDialog()) {
                dlg.Title = I18n.T("me.avatar.pick", "选择头像图片");
                dlg.Filter = I18n.T("me.avatar.filter", "图片文件") + "|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
                dlg.CheckFileExists = true;
                // The dialog is owned by this control's form; cancelling returns without any
                // message.
                if (dlg.ShowDialog(FindForm()) != DialogResult.OK) return;
                // AvatarStore.Save returns an error text, or null on success; the error is shown
                // as is, without AuthDialog translation.
                string err = AvatarStore.Save(dlg.FileName);
                if (err != null) {
                    memberMsgKind = 2;
                    memberMsg = err;
                    Invalidate();
                    return;
                }
                // Success uses kind 0, the neutral style, and the message includes the folder the
                // avatar was saved in.
                memberMsgKind = 0;
                memberMsg = I18n.T("me.avatar.saved", "头像已更新，保存在") + " " + AvatarStore.SavedDir;
                Invalidate();
                if (AvatarChanged != null) AvatarChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tracks hovering over the avatar only while an account exists, and repaints only when the
        /// hover state changes so mouse moves do not cause constant redraws.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            // avatarRect comes from the last header paint; before the header has been painted it
            // is an empty rectangle, so nothing matches.
            bool h = AuthStore.HasAccount && avatarRect.Contains(e.Location);
            // Changing the cursor here, rather than on every move, keeps the hand cursor only over
            // the avatar.
            if (h != hoverAvatar) {
                hoverAvatar = h;
                Cursor = h ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            if (hoverAvatar) {
                hoverAvatar = false;
                Cursor = Cursors.Default;
                Invalidate();
            }
        }

        /// <summary>
        /// Left clicks on the avatar, with an account present, start the avatar change.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            // AvatarClicked is raised before the file dialog opens, as the existing comment notes,
            // so the host can react before the modal dialog blocks.
            if (e.Button == MouseButtons.Left && AuthStore.HasAccount && avatarRect.Contains(e.Location)) {
                // 先通知外层，再弹出选图
                if (AvatarClicked != null) AvatarClicked(this, EventArgs.Empty);
                PickAvatar();
            }
        }

        /// <summary>
        /// Opens the upgrade dialog for the tier derived from the newly bound licence; any
        /// exception from creating or showing it is swallowed.
        /// </summary>
        private void ShowUpgrade() {
            try {
                using (UpgradeDialog d = new UpgradeDialog(Tier.FromLicense(AuthStore.License), AuthStore.License)) {
                    Form owner = FindForm();
                    // The dialog is owned by the form only when the form is visible; otherwise it
                    // is shown without an owner.
                    if (owner != null && owner.Visible) d.ShowDialog(owner);
                    else d.ShowDialog();
                }
            } catch { }
        }

        /// <summary>
        /// Decides which set of real controls is visible: the login set when logged out, the member
        /// set when logged in, and neither before the entrance reaches 0.9.
        /// </summary>
        private void SyncMemberVisible() {
            // Until enter reaches 0.9, both sets stay hidden so the controls do not appear over
            // cards that are still faint or still moving.
            bool show = enter >= 0.9f;
            bool showLogin = show && !Logged;
            bool showMember = show && Logged;
            // Visible is written only when it differs, because this runs on every animation tick;
            // hiding hostBind also hides the BtnBind inside it.
            if (hostBind != null && hostBind.Visible != showMember) hostBind.Visible = showMember;
            if (tbLicense != null && tbLicense.Visible != showMember) tbLicense.Visible = showMember;
            if (BtnLogout != null && BtnLogout.Visible != showMember) BtnLogout.Visible = showMember;
            if (BtnNick != null && BtnNick.Visible != showMember) BtnNick.Visible = showMember;
            if (BtnPass != null && BtnPass.Visible != showMember) BtnPass.Visible = showMember;
            if (fMail != null && fMail.Visible != showLogin) fMail.Visible = showLogin;
            if (fPass != null && fPass.Visible != showLogin) fPass.Visible = showLogin;
            if (BtnLogin != null && BtnLogin.Visible != showLogin) BtnLogin.Visible = showLogin;
            if (BtnToReg != null && BtnToReg.Visible != showLogin) BtnToReg.Visible = showLogin;
        }

        /// <summary>
        /// Paints the logged-in header: avatar with tier glow, name with tier tag, email, a status
        /// pill and three info columns under a divider.
        /// </summary>
        private void PaintHeaderCard(Graphics graphics, Rectangle r, float pulse, int alpha) {
            if (alpha <= 4) return;
            NetStyle.Shadow(graphics, r, Theme.P(16), 18);
            Theme.FillRound(graphics, r, Theme.P(16), Color.FromArgb(alpha, Theme.Surface));
            Rectangle strip = new Rectangle(r.X, r.Y, r.Width, Theme.P(122));
            using (GraphicsPath path = Theme.Round(strip, Theme.P(16))) {
                using (LinearGradientBrush lb = new LinearGradientBrush(strip,
                    Color.FromArgb((int)(alpha * 0.55f), Theme.PrimarySoft), Color.FromArgb(alpha, Theme.Surface),
                    LinearGradientMode.Horizontal)) {
                    graphics.FillPath(lb, path);
                }
            }
            Theme.StrokeRound(graphics, r, Theme.P(16), Color.FromArgb((int)(alpha * 0.85f), Theme.Border));
            // 头像：按会员等级带一点光晕
            int size = Theme.P(84);
            Rectangle av = new Rectangle(r.X + Theme.P(28), r.Y + Theme.P(26), size, size);
            // Stores the avatar rectangle including the entrance offset; the mouse handlers test
            // against it.
            avatarRect = av;
            // Pro gets an amber glow, Vip a pinkish red and every other tier the primary colour.
            Color tierColor = Rank == TierKind.Pro ? Color.FromArgb(255, 198, 92)
                : (Rank == TierKind.Vip ? Color.FromArgb(255, 122, 130) : Theme.Primary);
            float fade = alpha / 255f;
            // Free accounts get a 6-pixel glow margin and no rings; higher tiers get 9 pixels plus
            // two outline rings.
            int ring = Rank == TierKind.Free ? Theme.P(6) : Theme.P(9);
            // Glow alpha runs from 30 to 82 with the pulse, multiplied by the card's fade.
            using (SolidBrush glow = new SolidBrush(Color.FromArgb((int)((30 + pulse * 52) * fade), tierColor)))
                graphics.FillEllipse(glow, av.X - ring, av.Y - ring, av.Width + ring * 2, av.Height + ring * 2);
            if (Rank != TierKind.Free) {
                using (Pen halo = new Pen(Color.FromArgb((int)((150 + pulse * 100) * fade), tierColor), Theme.P(2)))
                    graphics.DrawEllipse(halo, av.X - Theme.P(2), av.Y - Theme.P(2), av.Width + Theme.P(4), av.Height + Theme.P(4));
                using (Pen soft = new Pen(Color.FromArgb((int)((40 + pulse * 60) * fade), tierColor), Theme.P(2)))
                    graphics.DrawEllipse(soft, av.X - Theme.P(5), av.Y - Theme.P(5), av.Width + Theme.P(10), av.Height + Theme.P(10));
            }
            // With a stored avatar the image is drawn in a circle; without one, a gradient circle
            // with the nickname's first letter is drawn.
            if (AvatarStore.Has) {
                AvatarStore.PaintRounded(graphics, av, size / 2, alpha, Color.FromArgb((int)(alpha * 0.6f), Theme.Border));
                // While hovering, a 42% black overlay and a centred camera icon mark the avatar as
                // clickable.
                if (hoverAvatar) {
                    using (GraphicsPath circle = Theme.Round(av, size / 2))
                    using (SolidBrush dim = new SolidBrush(Color.FromArgb((int)(alpha * 0.42f), 0, 0, 0)))
                        graphics.FillPath(dim, circle);
                    float camSize = size * 0.36f;
                    AvatarStore.PaintCamera(graphics,
                        new RectangleF(av.X + (size - camSize) / 2f, av.Y + (size - camSize) / 2f, camSize, camSize),
                        Color.FromArgb(alpha, Color.White));
                }
            } else {
                using (GraphicsPath circle = Theme.Round(av, size / 2))
                using (LinearGradientBrush lb = new LinearGradientBrush(av, NetStyle.Blue1, NetStyle.Violet, LinearGradientMode.ForwardDiagonal)) {
                    graphics.FillPath(lb, circle);
                }
                // Takes the first character of the nickname in upper case, or "?" when the
                // nickname is empty.
                string initial = string.IsNullOrEmpty(Nick) ? "?" : Nick.Substring(0, 1).ToUpperInvariant();
                Theme.DrawPx(graphics, initial, Theme.FPx(32f, FontStyle.Bold),
                    Color.FromArgb(alpha, Color.White), av, Theme.Center);
            }
            int camDot = Theme.P(26);
            // The small camera badge hangs 3 scaled pixels past the avatar's bottom-right corner,
            // and a Surface-coloured rim separates it from the image.
            Rectangle camBtn = new Rectangle(av.Right - camDot + Theme.P(3), av.Bottom - camDot + Theme.P(3), camDot, camDot);
            using (SolidBrush rim = new SolidBrush(Color.FromArgb(alpha, Theme.Surface)))
                graphics.FillEllipse(rim, camBtn);
            using (SolidBrush dot = new SolidBrush(Color.FromArgb(alpha, Theme.Primary)))
                graphics.FillEllipse(dot, camBtn.X + Theme.P(2), camBtn.Y + Theme.P(2), camBtn.Width - Theme.P(4), camBtn.Height - Theme.P(4));
            float camIcon = camDot * 0.52f;
            AvatarStore.PaintCamera(graphics,
                new RectangleF(camBtn.X + (camDot - camIcon) / 2f, camBtn.Y + (camDot - camIcon) / 2f, camIcon, camIcon),
                Color.FromArgb(alpha, Color.White));

            int tx = av.Right + Theme.P(22);
            // Name space is the card width minus the text start and 150 kept for the status pill;
            // for r.Width 1000 at unit scale, tx is 134 in and nameAvail is 716.
            int nameAvail = Math.Max(Theme.P(40), r.Width - (tx - r.X) - Theme.P(150));
            int reserveTag = Tier.Width(graphics, Rank, Theme.P(24), 11.5f);
            // The name box is its measured width, capped so the tier tag and a 10 gap still fit,
            // and never below 40; with nameAvail 716 and a 60-wide tag, the cap is 646.
            int nameW = Math.Max(Theme.P(40), Math.Min(Theme.MeasurePx(graphics, string.IsNullOrEmpty(Nick) ? "SYBEZO" : Nick, Theme.FPx(22f, FontStyle.Bold)), nameAvail - reserveTag - Theme.P(10)));
            Theme.DrawPx(graphics, string.IsNullOrEmpty(Nick) ? "SYBEZO" : Nick, Theme.FPx(22f, FontStyle.Bold),
                Color.FromArgb(alpha, Theme.Text), new Rectangle(tx, r.Y + Theme.P(34), nameW, Theme.P(32)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            // The tier tag starts right after the name box and is centred on the 32-high name
            // line: (32 - 24) / 2 = 4 down.
            Tier.Draw(graphics, tx + nameW + Theme.P(10), r.Y + Theme.P(34) + (Theme.P(32) - Theme.P(24)) / 2,
                Rank, Theme.P(24), 11.5f, alpha, 0.45f + 0.75f * pulse, phase / 6.283f);
            Theme.DrawPx(graphics, Mail, Theme.FPx(12f, FontStyle.Regular),
                Color.FromArgb(alpha, Theme.TextSub), new Rectangle(tx, r.Y + Theme.P(68), r.Width - (tx - r.X) - Theme.P(150), Theme.P(20)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            // 右侧账号状态标签
            int tagW = Theme.P(92);
            int tagH = Theme.P(26);
            // The status pill is always drawn in this header, and the header is only painted in
            // logged-in mode.
            Rectangle tag = new Rectangle(r.Right - Theme.P(28) - tagW, r.Y + Theme.P(32), tagW, tagH);
            Theme.FillRound(graphics, tag, tagH / 2, Color.FromArgb((int)(alpha * 0.85f), Theme.LowSoft));
            using (SolidBrush dot = new SolidBrush(Color.FromArgb(alpha, Theme.Low)))
                graphics.FillEllipse(dot, tag.X + Theme.P(10), tag.Y + (tagH - Theme.P(6)) / 2, Theme.P(6), Theme.P(6));
            Theme.DrawPx(graphics, I18n.T("account.on", "已登录"), Theme.FPx(11f, FontStyle.Bold),
                Color.FromArgb(alpha, Theme.Low), new Rectangle(tag.X + Theme.P(22), tag.Y, tag.Width - Theme.P(24), tagH),
                TextFormatFlags.VerticalCenter);
            // 分割线 + 三项信息
            int lineY = r.Y + Theme.P(122);
            using (Pen line = new Pen(Color.FromArgb((int)(alpha * 0.8f), Theme.Border))) {
                graphics.DrawLine(line, r.X + Theme.P(28), lineY, r.Right - Theme.P(28), lineY);
            }
            // Splits the width under the divider into three equal columns; cardW 1000 gives 944 /
            // 3 = 314 each.
            int inner = cardW - Theme.P(56);
            int each = inner / 3;
            string[] labels = { I18n.T("me.license", "许可证"), I18n.T("me.expire", "到期时间"), I18n.T("me.device", "绑定设备") };
            // Empty licence, expiry or device values are shown as a dash.
            string[] values = { string.IsNullOrEmpty(License) ? "—" : License, string.IsNullOrEmpty(Expire) ? "—" : Expire, string.IsNullOrEmpty(Device) ? "—" : Device };
            string[] icons = { "seal", "clock", "cpu" };
            for (int i = 0; i < 3; i++) {
                int x = r.X + Theme.P(28) + i * each;
                int innerY = lineY + Theme.P(12);
                IconPainter.Draw(graphics, new RectangleF(x, innerY + Theme.P(2), Theme.P(14), Theme.P(14)),
                    icons[i], Color.FromArgb((int)(alpha * 0.9f), Theme.Primary));
                Theme.DrawPx(graphics, labels[i], Theme.FPx(10f, FontStyle.Regular),
                    Color.FromArgb(alpha, Theme.TextFaint),
                    new Rectangle(x + Theme.P(20), innerY, each - Theme.P(24), Theme.P(16)),
                    TextFormatFlags.VerticalCenter);
                Theme.DrawPx(graphics, values[i], Theme.FPx(13f, FontStyle.Bold),
                    Color.FromArgb(alpha, Theme.Text),
                    new Rectangle(x + Theme.P(20), innerY + Theme.P(17), each - Theme.P(24), Theme.P(22)),
                    TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Fills the shared info card layout with three fixed security notes, the last one showing
        /// the registered email.
        /// </summary>
        private void PaintSecurityCard(Graphics graphics, Rectangle r, int alpha) {
            PaintInfoCard(graphics, r, alpha, I18n.T("me.security", "账号安全"), "shield",
                new[] { I18n.T("me.sec.pass", "密码以 SHA-256 摘要保存，不存明文"),
                        I18n.T("me.sec.session", "登录状态仅保存在本机"),
                        I18n.T("me.sec.mail", "注册邮箱") + "  " + Mail },
                new[] { "lock", "shield", "mail" });
        }

        /// <summary>
        /// Shows licence, expiry and the localized tier label; the third line passes an empty icon
        /// name.
        /// </summary>
        private void PaintLicenseCard(Graphics graphics, Rectangle r, int alpha) {
            PaintInfoCard(graphics, r, alpha, I18n.T("me.licenseCard", "许可证与设备"), "seal",
                new[] { I18n.T("me.license", "许可证") + "  " + License,
                        I18n.T("me.expire", "到期时间") + "  " + Expire,
                        I18n.T("me.levelLine", "账号等级：") + Tier.Label(Rank) },
                new[] { "seal", "clock", "" });
        }

        /// <summary>
        /// Draws a titled card with exactly three icon-and-text rows spaced 34 apart; both arrays
        /// must hold at least three entries, since the loop indexes 0 to 2 without checking.
        /// </summary>
        private void PaintInfoCard(Graphics graphics, Rectangle r, int alpha, string title, string titleIcon, string[] lines, string[] icons) {
            // Uses the same alpha cutoff as the other cards, but draws no shadow.
            if (alpha <= 4) return;
            Theme.FillRound(graphics, r, Theme.P(16), Color.FromArgb(alpha, Theme.Surface));
            Theme.StrokeRound(graphics, r, Theme.P(16), Color.FromArgb((int)(alpha * 0.85f), Theme.Border));
            IconPainter.Draw(graphics, new RectangleF(r.X + Theme.P(22), r.Y + Theme.P(22), Theme.P(16), Theme.P(16)),
                titleIcon, Color.FromArgb(alpha, Theme.Primary));
            Theme.DrawPx(graphics, title, Theme.FPx(13.5f, FontStyle.Bold),
                Color.FromArgb(alpha, Theme.Text), new Rectangle(r.X + Theme.P(46), r.Y + Theme.P(18), r.Width - Theme.P(70), Theme.P(24)),
                TextFormatFlags.VerticalCenter);
            // Rows start 56 below the card top, so the third row begins at 124 and ends at 144
            // within the 168-high card.
            for (int i = 0; i < 3; i++) {
                int y = r.Y + Theme.P(56) + i * Theme.P(34);
                IconPainter.Draw(graphics, new RectangleF(r.X + Theme.P(22), y + Theme.P(3), Theme.P(13), Theme.P(13)),
                    icons[i], Color.FromArgb((int)(alpha * 0.85f), Theme.TextSub));
                Theme.DrawPx(graphics, lines[i], Theme.FPx(11.5f, FontStyle.Regular),
                    Color.FromArgb(alpha, Theme.TextSub), new Rectangle(r.X + Theme.P(44), y, r.Width - Theme.P(66), Theme.P(20)),
                    TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
