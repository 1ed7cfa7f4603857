using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 激活方式对话框的选择结果：Mode = key / kms / settings，Value = 去空格后的密钥或主机
    internal sealed class ActPick { public string Mode = ""; public string Value = ""; }

    // 激活方式单选卡片
    internal class ActOption : Control
    {
        public string Icon, Title, Desc, Mode;
        public bool Selected;
        public event EventHandler Picked;

        public ActOption()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent; Cursor = Cursors.Hand;
        }
        protected override void OnClick(EventArgs e) { base.OnClick(e); if (Picked != null) Picked(this, EventArgs.Empty); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            Theme.FillRound(g, r, Theme.P(12), Selected ? Theme.PrimarySoft : Theme.Surface);
            Theme.StrokeRound(g, r, Theme.P(12), Selected ? Theme.Primary : Theme.Border);
            int t = Theme.P(40);
            Rectangle tile = new Rectangle(Theme.P(12), (Height - t) / 2, t, t);
            Theme.FillRound(g, tile, Theme.P(10), Selected ? Theme.Surface : Theme.PrimarySoft);
            IconPainter.Draw(g, new RectangleF(tile.X + Theme.P(10), tile.Y + Theme.P(10), t - Theme.P(20), t - Theme.P(20)), Icon, Theme.Primary);
            int right = Width - Theme.P(12) - (Selected ? Theme.P(24) : 0);
            Theme.DrawPx(g, Title, Theme.FPx(12.5f, FontStyle.Bold), Selected ? Theme.Primary : Theme.Text,
                new Rectangle(Theme.P(64), Theme.P(10), right - Theme.P(64), Theme.P(20)), TextFormatFlags.Left);
            Theme.DrawPx(g, Desc, Theme.FPx(10.5f), Theme.TextSub,
                new Rectangle(Theme.P(64), Theme.P(32), right - Theme.P(64), Theme.P(18)), TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (Selected)
                IconPainter.Draw(g, new RectangleF(Width - Theme.P(12) - Theme.P(16), (Height - Theme.P(16)) / 2, Theme.P(16), Theme.P(16)), "check", Theme.Primary);
        }
    }

    // 识别页的一行信息：State 0 = 等待，2 = 正常，3 = 警告
    internal class ActInfoRow : Control
    {
        public string Title = "";
        public string Value = "";
        public int State;

        public ActInfoRow()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }
        public void Reset() { Value = ""; State = 0; Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            Rectangle r = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
            Theme.FillRound(g, r, Theme.P(10), Theme.SurfaceAlt);
            Theme.StrokeRound(g, r, Theme.P(10), Theme.Border);
            int d = Theme.P(8);
            using (SolidBrush b = new SolidBrush(State == 2 ? Theme.Low : State == 3 ? Theme.Mid : Theme.BorderStrong))
                g.FillEllipse(b, Theme.P(14), (Height - d) / 2, d, d);
            Theme.DrawPx(g, Title, Theme.FPx(11.5f), Theme.TextSub, new Rectangle(Theme.P(32), 0, Theme.P(110), Height), TextFormatFlags.VerticalCenter);
            Theme.DrawPx(g, Value, Theme.FPx(11.5f, FontStyle.Bold), State == 3 ? Theme.Mid : Theme.Text,
                new Rectangle(Theme.P(150), 0, Math.Max(1, Width - Theme.P(164)), Height),
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }
}
