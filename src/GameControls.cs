/*
 * Draws two animated WinForms widgets. The first is a circular progress ring: its displayed value
 * eases toward the assigned Progress, and it switches to a check mark once Done is set. The second
 * is a square badge with a pulsing layered halo around a gradient tile and bolt icon. Each control
 * owns a WinForms timer started in its constructor; every tick advances the animation fields and
 * calls Invalidate, while OnPaint only reads those fields. Both controls stop and dispose their
 * timer in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>独立环形扫描控件，定时刷新动画。</summary>
    internal class GameScanRing : Control
    {
        /// <summary>
        /// Fires every 33 ms, about 30 frames a second, on the UI thread, and runs from
        /// construction until Dispose even when the ring is idle or done.
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// prog is the target set through Progress, shown is the eased value actually painted, and
        /// pulse is the phase of the glow sine wave.
        /// </summary>
        private float angle, prog, shown, pulse;
        private bool done;

        /// <summary>
        /// Clamps to 0..1, so 1.5 becomes 1 and -0.2 becomes 0; only the target changes here, and
        /// the painted arc catches up over later ticks.
        /// </summary>
        public float Progress { get { return prog; } set { prog = Math.Max(0, Math.Min(1, value)); Invalidate(); } }
        /// <summary>
        /// Switches the accent colour, hides the moving head and replaces the percentage text with
        /// a check mark.
        /// </summary>
        public bool Done { get { return done; } set { done = value; Invalidate(); } }

        public GameScanRing()
        {
            // Double-buffered, fully owner-drawn painting keeps the frequent redraws from
            // flickering, and ResizeRedraw repaints the ring whenever its size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
            Size = new Size(Theme.P(104), Theme.P(104));
            timer = new Timer(); timer.Interval = 33;
            timer.Tick += delegate
            {
                angle = (angle + 5f) % 360f;
                pulse += 0.06f;
                // Moves shown 14% of the remaining gap each tick: easing from 0 toward 1 it reads
                // 0.14, then 0.2604, then about 0.364, slowing as it nears the target.
                shown += (prog - shown) * 0.14f;
                // Without this snap the easing would approach prog forever; within 0.002 it lands
                // exactly, so 100% and the full circle are reached.
                if (Math.Abs(prog - shown) < 0.002f) shown = prog;
                Invalidate();
            };
            timer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics G = e.Graphics;
            G.SmoothingMode = SmoothingMode.AntiAlias;
            G.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            // Clearing with the parent's colour blends the square corners outside the circle into
            // whatever container holds the ring.
            G.Clear(Parent != null ? Parent.BackColor : Theme.Surface);

            int side = Math.Min(Width, Height);
            // Centres a square on the smaller side and insets it, leaving room for the outer glow
            // ellipse and the stroke width around the ring.
            Rectangle rc = new Rectangle((Width - side) / 2 + Theme.P(7), (Height - side) / 2 + Theme.P(7), side - Theme.P(14), side - Theme.P(14));
            Color track = Color.FromArgb(232, 236, 243);
            Color accent = done ? Theme.Low : Theme.Primary;
            // Oscillates between 0 and 1, so the halo alpha below swings between 26 and 48.
            float glow = 0.5f + 0.5f * (float)Math.Sin(pulse);

            using (SolidBrush gb = new SolidBrush(Color.FromArgb((int)(26 + 22 * glow), accent)))
                G.FillEllipse(gb, rc.X - Theme.P(6), rc.Y - Theme.P(6), rc.Width + Theme.P(12), rc.Height + Theme.P(12));

            using (Pen tp = new Pen(track, Theme.P(7))) G.DrawArc(tp, rc, 0, 360);

            // Below 0.004 the arc would sweep under about 1.4 degrees, so nothing is drawn until
            // progress is visible.
            if (shown > 0.004f)
            {
                // 彩色光晕
                for (int i = 0; i < 3; i++)
                {
                    // Three passes draw the same arc at alpha 70, 52 and 34; stacked at the same
                    // width they deepen the colour rather than widening the stroke.
                    using (Pen gp = new Pen(Color.FromArgb(70 - i * 18, accent), Theme.P(7)))
                    {
                        gp.StartCap = LineCap.Round; gp.EndCap = LineCap.Round;
                        // Starts at -90 degrees, the top of the ring, and sweeps clockwise; shown
                        // 0.25 draws a quarter circle ending at the right side.
                        G.DrawArc(gp, rc, -90, 360 * shown);
                    }
                }
            }

            if (!done)
            {
                using (Pen hp = new Pen(Color.White, Theme.P(7)))
                {
                    hp.StartCap = LineCap.Round; hp.EndCap = LineCap.Round;
                    // head is the angle where the coloured arc ends; the white highlight covers 22
                    // degrees starting 26 degrees behind it, so it stops 4 degrees short of the
                    // head.
                    float head = -90 + 360 * shown;
                    G.DrawArc(hp, rc, head - 26, 22);
                    double r = head * Math.PI / 180;
                    // Converts head to radians to place the dot on the ring's centre line; with
                    // shown 0 the head is at -90 degrees, so cos is 0 and sin is -1, giving the
                    // top centre of rc.
                    int gx = (int)(rc.X + rc.Width / 2.0 + Math.Cos(r) * (rc.Width / 2));
                    int gy = (int)(rc.Y + rc.Height / 2.0 + Math.Sin(r) * (rc.Height / 2));
                    using (SolidBrush db = new SolidBrush(accent))
                        G.FillEllipse(db, gx - Theme.P(4), gy - Theme.P(4), Theme.P(8), Theme.P(8));
                    using (Pen rp = new Pen(Color.FromArgb(90, accent), Theme.P(2)))
                        G.DrawEllipse(rp, gx - Theme.P(8), gy - Theme.P(8), Theme.P(16), Theme.P(16));
                }
            }

            if (done)
            {
                int k = Theme.P(13);
                float cx = Width / 2f, cy = Height / 2f;
                using (Pen cp = new Pen(Color.White, Math.Max(2.4f, Theme.PF(3.4f))))
                {
                    cp.StartCap = LineCap.Round; cp.EndCap = LineCap.Round;
                    // Two strokes form a check mark centred on the control, sized from k so it
                    // scales with the ring.
                    G.DrawLine(cp, cx - k, cy, cx - k * 0.25f, cy + k * 0.7f);
                    G.DrawLine(cp, cx - k * 0.25f, cy + k * 0.7f, cx + k, cy - k * 0.8f);
                }
            }
            else
            {
                // Rounds the eased value rather than the target, so the number climbs together
                // with the arc; shown 0.456 prints 46%.
                string p = ((int)Math.Round(shown * 100)).ToString() + "%";
                Theme.FitText(G, p, 15f, FontStyle.Bold, Theme.Text, new Rectangle(rc.X, rc.Y + rc.Height / 2 - Theme.P(16), rc.Width, Theme.P(26)), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                Theme.FitText(G, GameText.Pick("扫描中", "掃描中", "Scanning"), 8f, FontStyle.Regular, Theme.TextFaint, new Rectangle(rc.X, rc.Y + rc.Height / 2 + Theme.P(8), rc.Width, Theme.P(18)), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Stopping the timer first keeps further ticks from invalidating a control that is
            // being torn down.
            if (disposing && timer != null) { timer.Stop(); timer.Dispose(); }
            base.Dispose(disposing);
        }
    }

    /// <summary>动态闪电徽标。</summary>
    internal class GameHeroBadge : Control
    {
        private readonly Timer timer;
        /// <summary>
        /// tick advances 0.05 every 40 ms, so one full sine cycle of the halo takes about 126
        /// ticks, roughly five seconds.
        /// </summary>
        private float tick;

        public GameHeroBadge()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
            Size = new Size(Theme.P(60), Theme.P(60));
            timer = new Timer(); timer.Interval = 40;
            timer.Tick += delegate { tick += 0.05f; Invalidate(); };
            timer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics G = e.Graphics;
            G.SmoothingMode = SmoothingMode.AntiAlias;
            G.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            int inset = Theme.P(6);
            Rectangle rc = new Rectangle(inset, inset, Width - inset * 2, Height - inset * 2);
            // Paints from the outermost layer inward so smaller layers draw over larger ones; each
            // layer grows 2 pixels per side and lags the phase by 0.35.
            for (int layer = 3; layer >= 1; layer--)
            {
                float glow = (float)Math.Sin(tick - layer * 0.35f);
                // Negative halves of the sine clamp to zero alpha, so each layer is absent for
                // part of the cycle and peaks at alpha 16.
                int alpha = (int)Math.Max(0, 16 * glow);
                Theme.FillRound(G, new Rectangle(rc.X - layer * 2, rc.Y - layer * 2, rc.Width + layer * 4, rc.Height + layer * 4), Theme.P(18) + layer * 2, Color.FromArgb(alpha, Theme.Primary));
            }
            // The gradient tile is drawn after the halo so it covers the inner part of every
            // layer, leaving only their rims visible.
            Theme.FillRoundGrad(G, rc, Theme.P(17), Color.FromArgb(96, 140, 255), Theme.PrimaryDark);
            IconPainter.Draw(G, new RectangleF(rc.X + Theme.P(16), rc.Y + Theme.P(16), rc.Width - Theme.P(32), rc.Height - Theme.P(32)), "bolt", Color.White);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && timer != null) { timer.Stop(); timer.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
