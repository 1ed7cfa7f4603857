using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DiskMate
{
    /// <summary>线条图标：画在 box 居中的正方形里，笔宽随边长，圆头圆角。未知名字什么都不画。</summary>
    internal static class IconPainter
    {
        public static void Draw(Graphics g, RectangleF box, string name, Color color)
        {
            if (string.IsNullOrEmpty(name)) return;
            float s = Math.Min(box.Width, box.Height);
            if (s <= 0) return;
            var q = new Box { X = box.X + (box.Width - s) / 2f, Y = box.Y + (box.Height - s) / 2f, S = s };
            RectangleF sq = new RectangleF(q.X, q.Y, s, s);
            using (var pen = new Pen(color, Math.Max(1.1f, s / 9f)))
            using (var br = new SolidBrush(color))
            {
                pen.StartCap = pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;
                switch (name)
                {
                    case "check": q.Lines(g, pen, .18f, .52f, .42f, .74f, .84f, .28f); break;
                    case "close": q.Lines(g, pen, .25f, .25f, .75f, .75f); q.Lines(g, pen, .75f, .25f, .25f, .75f); break;
                    case "warning":
                        q.Poly(g, pen, .5f, .12f, .92f, .86f, .08f, .86f);
                        q.Lines(g, pen, .5f, .40f, .5f, .60f);
                        q.Dot(g, br, .5f, .74f, .05f);
                        break;
                    case "bolt": Tier.DrawGlyph(g, sq, TierKind.Pro, color, null); break;
                    case "star": Tier.DrawGlyph(g, sq, TierKind.Normal, color, null); break;
                    case "sparkle": q.Spark(g, br, .42f, .56f, .36f); q.Spark(g, br, .8f, .2f, .14f); break;
                    case "lock":
                        q.RoundRect(g, pen, .2f, .45f, .6f, .43f, .08f);
                        q.Lines(g, pen, .32f, .45f, .32f, .32f);
                        g.DrawArc(pen, q.R(.32f, .14f, .36f, .36f), 180, 180);
                        q.Lines(g, pen, .68f, .32f, .68f, .45f);
                        q.Dot(g, br, .5f, .66f, .05f);
                        break;
                    case "key":
                        g.DrawEllipse(pen, q.R(.12f, .33f, .34f, .34f));
                        q.Lines(g, pen, .46f, .5f, .88f, .5f);
                        q.Lines(g, pen, .74f, .5f, .74f, .64f);
                        q.Lines(g, pen, .86f, .5f, .86f, .62f);
                        break;
                    case "seal":
                        var ros = new PointF[24];
                        for (int i = 0; i < 24; i++)
                        {
                            double a = i * Math.PI / 12;
                            float r = i % 2 == 0 ? .31f : .26f;
                            ros[i] = q.Pt(.5f + r * (float)Math.Cos(a), .42f + r * (float)Math.Sin(a));
                        }
                        g.DrawPolygon(pen, ros);
                        q.Lines(g, pen, .38f, .43f, .47f, .52f, .63f, .35f);
                        q.Lines(g, pen, .38f, .68f, .32f, .92f, .42f, .86f);
                        q.Lines(g, pen, .62f, .68f, .68f, .92f, .58f, .86f);
                        break;
                    case "shield":
                        using (var p = new GraphicsPath())
                        {
                            p.AddLine(q.Pt(.5f, .1f), q.Pt(.84f, .22f));
                            p.AddBezier(q.Pt(.84f, .22f), q.Pt(.84f, .6f), q.Pt(.68f, .8f), q.Pt(.5f, .92f));
                            p.AddBezier(q.Pt(.5f, .92f), q.Pt(.32f, .8f), q.Pt(.16f, .6f), q.Pt(.16f, .22f));
                            p.CloseFigure();
                            g.DrawPath(pen, p);
                        }
                        break;
                    case "user":
                        g.DrawEllipse(pen, q.R(.33f, .12f, .34f, .34f));
                        g.DrawArc(pen, q.R(.18f, .58f, .64f, .6f), 180, 180);
                        q.Lines(g, pen, .18f, .88f, .82f, .88f);
                        break;
                    case "logout":
                        q.Lines(g, pen, .5f, .16f, .2f, .16f, .2f, .84f, .5f, .84f);
                        q.Lines(g, pen, .42f, .5f, .88f, .5f);
                        q.Lines(g, pen, .72f, .34f, .88f, .5f, .72f, .66f);
                        break;
                    case "mail":
                        q.RoundRect(g, pen, .12f, .24f, .76f, .52f, .08f);
                        q.Lines(g, pen, .16f, .3f, .5f, .54f, .84f, .3f);
                        break;
                    case "scan":
                        q.Lines(g, pen, .14f, .36f, .14f, .14f, .36f, .14f);
                        q.Lines(g, pen, .64f, .14f, .86f, .14f, .86f, .36f);
                        q.Lines(g, pen, .86f, .64f, .86f, .86f, .64f, .86f);
                        q.Lines(g, pen, .36f, .86f, .14f, .86f, .14f, .64f);
                        q.Lines(g, pen, .28f, .5f, .72f, .5f);
                        break;
                    case "search":
                        g.DrawEllipse(pen, q.R(.16f, .16f, .54f, .54f));
                        q.Lines(g, pen, .63f, .63f, .86f, .86f);
                        break;
                    case "refresh":
                        g.DrawArc(pen, q.R(.18f, .18f, .64f, .64f), -30, 300);
                        q.Lines(g, pen, .4f, .07f, .52f, .18f, .4f, .29f);
                        break;
                    case "sliders":
                        for (int i = 0; i < 3; i++) q.Lines(g, pen, .12f, .25f + i * .25f, .88f, .25f + i * .25f);
                        q.Dot(g, br, .34f, .25f, .09f); q.Dot(g, br, .66f, .5f, .09f); q.Dot(g, br, .44f, .75f, .09f);
                        break;
                    case "list":
                        for (int i = 0; i < 3; i++)
                        {
                            q.Lines(g, pen, .36f, .26f + i * .24f, .88f, .26f + i * .24f);
                            q.Dot(g, br, .16f, .26f + i * .24f, .06f);
                        }
                        break;
                    case "clock":
                        g.DrawEllipse(pen, q.R(.12f, .12f, .76f, .76f));
                        q.Lines(g, pen, .5f, .28f, .5f, .5f, .68f, .5f);
                        break;
                    case "folder":
                        q.Poly(g, pen, .1f, .22f, .38f, .22f, .47f, .32f, .9f, .32f, .9f, .82f, .1f, .82f);
                        break;
                    case "files":
                        q.Lines(g, pen, .32f, .2f, .32f, .1f, .84f, .1f, .84f, .68f, .74f, .68f);
                        q.RoundRect(g, pen, .16f, .24f, .54f, .66f, .06f);
                        break;
                    case "trash":
                        q.Lines(g, pen, .14f, .24f, .86f, .24f);
                        q.Lines(g, pen, .38f, .24f, .41f, .12f, .59f, .12f, .62f, .24f);
                        q.Lines(g, pen, .22f, .24f, .3f, .9f, .7f, .9f, .78f, .24f);
                        q.Lines(g, pen, .42f, .4f, .43f, .74f);
                        q.Lines(g, pen, .58f, .4f, .57f, .74f);
                        break;
                    case "home":
                        q.Lines(g, pen, .1f, .5f, .5f, .14f, .9f, .5f);
                        q.Lines(g, pen, .2f, .42f, .2f, .88f, .8f, .88f, .8f, .42f);
                        q.Lines(g, pen, .42f, .88f, .42f, .64f, .58f, .64f, .58f, .88f);
                        break;
                    case "net":
                        g.DrawEllipse(pen, q.R(.12f, .12f, .76f, .76f));
                        g.DrawEllipse(pen, q.R(.33f, .12f, .34f, .76f));
                        q.Lines(g, pen, .12f, .5f, .88f, .5f);
                        break;
                    case "cpu":
                        q.RoundRect(g, pen, .26f, .26f, .48f, .48f, .06f);
                        g.DrawRectangle(pen, q.X + .41f * s, q.Y + .41f * s, .18f * s, .18f * s);
                        for (int i = 0; i < 3; i++)
                        {
                            float t = .38f + i * .12f;
                            q.Lines(g, pen, t, .26f, t, .1f); q.Lines(g, pen, t, .74f, t, .9f);
                            q.Lines(g, pen, .26f, t, .1f, t); q.Lines(g, pen, .74f, t, .9f, t);
                        }
                        break;
                    case "gpu":
                        q.RoundRect(g, pen, .08f, .24f, .84f, .5f, .06f);
                        g.DrawEllipse(pen, q.R(.24f, .35f, .28f, .28f));
                        q.Dot(g, br, .38f, .49f, .04f);
                        q.Lines(g, pen, .62f, .4f, .8f, .4f);
                        q.Lines(g, pen, .62f, .58f, .8f, .58f);
                        q.Lines(g, pen, .52f, .74f, .52f, .86f, .84f, .86f, .84f, .74f);
                        break;
                    case "gamepad":
                        q.RoundRect(g, pen, .08f, .28f, .84f, .48f, .22f);
                        q.Lines(g, pen, .22f, .52f, .38f, .52f);
                        q.Lines(g, pen, .3f, .44f, .3f, .6f);
                        q.Dot(g, br, .64f, .46f, .05f);
                        q.Dot(g, br, .76f, .58f, .05f);
                        break;
                    case "os":
                        g.FillRectangle(br, q.R(.14f, .14f, .33f, .33f));
                        g.FillRectangle(br, q.R(.53f, .14f, .33f, .33f));
                        g.FillRectangle(br, q.R(.14f, .53f, .33f, .33f));
                        g.FillRectangle(br, q.R(.53f, .53f, .33f, .33f));
                        break;
                }
            }
        }

        /// <summary>单位正方形坐标到像素的换算和几种常用笔画。</summary>
        struct Box
        {
            public float X, Y, S;

            public PointF Pt(float fx, float fy) { return new PointF(X + fx * S, Y + fy * S); }
            public RectangleF R(float fx, float fy, float fw, float fh) { return new RectangleF(X + fx * S, Y + fy * S, fw * S, fh * S); }

            PointF[] Pts(float[] xy)
            {
                var p = new PointF[xy.Length / 2];
                for (int i = 0; i < p.Length; i++) p[i] = Pt(xy[i * 2], xy[i * 2 + 1]);
                return p;
            }

            public void Lines(Graphics g, Pen pen, params float[] xy) { g.DrawLines(pen, Pts(xy)); }
            public void Poly(Graphics g, Pen pen, params float[] xy) { g.DrawPolygon(pen, Pts(xy)); }
            public void Dot(Graphics g, Brush b, float cx, float cy, float r) { g.FillEllipse(b, R(cx - r, cy - r, r * 2, r * 2)); }

            public void RoundRect(Graphics g, Pen pen, float fx, float fy, float fw, float fh, float fr)
            {
                RectangleF r = R(fx, fy, fw, fh);
                float d = Math.Max(1f, Math.Min(fr * S * 2, Math.Min(r.Width, r.Height)));
                using (var p = new GraphicsPath())
                {
                    p.AddArc(r.X, r.Y, d, d, 180, 90);
                    p.AddArc(r.Right - d, r.Y, d, d, 270, 90);
                    p.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
                    p.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
                    p.CloseFigure();
                    g.DrawPath(pen, p);
                }
            }

            /// <summary>实心四角星（同 Tier.Sparkle）。</summary>
            public void Spark(Graphics g, Brush b, float cx, float cy, float size)
            {
                float n = size * .3f;
                g.FillPolygon(b, Pts(new[] { cx, cy - size, cx + n, cy - n, cx + size, cy, cx + n, cy + n,
                                              cx, cy + size, cx - n, cy + n, cx - size, cy, cx - n, cy - n }));
            }
        }
    }

    /// <summary>品牌方块：蓝色渐变圆角底 + 白色粗体 S，自带背景，无光晕。</summary>
    internal static class Logo
    {
        public static void Draw(Graphics g, RectangleF box, int radius)
        {
            Rectangle r = Rectangle.Round(box);
            if (r.Width <= 0 || r.Height <= 0) return;
            Theme.FillRoundGrad(g, r, radius, Theme.Primary, Theme.PrimaryDark);
            Theme.StrokeRound(g, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1), radius, Color.FromArgb(60, 255, 255, 255));
            using (var p = new GraphicsPath())
            {
                p.AddString("S", Theme.Base.FontFamily, (int)FontStyle.Bold, box.Height * 0.58f, PointF.Empty, StringFormat.GenericTypographic);
                RectangleF b = p.GetBounds();
                using (var m = new Matrix())
                {
                    m.Translate(box.X + (box.Width - b.Width) / 2f - b.X, box.Y + (box.Height - b.Height) / 2f - b.Y);
                    p.Transform(m);
                }
                g.FillPath(Brushes.White, p);
            }
        }
    }
}
