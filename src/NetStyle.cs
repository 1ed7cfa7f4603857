using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DiskMate
{
    /// 品牌色与网络面板共用的形状（深浅两种主题都不变）
    internal static class NetStyle
    {
        public static readonly Color Blue1 = Color.FromArgb(96, 140, 255);
        public static readonly Color Blue2 = Color.FromArgb(36, 88, 224);
        public static readonly Color Violet = Color.FromArgb(139, 92, 246);

        /// 上边两角圆、下边直角
        public static GraphicsPath TopRound(Rectangle r, int radius)
        {
            int d = 2 * radius;
            GraphicsPath p = new GraphicsPath();
            p.AddArc(r.X, r.Y, d, d, 180, 90);
            p.AddArc(r.Right - d, r.Y, d, d, 270, 90);
            p.AddLine(r.Right, r.Bottom, r.X, r.Bottom);
            p.CloseFigure();
            return p;
        }

        /// 卡片阴影：三层，size = 三层透明度之和（同 CardPanel）
        public static void Shadow(Graphics g, Rectangle r, int radius, int size)
        {
            for (int i = 3; i >= 1; i--)
                Theme.FillRound(g, new Rectangle(r.X - i, r.Y - i + 2, r.Width + 2 * i, r.Height + 2 * i), radius + i, Color.FromArgb(Math.Max(1, size / 3), 20, 40, 90));
        }
    }
}
