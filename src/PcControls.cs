/*
 * Self-drawn WinForms widgets for a performance page, a language picker for UI text, and a modal
 * confirm dialog. PcStat paints a pill with a coloured dot, a label and a right-aligned value.
 * PcRing draws a progress arc whose displayed value eases toward Value on a 40 ms timer that runs
 * only while the ring is visible. PcSwitch slides its knob toward On on a 15 ms timer and raises
 * Changed. PcConfirm.Ask builds, shows and disposes the dialog, and returns whether OK closed it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>性能页用的小控件：PcStat（状态小药丸）+ PcRing（环形进度）+ PcSwitch（开关）。自绘，与壳子同款。</summary>

    internal class PcStat : Control
    {
        /// <summary>
        /// A public field that hides the inherited Text property, so assigning it does not repaint
        /// the pill by itself.
        /// </summary>
        public string Text = "";
        public string Value = "";
        public Color Dot = Theme.Primary;
        public PcStat()
        {
            // All drawing happens in OnPaint through a double buffer, and ResizeRedraw repaints
            // the whole control after a resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Height = Theme.P(28);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Clearing with the parent's colour makes the Transparent back colour appear
            // see-through.
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            // One pixel is taken off so the outline stays inside the control, and the floor of 1
            // keeps a tiny control from getting an empty rectangle.
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            // A radius of half the height gives fully rounded ends.
            Theme.FillRound(g, r, Height / 2, Theme.SurfaceAlt);
            Theme.StrokeRound(g, r, Height / 2, Theme.Border);
            int d = Theme.P(7);
            using (SolidBrush b = new SolidBrush(Dot))
                g.FillEllipse(b, Theme.P(10), (Height - d) / 2, d, d);
            int left = Theme.P(10) + d + Theme.P(7);
            // The value width is measured first because both text boxes below are laid out from
            // it.
            int vw = Theme.MeasurePx(g, Value, Theme.FPx(11.5f, FontStyle.Bold));
            // With no value, the label is centred across the whole pill in the secondary colour,
            // and the dot is still drawn.
            if (string.IsNullOrEmpty(Value))
            {
                Theme.DrawPx(g, Text, Theme.FPx(10.5f, FontStyle.Regular), Theme.TextSub,
                    new Rectangle(0, 0, Width, Height), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                return;
            }
            // The label box ends where the value's reserved space begins, and is never narrower
            // than 10 px.
            Theme.DrawPx(g, Text, Theme.FPx(10.5f, FontStyle.Regular), Theme.TextFaint,
                new Rectangle(left, 0, Math.Max(10, Width - left - vw - Theme.P(12)), Height), TextFormatFlags.VerticalCenter);
            // The value box starts vw + P(12) from the right edge and is vw + P(4) wide, so it
            // ends P(8) short of the edge.
            Theme.DrawPx(g, Value, Theme.FPx(11.5f, FontStyle.Bold), Theme.Text,
                new Rectangle(Width - vw - Theme.P(12), 0, vw + Theme.P(4), Height), TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>按当前界面语言取文案：简体中文、繁体中文各取对应文案，其余一律英文。</summary>
    internal static class PcText
    {
        /// <summary>
        /// A null language counts as zh-CN. zh-TW must be tested before the general zh prefix,
        /// which it also matches. For example, "zh-HK" yields cn and "en-US" yields en.
        /// </summary>
        public static string Pick(string cn, string tw, string en)
        {
            string l = I18n.Lang ?? "zh-CN";
            if (l.StartsWith("zh-TW", StringComparison.OrdinalIgnoreCase)) return tw;
            if (l.StartsWith("zh", StringComparison.OrdinalIgnoreCase)) return cn;
            return en;
        }
    }

    internal class PcRing : Control
    {
        /// <summary>
        /// value is the clamped target, eased is what is drawn and trails it, and spin is the angle
        /// in degrees of the faint running arc.
        /// </summary>
        double value; double spin; double eased;
        public double Value
        {
            get { return value; }
            // The value is clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
            set { this.value = Math.Max(0, Math.Min(1, value)); Invalidate(); }
        }
        public string Caption = "扫描中";
        readonly Timer timer;
        public PcRing()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            timer = new Timer(); timer.Interval = 40;
            // Each tick adds 3.2 degrees to spin and moves eased 18% of the remaining gap,
            // snapping once the gap is under 0.002. From 0 toward 1, eased goes 0.18, then 0.3276,
            // and so on.
            timer.Tick += (s, e) => { spin += 3.2; eased += (value - eased) * 0.18; if (Math.Abs(value - eased) < .002) eased = value; Invalidate(); };
            // A hidden ring neither spins nor advances eased.
            VisibleChanged += (s, e) => timer.Enabled = Visible;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);   // 先移出父控件（可能再触发 VisibleChanged），再停掉计时器
            if (disposing) timer.Dispose();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            int th = Theme.P(9);
            int pad = Theme.P(11);
            // The ring is inset by pad so the thick, round-capped stroke fits inside the control.
            Rectangle ring = new Rectangle(pad, pad, Width - pad * 2 - 1, Height - pad * 2 - 1);
            using (Pen back = new Pen(Theme.Border, th))
            { back.StartCap = LineCap.Round; back.EndCap = LineCap.Round; g.DrawArc(back, ring, 0, 360); }
            float deg = (float)(eased * 360);
            // Below 0.6 degrees the arc is skipped, because its round caps would otherwise show a
            // dot at 0%.
            if (deg > .6f)
                using (Pen fg = new Pen(Theme.Primary, th))
                {
                    fg.StartCap = LineCap.Round; fg.EndCap = LineCap.Round;
                    // The arc starts at 12 o'clock (-90) and sweeps clockwise.
                    g.DrawArc(fg, ring, -90, deg);
                    using (SolidBrush tip = new SolidBrush(Color.FromArgb(255, 120, 160, 255)))
                    {
                        double ang = (-90 + deg) * Math.PI / 180;
                        // Half the pen width is added to the radius, using integer division, so
                        // the tip dot is centred on the stroke's outer edge.
                        double rr = ring.Width / 2 + th / 2;
                        float tx = (float)(ring.X + ring.Width / 2 + rr * Math.Cos(ang));
                        float ty = (float)(ring.Y + ring.Height / 2 + rr * Math.Sin(ang));
                        g.FillEllipse(tip, tx - th / 2f, ty - th / 2f, th, th);
                    }
                }
            // While progress is between 0 and 0.999, a faint 46-degree arc rotates with spin.
            if (eased > 0 && eased < .999)
                using (Pen run = new Pen(Color.FromArgb(60, Theme.Primary), th))
                {
                    run.StartCap = LineCap.Round; run.EndCap = LineCap.Round;
                    g.DrawArc(run, ring, (float)(spin % 360), 46);
                }
            Rectangle num = new Rectangle(0, Height / 2 - Theme.P(24), Width, Theme.P(30));
            // The percentage comes from the eased value, so 0.456 shows as 46%.
            Theme.DrawPx(g, ((int)Math.Round(eased * 100)) + "%", Theme.FPx(21f, FontStyle.Bold), Theme.Primary, num, Theme.Center);
            Rectangle cap = new Rectangle(0, Height / 2 + Theme.P(4), Width, Theme.P(20));
            Theme.DrawPx(g, Caption, Theme.FPx(10.5f, FontStyle.Regular), Theme.TextFaint, cap, Theme.Center);
        }
    }

    internal class PcSwitch : Control
    {
        bool on;
        double pos;
        readonly Timer timer;
        public event EventHandler Changed;
        /// <summary>
        /// Nothing happens if the value is unchanged. Changed fires at once, before the knob
        /// animation ends, and without Theme.Anim the knob jumps straight to its end position.
        /// </summary>
        public bool On { get { return on; } set { if (on != value) { on = value; if (Theme.Anim) timer.Enabled = true; else pos = value ? 1 : 0; Invalidate(); Changed?.Invoke(this, EventArgs.Empty); } } }
        public PcSwitch()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent; Cursor = Cursors.Hand; Size = new Size(Theme.P(44), Theme.P(24));
            timer = new Timer();
            timer.Interval = 15;
            timer.Tick += (s, e) =>
            {
                // Each tick closes 35% of the gap, for example 0, then 0.35, then 0.5775. Within
                // 0.02 the knob snaps to the end and the timer stops.
                double t = on ? 1 : 0; pos += (t - pos) * .35;
                if (Math.Abs(t - pos) < .02) { pos = t; timer.Enabled = false; }
                Invalidate();
            };
        }
        /// <summary>
        /// Toggling goes through the On setter, so a click also raises Changed.
        /// </summary>
        protected override void OnClick(EventArgs e) { On = !On; base.OnClick(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            // The track colour follows on rather than pos, so it changes at once while the knob is
            // still sliding.
            Color track = on ? Theme.Primary : (Theme.Dark ? Color.FromArgb(64, 74, 96) : Color.FromArgb(203, 212, 226));
            Theme.FillRound(g, r, Height / 2, track);
            int kd = Height - Theme.P(6);
            // The knob travels Width - kd - P(6). At 44x24 with unit scaling, kd is 18 and x runs
            // from 0 to 20.
            int x = (int)Math.Round((Width - kd - Theme.P(6)) * pos);
            using (SolidBrush sh = new SolidBrush(Color.FromArgb(40, 20, 40, 90)))
            {
                // The shadow is drawn one scaled pixel lower than the white knob.
                g.FillEllipse(sh, Theme.P(3) + x, Theme.P(4), kd, kd);
                using (SolidBrush w = new SolidBrush(Color.White))
                { g.FillEllipse(w, Theme.P(3) + x, Theme.P(3), kd, kd); }
            }
        }
    }


    /// <summary>确认框（换皮）：说明 + 确认/取消；危险操作用警示配色。</summary>
    internal class PcConfirm : DialogShell
    {
        FlatButton okBtn;
        /// <summary>
        /// Returns true only when the OK button closes the dialog; any other close gives false.
        /// </summary>
        public static bool Ask(IWin32Window owner, string title, string body, string ok, bool danger)
        {
            using (PcConfirm f = new PcConfirm()) { f.Build(title, body, ok, danger); return f.ShowDialog(owner) == DialogResult.OK; }
        }
        void Build(string title, string body, string ok, bool danger)
        {
            int W = Theme.P(520), H = Theme.P(268);
            ClientSize = new Size(W, H);
            Text = title;
            MainForm.PcIconTile ico = new MainForm.PcIconTile();
            // In danger mode the icon uses the high-warning colours instead of the primary ones.
            ico.Icon = "warning"; ico.Accent = danger ? Theme.High : Theme.Primary; ico.Soft = danger ? Theme.HighSoft : Theme.PrimarySoft;
            ico.SetBounds(Theme.P(28), Theme.P(28), Theme.P(46), Theme.P(46)); Controls.Add(ico);
            Label t = new Label()
            {
                AutoSize = false,
                Bounds = new Rectangle(Theme.P(88), Theme.P(30), W - Theme.P(116), Theme.P(28)),
                Font = Theme.FPx(15f, FontStyle.Bold), ForeColor = Theme.Text, Text = title,
                UseMnemonic = false
            };
            Controls.Add(t);
            Label b = new Label()
            {
                AutoSize = false,
                Bounds = new Rectangle(Theme.P(28), Theme.P(90), W - Theme.P(56), Theme.P(96)),
                ForeColor = Theme.TextSub,
                Font = Theme.FPx(12f, FontStyle.Regular), Text = body,
                UseMnemonic = false
            };
            Controls.Add(b);
            FlatButton cb = new FlatButton();
            cb.Kind = BtnKind.Secondary; cb.Text = "取消";
            cb.SetBounds(W - Theme.P(28) - Theme.P(96), H - Theme.P(62), Theme.P(96), Theme.P(40));
            cb.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(cb);
            okBtn = new FlatButton();
            okBtn.Kind = danger ? BtnKind.Danger : BtnKind.Primary; okBtn.Text = ok;
            // The OK button sits left of Cancel with a P(12) gap, and both buttons keep P(28) from
            // the right and P(62) from the bottom.
            okBtn.SetBounds(W - Theme.P(28) - Theme.P(96) - Theme.P(12) - Theme.P(132), H - Theme.P(62), Theme.P(132), Theme.P(40));
            okBtn.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            Controls.Add(okBtn);
        }
    }
}
