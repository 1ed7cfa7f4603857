using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>清理前确认：列出所选项目、预计释放空间与中 / 高风险提示。</summary>
    internal class ConfirmDialog : DialogShell
    {
        public static bool ShowClean(IWin32Window owner, List<CleanItem> items, long totalBytes, int midCount, int highCount)
        {
            using (ConfirmDialog d = new ConfirmDialog()) { d.Build(items, totalBytes, midCount, highCount); return d.ShowDialog(owner) == DialogResult.OK; }
        }

        internal static Label Lbl(Control into, string text, Font f, Color c, int x, int y, int w, int h)
        {
            Label l = new Label { AutoSize = false, Bounds = new Rectangle(x, y, w, h), Font = f, ForeColor = c, Text = text, UseMnemonic = false };
            into.Controls.Add(l);
            return l;
        }

        void Build(List<CleanItem> items, long total, int mid, int high)
        {
            int W = Theme.P(560), pad = Theme.P(28), lw = W - pad * 2, rh = Theme.P(30);
            Text = I18n.F("clean.title", items.Count);
            MainForm.PcIconTile ico = new MainForm.PcIconTile();
            ico.Icon = "warning";
            ico.Accent = high > 0 ? Theme.High : mid > 0 ? Theme.Mid : Theme.Primary;
            ico.Soft = high > 0 ? Theme.HighSoft : mid > 0 ? Theme.MidSoft : Theme.PrimarySoft;
            ico.SetBounds(pad, pad, Theme.P(46), Theme.P(46));
            Controls.Add(ico);
            Lbl(this, Text, Theme.FPx(15f, FontStyle.Bold), Theme.Text, Theme.P(88), Theme.P(28), W - Theme.P(116), Theme.P(28));
            Lbl(this, I18n.F("clean.sub", Theme.Fmt(total)), Theme.FPx(12f), Theme.TextSub, Theme.P(88), Theme.P(56), W - Theme.P(116), Theme.P(22));

            int y = Theme.P(92), listH = Math.Min(Theme.P(216), Math.Max(1, items.Count) * rh);
            Panel host = new Panel { BackColor = Theme.SurfaceAlt, Bounds = new Rectangle(pad, y, lw, listH) };
            Controls.Add(host);
            ScrollPanel sp = new ScrollPanel { BackColor = Theme.SurfaceAlt, AutoScroll = true };
            sp.SetBounds(0, 0, lw + SystemInformation.VerticalScrollBarWidth, listH);
            host.Controls.Add(sp);
            Control rows = new Control { BackColor = Theme.SurfaceAlt, Bounds = new Rectangle(0, 0, lw, items.Count * rh) };
            rows.Paint += delegate(object s, PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                int sw = Theme.P(90), rw = Theme.P(64);
                for (int i = 0; i < items.Count; i++)
                {
                    int ry = i * rh;
                    if (ry + rh < e.ClipRectangle.Top || ry > e.ClipRectangle.Bottom) continue;
                    CleanItem it = items[i];
                    Theme.DrawPx(g, it.Name, Theme.Base, Theme.Text, new Rectangle(Theme.P(12), ry, lw - Theme.P(24) - sw - rw, rh), Theme.LeftMid);
                    Theme.DrawPx(g, Theme.Fmt(it.Size), Theme.Base, Theme.TextSub, new Rectangle(lw - Theme.P(12) - rw - sw, ry, sw, rh), TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    Theme.DrawPx(g, Theme.RiskText(it.Risk), Theme.SmallBold, Theme.RiskColor(it.Risk), new Rectangle(lw - Theme.P(12) - rw, ry, rw, rh), Theme.Center);
                    if (i > 0) using (Pen p = new Pen(Theme.Border)) g.DrawLine(p, Theme.P(12), ry, lw - Theme.P(12), ry);
                }
            };
            sp.Controls.Add(rows);
            new FlatScrollbar(host, new PanelSource(sp));
            y += listH + Theme.P(14);

            List<KeyValuePair<string, Color>> warns = new List<KeyValuePair<string, Color>>();
            if (high > 0) warns.Add(new KeyValuePair<string, Color>(I18n.F("clean.warnHigh", high), Theme.High));
            if (mid > 0) warns.Add(new KeyValuePair<string, Color>(I18n.F("clean.warnMid", mid), Theme.Mid));
            if (warns.Count == 0) warns.Add(new KeyValuePair<string, Color>(I18n.T("clean.allLow"), Theme.Low));
            warns.Add(new KeyValuePair<string, Color>(I18n.T("clean.tip"), Theme.TextFaint));
            for (int i = 0; i < warns.Count; i++)
            {
                Font f = i == warns.Count - 1 ? Theme.Small : Theme.FPx(12f, FontStyle.Bold);
                int h = TextRenderer.MeasureText(warns[i].Key, f, new Size(lw, int.MaxValue), TextFormatFlags.WordBreak).Height + Theme.P(4);
                Lbl(this, warns[i].Key, f, warns[i].Value, pad, y, lw, h);
                y += h + Theme.P(4);
            }

            y += Theme.P(14);
            FlatButton cb = new FlatButton { Kind = BtnKind.Secondary, Text = I18n.T("clean.stay") };
            cb.SetBounds(W - pad - Theme.P(96), y, Theme.P(96), Theme.P(40));
            cb.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(cb);
            FlatButton ok = new FlatButton { Kind = high > 0 ? BtnKind.Danger : BtnKind.Primary, Text = I18n.T("clean.go") };
            ok.SetBounds(cb.Left - Theme.P(12) - Theme.P(132), y, Theme.P(132), Theme.P(40));
            ok.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            Controls.Add(ok);
            ClientSize = new Size(W, y + Theme.P(40) + Theme.P(22));
        }
    }

    /// <summary>关闭窗口时的选择：缩小到托盘（Yes）/ 退出程序（No）；× 或 Esc 取消。</summary>
    internal class ExitDialog : DialogShell
    {
        public ExitDialog()
        {
            int W = Theme.P(540), pad = Theme.P(28), gap = Theme.P(16);
            Text = I18n.T("exit.title");
            ConfirmDialog.Lbl(this, Text, Theme.FPx(15f, FontStyle.Bold), Theme.Text, pad, Theme.P(26), W - pad - Theme.P(70), Theme.P(28));
            ConfirmDialog.Lbl(this, I18n.T("exit.sub"), Theme.FPx(12f), Theme.TextSub, pad, Theme.P(56), W - pad - Theme.P(70), Theme.P(22));
            FlatButton close = new FlatButton { Kind = BtnKind.Ghost, Icon = "close", Text = "" };
            close.SetBounds(W - Theme.P(18) - Theme.P(32), Theme.P(18), Theme.P(32), Theme.P(32));
            close.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(close);
            int cw = (W - pad * 2 - gap) / 2, top = Theme.P(96), ch = Theme.P(150);
            AddCard(new Rectangle(pad, top, cw, ch), "clock", "exit.min", "exit.minSub", "exit.minSub2", DialogResult.Yes);
            AddCard(new Rectangle(pad + cw + gap, top, cw, ch), "logout", "exit.quit", "exit.quitSub", "exit.quitSub2", DialogResult.No);
            int ty = top + ch + Theme.P(14);
            ConfirmDialog.Lbl(this, I18n.T("exit.tip"), Theme.Small, Theme.TextFaint, pad, ty, W - pad * 2, Theme.P(20));
            ClientSize = new Size(W, ty + Theme.P(20) + Theme.P(24));
        }

        void AddCard(Rectangle r, string icon, string title, string sub, string sub2, DialogResult result)
        {
            ExitCard c = new ExitCard { Bounds = r, Title = I18n.T(title), Sub = I18n.T(sub), Sub2 = I18n.T(sub2) };
            c.Tile.Icon = icon;
            c.Click += (s, e) => { DialogResult = result; Close(); };
            Controls.Add(c);
        }

        class ExitCard : Control
        {
            public readonly MainForm.PcIconTile Tile = new MainForm.PcIconTile();
            public string Title = "", Sub = "", Sub2 = "";
            bool hover;

            public ExitCard()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Theme.Surface;
                Cursor = Cursors.Hand;
                Tile.SetBounds(Theme.P(18), Theme.P(18), Theme.P(46), Theme.P(46));
                Tile.Cursor = Cursors.Hand;
                Tile.Click += (s, e) => OnClick(e);
                Tile.MouseEnter += (s, e) => Hover();
                Tile.MouseLeave += (s, e) => Hover();
                Controls.Add(Tile);
            }

            void Hover()
            {
                bool h = ClientRectangle.Contains(PointToClient(Cursor.Position));
                if (h == hover) return;
                hover = h;
                BackColor = h ? Theme.PrimarySoft : Theme.Surface;
                Tile.Soft = h ? Theme.Surface : Theme.PrimarySoft;
                Invalidate(true);
            }

            protected override void OnMouseEnter(EventArgs e) { Hover(); base.OnMouseEnter(e); }
            protected override void OnMouseLeave(EventArgs e) { Hover(); base.OnMouseLeave(e); }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
                Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
                Theme.FillRound(g, r, Theme.P(14), hover ? Theme.PrimarySoft : Theme.Surface);
                Theme.StrokeRound(g, r, Theme.P(14), hover ? Theme.Primary : Theme.Border);
                int x = Theme.P(18), w = Width - Theme.P(36);
                Theme.DrawPx(g, Title, Theme.FPx(14f, FontStyle.Bold), Theme.Text, new Rectangle(x, Theme.P(74), w, Theme.P(24)), Theme.LeftMid);
                Theme.DrawPx(g, Sub, Theme.FPx(12f), Theme.TextSub, new Rectangle(x, Theme.P(100), w, Theme.P(20)), Theme.LeftMid);
                Theme.DrawPx(g, Sub2, Theme.Small, Theme.TextFaint, new Rectangle(x, Theme.P(120), w, Theme.P(18)), Theme.LeftMid);
            }
        }
    }

    /// <summary>页头左侧的页面图标块。</summary>
    internal class PageMark : MainForm.PcIconTile { }

    /// <summary>设置页标题旁的图标块。</summary>
    internal class SetGlyph : MainForm.PcIconTile { public SetGlyph() { Icon = "sliders"; } }
}
