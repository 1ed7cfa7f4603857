using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    public partial class MainForm
    {
        // 一条自启动项：注册表 Run 值，或「启动」文件夹里的文件；已关闭的来自备份 index.txt
        sealed class StartItem
        {
            public string Name, Command, Source, KeyPath, FilePath;
            public bool Enabled, Hklm, Wow64, IsFolder;
        }
    }

    // 添加启动项弹窗的输入框：圆角框 + 左侧说明文字 + 无边框 TextBox；Flash > 0 时框线变红
    internal class StartField : NetInput
    {
        public string Caption = "";
        public double Flash;

        public StartField(string icon, string caption) : base(icon)
        {
            Caption = caption;
        }

        int CapX { get { return string.IsNullOrEmpty(Icon) ? Theme.P(14) : Theme.P(38); } }
        int CapW { get { return string.IsNullOrEmpty(Caption) ? 0 : Theme.P(50); } }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Box != null && CapW > 0)
                Box.SetBounds(Box.Left + CapW, Box.Top, Math.Max(Theme.P(40), Box.Width - CapW), Box.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            if (CapW > 0)
                Theme.DrawPx(g, Caption, Theme.FPx(12f, FontStyle.Bold), Theme.TextSub, new Rectangle(CapX, 0, CapW, Height), TextFormatFlags.VerticalCenter);
            if (Flash > 0)
                using (Pen p = new Pen(Color.FromArgb((int)(255 * Math.Min(1, Flash)), Theme.High), Math.Max(1.5f, Theme.PF(1.6f))))
                using (GraphicsPath path = Theme.Round(new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1)), Theme.P(10)))
                    g.DrawPath(p, path);
        }
    }

    // 程序图标瓦：有 Image 画图标，没有就画 "bolt"；Glow 是外圈的呼吸光
    internal class StartIconBox : MainForm.PcIconTile
    {
        public Image Image;
        public double Glow;

        public StartIconBox()
        {
            Icon = "bolt";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            if (Image != null)
            {
                Theme.FillRound(g, r, Theme.P(18), Soft);
                int pad = Math.Max(Theme.P(6), Width / 5);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(Image, new Rectangle(pad, pad, Width - pad * 2, Height - pad * 2));
            }
            if (Glow > 0)
                using (Pen p = new Pen(Color.FromArgb((int)(150 * Math.Min(1, Glow)), Accent), Math.Max(1.5f, Theme.PF(2f))))
                using (GraphicsPath path = Theme.Round(new Rectangle(1, 1, Math.Max(1, Width - 3), Math.Max(1, Height - 3)), Theme.P(18)))
                    g.DrawPath(p, path);
        }
    }
}
