using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 账号窗口的输入框：NetInput 加占位提示、密码、错误描边与回车提交
    internal class AuthField : NetInput
    {
        private readonly Label ph;
        private string error = "";
        private bool focused;
        public event EventHandler Submitted;

        public AuthField() : base("")
        {
            ph = new Label { AutoSize = false, BackColor = Box.BackColor, ForeColor = Theme.TextFaint, Font = Box.Font, Cursor = Cursors.IBeam, UseMnemonic = false, TextAlign = ContentAlignment.MiddleLeft };
            ph.MouseDown += (s, e) => FocusInput();
            Controls.Add(ph);
            ph.BringToFront();
            Box.GotFocus += (s, e) => { focused = true; SyncHint(); };
            Box.LostFocus += (s, e) => { focused = false; SyncHint(); };
            Box.TextChanged += (s, e) => { if (error.Length > 0) { error = ""; Invalidate(); } SyncHint(); };
            Box.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter) return;
                e.SuppressKeyPress = true;
                if (Submitted != null) Submitted(this, EventArgs.Empty);
            };
        }

        public string Placeholder { get { return ph.Text; } set { ph.Text = value ?? ""; } }
        public bool Secret { get { return Box.UseSystemPasswordChar; } set { Box.UseSystemPasswordChar = value; } }
        public string Value { get { return Box.Text ?? ""; } set { Box.Text = value ?? ""; } }
        public int MaxLength { get { return Box.MaxLength; } set { Box.MaxLength = value; } }
        public string Error { set { error = value ?? ""; Invalidate(); } }

        public void FocusInput()
        {
            Form f = FindForm();
            if (f != null) f.ActiveControl = Box; else Box.Focus();
        }

        protected override void Select(bool directed, bool forward) { FocusInput(); }

        private void SyncHint()
        {
            ph.Visible = Box.Text.Length == 0 && !focused;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // 与输入框同列，高度放宽到整格（一行字高过输入框时也不被裁掉）
            if (ph != null) ph.SetBounds(Box.Left, Theme.P(2), Box.Width, Math.Max(1, Height - Theme.P(4)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (error.Length == 0) return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen t = new Pen(Theme.High, Math.Max(1.4f, Theme.PF(1.4f))))
            using (GraphicsPath p = Theme.Round(new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1)), Theme.P(10))) g.DrawPath(t, p);
            if (!string.IsNullOrEmpty(Icon))
                IconPainter.Draw(g, new RectangleF(Theme.P(13), (Height - Theme.P(15)) / 2f, Theme.P(15), Theme.P(15)), Icon, Theme.High);
        }
    }

    // 顶栏账号卡：未登录 275×58，已登录 305×84（尺寸由 LayoutMain 给）
    internal class AccountCard : Control
    {
        public string UserName = "", Expire = "", StatusYes = "", StatusNo = "";
        public bool Logged, Guest = true;
        public TierKind Rank;

        public AccountCard()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(BackColor);
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            Theme.FillRound(g, r, Theme.P(14), Theme.Surface);
            Theme.StrokeRound(g, r, Theme.P(14), Theme.Border);
            if (Guest) PaintGuest(g); else PaintUser(g);
        }

        private void PaintGuest(Graphics g)
        {
            int t = Theme.P(38);
            Rectangle tile = new Rectangle(Theme.P(10), (Height - t) / 2, t, t);
            Theme.FillRound(g, tile, t / 2, Theme.PrimarySoft);
            IconPainter.Draw(g, new RectangleF(tile.X + Theme.P(10), tile.Y + Theme.P(10), Theme.P(18), Theme.P(18)), "user", Theme.Primary);
            Rectangle btn = new Rectangle(Width - Theme.P(12) - Theme.P(64), (Height - Theme.P(30)) / 2, Theme.P(64), Theme.P(30));
            Theme.FillRound(g, btn, btn.Height / 2, Theme.Primary);
            Theme.DrawPx(g, I18n.T("account.guest.btn", "登录"), Theme.FPx(11.5f, FontStyle.Bold), Color.White, btn, Theme.Center);
            int tx = tile.Right + Theme.P(10), tw = btn.X - tx - Theme.P(8);
            Theme.DrawPx(g, I18n.T("account.guest.title", "未登录"), Theme.FPx(12.5f, FontStyle.Bold), Theme.Text,
                new Rectangle(tx, Theme.P(9), tw, Theme.P(20)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            Theme.DrawPx(g, I18n.T("account.guest.sub", "登录 / 注册后同步许可证"), Theme.FPx(10.5f), Theme.TextSub,
                new Rectangle(tx, Theme.P(30), tw, Theme.P(18)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void PaintUser(Graphics g)
        {
            int s = Theme.P(52);
            Rectangle av = new Rectangle(Theme.P(16), (Height - s) / 2, s, s);
            if (AvatarStore.Has) AvatarStore.PaintRounded(g, av, Theme.P(14), 255, Theme.Border);
            else
            {
                using (GraphicsPath ap = Theme.Round(av, Theme.P(14)))
                using (LinearGradientBrush b = new LinearGradientBrush(av, NetStyle.Blue1, NetStyle.Violet, LinearGradientMode.ForwardDiagonal))
                    g.FillPath(b, ap);
                string name0 = string.IsNullOrEmpty(UserName) ? "?" : UserName;
                Theme.DrawPx(g, name0.Substring(0, 1).ToUpperInvariant(), Theme.FPx(22f, FontStyle.Bold), Color.White, av, Theme.Center);
            }
            int tx = av.Right + Theme.P(12), tw = Width - tx - Theme.P(12);
            Font nf = Theme.FPx(13.5f, FontStyle.Bold);
            int chipW = Tier.Width(g, Rank, Theme.P(20), 10f);
            int nameW = Math.Max(Theme.P(30), Math.Min(Theme.MeasurePx(g, UserName ?? "", nf) + Theme.P(2), tw - chipW - Theme.P(8)));
            Theme.DrawPx(g, UserName, nf, Theme.Text, new Rectangle(tx, Theme.P(10), nameW, Theme.P(24)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            Tier.Draw(g, tx + nameW + Theme.P(6), Theme.P(12), Rank, Theme.P(20), 10f, 255, 0.5f);

            string st = Logged ? StatusYes : StatusNo;
            Font sf = Theme.FPx(10f, FontStyle.Bold);
            Rectangle pill = new Rectangle(tx, Theme.P(38), Theme.MeasurePx(g, st, sf) + Theme.P(24), Theme.P(18));
            Color c = Logged ? Theme.Low : Theme.TextFaint;
            Theme.FillRound(g, pill, pill.Height / 2, Logged ? Theme.LowSoft : Theme.SurfaceAlt);
            using (SolidBrush db = new SolidBrush(c))
                g.FillEllipse(db, pill.X + Theme.P(8), pill.Y + (pill.Height - Theme.P(6)) / 2, Theme.P(6), Theme.P(6));
            Theme.DrawPx(g, st, sf, c, new Rectangle(pill.X + Theme.P(18), pill.Y, pill.Width - Theme.P(18), pill.Height), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, Expire, Theme.FPx(10.5f), Theme.TextSub, new Rectangle(tx, Theme.P(60), tw, Theme.P(16)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    // 侧栏版本卡：当前版本，或后台报出的新版本
    internal class VersionCard : Control
    {
        public static string ForceLatest = "";
        public bool Checking;
        private string latest = "";

        public VersionCard()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Hand;
        }

        public void SetLatest(string v) { latest = v ?? ""; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Sidebar);
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            Theme.FillRound(g, r, Theme.P(12), Theme.Surface);
            Theme.StrokeRound(g, r, Theme.P(12), Theme.Border);
            int x = Theme.P(14), w = Width - Theme.P(28);
            Theme.DrawPx(g, I18n.T("ver.title", "版本更新"), Theme.FPx(12f, FontStyle.Bold), Theme.Text, new Rectangle(x, Theme.P(9), w, Theme.P(20)), TextFormatFlags.VerticalCenter);
            string v = ForceLatest.Length > 0 ? ForceLatest : latest;
            if (UpdateService.ParseVersion(v) > AppInfo.Current)
            {
                string chip = I18n.T("ver.new", "新版本");
                Font cf = Theme.FPx(9.5f, FontStyle.Bold);
                int cw = Theme.MeasurePx(g, chip, cf) + Theme.P(14);
                Rectangle cr = new Rectangle(Width - Theme.P(12) - cw, Theme.P(10), cw, Theme.P(18));
                Theme.FillRound(g, cr, cr.Height / 2, Theme.High);
                Theme.DrawPx(g, chip, cf, Color.White, cr, Theme.Center);
                Theme.DrawPx(g, I18n.T("ver.latest.prefix", "最新版本：") + v, Theme.FPx(11f, FontStyle.Bold), Theme.Primary,
                    new Rectangle(x, Theme.P(31), w, Theme.P(18)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                Theme.DrawPx(g, I18n.T("ver.tip", "点击查看更新说明"), Theme.FPx(10f), Theme.TextFaint,
                    new Rectangle(x, Theme.P(50), w, Theme.P(16)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                return;
            }
            Theme.DrawPx(g, Checking ? I18n.T("ver.checking", "正在检查…") : "v" + AppInfo.Version, Theme.FPx(11f), Theme.TextSub,
                new Rectangle(x, Theme.P(31), w, Theme.P(18)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    internal static class VersionFeed
    {
        internal static UpdateInfo Info;            // newer version found by the last Latest(), or null
        public static string Latest()
        {
            UpdateInfo i = CloudGate.FetchUpdate(); // Cloud.LatestVersion, 2.5 s timeout (runs on the UI thread)
            Info = i;
            return i == null ? "" : i.Version;
        }
    }

    // 等级不够时的提示（PcConfirm 的框架）：OK = 去开通，其余 = 稍后
    internal class LockDialog : DialogShell
    {
        private readonly TierKind need;

        public LockDialog(TierKind need, string featureTitle)
        {
            this.need = need;
            int W = Theme.P(520), H = Theme.P(268);
            ClientSize = new Size(W, H);
            Text = I18n.T("lock.title", "会员开通提示");
            MainForm.PcIconTile ico = new MainForm.PcIconTile { Icon = "lock", Accent = Theme.Primary, Soft = Theme.PrimarySoft };
            ico.SetBounds(Theme.P(28), Theme.P(28), Theme.P(46), Theme.P(46));
            Controls.Add(ico);
            Controls.Add(new Label
            {
                AutoSize = false, Bounds = new Rectangle(Theme.P(88), Theme.P(28), W - Theme.P(116), Theme.P(28)),
                Font = Theme.FPx(15f, FontStyle.Bold), ForeColor = Theme.Text, UseMnemonic = false,
                Text = I18n.T("lock.needPre", "请开通：【") + Tier.Label(need) + I18n.T("lock.needSuf", "】"),
            });
            Controls.Add(new Label
            {
                AutoSize = false, Bounds = new Rectangle(Theme.P(28), Theme.P(100), W - Theme.P(56), Theme.P(90)),
                Font = Theme.FPx(12f), ForeColor = Theme.TextSub, UseMnemonic = false,
                Text = featureTitle + " · " + I18n.T("lock.excl", "会员专属") + Environment.NewLine + Environment.NewLine + I18n.T("lock.tip", "绑定许可证即可解锁，等级立即生效"),
            });
            FlatButton later = new FlatButton { Kind = BtnKind.Secondary, Text = I18n.T("lock.later", "稍后") };
            later.SetBounds(W - Theme.P(28) - Theme.P(96), H - Theme.P(62), Theme.P(96), Theme.P(40));
            later.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(later);
            FlatButton go = new FlatButton { Kind = BtnKind.Primary, Text = I18n.T("lock.go", "去开通") };
            go.SetBounds(later.Left - Theme.P(12) - Theme.P(132), H - Theme.P(62), Theme.P(132), Theme.P(40));
            go.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            Controls.Add(go);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Tier.Draw(e.Graphics, Theme.P(88), Theme.P(60), need, Theme.P(28), 12f, 255, 0.6f);
        }
    }

    // 启动时后台处于维护：说明 + 退出
    internal class MaintenanceDialog : DialogShell
    {
        public MaintenanceDialog(string title, string body)
        {
            int W = Theme.P(520), H = Theme.P(320);
            ClientSize = new Size(W, H);
            Text = title;
            MainForm.PcIconTile ico = new MainForm.PcIconTile { Icon = "warning", Accent = Theme.Mid, Soft = Theme.MidSoft };
            ico.SetBounds(Theme.P(28), Theme.P(28), Theme.P(46), Theme.P(46));
            Controls.Add(ico);
            Controls.Add(new Label
            {
                AutoSize = false, Bounds = new Rectangle(Theme.P(88), Theme.P(37), W - Theme.P(116), Theme.P(28)),
                Font = Theme.FPx(15f, FontStyle.Bold), ForeColor = Theme.Text, UseMnemonic = false, Text = title,
            });
            Controls.Add(new Label
            {
                AutoSize = false, Bounds = new Rectangle(Theme.P(28), Theme.P(88), W - Theme.P(56), Theme.P(164)),
                Font = Theme.FPx(12f), ForeColor = Theme.TextSub, UseMnemonic = false, Text = body,
            });
            FlatButton quit = new FlatButton { Kind = BtnKind.Primary, Text = "退出" };
            quit.SetBounds(W - Theme.P(28) - Theme.P(112), H - Theme.P(62), Theme.P(112), Theme.P(40));
            quit.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            Controls.Add(quit);
        }
    }
}
