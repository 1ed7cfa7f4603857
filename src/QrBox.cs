/*
 * Draws an image scaled to fit and centered inside a white rounded rectangle, clipped to that
 * outline and finished with a border stroke.
 */
namespace DiskMate {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    // 图片框：白色圆角底 + 等比居中绘制图片 + 边框描边。
    internal class QrBox : Control {
        public Image Image;
        public QrBox() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
        }
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Clearing to the parent's color lets the area outside the rounded corners blend in;
            // with no image nothing else is drawn.
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            if (Image == null) return;
            using (GraphicsPath path = Theme.Round(new Rectangle(0, 0, Width, Height), 10)) {
                using (SolidBrush b = new SolidBrush(Color.White)) g.FillPath(b, path);
                g.SetClip(path);
                // Uniform fit: a 200×100 image in a 100×100 box gets scale 0.5 and is drawn 100×50
                // at y 25.
                float scale = Math.Min(Width / (float)Image.Width, Height / (float)Image.Height);
                int w = Math.Max(1, (int)(Image.Width * scale));
                int h = Math.Max(1, (int)(Image.Height * scale));
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(Image, new Rectangle((Width - w) / 2, (Height - h) / 2, w, h));
                g.ResetClip();
                using (Pen p = new Pen(Theme.Border)) g.DrawPath(p, path);
            }
        }
    }

}
