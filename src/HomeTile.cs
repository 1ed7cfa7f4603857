using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 首页监控卡：标题、大号数值、说明行，下半部是最近 60 次采样的折线（-1 = 这一秒没有数值）。
    internal class HomeTile : CardPanel
    {
        public string Title = "", Value = "", Sub = "";
        public Color Accent = Theme.Primary;
        public List<float> History;
        public float Max;               // 0 = 按 100 与最高值中较大者自动缩放

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int pad = Theme.P(20), w = Width - pad * 2;
            Theme.DrawPx(g, Title, Theme.Bold, Theme.TextSub, new Rectangle(pad, Theme.P(16), w, Theme.P(20)), Theme.LeftMid);
            Theme.DrawPx(g, Value, Theme.FPx(28, FontStyle.Bold), Accent, new Rectangle(pad, Theme.P(40), w, Theme.P(40)), Theme.LeftMid);
            Theme.DrawPx(g, Sub, Theme.Small, Theme.TextFaint, new Rectangle(pad, Theme.P(82), w, Theme.P(18)), Theme.LeftMid);

            Rectangle chart = new Rectangle(pad, Math.Max(Theme.P(104), Height / 2), w, Height / 2 - pad);
            if (chart.Width < 4 || chart.Height < 4) return;
            using (var pen = new Pen(Theme.Border)) g.DrawLine(pen, chart.Left, chart.Bottom, chart.Right, chart.Bottom);
            if (History == null || History.Count == 0) return;
            int n = Math.Min(History.Count, MainForm.HomeHistLen), first = History.Count - n;
            float top = Max;
            if (top <= 0) { top = 100; for (int i = first; i < History.Count; i++) top = Math.Max(top, History[i]); }
            float step = chart.Width / (float)(MainForm.HomeHistLen - 1);
            var run = new List<PointF>();
            using (var pen = new Pen(Accent, Theme.PF(2f)) { LineJoin = LineJoin.Round })
            using (var dot = new SolidBrush(Accent))
            {
                for (int i = first; i <= History.Count; i++)
                {
                    float v = i < History.Count ? History[i] : -1;
                    if (v >= 0)
                    {
                        float x = chart.Right - (History.Count - 1 - i) * step;
                        float y = chart.Bottom - Math.Min(1f, v / top) * chart.Height;
                        run.Add(new PointF(x, y));
                        continue;
                    }
                    if (run.Count > 1) g.DrawLines(pen, run.ToArray());
                    else if (run.Count == 1) g.FillEllipse(dot, run[0].X - 2, run[0].Y - 2, 4, 4);
                    run.Clear();
                }
            }
        }
    }
}
