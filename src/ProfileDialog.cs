/*
 * Shows a dialog that edits either the nickname or the login password, picked by an integer mode
 * fixed at construction. The constructor sizes the window for that mode, and Build creates the
 * fields, message line, buttons and fade timer. Every field's Submitted event, the save button and
 * Enter all go to Submit, which passes the values to AuthStore. If AuthStore returns an error key,
 * Submit marks the matching field and shakes the window; on success it reloads AuthStore and
 * closes with OK after a short delay. RenderTo builds the same dialog with sample values and saves
 * it as a PNG with transparent rounded corners.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>改昵称 / 改登录密码 的弹窗。</summary>
    internal class ProfileDialog : DialogShell
    {
        /// <summary>
        /// Any constructor argument other than ModePass falls back to ModeNick, so only these two
        /// values are ever stored in mode.
        /// </summary>
        private const int ModeNick = 0;
        private const int ModePass = 1;

        /// <summary>
        /// Read by Build, OnShown, OnPaint and Submit to choose fields, layout and texts.
        /// </summary>
        private readonly int mode;
        /// <summary>
        /// Nickname mode creates only fNick, and password mode creates only fOld, fNew and fNew2;
        /// the others stay null, so code must check mode before touching them.
        /// </summary>
        private AuthField fNick;
        private AuthField fOld;
        private AuthField fNew;
        private AuthField fNew2;
        private AuthMsg msg;
        private FlatButton btnSave;
        private FlatButton btnClose;
        private Timer fade;
        private Timer shakeTimer;
        /// <summary>
        /// Left position recorded before a shake, so shakes that overlap all settle back on the
        /// same spot.
        /// </summary>
        private int shakeOrigin;
        private Timer closeTimer;
        /// <summary>
        /// Fade progress from 0 to 1, advanced by the fade timer and applied as Opacity.
        /// </summary>
        private float fadeIn;

        public ProfileDialog(int mode)
        {
            this.mode = mode == ModePass ? ModePass : ModeNick;
            Radius = Theme.P(16);
            // Height 286 fits one field row; 392 fits three field rows at 108, 164 and 220, with
            // the message line and buttons below them.
            ClientSize = new Size(Theme.P(560), Theme.P(this.mode == ModeNick ? 286 : 392));
            Text = I18n.T(this.mode == ModeNick ? "me.edit.nick" : "me.edit.pass", this.mode == ModeNick ? "修改昵称" : "修改密码");
            Build();
        }

        private void Build()
        {
            int cw = ClientSize.Width;

            if (mode == ModeNick)
            {
                fNick = MakeField("user", I18n.T("me.edit.nickPh", "输入新的昵称（2-6 个字）"), false);
                // MaxLength caps typing at six characters; the lower bound in the hint is not
                // checked here.
                fNick.MaxLength = 6;
                fNick.SetBounds(Theme.P(26), Theme.P(108), cw - Theme.P(52), Theme.P(46));
                fNick.Value = AuthStore.Nick;
                fNick.Submitted += delegate { Submit(); };
                Controls.Add(fNick);
            }
            else
            {
                fOld = MakeField("lock", I18n.T("me.edit.oldPassPh", "请输入当前密码"), true);
                fOld.SetBounds(Theme.P(26), Theme.P(108), cw - Theme.P(52), Theme.P(46));
                fNew = MakeField("lock", I18n.T("me.edit.newPassPh", "至少 6 位"), true);
                fNew.SetBounds(Theme.P(26), Theme.P(164), cw - Theme.P(52), Theme.P(46));
                fNew2 = MakeField("lock", I18n.T("me.edit.newPass2Ph", "再次输入新密码"), true);
                fNew2.SetBounds(Theme.P(26), Theme.P(220), cw - Theme.P(52), Theme.P(46));
                Controls.Add(fOld);
                Controls.Add(fNew);
                Controls.Add(fNew2);
                // Enter in any of the three password fields submits, just like the save button.
                foreach (AuthField f in new AuthField[] { fOld, fNew, fNew2 })
                    f.Submitted += delegate { Submit(); };
            }

            msg = new AuthMsg();
            // The message row sits 12 below the last field: 108+46+12=166 in nickname mode,
            // 220+46+12=278 in password mode.
            msg.SetBounds(Theme.P(26), Theme.P(mode == ModeNick ? 166 : 278), cw - Theme.P(52), Theme.P(20));
            Controls.Add(msg);

            btnSave = new FlatButton();
            btnSave.Kind = BtnKind.Primary;
            btnSave.Icon = "check";
            btnSave.Font = Theme.Small;
            btnSave.Text = I18n.T("me.edit.save", "保存");
            btnSave.Size = new Size(Theme.P(140), Theme.P(40));
            // Save is right-aligned with a 26 margin, and its top is the message row plus its
            // height plus 16 (166+20+16=202, 278+20+16=314).
            btnSave.Location = new Point(cw - Theme.P(26) - btnSave.Width, Theme.P(mode == ModeNick ? 202 : 314));
            btnSave.Click += delegate { Submit(); };
            Controls.Add(btnSave);

            FlatButton cancel = new FlatButton();
            cancel.Kind = BtnKind.Secondary;
            cancel.Font = Theme.Small;
            cancel.Text = I18n.T("me.edit.cancel", "取消");
            cancel.Size = new Size(Theme.P(104), Theme.P(40));
            // Cancel sits 12 to the left of save and shares its top.
            cancel.Location = new Point(btnSave.Left - Theme.P(12) - cancel.Width, btnSave.Top);
            cancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(cancel);

            btnClose = new FlatButton();
            btnClose.Kind = BtnKind.Ghost;
            btnClose.Icon = "close";
            btnClose.Text = "";
            btnClose.Size = new Size(Theme.P(32), Theme.P(32));
            btnClose.Location = new Point(cw - Theme.P(24) - btnClose.Width, Theme.P(22));
            btnClose.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(btnClose);

            // The form starts fully transparent; OnShown either runs the fade or jumps straight to
            // full opacity.
            Opacity = 0;
            fadeIn = 0;
            fade = new Timer();
            fade.Interval = 16;
            // Each 16 ms tick adds 0.14, so the eighth tick (1.12) is clamped to 1 and stops the
            // timer. The IsDisposed check stops a tick that arrives after the form is gone.
            fade.Tick += delegate
            {
                if (IsDisposed) { fade.Stop(); return; }
                fadeIn += 0.14f;
                if (fadeIn >= 1f)
                {
                    fadeIn = 1f;
                    fade.Stop();
                }
                SetOpacity(this, fadeIn);
                Invalidate();
            };
        }

        private AuthField MakeField(string icon, string placeholder, bool secret)
        {
            AuthField f = new AuthField();
            f.Icon = icon;
            f.Placeholder = placeholder;
            f.Secret = secret;
            return f;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // fade is always created in Build, so it needs no null check; the shake and close
                // timers only exist once Shake or a successful Submit has run.
                fade.Dispose();
                if (shakeTimer != null) shakeTimer.Dispose();
                if (closeTimer != null) closeTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (Theme.Anim) fade.Start(); else Opacity = 1;
            AuthField focus = mode == ModeNick ? fNick : fOld;
            // Puts focus in the first field of the current mode; any exception from Select is
            // ignored.
            try { if (focus != null) focus.Select(); } catch { }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int cw = ClientSize.Width;

            // The 18-unit icon is inset by 11 on each side of the 40-unit badge (11+18+11=40),
            // which centres it.
            Rectangle badge = new Rectangle(Theme.P(26), Theme.P(26), Theme.P(40), Theme.P(40));
            using (GraphicsPath bp = Theme.Round(badge, Theme.P(12)))
            using (LinearGradientBrush bg = new LinearGradientBrush(badge, NetStyle.Blue1, NetStyle.Violet, LinearGradientMode.ForwardDiagonal))
                g.FillPath(bg, bp);
            IconPainter.Draw(g, new RectangleF(badge.X + Theme.P(11), badge.Y + Theme.P(11), Theme.P(18), Theme.P(18)), mode == ModeNick ? "user" : "lock", Color.White);

            // Texts start at 78, right of the badge (26+40+12). Their width, cw-140, ends at
            // cw-62, which stays clear of the close button that starts at cw-56.
            Theme.DrawPx(g,
                I18n.T(mode == ModeNick ? "me.edit.nick" : "me.edit.pass", mode == ModeNick ? "修改昵称" : "修改密码"),
                Theme.FPx(16, FontStyle.Bold), Theme.Text, new Rectangle(Theme.P(78), Theme.P(26), cw - Theme.P(140), Theme.P(24)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g,
                I18n.T(mode == ModeNick ? "me.edit.nickSub" : "me.edit.passSub", mode == ModeNick ? "昵称会显示在账号卡与个人中心" : "需要验证当前密码，新密码至少 6 位"),
                Theme.FPx(11, FontStyle.Regular), Theme.TextSub, new Rectangle(Theme.P(78), Theme.P(52), cw - Theme.P(140), Theme.P(18)),
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        private void Submit()
        {
            // After a success btnSave is disabled, so Enter presses during the close delay do
            // nothing.
            if (btnSave == null || !btnSave.Enabled) return;

            string err;
            if (mode == ModeNick)
            {
                // A null result means success; anything else is an error key.
                err = AuthStore.ChangeNick(fNick.Value);
            }
            else
            {
                err = AuthStore.ChangePassword(fOld.Value, fNew.Value, fNew2.Value);
            }

            if (err != null)
            {
                // In nickname mode every error goes on the single field. In password mode only the
                // three keys below mark a field, and any other key appears only in the message
                // line.
                if (mode == ModeNick)
                {
                    fNick.Error = AuthDialog.ErrOf(err);
                }
                else if (err == "auth.err.oldpass")
                {
                    fOld.Error = AuthDialog.ErrOf(err);
                }
                else if (err == "auth.err.pass")
                {
                    fNew.Error = AuthDialog.ErrOf(err);
                }
                else if (err == "auth.err.pass2")
                {
                    fNew2.Error = AuthDialog.ErrOf(err);
                }
                msg.Show(AuthDialog.ErrOf(err), 2);
                Shake();
                return;
            }

            // Reloads AuthStore after a successful change, before confirming it.
            AuthStore.Load();

            msg.Show(I18n.T(mode == ModeNick ? "me.edit.okNick" : "me.edit.okPass", mode == ModeNick ? "昵称已更新" : "密码已更新"), 1);
            // Disabling save blocks a second submit. The 820 ms timer then closes with OK, which
            // leaves the success message visible for a moment.
            btnSave.Enabled = false;
            closeTimer = new Timer();
            closeTimer.Interval = 820;
            closeTimer.Tick += delegate
            {
                closeTimer.Stop();
                // Cancel or close may already have disposed the form before this tick; in that
                // case no result is set.
                if (!IsDisposed)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            };
            closeTimer.Start();
        }

        private void Shake()
        {
            // 上一次还在抖时 Left 已偏移，沿用第一次记下的原位
            if (shakeTimer == null || !shakeTimer.Enabled) shakeOrigin = Left;
            // Replacing a running timer restarts the offsets from the first, while origin stays
            // the position recorded before the first shake.
            if (shakeTimer != null) shakeTimer.Dispose();
            int origin = shakeOrigin;
            // The offsets shrink in size and alternate in sign, ending at 0: seven ticks of 22 ms,
            // about 154 ms in all. Each offset passes through Theme.P before it is added to
            // origin.
            int[] offs = { -7, 6, -5, 4, -3, 2, 0 };
            int i = 0;
            shakeTimer = new Timer();
            shakeTimer.Interval = 22;
            shakeTimer.Tick += delegate
            {
                if (IsDisposed) { shakeTimer.Stop(); return; }
                try { Left = origin + Theme.P(offs[i]); } catch { }
                // After the last offset the timer stops and Left is set back to origin exactly.
                if (++i >= offs.Length)
                {
                    shakeTimer.Stop();
                    try { Left = origin; } catch { }
                }
            };
            shakeTimer.Start();
        }

        /// <summary>
        /// Builds the dialog in the chosen palette, fills sample values, shows it and saves a PNG
        /// of it to path. Any exception is written to the console rather than thrown.
        /// </summary>
        internal static void RenderTo(string path, int mode, bool dark)
        {
            try
            {
                Theme.SwitchPalette(dark);
                AuthStore.Load();
                using (ProfileDialog d = new ProfileDialog(mode))
                {
                    if (mode == ModeNick)
                    {
                        d.fNick.Value = "TZ测试员";
                    }
                    else
                    {
                        d.fOld.Value = "123456";
                        d.fNew.Value = "654321";
                        d.fNew2.Value = "654321";
                    }
                    // Build left Opacity at 0, so it is raised to 1 before Show, or the capture
                    // would come out transparent.
                    SetOpacity(d, 1.0);
                    d.Show();
                    // Lets pending layout and paint messages run before and after Refresh, so
                    // DrawToBitmap captures a finished window.
                    Application.DoEvents();
                    d.Refresh();
                    Application.DoEvents();

                    int w = d.Width, h = d.Height;
                    using (Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                    {
                        d.DrawToBitmap(bmp, new Rectangle(0, 0, w, h));
                        using (Graphics bg = Graphics.FromImage(bmp))
                        {
                            // SourceCopy makes the fill write Transparent pixels as they are;
                            // normal blending of a fully transparent brush would leave the corners
                            // unchanged.
                            bg.CompositingMode = CompositingMode.SourceCopy;
                            using (Region outside = new Region(new Rectangle(0, 0, w, h)))
                            using (GraphicsPath rp = Theme.Round(new Rectangle(0, 0, w, h), d.Radius))
                            {
                                // The full rectangle minus the rounded path leaves only the four
                                // corners, which are then cleared.
                                outside.Exclude(rp);
                                using (SolidBrush clear = new SolidBrush(Color.Transparent))
                                    bg.FillRegion(clear, outside);
                            }
                        }
                        bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    d.Close();
                    Console.WriteLine("profileshot: " + path);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("profileshot failed: " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Any exception from setting Opacity is swallowed, so callers never see it.
        /// </summary>
        private static void SetOpacity(Form form, double value)
        {
            try { form.Opacity = value; } catch { }
        }
    }
}
