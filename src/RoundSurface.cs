/*
 * RoundSurface paints an anti-aliased rounded card over a backdrop color, with a fill, an edge
 * stroke and an inner highlight, and is the base for the scan landing card. ScanHero builds that
 * card from fixed design sizes scaled by Theme.P, stacking an icon tile, labels, bullet rows, a
 * primary button and chips, and re-centers them vertically whenever its size changes. One 33 ms
 * timer runs only while the card is visible and advances a shared phase that drives the tile's
 * pulse and dashed outline, and it counts a reveal value that is pushed to the chips. HeroTile,
 * HeroBullets and HeroChips are transparent owner-drawn children that paint from the data given to
 * their constructors.
 */
namespace DiskMate {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    // 圆角表面:填充 + 边缘描边（亮→色彩)+ 内侧高光。
    // 抗锯齿圆角在各种 WinForms 父背景下都不露直角底色。
    internal class RoundSurface : Panel {
        /// <summary>
        /// Corner radius in pixels; ScanHero and ScanStage assign a value already scaled by
        /// Theme.P.
        /// </summary>
        public int Radius = 18;
        public Color FillColor = Theme.Surface;
        public Color BorderColor = Theme.Dark ? Color.FromArgb(66, 84, 120) : Color.FromArgb(178, 196, 236);
        /// <summary>
        /// Assigning Color.Empty switches the edge from the diagonal gradient to a single-color
        /// stroke in BorderColor.
        /// </summary>
        public Color BorderColorEnd = Theme.Border; // 非空则边缘用斜向渐变
        public Color BackdropColor = Theme.Bg;
        public RoundSurface() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
        }
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
            // Clearing to BackdropColor rather than BackColor gives the square corners outside the
            // rounded path the color of whatever surrounds the card.
            g.Clear(BackdropColor);
            // Width and height shrink by one so the one-pixel stroke stays inside the client area;
            // below 4 pixels only the backdrop is painted.
            Rectangle rc = new Rectangle(0, 0, Width - 1, Height - 1);
            if (rc.Width < 4 || rc.Height < 4) return;
            Theme.FillRound(g, rc, Radius, FillColor);
            Rectangle inner = new Rectangle(rc.X + 1, rc.Y + 1, rc.Width - 2, rc.Height - 2);
            if (BorderColorEnd.IsEmpty) Theme.StrokeRound(g, rc, Radius, BorderColor);
            else Theme.StrokeRoundGrad(g, rc, Radius, BorderColor, BorderColorEnd);
            // Inner highlight: translucent white (alpha 96) traced one pixel inside the edge, with
            // the radius reduced by one but at least 2 so it follows the outer curve.
            Theme.StrokeRound(g, inner, Math.Max(2, Radius - 1), Color.FromArgb(96, 255, 255, 255));
        }
    }
    // 首页扫描卡（920×610 常量尺寸）：图标瓦 + 标题 + 简介 + 要点 + 主按钮 + chip。
    // 子控件按设计常量尺寸布局，整体在卡内垂直居中。
    internal class ScanHero : RoundSurface {
        public const int CardWidth = 920;
        public const int CardHeight = 610;
        public FlatButton Button;
        HeroTile heroTile;
        Label lblTitle, lblDesc, lblHint, lblFoot;
        HeroBullets bullets;
        HeroChips chips;
        Timer anim;
        int phase, reveal;

        /// <summary>
        /// Parallel arrays: bullet rows pair bulletIcons with bulletTexts, and chips pair chipIcons
        /// with chipTexts and chipAccents; extra entries in the longer array are ignored, and a
        /// missing accent falls back to the primary color.
        /// </summary>
        public ScanHero(string icon, string title, string desc, string hint, string buttonText,
            string foot, string[] bulletIcons, string[] bulletTexts, string[] chipIcons, string[] chipTexts, Color[] chipAccents) {
            // Setting Size raises OnSizeChanged before any child exists, which is why Relayout
            // returns early while its fields are null; the offsets in this constructor place the
            // children until the next size change.
            Size = new Size(Theme.P(CardWidth), Theme.P(CardHeight));
            Radius = Theme.P(18);

            heroTile = new HeroTile(icon);
            heroTile.SetBounds((Theme.P(CardWidth) - Theme.P(80)) / 2, Theme.P(52), Theme.P(80), Theme.P(80));
            Controls.Add(heroTile);

            lblTitle = MakeLabel(Theme.FPx(21, FontStyle.Bold), Theme.Text, ContentAlignment.MiddleCenter);
            lblTitle.SetBounds(Theme.P(30), Theme.P(148), Theme.P(CardWidth) - Theme.P(60), Theme.P(36));
            lblTitle.Text = title;
            Controls.Add(lblTitle);

            lblDesc = MakeLabel(Theme.FPx(12.5f, FontStyle.Regular), Theme.TextSub, ContentAlignment.TopCenter);
            lblDesc.SetBounds(Theme.P(80), Theme.P(190), Theme.P(CardWidth) - Theme.P(160), Theme.P(54));
            lblDesc.Text = desc;
            Controls.Add(lblDesc);

            bullets = new HeroBullets(bulletIcons, bulletTexts);
            bullets.SetBounds(Theme.P(232), Theme.P(252), Theme.P(456), Theme.P(96));
            Controls.Add(bullets);

            lblHint = MakeLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.Primary, ContentAlignment.MiddleCenter);
            lblHint.SetBounds(Theme.P(30), Theme.P(356), Theme.P(CardWidth) - Theme.P(60), Theme.P(22));
            lblHint.Text = hint;
            Controls.Add(lblHint);

            Button = new FlatButton();
            Button.Kind = BtnKind.Primary;
            Button.Text = buttonText;
            Button.Icon = "scan";
            Button.Radius = Theme.P(11);
            Button.Font = Theme.FPx(12.5f, FontStyle.Bold);
            Button.Size = new Size(Theme.P(240), Theme.P(50));
            Button.Location = new Point((Theme.P(CardWidth) - Theme.P(240)) / 2, Theme.P(388));
            Controls.Add(Button);

            lblFoot = MakeLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.TextFaint, ContentAlignment.MiddleCenter);
            lblFoot.SetBounds(Theme.P(30), Theme.P(450), Theme.P(CardWidth) - Theme.P(60), Theme.P(20));
            lblFoot.Text = foot;
            Controls.Add(lblFoot);

            chips = new HeroChips(chipIcons, chipTexts, chipAccents);
            // The strip is 552 wide, which is three 176-wide chips plus two 12-wide gaps, centered
            // horizontally.
            chips.SetBounds((Theme.P(CardWidth) - Theme.P(552)) / 2, Theme.P(492), Theme.P(552), Theme.P(36));
            Controls.Add(chips);

            anim = new Timer();
            anim.Interval = 33;
            anim.Tick += new EventHandler(AnimTick);
        }

        Label MakeLabel(Font font, Color color, ContentAlignment align) {
            // Labels take the surface color so they sit flush on the card fill; with UseMnemonic
            // off an ampersand in the text is shown as-is instead of becoming an access-key
            // underline.
            return new Label { AutoSize = false, BackColor = Theme.Surface, ForeColor = color, Font = font, TextAlign = align, UseMnemonic = false };
        }

        public void Relayout() {
            if (heroTile == null || lblTitle == null || lblDesc == null || bullets == null || lblHint == null || Button == null || lblFoot == null || chips == null) return;
            // 488 is the stacked content height, from the tile's top to the chips' bottom (452 +
            // 36). With P at 1:1 and a 610-high card, top = (610 − 488) / 2 = 61; on a card
            // shorter than the content, top stays at P(10).
            int total = Theme.P(488);
            int top = Math.Max(Theme.P(10), (Height - total) / 2);
            int w = Width;
            heroTile.SetBounds((w - Theme.P(80)) / 2, top, Theme.P(80), Theme.P(80));
            lblTitle.SetBounds(Theme.P(30), top + Theme.P(110), w - Theme.P(60), Theme.P(36));
            lblDesc.SetBounds(Theme.P(70), top + Theme.P(152), w - Theme.P(140), Theme.P(56));
            // A left inset of 228 and a width of w − 456 keep the bullet block centered with equal
            // side margins.
            bullets.SetBounds(Theme.P(228), top + Theme.P(216), w - Theme.P(456), Theme.P(96));
            lblHint.SetBounds(Theme.P(30), top + Theme.P(320), w - Theme.P(60), Theme.P(22));
            Button.Location = new Point((w - Theme.P(240)) / 2, top + Theme.P(352));
            lblFoot.SetBounds(Theme.P(30), top + Theme.P(414), w - Theme.P(60), Theme.P(20));
            chips.SetBounds((w - Theme.P(552)) / 2, top + Theme.P(452), Theme.P(552), Theme.P(36));
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); Relayout(); }

        void AnimTick(object sender, EventArgs e) {
            // Phase grows by 4 per tick and wraps to 0 once past 3600. Reveal climbs once per tick
            // up to 24, about 0.8 s, and then stops, and each step is copied to chips.Progress.
            phase += 4;
            if (phase > 3600) phase = 0;
            if (reveal < 24) { reveal++; chips.Progress = reveal; }
            heroTile.Phase = phase;
            heroTile.Invalidate();
            chips.Invalidate();
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
            if (!Visible) { anim.Stop(); return; }
            // Each show restarts the animation from phase 0 and reveal 0, while hiding stops the
            // timer so no ticks run when the card is invisible.
            phase = 0; reveal = 0; chips.Progress = 0; anim.Start();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && anim != null) { anim.Stop(); anim.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rounded tile with a pulsing halo, a dashed outline and a centered icon; its owner sets
        /// Phase and invalidates it on each timer tick.
        /// </summary>
        internal class HeroTile : Control {
            public int Phase;
            public string Icon = "scan";
            public Color Accent = Theme.Primary;
            public Color Soft = Theme.PrimarySoft;
            public HeroTile(string icon) {
                Icon = icon;
                SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Color.Transparent;
            }
            protected override void OnPaint(PaintEventArgs e) {
                Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
                // The sine advances by π/90 per phase unit, so one beat spans 180 units, which is
                // 45 ticks at +4, about 1.5 s; beatPx swings between 2 and 10.
                double beat = Math.Sin(Phase * Math.PI / 90.0);
                int beatPx = 6 + (int)(beat * 4);
                Rectangle rc = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
                // Three halo rings are drawn from the outermost inward, each growing by P(5) per
                // level past the control's bounds. Alpha is beatPx − 2r with a floor of 3, so at
                // the peak beat the rings get 4, 6 and 8 from outer to inner, and at the low beat
                // all get 3.
                for (int r = 3; r >= 1; r--) {
                    int grow = r * Theme.P(5);
                    Rectangle ring = new Rectangle(rc.X - grow, rc.Y - grow, rc.Width + grow * 2, rc.Height + grow * 2);
                    Theme.FillRound(g, ring, Theme.P(18) + grow, Color.FromArgb(Math.Max(3, beatPx - r * 2), Accent));
                }
                Theme.FillRound(g, rc, Theme.P(18), Soft);
                using (GraphicsPath gp = Theme.Round(rc, Theme.P(18)))
                using (Pen dash = new Pen(Color.FromArgb(140, Accent), Theme.P(2))) {
                    // Dash lengths are fractions of the pen width; the offset moves from 0 to 4
                    // over each 100 phase units, so the dashes appear to crawl around the outline.
                    dash.DashPattern = new float[] { 0.35f, 0.65f };
                    dash.DashOffset = (Phase % 100) / 100f * 4f;
                    g.DrawPath(dash, gp);
                }
                // The icon margin is a quarter of the width but at least P(14); an 80-wide tile
                // leaves a 40-wide icon box whenever P(14) is 20 or less.
                int margin = Math.Max(Theme.P(14), Width / 4);
                IconPainter.Draw(g, new RectangleF(margin, margin, Width - margin * 2, Height - margin * 2), Icon, Accent);
            }
        }

        internal class HeroBullets : Control {
            readonly string[] icons, texts;
            public HeroBullets(string[] icons, string[] texts) {
                this.icons = icons; this.texts = texts;
                SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Color.Transparent;
            }
            protected override void OnPaint(PaintEventArgs e) {
                Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
                if (icons == null || texts == null) return;
                // Rows are P(32) tall, so three rows fill the 96-high strip that ScanHero assigns;
                // each row holds an 18-pixel icon 6 below the row top and text from x 28,
                // ellipsized at the right edge.
                int rowH = Theme.P(32);
                for (int i = 0; i < icons.Length && i < texts.Length; i++) {
                    int ry = i * rowH;
                    Rectangle ir = new Rectangle(0, ry + Theme.P(6), Theme.P(18), Theme.P(18));
                    IconPainter.Draw(g, ir, icons[i], Theme.Primary);
                    TextRenderer.DrawText(g, texts[i], Theme.FPx(11.5f, FontStyle.Regular), new Rectangle(Theme.P(28), ry, Width - Theme.P(28), rowH), Theme.TextSub,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                }
            }
        }

        internal class HeroChips : Control {
            readonly string[] icons, texts;
            readonly Color[] accents;
            public int Progress;
            public HeroChips(string[] icons, string[] texts, Color[] accents) {
                this.icons = icons; this.texts = texts; this.accents = accents;
                SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Color.Transparent;
            }
            protected override void OnPaint(PaintEventArgs e) {
                Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
                if (icons == null || texts == null) return;
                // Chips are placed left to right at a fixed width and gap, not sized to the
                // control; each is inset 2 from top and bottom, and a radius of half its height
                // gives pill-shaped ends.
                int chipW = Theme.P(176), gap = Theme.P(12);
                for (int i = 0; i < icons.Length && i < texts.Length; i++) {
                    Rectangle r = new Rectangle(i * (chipW + gap), Theme.P(2), chipW, Height - Theme.P(4));
                    Color ac = accents != null && i < accents.Length ? accents[i] : Theme.Primary;
                    Theme.FillRound(g, r, r.Height / 2, Theme.Surface);
                    // The outline is blended 62% toward the surface to make a pale tint of the
                    // accent, while the icon is blended only 10% and stays close to the accent.
                    Theme.StrokeRound(g, r, r.Height / 2, Blend(ac, Theme.Surface, 0.62f));
                    Rectangle ir = new Rectangle(r.X + Theme.P(16), r.Y + (r.Height - Theme.P(14)) / 2, Theme.P(14), Theme.P(14));
                    IconPainter.Draw(g, ir, icons[i], Blend(ac, Theme.Surface, 0.1f));
                    TextRenderer.DrawText(g, texts[i], Theme.FPx(11f, FontStyle.Regular), new Rectangle(r.X + Theme.P(36), r.Y, r.Width - Theme.P(44), r.Height), Theme.TextSub,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                }
            }
            /// <summary>
            /// Linear mix in which k is the weight of b; alpha is dropped, so the result is opaque.
            /// Example: red 0 blended toward 255 with k 0.62 gives 158.
            /// </summary>
            static Color Blend(Color a, Color b, float k) { return Color.FromArgb((int)(a.R * (1 - k) + b.R * k), (int)(a.G * (1 - k) + b.G * k), (int)(a.B * (1 - k) + b.B * k)); }
        }
    }
}
