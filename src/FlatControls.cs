using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>无边框圆角对话框外壳：白底、细描边、阴影，Esc 取消。标题与关闭按钮由子类自绘。</summary>
    internal class DialogShell : Form
    {
        int radius = Theme.P(14);

        public DialogShell()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Theme.Surface;
            Font = Theme.Base;
            AutoScaleMode = AutoScaleMode.None;
            KeyPreview = true;
        }

        /// <summary>圆角半径（设备像素）。</summary>
        public int Radius
        {
            get { return radius; }
            set { radius = value; Reshape(); Invalidate(); }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= 0x20000;
                return cp;
            }
        }

        void Reshape()
        {
            if (Width <= 0 || Height <= 0) return;
            using (GraphicsPath p = Theme.Round(new Rectangle(0, 0, Width, Height), radius))
                Region = new Region(p);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Reshape();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Theme.Surface);
            Theme.StrokeRound(g, new Rectangle(0, 0, Width - 1, Height - 1), radius, Theme.BorderStrong);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
    }

    /// <summary>扁平按钮：主色 / 次要 / 幽灵 / 危险 / 链接五种样式，可带图标。</summary>
    internal class FlatButton : Control
    {
        BtnKind kind;
        string icon = "";
        int radius = Theme.P(10);
        bool active, hover;

        public BtnKind Kind { get { return kind; } set { kind = value; Invalidate(); } }
        public string Icon { get { return icon; } set { icon = value ?? ""; Invalidate(); } }
        public int Radius { get { return radius; } set { radius = value; Invalidate(); } }
        public bool Active { get { return active; } set { active = value; Invalidate(); } }

        public FlatButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }

        public void PerformClick() { if (Enabled) OnClick(EventArgs.Empty); }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }
        protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            int a = Enabled ? 255 : 110;
            bool h = hover && Enabled;
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            Color fill = Color.Empty, line = Color.Empty, fc, ic;
            switch (kind)
            {
                case BtnKind.Primary: fill = h ? Theme.PrimaryDark : Theme.Primary; fc = ic = Color.White; break;
                case BtnKind.Secondary:
                    fill = h ? Theme.SurfaceAlt : Theme.Surface; line = h ? Theme.Primary : Theme.BorderStrong;
                    fc = Theme.Text; ic = Theme.TextSub; break;
                case BtnKind.Ghost: if (h) fill = Theme.SurfaceAlt; fc = ic = Theme.TextSub; break;
                case BtnKind.Danger: fill = Theme.High; fc = ic = Color.White; break;
                default: fc = ic = Theme.Primary; break;
            }
            if (!fill.IsEmpty) Theme.FillRound(g, r, radius, Color.FromArgb(a, fill));
            if (!line.IsEmpty) Theme.StrokeRound(g, r, radius, Color.FromArgb(a, line));
            if (active)
                using (GraphicsPath p = Theme.Round(r, radius))
                using (Pen pen = new Pen(Theme.Primary, Theme.PF(1.5f)))
                    g.DrawPath(pen, p);
            string text = Text ?? "";
            int iw = icon.Length > 0 ? Theme.P(16) : 0;
            int tw = text.Length > 0 ? Theme.MeasurePx(g, text, Font) : 0;
            int gap = iw > 0 && tw > 0 ? Theme.P(8) : 0;
            int x = Math.Max(0, (Width - iw - gap - tw) / 2);
            if (iw > 0) IconPainter.Draw(g, new RectangleF(x, (Height - iw) / 2f, iw, iw), icon, Color.FromArgb(a, ic));
            if (tw > 0)
                Theme.DrawPx(g, text, Font, Color.FromArgb(a, fc), new Rectangle(x + iw + gap, 0, Math.Max(1, Width - x - iw - gap), Height),
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>侧栏导航项：图标 + 文字，选中为浅蓝胶囊；等级不足时右侧显示 VIP / PRO 角标。</summary>
    internal class NavItem : Control
    {
        public string Icon = "";
        public bool Active;
        TierKind need = TierKind.Normal;
        bool hover;

        public NavItem()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
            Height = Theme.P(40);
        }

        public void SetNeed(TierKind kind) { need = kind; Invalidate(); }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Sidebar);
            Rectangle pill = new Rectangle(Theme.P(12), Theme.P(2), Width - Theme.P(24), Height - Theme.P(4));
            Color fc = Theme.TextSub;
            if (Active) { Theme.FillRound(g, pill, Theme.P(10), Theme.PrimarySoft); fc = Theme.Primary; }
            else if (hover) Theme.FillRound(g, pill, Theme.P(10), Theme.SurfaceAlt);
            IconPainter.Draw(g, new RectangleF(Theme.P(24), (Height - Theme.P(18)) / 2f, Theme.P(18), Theme.P(18)), Icon, fc);
            int right = Width - Theme.P(16);
            if (need > TierKind.Normal && Tier.Current < need)
            {
                int w = Tier.Width(g, need, Theme.P(18), 9.5f);
                right = Width - Theme.P(20) - w - Theme.P(4);
                Tier.Draw(g, Width - Theme.P(20) - w, (Height - Theme.P(18)) / 2, need, Theme.P(18), 9.5f, 255, 0f);
            }
            Theme.DrawPx(g, Text, Theme.FPx(12.5f, Active ? FontStyle.Bold : FontStyle.Regular), fc,
                new Rectangle(Theme.P(52), 0, Math.Max(1, right - Theme.P(52)), Height), Theme.LeftMid);
        }
    }

    /// <summary>细进度条：圆角轨道 + 渐变填充；Marquee 时一段 30% 宽的色块循环滑动。</summary>
    internal class ThinProgress : Control
    {
        double value;
        bool marquee;
        float seg;
        readonly Timer timer;

        public double Value
        {
            get { return value; }
            set { this.value = Math.Max(0, Math.Min(1, value)); Invalidate(); }
        }

        public bool Marquee
        {
            get { return marquee; }
            set { marquee = value; timer.Enabled = marquee && Visible; Invalidate(); }
        }

        public ThinProgress()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Height = Theme.P(6);
            timer = new Timer { Interval = 33 };
            timer.Tick += (s, e) => { seg = (seg + 0.02f) % 1f; Invalidate(); };
            VisibleChanged += (s, e) => timer.Enabled = marquee && Visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            Theme.FillRound(g, new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1)), Height / 2, Theme.Border);
            int x = 0, w = (int)(value * Width);
            if (marquee)
            {
                int sw = Width * 3 / 10;
                int l = (int)(seg * (Width + sw)) - sw;
                x = Math.Max(0, l);
                w = Math.Min(Width, l + sw) - x;
            }
            if (w < 2) return;
            Rectangle f = new Rectangle(x, 0, w, Math.Max(1, Height - 1));
            using (LinearGradientBrush b = new LinearGradientBrush(new Rectangle(x - 1, 0, w + 2, Height), Theme.Primary, Theme.PrimaryDark, 0f))
            using (GraphicsPath p = Theme.Round(f, Height / 2))
                g.FillPath(b, p);
        }
    }

    /// <summary>统计卡片：色点 + 标题、大号数值、说明；选中时以强调色描边。</summary>
    internal class MetricCard : Control
    {
        public string Title = "", Value = "", Sub = "";
        public bool Selected;
        public Color Accent = Theme.Primary;

        public MetricCard()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Bg);
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            int rad = Theme.P(14);
            Theme.FillRound(g, r, rad, Theme.Surface);
            if (Selected)
            {
                Theme.FillRound(g, r, rad, Color.FromArgb(20, Accent));
                using (GraphicsPath p = Theme.Round(new Rectangle(1, 1, Math.Max(1, Width - 3), Math.Max(1, Height - 3)), rad))
                using (Pen pen = new Pen(Accent, 2f))
                    g.DrawPath(pen, p);
            }
            else Theme.StrokeRound(g, r, rad, Theme.Border);
            using (SolidBrush b = new SolidBrush(Accent))
                g.FillEllipse(b, Theme.P(18), Theme.P(20), Theme.P(8), Theme.P(8));
            int w = Math.Max(1, Width - Theme.P(30));
            Theme.DrawPx(g, Title, Theme.FPx(12), Theme.TextSub, new Rectangle(Theme.P(34), Theme.P(12), Math.Max(1, Width - Theme.P(46)), Theme.P(24)), Theme.LeftMid);
            Theme.DrawPx(g, Value, Theme.FPx(22, FontStyle.Bold), Theme.Text, new Rectangle(Theme.P(18), Theme.P(34), w, Theme.P(32)), Theme.LeftMid);
            Theme.DrawPx(g, Sub, Theme.FPx(11), Theme.TextFaint, new Rectangle(Theme.P(18), Theme.P(68), w, Theme.P(18)), Theme.LeftMid);
        }
    }

    /// <summary>磁盘占用行：盘符、已用比例条、可用 / 总容量。</summary>
    internal class DiskMeter : Control
    {
        public char Letter = 'C';
        public long Total, Free;

        public static int PreferredHeight { get { return Theme.P(44); } }

        public DiskMeter()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Height = PreferredHeight;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Sidebar);
            Theme.DrawPx(g, Letter + ":", Theme.Bold, Theme.Text, new Rectangle(0, 0, Theme.P(28), Theme.P(20)), Theme.LeftMid);
            Rectangle bar = new Rectangle(Theme.P(30), Theme.P(6), Math.Max(1, Width - Theme.P(30) - 1), Theme.P(8));
            Theme.FillRound(g, bar, bar.Height / 2, Theme.Border);
            if (Total > 0)
            {
                int w = (int)(bar.Width * (double)Math.Max(0, Total - Free) / Total);
                if (w > 1) Theme.FillRound(g, new Rectangle(bar.X, bar.Y, w, bar.Height), bar.Height / 2, Theme.Primary);
            }
            string line = Total == 0 ? I18n.F("drive.none", Letter)
                : I18n.F("drive.free", Theme.Fmt(Free)) + " · " + I18n.F("drive.total", Theme.Fmt(Total));
            Theme.DrawPx(g, line, Theme.Small, Theme.TextFaint, new Rectangle(0, Theme.P(22), Width, Theme.P(20)), Theme.LeftMid);
        }
    }
}
