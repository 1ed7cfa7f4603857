/*
 * Works out the signed-in user's tier and paints a matching badge. The tier comes from the account
 * marker first and the license text second, and is Normal when signed out. Width sizes a badge
 * from its height and measured label. Draw then paints VIP and Normal badges itself and hands PRO
 * to DrawPro, which has its own capsule layout. DrawGlyph, StarPoints and Sparkle supply the
 * polygon shapes. Nothing is stored between calls, so a caller animates a badge by passing new
 * glow and shine values on each repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>
    /// User tier (记录用户等级):
    /// PRO above VIP above Normal. Reads the account marker returned by
    /// the login; falls back to the license suffix.
    /// </summary>
    internal static class Tier
    {
        /// <summary>
        /// Tier implied by a license suffix, Normal when
        /// the license carries no tier.
        /// </summary>
        public static TierKind FromLicense(string license)
        {
            // Null or empty input gives Normal without further checks.
            if (string.IsNullOrEmpty(license)) return TierKind.Normal;
            // The input is upper-cased once, so "pro", "Pro" and "PRO" all match. The tests find
            // the marker anywhere in the string, not only at the end.
            string l = license.ToUpperInvariant();
            // PRO is tested before VIP, so a license containing both yields Pro; for example
            // "x-vip-pro" traces to Pro.
            if (l.IndexOf("PRO", StringComparison.Ordinal) >= 0) return TierKind.Pro;
            if (l.IndexOf("VIP", StringComparison.Ordinal) >= 0) return TierKind.Vip;
            return TierKind.Normal;
        }

        /// <summary>
        /// Current user tier for rendering: account marker first,
        /// then the license suffix, Normal otherwise.
        /// </summary>
        public static TierKind Current
        {
            get
            {
                // A signed-out user is Normal whatever license is stored, and the tag and license
                // are not read.
                if (!AuthStore.Logged) return TierKind.Normal;
                string tag = AuthStore.TierTag;
                if (!string.IsNullOrEmpty(tag))
                {
                    // The tag is trimmed and lower-cased, so " VIP " gives Vip. An explicit
                    // "normal" returns at once without consulting the license.
                    string t = tag.Trim().ToLowerInvariant();
                    if (t == "pro") return TierKind.Pro;
                    if (t == "vip") return TierKind.Vip;
                    if (t == "normal") return TierKind.Normal;
                }
                // Reached when the tag is empty or is not one of the three known words; the
                // license text then decides.
                return FromLicense(AuthStore.License);
            }
        }

        /// <summary>
        /// Display label (多语言 标签: VIP / PRO / 普通用户).
        /// </summary>
        public static string Label(TierKind kind)
        {
            // Any kind other than Pro or Vip uses the normal key.
            if (kind == TierKind.Pro) return I18n.T("tier.pro", "PRO");
            if (kind == TierKind.Vip) return I18n.T("tier.vip", "VIP");
            return I18n.T("tier.normal", "普通用户");
        }

        /// <summary>
        /// Halo colour for Draw; its glow loop skips Normal, so in this file only the VIP value is
        /// drawn from here.
        /// </summary>
        private static Color AccentOf(TierKind kind)
        {
            if (kind == TierKind.Pro) return Color.FromArgb(139, 92, 246);
            if (kind == TierKind.Vip) return Color.FromArgb(245, 158, 11);
            return Theme.Primary;
        }

        /// <summary>
        /// Glyph and label colour for the non-PRO path of Draw; PRO badges take their colours
        /// inside DrawPro instead.
        /// </summary>
        private static Color TextOf(TierKind kind)
        {
            if (kind == TierKind.Pro) return Color.White;
            if (kind == TierKind.Vip) return Color.FromArgb(112, 60, 0);
            return Theme.TextSub;
        }

        /// <summary>
        /// Total width of the tier badge at the requested text size
        /// (PRO uses its own padding, glyph and notch proportions).
        /// </summary>
        public static int Width(Graphics g, TierKind kind, int height, float fontPx)
        {
            // The label is measured with the same bold pixel font that Draw and DrawPro render it
            // in, so the returned width matches the painted text.
            int textW = Theme.MeasurePx(g, Label(kind),
                Theme.FPx(fontPx, FontStyle.Bold));
            if (kind == TierKind.Pro)
            {
                // Integer percentages of the height with minimums. For height 20, pad max(4,2)=4,
                // glyph max(9,13)=13, gap max(5,4)=5 and notch max(8,8)=8, giving 32 + textW.
                int proPad = Math.Max(4, height * 12 / 100);
                int proGlyph = Math.Max(9, height * 66 / 100);
                int proGap = Math.Max(5, height * 24 / 100);
                int proNotch = Math.Max(8, height * 42 / 100);
                // The trailing 2 plus the notch leave room after the label inside the capsule's
                // right end.
                return proPad + proGlyph + proGap + textW + proNotch + 2;
            }
            // For height 20, glyph max(9,12)=12, pad max(5,6)=6, notch max(8,10)=10 and gap
            // max(4,5)=5, so the total is 35 + textW. The floors keep very short badges from
            // collapsing.
            int glyph = Math.Max(9, height * 62 / 100);
            int pad = Math.Max(5, height * 34 / 100);
            int notch = Math.Max(8, height * 50 / 100);
            int gap = Math.Max(4, height * 26 / 100);
            return pad + glyph + gap + textW + notch + 2;
        }

        /// <summary>
        /// Filled star (VIP) or bolt (PRO) drawn into the given box.
        /// Normal gets an outlined star.
        /// </summary>
        public static void DrawGlyph(Graphics g, RectangleF box,
            TierKind kind, Color color, string fallback)
        {
            // Star points are computed on every call but drawn only for Vip (filled) and Normal
            // (outlined).
            PointF[] v = StarPoints(box);
            if (kind == TierKind.Vip)
            {
                using (SolidBrush b = new SolidBrush(color))
                    g.FillPolygon(b, v);
            }
            else if (kind == TierKind.Pro)
            {
                // The six bolt vertices are fractions of the box, so the bolt stretches with the
                // box rather than keeping a fixed aspect. It runs from the top edge at 62% width
                // down to the bottom edge at 36% width.
                float cx = box.X, cy = box.Y, w = box.Width, h = box.Height;
                PointF[] bolt = new PointF[]
                {
                    new PointF(cx + w * 0.62f, cy),
                    new PointF(cx + w * 0.16f, cy + h * 0.58f),
                    new PointF(cx + w * 0.46f, cy + h * 0.58f),
                    new PointF(cx + w * 0.36f, cy + h),
                    new PointF(cx + w * 0.86f, cy + h * 0.40f),
                    new PointF(cx + w * 0.54f, cy + h * 0.40f)
                };
                using (SolidBrush b = new SolidBrush(color))
                    g.FillPolygon(b, bolt);
            }
            else
            {
                // Outline thickness is a tenth of the box height, at least 1 px; a 12 px box gives
                // 1.2 px. Round joins soften the ten corners.
                using (Pen pen = new Pen(color,
                    Math.Max(1f, box.Height / 10f)))
                {
                    pen.LineJoin = LineJoin.Round;
                    g.DrawPolygon(pen, v);
                }
            }
        }

        private static PointF[] StarPoints(RectangleF box)
        {
            // Ten vertices alternate between outer tips and inner notches.
            PointF[] points = new PointF[10];
            float cx = box.X + box.Width / 2f;
            float cy = box.Y + box.Height / 2f;
            // The outer radius fits the shorter side so the star stays inside a non-square box.
            // Inner points sit at 45% of it.
            float ro = Math.Min(box.Width, box.Height) / 2f;
            for (int i = 0; i < 10; i++)
            {
                // Starting at -π/2 puts the first tip straight up, because screen y grows
                // downward. Each step adds 36°, so even indices are the five tips.
                double a = -Math.PI / 2d + i * Math.PI / 5d;
                float r = i % 2 == 0 ? ro : ro * 0.45f;
                points[i] = new PointF(
                    cx + (float)(Math.Cos(a) * r),
                    cy + (float)(Math.Sin(a) * r));
            }
            return points;
        }

        /// <summary>
        /// Draws the tier icon plus a bold label. VIP carries a gold
        /// gradient chip with a star, PRO a capsule with a bolt,
        /// Normal a soft chip with an outlined star.
        /// glow (0-1) drives the breathing halo, shine (0..1) the
        /// looping light sweep along the PRO capsule.
        /// </summary>
        public static int Draw(Graphics g, int x, int y, TierKind kind,
            int height, float fontPx, int alpha, float glow,
            float shine = 0f)
        {
            // A nearly invisible or shorter-than-8-px badge draws nothing and reports width 0.
            if (alpha <= 4 || height < 8) return 0;
            int width = Width(g, kind, height, fontPx);
            Rectangle r = new Rectangle(x, y, width, height);
            int radius = height / 2;
            // Alpha is clamped to 0–255 because Color.FromArgb throws for components outside that
            // range.
            int a = Math.Min(255, Math.Max(0, alpha));

            // PRO returns here with its own layout and styling; everything below serves VIP and
            // Normal only.
            if (kind == TierKind.Pro)
                return DrawPro(g, r, radius, a, fontPx, glow, shine);

            Color accent = AccentOf(kind);
            Color text = TextOf(kind);
            // These repeat the non-PRO fractions from Width, so the glyph and label land where the
            // measured width expects them.
            int glyph = Math.Max(9, height * 62 / 100);
            int pad = Math.Max(5, height * 34 / 100);
            int gap = Math.Max(4, height * 26 / 100);

            // Three expanding rounded rings form the halo, for VIP only. For height 20 the offsets
            // are 3, 5 and 7 px. Ring alpha is glow×20, glow×12 and glow×4, each capped by the
            // badge alpha. At glow 0.1 these round to 2, 1 and 0, and the zero ring is skipped.
            if (glow > 0.01f && kind != TierKind.Normal)
            {
                for (int i = 1; i <= 3; i++)
                {
                    int off = height * 10 * i / 100 + 1;
                    int ga = (int)Math.Round(glow * (28 - i * 8));
                    if (ga <= 0) continue;
                    Rectangle h = new Rectangle(r.X - off, r.Y - off,
                        r.Width + off * 2, r.Height + off * 2);
                    Theme.FillRound(g, h, radius + off,
                        Color.FromArgb(Math.Min(a, ga), accent));
                }
            }

            if (kind == TierKind.Vip)
            {
                // VIP gets a light-to-deep gold gradient fill.
                Theme.FillRoundGrad(g, r, radius,
                    Color.FromArgb(a, 255, 214, 104),
                    Color.FromArgb(a, 244, 158, 11));
            }
            else
            {
                // Normal gets a soft primary fill capped at 235 alpha and a border at 55% of the
                // badge alpha.
                Theme.FillRound(g, r, radius,
                    Color.FromArgb(Math.Min(a, 235), Theme.PrimarySoft));
                Theme.StrokeRound(g, r, radius,
                    Color.FromArgb((int)(a * 0.55f), Theme.BorderStrong));
            }

            if (kind != TierKind.Normal)
            {
                // Dimensional rim and a soft highlight across the top.
                using (GraphicsPath path = Theme.Round(r, radius))
                {
                    // The graphics state is saved and the clip set to the rounded path, so the
                    // highlight bands stay inside the badge. The later restore keeps the clip from
                    // affecting drawing after this method.
                    GraphicsState state = g.Save();
                    g.SetClip(path);
                    // The top band covers 46% of the height, at least 2 px.
                    Rectangle half = new Rectangle(r.X, r.Y, r.Width,
                        Math.Max(2, height * 46 / 100));
                    using (SolidBrush sb = new SolidBrush(Color.FromArgb(
                        Math.Min(a, 44), Color.White)))
                        g.FillRectangle(sb, half);
                    using (SolidBrush sb = new SolidBrush(Color.FromArgb(
                        Math.Min(a, 60), Color.White)))
                    {
                        // This makes a thin bright line just above the middle. For height 20 and
                        // radius 10, sh=1, so it sits 8 px down, inset 5 px, and is r.Width−10
                        // wide.
                        int sh = Math.Max(1, height * 5 / 100);
                        Rectangle br = new Rectangle(r.X + radius / 2,
                            r.Y + Math.Max(1, height / 2 - sh - 1),
                            Math.Max(2, r.Width - radius), Math.Max(1, sh));
                        g.FillRectangle(sb, br);
                    }
                    g.Restore(state);
                    // The white rim is stroked after Restore, so the clip no longer applies to it.
                    Theme.StrokeRound(g, r, radius,
                        Color.FromArgb((int)(a * 0.75f), Color.White));
                }
            }

            // The glyph box is square and centred vertically, starting after the left pad.
            DrawGlyph(g, new RectangleF(r.X + pad,
                    r.Y + (height - glyph) / 2f, glyph, glyph),
                kind, Color.FromArgb(a, text), "user");

            // The label area spans from after the glyph and gap to 2 px before the right edge,
            // which equals textW plus the notch; it is never under 8 px.
            Rectangle tr = new Rectangle(r.X + pad + glyph + gap, r.Y,
                Math.Max(8, width - pad - glyph - gap - 2), height);
            Theme.DrawPx(g, Label(kind),
                Theme.FPx(fontPx, FontStyle.Bold),
                Color.FromArgb(a, text), tr, TextFormatFlags.VerticalCenter);
            // The full badge width is returned so a caller can place the next item after it.
            return width;
        }

        /// <summary>
        /// PRO capsule: light sweep over a charcoal core, halo, rotating
        /// ring arc, medallion with a bolt, twinkling sparkle and bold
        /// label. All motion derives from glow and shine.
        /// </summary>
        private static int DrawPro(Graphics g, Rectangle r, int radius,
            int alpha, float fontPx, float glow, float shine)
        {
            // Amber halo breathing behind the capsule.
            for (int i = 1; i <= 3; i++)
            {
                // Amber halo rings use the same offsets as Draw but stronger alphas: glow×24,
                // glow×14 and glow×4.
                int off = r.Height * 10 * i / 100 + 1;
                int ga = (int)Math.Round(glow * (34 - i * 10));
                if (ga <= 0) continue;
                Rectangle h = new Rectangle(r.X - off, r.Y - off,
                    r.Width + off * 2, r.Height + off * 2);
                Theme.FillRound(g, h, radius + off, Color.FromArgb(
                    Math.Min(alpha, ga), 255, 196, 80));
            }

            using (GraphicsPath path = Theme.Round(r, radius))
            {
                // The brush's two White colours are placeholders, replaced by the three-stop
                // charcoal blend from top to bottom.
                using (LinearGradientBrush core = new LinearGradientBrush(
                    r, Color.White, Color.White,
                    LinearGradientMode.Vertical))
                {
                    ColorBlend cb = new ColorBlend(3);
                    cb.Colors = new Color[]
                    {
                        Color.FromArgb(alpha, 38, 38, 46),
                        Color.FromArgb(alpha, 22, 22, 28),
                        Color.FromArgb(alpha, 12, 12, 16)
                    };
                    cb.Positions = new float[] { 0f, 0.5f, 1f };
                    core.InterpolationColors = cb;
                    g.FillPath(core, path);
                }

                // Clipping to the capsule keeps the gloss, the sweep band and the bottom shadow
                // inside the rounded outline until Restore.
                GraphicsState state = g.Save();
                g.SetClip(path);

                // A warm gloss covers the top 58% and fades to fully transparent downward.
                int top = Math.Max(2, r.Height * 58 / 100);
                using (LinearGradientBrush gl = new LinearGradientBrush(
                    new Rectangle(r.X, r.Y, r.Width, top),
                    Color.FromArgb(Math.Min(alpha, 52), 255, 208, 112),
                    Color.FromArgb(0, 255, 208, 112),
                    LinearGradientMode.Vertical))
                    g.FillRectangle(gl,
                        new Rectangle(r.X, r.Y, r.Width, top));

                // Only the fractional part of shine is used, so the sweep loops; shine 2.25 and
                // −0.75 both give 0.25. At 0 the band sits fully left of the capsule, at r.X−bw.
                // Near 1 it approaches r.Right+bw, fully off the right side.
                int bw = Math.Max(6, r.Height * 9 / 10);
                float sw = shine - (float)Math.Floor(shine);
                int sx = r.X - bw + (int)((r.Width + bw * 2) * sw);
                using (LinearGradientBrush sweep = new LinearGradientBrush(
                    new Rectangle(sx, r.Y, Math.Max(4, bw), r.Height),
                    Color.White, Color.White,
                    LinearGradientMode.Horizontal))
                {
                    ColorBlend cb = new ColorBlend(3);
                    cb.Colors = new Color[]
                    {
                        Color.FromArgb(0, 255, 244, 214),
                        Color.FromArgb(Math.Min(alpha, 148), 255, 244, 214),
                        Color.FromArgb(0, 255, 244, 214)
                    };
                    cb.Positions = new float[] { 0f, 0.5f, 1f };
                    sweep.InterpolationColors = cb;
                    g.FillRectangle(sweep,
                        new Rectangle(sx, r.Y, Math.Max(4, bw), r.Height));
                }

                // The bottom quarter of the capsule, at least 2 px, is darkened at 20% of the
                // alpha for depth.
                using (SolidBrush shadow = new SolidBrush(
                    Color.FromArgb((int)(alpha * 0.2f), 0, 0, 0)))
                    g.FillRectangle(shadow, new Rectangle(r.X,
                        r.Bottom - Math.Max(2, r.Height / 4),
                        r.Width, Math.Max(2, r.Height / 4)));

                g.Restore(state);
            }

            // Rim opacity rises with glow, from 55% of alpha at glow 0 to 90% at glow 1.
            Theme.StrokeRound(g, r, radius,
                Color.FromArgb((int)(alpha * (0.55f + 0.35f * glow)),
                    236, 188, 94));

            // Medallion with a rotating arc and a bolt glyph.
            int glyph = Math.Max(9, r.Height * 66 / 100);
            // The pad floor here is 3, while Width uses 4 for PRO.
            int pad = Math.Max(3, r.Height * 12 / 100);
            Rectangle icon = new Rectangle(r.X + pad,
                r.Y + (r.Height - glyph) / 2, glyph, glyph);
            // The medallion disc is inset 1 px inside the icon square; the rim ellipse below is
            // drawn on the outer square.
            Rectangle med = new Rectangle(icon.X + 1, icon.Y + 1,
                Math.Max(3, icon.Width - 2), Math.Max(3, icon.Height - 2));
            using (LinearGradientBrush mb = new LinearGradientBrush(med,
                Color.FromArgb(alpha, 255, 240, 182),
                Color.FromArgb(alpha, 222, 156, 26),
                LinearGradientMode.ForwardDiagonal))
                g.FillEllipse(mb, med);
            using (Pen rim = new Pen(Color.FromArgb((int)(alpha * 0.55f),
                124, 82, 0), Math.Max(1f, glyph / 16f)))
                g.DrawEllipse(rim, icon);

            // The bolt box is 62% of the glyph size, centred on the medallion.
            float bg = glyph * 0.62f;
            DrawGlyph(g, new RectangleF(med.X + (med.Width - bg) / 2f,
                    med.Y + (med.Height - bg) / 2f, bg, bg),
                TierKind.Pro, Color.FromArgb(alpha, 40, 26, 0), "bolt");

            // The arc is 78° long and starts at shine×360°, so one unit of shine turns it once.
            // Its opacity climbs from 30% to 85% of alpha with glow.
            using (Pen arc = new Pen(Color.FromArgb((int)(alpha * (
                0.3f + 0.55f * glow)), 255, 250, 226),
                Math.Max(1f, glyph / 10f)))
                g.DrawArc(arc, med, shine * 360f, 78f);

            // The sine is mapped into 0–1. Shine 0.25 gives full twinkle, and 0.75 gives 0, which
            // is below the 0.2 threshold, so the sparkle is skipped there.
            float twinkle = (float)(Math.Sin(shine * Math.PI * 2) * 0.5) + 0.5f;
            if (twinkle > 0.2f)
            {
                // The sparkle sits near the top-right corner, sized a sixth of the height (at
                // least 3 px).
                int ss = Math.Max(3, r.Height / 6);
                Sparkle(g, r.Right - Math.Max(4, r.Height / 4),
                    r.Y + Math.Max(3, r.Height / 4), ss,
                    Color.FromArgb((int)(alpha * twinkle * 0.9f),
                        255, 236, 170));
            }

            // The label starts a gap after the medallion and reserves 40% of the height (at least
            // 6 px) at the right end, with an 8 px minimum width.
            int gap = Math.Max(6, r.Height * 24 / 100);
            int textX = icon.Right + gap;
            int space = Math.Max(8, r.Right - textX -
                Math.Max(6, r.Height * 40 / 100));
            Rectangle tr = new Rectangle(textX, r.Y, space, r.Height);
            // A 55%-black copy offset by 1 px is drawn first, then the gold label on top, forming
            // a drop shadow.
            Theme.DrawPx(g, Label(TierKind.Pro),
                Theme.FPx(fontPx, FontStyle.Bold),
                Color.FromArgb((int)(alpha * 0.55f), 0, 0, 0),
                new Rectangle(textX + 1, r.Y + 1, space, r.Height),
                TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, Label(TierKind.Pro),
                Theme.FPx(fontPx, FontStyle.Bold),
                Color.FromArgb(alpha, 255, 214, 122), tr, TextFormatFlags.VerticalCenter);

            // This is the width Draw obtained from Width.
            return r.Width;
        }

        private static void Sparkle(Graphics g, int x, int y, float size,
            Color color)
        {
            // A four-point star of eight vertices: tips at full size on the axes, waist points at
            // 30% on the diagonals.
            float inner = size * 0.3f;
            PointF[] points = new PointF[]
            {
                new PointF(x, y - size),
                new PointF(x + inner, y - inner),
                new PointF(x + size, y),
                new PointF(x + inner, y + inner),
                new PointF(x, y + size),
                new PointF(x - inner, y + inner),
                new PointF(x - size, y),
                new PointF(x - inner, y - inner)
            };
            using (SolidBrush b = new SolidBrush(color))
                g.FillPolygon(b, points);
        }
    }
}
