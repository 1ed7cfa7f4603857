using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace DiskMate
{
    internal enum TierKind { Normal, Vip, Pro, Free = Normal }

    internal enum LogKind { Info, Ok, Warn, Err, Click, Data, Nav, System, Vip, Bad = Err }

    internal enum BtnKind { Primary, Secondary, Ghost, Danger, Link }

    internal enum BannerKind { Info, Success, Warn, Error }

    /// <summary>缩放、字体、两套配色、文字与圆角绘制的公共入口。</summary>
    internal static class Theme
    {
        static float scale;

        static Theme()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero)) scale = g.DpiX / 96f;
        }

        public static int P(int designPx) { return (int)Math.Round(designPx * scale, MidpointRounding.AwayFromZero); }
        public static float PF(float f) { return f * scale; }
        public static Point Pt(int x, int y) { return new Point(P(x), P(y)); }
        public static Size Sz(int w, int h) { return new Size(P(w), P(h)); }

        /// <summary>设计尺寸换算后，保证带边框的窗口放得进工作区。</summary>
        public static Size WindowSize(int w, int h)
        {
            Size s = Sz(w, h);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Size fb = SystemInformation.FrameBorderSize;
            return new Size(Math.Min(s.Width, area.Width - 2 * fb.Width),
                            Math.Min(s.Height, area.Height - 2 * fb.Height - SystemInformation.CaptionHeight));
        }

        // ---------------- 字体：按 (字号, 样式) 缓存，调用方不释放 ----------------
        const string Family = "Microsoft YaHei UI";
        static readonly Dictionary<string, Font> pxFonts = new Dictionary<string, Font>();
        static readonly Dictionary<string, Font> ptFonts = new Dictionary<string, Font>();
        static Font mono;

        public static Font FPx(float px, FontStyle style = FontStyle.Regular)
        {
            string k = px.ToString("R") + "|" + (int)style;
            Font f;
            if (!pxFonts.TryGetValue(k, out f)) pxFonts[k] = f = new Font(Family, px * scale, style, GraphicsUnit.Pixel);
            return f;
        }

        public static Font F(float pt, FontStyle style = FontStyle.Regular)
        {
            string k = pt.ToString("R") + "|" + (int)style;
            Font f;
            if (!ptFonts.TryGetValue(k, out f)) ptFonts[k] = f = new Font(Family, pt, style, GraphicsUnit.Point);
            return f;
        }

        public static Font Base { get { return FPx(12); } }
        public static Font Small { get { return FPx(11); } }
        public static Font SmallBold { get { return FPx(11, FontStyle.Bold); } }
        public static Font Bold { get { return FPx(12, FontStyle.Bold); } }
        public static Font H1 { get { return FPx(22, FontStyle.Bold); } }
        public static Font H2 { get { return FPx(15, FontStyle.Bold); } }
        public static Font Num { get { return FPx(20, FontStyle.Bold); } }
        public static Font Mono { get { return mono ?? (mono = new Font("Consolas", 9f)); } }

        // ---------------- 配色（开局浅色） ----------------
        public static Color Bg = Color.FromArgb(244, 246, 250);
        public static Color Sidebar = Color.FromArgb(250, 251, 254);
        public static Color Surface = Color.FromArgb(255, 255, 255);
        public static Color SurfaceAlt = Color.FromArgb(246, 248, 252);
        public static Color Primary = Color.FromArgb(51, 112, 255);
        public static Color PrimaryDark = Color.FromArgb(36, 88, 224);
        public static Color PrimarySoft = Color.FromArgb(235, 241, 255);
        public static Color Text = Color.FromArgb(24, 30, 42);
        public static Color TextSub = Color.FromArgb(84, 94, 112);
        public static Color TextFaint = Color.FromArgb(140, 150, 168);
        public static Color Border = Color.FromArgb(229, 233, 241);
        public static Color BorderStrong = Color.FromArgb(206, 213, 225);
        public static Color Low = Color.FromArgb(18, 160, 106);
        public static Color LowSoft = Color.FromArgb(231, 248, 240);
        public static Color Mid = Color.FromArgb(224, 132, 12);
        public static Color MidSoft = Color.FromArgb(253, 244, 226);
        public static Color High = Color.FromArgb(229, 72, 77);
        public static Color HighSoft = Color.FromArgb(253, 236, 237);

        static readonly int[][] light =
        {
            new[] { 244, 246, 250 }, new[] { 250, 251, 254 }, new[] { 255, 255, 255 }, new[] { 246, 248, 252 },
            new[] { 51, 112, 255 }, new[] { 36, 88, 224 }, new[] { 235, 241, 255 },
            new[] { 24, 30, 42 }, new[] { 84, 94, 112 }, new[] { 140, 150, 168 },
            new[] { 229, 233, 241 }, new[] { 206, 213, 225 },
            new[] { 18, 160, 106 }, new[] { 231, 248, 240 }, new[] { 224, 132, 12 }, new[] { 253, 244, 226 },
            new[] { 229, 72, 77 }, new[] { 253, 236, 237 }
        };
        static readonly int[][] dark =
        {
            new[] { 17, 20, 27 }, new[] { 21, 25, 33 }, new[] { 26, 30, 40 }, new[] { 33, 38, 50 },
            new[] { 84, 136, 255 }, new[] { 56, 108, 232 }, new[] { 30, 42, 74 },
            new[] { 230, 234, 242 }, new[] { 160, 170, 188 }, new[] { 112, 122, 140 },
            new[] { 46, 53, 68 }, new[] { 62, 72, 92 },
            new[] { 56, 196, 128 }, new[] { 22, 52, 42 }, new[] { 240, 170, 60 }, new[] { 60, 46, 22 },
            new[] { 240, 96, 100 }, new[] { 64, 30, 34 }
        };

        public static bool Anim = true;
        public static bool Dark { get; private set; }

        static Color[] Current()
        {
            return new[] { Bg, Sidebar, Surface, SurfaceAlt, Primary, PrimaryDark, PrimarySoft, Text, TextSub, TextFaint,
                           Border, BorderStrong, Low, LowSoft, Mid, MidSoft, High, HighSoft };
        }

        /// <summary>换整套配色，返回「旧值 → 新值」供 Repaint 替换已建好的控件。</summary>
        public static Dictionary<Color, Color> SwitchPalette(bool toDark)
        {
            Color[] from = Current();
            int[][] src = toDark ? dark : light;
            Color[] to = new Color[src.Length];
            var map = new Dictionary<Color, Color>();
            for (int i = 0; i < src.Length; i++)
            {
                to[i] = Color.FromArgb(src[i][0], src[i][1], src[i][2]);
                map[from[i]] = to[i];
            }
            Bg = to[0]; Sidebar = to[1]; Surface = to[2]; SurfaceAlt = to[3];
            Primary = to[4]; PrimaryDark = to[5]; PrimarySoft = to[6];
            Text = to[7]; TextSub = to[8]; TextFaint = to[9]; Border = to[10]; BorderStrong = to[11];
            Low = to[12]; LowSoft = to[13]; Mid = to[14]; MidSoft = to[15]; High = to[16]; HighSoft = to[17];
            Dark = toDark;
            return map;
        }

        /// <summary>把 root 及其子控件上出现在 map 里的颜色（含公开 Color 字段）换掉。</summary>
        public static void Repaint(Control root, Dictionary<Color, Color> map)
        {
            if (root == null || map == null) return;
            Color c;
            if (map.TryGetValue(root.BackColor, out c)) root.BackColor = c;
            if (map.TryGetValue(root.ForeColor, out c)) root.ForeColor = c;
            foreach (FieldInfo fi in root.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (fi.FieldType != typeof(Color) || fi.IsInitOnly) continue;
                if (map.TryGetValue((Color)fi.GetValue(root), out c)) fi.SetValue(root, c);
            }
            root.Invalidate();
            Control[] all = new Control[root.Controls.Count];
            root.Controls.CopyTo(all, 0);
            foreach (Control k in all) Repaint(k, map);
        }

        // ---------------- 文字 ----------------
        public static readonly TextFormatFlags Center = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
        public static readonly TextFormatFlags LeftMid = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;

        static StringFormat Format(TextFormatFlags flags)
        {
            var sf = (StringFormat)StringFormat.GenericTypographic.Clone();
            sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            if ((flags & TextFormatFlags.WordBreak) == 0) sf.FormatFlags |= StringFormatFlags.NoWrap;
            sf.Alignment = (flags & TextFormatFlags.HorizontalCenter) != 0 ? StringAlignment.Center
                : (flags & TextFormatFlags.Right) != 0 ? StringAlignment.Far : StringAlignment.Near;
            sf.LineAlignment = (flags & TextFormatFlags.VerticalCenter) != 0 ? StringAlignment.Center
                : (flags & TextFormatFlags.Bottom) != 0 ? StringAlignment.Far : StringAlignment.Near;
            if ((flags & TextFormatFlags.EndEllipsis) != 0) sf.Trimming = StringTrimming.EllipsisCharacter;
            return sf;
        }

        /// <summary>GDI+ 画字，颜色的 alpha 生效（淡入淡出用）。</summary>
        public static void DrawPx(Graphics g, string text, Font font, Color color, Rectangle r, TextFormatFlags flags)
        {
            if (string.IsNullOrEmpty(text) || r.Width <= 0 || r.Height <= 0) return;
            using (var sf = Format(flags))
            using (var b = new SolidBrush(color))
                g.DrawString(text, font, b, r, sf);
        }

        public static int MeasurePx(Graphics g, string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            using (var sf = Format(TextFormatFlags.Default))
                return (int)Math.Ceiling(g.MeasureString(text, font, new PointF(0, 0), sf).Width);
        }

        /// <summary>字号（pt）每次减 0.5 直到放得下或到 6pt。</summary>
        public static void FitText(Graphics g, string text, float size, FontStyle style, Color color, Rectangle r, TextFormatFlags flags)
        {
            Font f = F(size, style);
            while (size > 6f && MeasurePx(g, text, f) > r.Width)
            {
                size -= 0.5f;
                f = F(size, style);
            }
            DrawPx(g, text, f, color, r, flags | TextFormatFlags.EndEllipsis);
        }

        // ---------------- 圆角 ----------------
        public static GraphicsPath Round(Rectangle r, int radius)
        {
            var p = new GraphicsPath();
            radius = Math.Min(radius, Math.Min(r.Width, r.Height) / 2);
            if (radius <= 0) { p.AddRectangle(r); return p; }
            int d = radius * 2;
            p.AddArc(r.X, r.Y, d, d, 180, 90);
            p.AddArc(r.Right - d, r.Y, d, d, 270, 90);
            p.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            p.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
            p.CloseFigure();
            return p;
        }

        public static void FillRound(Graphics g, Rectangle r, int radius, Color c)
        {
            using (var p = Round(r, radius))
            using (var b = new SolidBrush(c))
                g.FillPath(b, p);
        }

        public static void StrokeRound(Graphics g, Rectangle r, int radius, Color c)
        {
            using (var p = Round(r, radius))
            using (var pen = new Pen(c, 1f))
                g.DrawPath(pen, p);
        }

        public static void FillRoundGrad(Graphics g, Rectangle r, int radius, Color from, Color to)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            using (var p = Round(r, radius))
            using (var b = new LinearGradientBrush(r, from, to, LinearGradientMode.Vertical))
                g.FillPath(b, p);
        }

        public static void StrokeRoundGrad(Graphics g, Rectangle r, int radius, Color a, Color b)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            using (var p = Round(r, radius))
            using (var br = new LinearGradientBrush(r, a, b, LinearGradientMode.ForwardDiagonal))
            using (var pen = new Pen(br, 1f))
                g.DrawPath(pen, p);
        }

        // ---------------- 数值 ----------------
        public static string Fmt(long bytes)
        {
            if (bytes < 1024) return bytes + " B";
            string[] units = { "KB", "MB", "GB", "TB" };
            double v = bytes / 1024.0;
            int i = 0;
            while (v >= 1024 && i < units.Length - 1) { v /= 1024; i++; }
            return v.ToString("0.0") + " " + units[i];
        }

        public static Color RiskColor(int risk) { return risk <= 0 ? Low : risk == 1 ? Mid : High; }
        public static Color RiskSoft(int risk) { return risk <= 0 ? LowSoft : risk == 1 ? MidSoft : HighSoft; }
        public static string RiskText(int risk) { return I18n.T(risk <= 0 ? "risk.low" : risk == 1 ? "risk.mid" : "risk.high"); }
    }
}
