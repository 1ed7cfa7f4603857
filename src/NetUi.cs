/*
 * Owner-drawn WinForms controls for a card-style screen: a gradient banner with a moving sheen and
 * a close button, a capsule segment selector whose chip slides between segments, an icon text
 * input, a status pill with a pulsing dot, and a selectable card chip. Each control turns on user
 * painting with double buffering, draws itself through the Theme and IconPainter helpers, and
 * calls Invalidate whenever a field its painting reads changes. The animated controls use a Timer
 * that advances a phase value and repaints. In NetHero the close button's hit area is computed
 * during painting, so its mouse handlers rely on at least one paint having happened.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 顶部品牌图
    internal class NetHero : Control
    {
        private Timer anim;
        /// <summary>
        /// Radians, kept within one turn. At 0.018 per 55 ms tick, a full cycle takes about 349
        /// ticks, roughly 19 seconds.
        /// </summary>
        private float phase;
        public string Title = "";
        public string Sub = "";
        public string Icon = "net";
        public string CloseHint = "关闭";
        public event EventHandler CloseClick;
        /// <summary>
        /// Reassigned on every paint and Empty until the first one, so hover and clicks cannot hit
        /// the close button before then.
        /// </summary>
        private Rectangle closeRect = Rectangle.Empty;
        private bool hoverClose;

        public NetHero()
        {
            // Double buffering keeps the timer-driven repaints from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Height = Theme.P(104);
            anim = new Timer { Interval = 55 };
            // Subtracting 6.283 instead of resetting to zero keeps the sweep continuous across the
            // wrap.
            anim.Tick += (s, e) => { phase += 0.018f; if (phase > 6.283f) phase -= 6.283f; Invalidate(); };
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The timer runs only while the banner is visible; the constructor never starts it, so
            // becoming visible for the first time is what starts the sweep.
            if (anim == null) return; if (Visible) anim.Start(); else anim.Stop();
        }
        protected override void Dispose(bool disposing)
        {
            // Setting the field to null makes later OnVisibleChanged calls return early instead of
            // touching a disposed timer.
            if (disposing && anim != null) { anim.Dispose(); anim = null; }
            base.Dispose(disposing);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool h = closeRect.Contains(e.Location);
            // Repaints and swaps the cursor only when the hover state flips, not on every mouse
            // move.
            if (h != hoverClose) { hoverClose = h; Cursor = h ? Cursors.Hand : Cursors.Default; Invalidate(); }
            base.OnMouseMove(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            hoverClose = false; Cursor = Cursors.Default; Invalidate(); base.OnMouseLeave(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A close click raises CloseClick and returns before base, so MouseDown subscribers
            // never see that click.
            if (e.Button == MouseButtons.Left && closeRect.Contains(e.Location))
            {
                if (CloseClick != null) CloseClick(this, EventArgs.Empty);
                return;
            }
            base.OnMouseDown(e);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The Math.Max(1) guard keeps the rectangle non-empty, because a zero-size rectangle
            // would make LinearGradientBrush throw.
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width), Math.Max(1, Height));

            using (GraphicsPath p = NetStyle.TopRound(r, Theme.P(14)))
            {
                using (LinearGradientBrush b = new LinearGradientBrush(r, NetStyle.Blue1, NetStyle.Blue2, LinearGradientMode.Horizontal)) g.FillPath(b, p);
                // Clips to the rounded-top path so the decorative circles and the sheen band stay
                // inside the corners.
                Region clip = new Region(p);
                Region old = g.Clip; g.Clip = clip;
                using (SolidBrush c = new SolidBrush(Color.FromArgb(26, 255, 255, 255)))
                {
                    g.FillEllipse(c, Width - Theme.P(150), -Theme.P(60), Theme.P(230), Theme.P(230));
                    g.FillEllipse(c, Width - Theme.P(90), Theme.P(56), Theme.P(120), Theme.P(120));
                }
                // Maps sin to 0..1 and spreads it over Width + P(260): sin = -1 gives x = -P(260),
                // with the band off the left edge, and sin = 1 gives x = Width.
                int x = (int)(((float)Math.Sin(phase) * 0.5f + 0.5f) * (Width + Theme.P(260))) - Theme.P(260);
                using (SolidBrush s = new SolidBrush(Color.FromArgb(20, 255, 255, 255)))
                {
                    // The quadrilateral is P(96) wide at the top, with its bottom edge shifted
                    // left by P(56), so the band slants.
                    Point[] pts = { new Point(x, 0), new Point(x + Theme.P(96), 0), new Point(x + Theme.P(40), Height), new Point(x - Theme.P(56), Height) };
                    g.FillPolygon(s, pts);
                }
                // The previous clip is restored before the icon tile and text are drawn, so those
                // are not cut by the path.
                g.Clip = old; clip.Dispose(); old.Dispose();
            }

            Rectangle iconR = new Rectangle(Theme.P(26), Theme.P(28), Theme.P(48), Theme.P(48));
            Theme.FillRound(g, iconR, Theme.P(14), Color.FromArgb(48, 255, 255, 255));
            Theme.StrokeRound(g, iconR, Theme.P(14), Color.FromArgb(70, 255, 255, 255));
            int inset = Theme.P(12);
            // The icon is inset by P(12) on every side of the P(48) tile.
            IconPainter.Draw(g, new RectangleF(iconR.X + inset, iconR.Y + inset, iconR.Width - inset * 2, iconR.Height - inset * 2), Icon, Color.White);

            // Title width stops P(160) short of Width, leaving room for the close button at the
            // right.
            Theme.DrawPx(g, Title, Theme.FPx(18, FontStyle.Bold), Color.White,
                new Rectangle(Theme.P(88), Theme.P(24), Width - Theme.P(160), Theme.P(30)), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, Sub, Theme.FPx(11.5f, FontStyle.Regular), Color.FromArgb(216, 255, 255, 255),
                new Rectangle(Theme.P(90), Theme.P(54), Width - Theme.P(170), Theme.P(24)), TextFormatFlags.VerticalCenter);

            closeRect = new Rectangle(Width - Theme.P(46), Theme.P(16), Theme.P(30), Theme.P(30));
            if (hoverClose) using (SolidBrush hb = new SolidBrush(Color.FromArgb(46, 255, 255, 255))) g.FillEllipse(hb, closeRect);
            using (Pen pen = new Pen(Color.FromArgb(235, 255, 255, 255), Math.Max(1.4f, Theme.PF(1.4f))))
            {
                pen.StartCap = pen.EndCap = LineCap.Round;
                // The cross is drawn inset by m from each side of the close square.
                int m = Theme.P(10);
                g.DrawLine(pen, closeRect.X + m, closeRect.Y + m, closeRect.Right - m, closeRect.Bottom - m);
                g.DrawLine(pen, closeRect.Right - m, closeRect.Y + m, closeRect.X + m, closeRect.Bottom - m);
            }
        }
    }

    // 胶囊分段控件
    internal class NetSeg : Control
    {
        public event EventHandler SelectedChanged;
        private int selected;
        /// <summary>
        /// Same or out-of-range values are ignored silently. With Theme.Anim on, the timer glides
        /// pos toward the new index; otherwise pos jumps there. SelectedChanged fires only on an
        /// actual change.
        /// </summary>
        public int Selected
        {
            get { return selected; }
            set { if (value != selected && value >= 0 && value < Items.Length) { selected = value; if (Theme.Anim) anim.Start(); else pos = selected; Invalidate(); if (SelectedChanged != null) SelectedChanged(this, EventArgs.Empty); } }
        }
        /// <summary>
        /// The array length sets the number of segments. It must not be empty, because OnPaint
        /// divides by Items.Length.
        /// </summary>
        public string[] Items = new string[2];
        public string[] Icons = new string[2];
        /// <summary>
        /// Optional. Segment i shows " n" after its label only when i is within this array.
        /// </summary>
        public int[] Counts;
        /// <summary>
        /// Fractional segment index where the chip is drawn. It lags behind selected while the
        /// animation runs.
        /// </summary>
        private float pos;
        private Timer anim;

        public NetSeg()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent; Cursor = Cursors.Hand;
            Height = Theme.P(40);
            anim = new Timer { Interval = 15 };
            // Each tick moves pos 32% of the remaining distance. Going from 0 to 1 gives 0.32,
            // then 0.5376, then 0.686, and so on, snapping to the target and stopping once within
            // 0.02.
            anim.Tick += (s, e) => { float d = selected - pos; if (Math.Abs(d) < 0.02f) { pos = selected; anim.Stop(); } else pos += d * 0.32f; Invalidate(); };
        }
        /// <summary>
        /// Maps the click across the full Width, ignoring pad. For example, with Width 300, three
        /// items and x = 250, 750 / 300 gives index 2. The result is clamped, and the setter
        /// ignores repeats.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { Selected = Math.Max(0, Math.Min(Items.Length - 1, e.X * Items.Length / Math.Max(1, Width))); base.OnMouseDown(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            Theme.FillRound(g, r, Height / 2, Theme.Dark ? Theme.SurfaceAlt : Color.FromArgb(240, 243, 250));
            Theme.StrokeRound(g, r, Height / 2, Theme.Border);
            int pad = Theme.P(4);
            int cw = (Width - pad * 2) / Items.Length;
            // Because the offset is pos times the integer segment width, a fractional pos places
            // the chip between segments while it slides.
            int px = pad + (int)(pos * cw);
            Rectangle chip = new Rectangle(px, pad, cw, Height - pad * 2);
            // Soft shadow drawn P(2) below the chip before the chip itself.
            Theme.FillRound(g, new Rectangle(chip.X, chip.Y + Theme.P(2), chip.Width, chip.Height), chip.Height / 2, Color.FromArgb(18, 30, 60, 120));
            Theme.FillRound(g, chip, chip.Height / 2, Theme.Dark ? Theme.Surface : Color.White);
            Theme.StrokeRound(g, chip, chip.Height / 2, Theme.Dark ? Theme.Border : Color.FromArgb(196, 214, 250));
            for (int i = 0; i < Items.Length; i++)
            {
                bool sel = i == selected;
                Rectangle rr = new Rectangle(pad + i * cw, 0, cw, Height);
                Color fc = sel ? Theme.Primary : Theme.TextSub;
                Font f = sel ? Theme.FPx(11.5f, FontStyle.Bold) : Theme.FPx(11.5f, FontStyle.Regular);
                int iw = 0;
                string cnt = Counts != null && i < Counts.Length ? " " + Counts[i] : "";
                // The icon layout applies only when this segment has a non-empty icon name.
                if (Icons != null && Icons.Length > i && !string.IsNullOrEmpty(Icons[i]))
                {
                    iw = Theme.P(17);
                    try
                    {
                        // Label plus count width, used to center the icon and text group. The
                        // clamp on ix keeps the icon at least P(8) inside the segment when the
                        // text is wide.
                        int tw = Theme.MeasurePx(g, Items[i] ?? "", f) + Theme.MeasurePx(g, cnt, f);
                        int ix = Math.Max(rr.X + Theme.P(8), rr.X + (rr.Width - tw - iw) / 2);
                        IconPainter.Draw(g, new RectangleF(ix, (Height - Theme.P(14)) / 2, Theme.P(14), Theme.P(14)), Icons[i], fc);
                        Theme.DrawPx(g, Items[i], f, fc, new Rectangle(ix + iw + Theme.P(6), 0, rr.Right - ix - iw - Theme.P(6), Height), TextFormatFlags.VerticalCenter);
                        int cx = ix + iw + Theme.P(6) + Theme.MeasurePx(g, Items[i] ?? "", f);
                        Theme.DrawPx(g, cnt, f, sel ? Theme.Primary : Theme.TextFaint, new Rectangle(cx, 0, Math.Max(1, rr.Right - cx), Height), TextFormatFlags.VerticalCenter);
                        // On success this skips the plain-text layout below. If anything in the
                        // icon path throws, iw is reset and the segment falls through to text-only
                        // drawing.
                        continue;
                    }
                    catch { iw = 0; }
                }
                // With no count, the label is centered on its own.
                if (cnt.Length == 0) { Theme.DrawPx(g, Items[i] ?? "", f, fc, rr, Theme.Center); continue; }
                // Label and count are centered as one group, and the count is drawn right after
                // the label at lx + lw.
                int lw = Theme.MeasurePx(g, Items[i] ?? "", f), lx = rr.X + (rr.Width - lw - Theme.MeasurePx(g, cnt, f)) / 2;
                Theme.DrawPx(g, Items[i] ?? "", f, fc, new Rectangle(lx, 0, Math.Max(1, rr.Right - lx), Height), TextFormatFlags.VerticalCenter);
                Theme.DrawPx(g, cnt, f, sel ? Theme.Primary : Theme.TextFaint, new Rectangle(lx + lw, 0, Math.Max(1, rr.Right - lx - lw), Height), TextFormatFlags.VerticalCenter);
            }
        }
    }

    // N 段胶囊分段控件（设置页、大文件阈值、优化分类）
    internal class PcSeg : NetSeg { }
    /// <summary>
    /// Adds no members and behaves exactly as NetSeg.
    /// </summary>
    internal class AuthTab : NetSeg { }

    // 输入框组件: Icon + TextBox
    internal class NetInput : Panel
    {
        public TextBox Box;
        public string Icon = "";
        /// <summary>
        /// Text reads and writes the inner TextBox, not the panel's own text.
        /// </summary>
        public override string Text { get { return Box.Text; } set { Box.Text = value; } }
        private bool focus;

        public NetInput(string icon)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            Icon = icon; BackColor = Theme.Surface;
            // Setting Height here raises OnResize before Box exists, which is why OnResize and
            // OnEnabledChanged return when Box is null.
            Height = Theme.P(42);
            Box = new TextBox
            {
                BorderStyle = BorderStyle.None,
                Font = Theme.FPx(13, FontStyle.Regular),
                ForeColor = Theme.Text,
                BackColor = Theme.Surface
            };
            // The focus flag only changes how the border, halo and icon color are painted.
            Box.GotFocus += delegate { focus = true; Invalidate(); };
            Box.LostFocus += delegate { focus = false; Invalidate(); };
            Box.TextChanged += delegate { Invalidate(); };
            Controls.Add(Box);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Box == null) return;
            // A wider left inset leaves room for the icon drawn at P(13) with width P(15).
            int lx = string.IsNullOrEmpty(Icon) ? Theme.P(14) : Theme.P(38);
            // The box is vertically centered and never narrower than P(40).
            Box.SetBounds(lx, (Height - Box.Height) / 2, Math.Max(Theme.P(40), Width - lx - Theme.P(12)), Box.Height);
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (Box == null) return;
            Box.Enabled = Enabled;
            Box.BackColor = Enabled ? Theme.Surface : Theme.SurfaceAlt;
            // The panel background follows the box so the area around the borderless TextBox
            // blends in.
            BackColor = Box.BackColor;
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            bool en = Enabled;
            // The focus halo extends P(2) beyond the border rectangle on each side, in Primary at
            // alpha 38.
            if (focus && en)
                Theme.FillRound(g, new Rectangle(r.X - Theme.P(2), r.Y - Theme.P(2), r.Width + Theme.P(4), r.Height + Theme.P(4)), Theme.P(12), Color.FromArgb(38, Theme.Primary));
            Theme.FillRound(g, r, Theme.P(10), en ? Theme.Surface : Theme.SurfaceAlt);
            // The pen is a thicker Primary pen when focused and enabled, BorderStrong when
            // enabled, and Border at width 1 when disabled.
            using (Pen t = new Pen(focus && en ? Theme.Primary : (en ? Theme.BorderStrong : Theme.Border), focus && en ? Math.Max(1.4f, Theme.PF(1.4f)) : 1))
            using (GraphicsPath p = Theme.Round(r, Theme.P(10))) g.DrawPath(t, p);
            if (!string.IsNullOrEmpty(Icon))
            {
                Color c = focus && en ? Theme.Primary : Theme.TextFaint;
                IconPainter.Draw(g, new RectangleF(Theme.P(13), (Height - Theme.P(15)) / 2f, Theme.P(15), Theme.P(15)), Icon, c);
            }
        }
    }

    // 状态药丸
    internal class NetStatus : Control
    {
        public enum State { Idle, Info, Busy, Ok, Bad }
        private State kind;
        public State Kind
        {
            get { return kind; }
            set
            {
                kind = value;
                // Setting Busy again while the timer is running leaves it undisturbed. Any other
                // state stops it but keeps phase, so a later Busy resumes from the same point.
                if (kind == State.Busy) { if (!anim.Enabled) anim.Start(); } else anim.Stop();
                Invalidate();
            }
        }
        private Timer anim;
        private float phase;
        public NetStatus()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent; Font = Theme.FPx(11.5f, FontStyle.Regular); ForeColor = Theme.TextSub;
            anim = new Timer { Interval = 70 };
            // At 0.16 per 70 ms tick, one pulse takes about 39 ticks, roughly 2.7 seconds.
            anim.Tick += delegate { phase += 0.16f; if (phase > 6.283f) phase -= 6.283f; Invalidate(); };
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing) anim.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Busy and Info share the same colors. Idle takes the default branch.
        /// </summary>
        private Color Accent { get { switch (kind)
            {
                case State.Ok: return Theme.Low;
                case State.Bad: return Theme.High;
                case State.Busy: return Theme.Primary;
                case State.Info: return Theme.Primary;
                default: return Theme.TextFaint;
            } } }
        private Color Soft { get { switch (kind)
            {
                case State.Ok: return Theme.LowSoft;
                case State.Bad: return Theme.HighSoft;
                case State.Busy: return Theme.PrimarySoft;
                case State.Info: return Theme.PrimarySoft;
                default: return Theme.SurfaceAlt;
            } } }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            Theme.FillRound(g, r, Theme.P(10), Soft);
            int x = Theme.P(9);
            int dot = Theme.P(16);
            float glow = 0.5f;
            // Outside Busy the glow stays fixed at 0.5.
            if (kind == State.Busy) glow = (float)(Math.Sin(phase) * 0.5 + 0.5);
            // Halo alpha is 60 + glow * 120, so it ranges from 60 to 180 while busy and stays at
            // 120 otherwise. The halo reaches P(3) beyond the dot on every side.
            using (SolidBrush hg = new SolidBrush(Color.FromArgb((int)(60 + glow * 120), Accent))) g.FillEllipse(hg, x - Theme.P(3), (Height - dot) / 2 - Theme.P(3), dot + Theme.P(6), dot + Theme.P(6));
            using (SolidBrush c = new SolidBrush(Accent)) g.FillEllipse(c, x, (Height - dot) / 2, dot, dot);
            // Text starts after the dot. Idle uses TextSub; every other state uses the accent
            // color.
            Theme.DrawPx(g, Text, Font, kind == State.Idle ? Theme.TextSub : Accent, new Rectangle(x + dot + Theme.P(8), 0, Width - x - dot - Theme.P(18), Height), TextFormatFlags.VerticalCenter);
        }
    }

    // 选择芯片: 用于选网络
    internal class NetChip : Control
    {
        public string Title = "";
        public string Ip1 = "";
        public string Ip2 = "";
        public Color Brand = Theme.Primary;
        private bool selected;
        /// <summary>
        /// The setter repaints on every assignment, even when the value is unchanged.
        /// </summary>
        public bool Selected { get { return selected; } set { selected = value; Invalidate(); } }
        private bool hover;

        public NetChip()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent; Cursor = Cursors.Hand;
        }
        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The card is inset 2 pixels vertically when selected or hovered, and 1 pixel
            // otherwise.
            int pad = selected ? 2 : hover ? 2 : 1;
            Rectangle r = new Rectangle(0, pad, Math.Max(1, Width - 1), Math.Max(1, Height - 1 - pad * 2));
            // The drop shadow, offset P(3) downward, appears only when hovering a chip that is not
            // selected.
            if (hover && !selected) Theme.FillRound(g, new Rectangle(r.X, r.Y + Theme.P(3), r.Width, r.Height), Theme.P(12), Color.FromArgb(14, 30, 60, 120));
            Color bg = selected ? Theme.PrimarySoft : (hover ? (Theme.Dark ? Theme.SurfaceAlt : Color.FromArgb(250, 251, 255)) : Theme.Surface);
            Theme.FillRound(g, r, Theme.P(12), bg);
            using (Pen p = new Pen(selected ? Theme.Primary : (hover ? Theme.BorderStrong : Theme.Border), selected ? Math.Max(1.6f, Theme.PF(1.6f)) : 1))
            using (GraphicsPath gp = Theme.Round(r, Theme.P(12))) g.DrawPath(p, gp);
            // The layout is a brand-colored dot at the top left, then Title at P(7), Ip1 at P(27)
            // and Ip2 at P(43), all aligned from this left edge.
            int left = Theme.P(11);
            using (SolidBrush dot = new SolidBrush(Brand)) g.FillEllipse(dot, left, Theme.P(13), Theme.P(8), Theme.P(8));
            // The check mark sits near the right edge only while the chip is selected.
            if (selected) IconPainter.Draw(g, new RectangleF(Width - Theme.P(26), Theme.P(11), Theme.P(14), Theme.P(14)), "check", Theme.Primary);
            Theme.DrawPx(g, Title, Theme.FPx(11.5f, FontStyle.Bold), selected ? Theme.Primary : Theme.Text,
                new Rectangle(left + Theme.P(16), Theme.P(7), Width - left - Theme.P(24), Theme.P(20)), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, Ip1, Theme.FPx(10, FontStyle.Regular), Theme.TextSub,
                new Rectangle(left, Theme.P(27), Width - left - Theme.P(8), Theme.P(16)), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, Ip2, Theme.FPx(10, FontStyle.Regular), Theme.TextFaint,
                new Rectangle(left, Theme.P(43), Width - left - Theme.P(8), Theme.P(16)), TextFormatFlags.VerticalCenter);
        }
    }
}
