using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>清理项列表：自绘四列（勾选 + 名称、类别、大小、风险），点击勾选框切换并触发 CheckedChanged。</summary>
    internal class ItemList : ListView
    {
        public int SortColumn = 2;
        public bool SortDesc = true;
        public event EventHandler CheckedChanged;
        FlatScrollbar bar;
        ListViewSource src;

        public ItemList()
        {
            View = View.Details;
            FullRowSelect = true;
            MultiSelect = false;
            HideSelection = false;
            OwnerDraw = true;
            BorderStyle = BorderStyle.None;
            HeaderStyle = ColumnHeaderStyle.Clickable;
            BackColor = Theme.Surface;
            ForeColor = Theme.Text;
            Font = Theme.Base;
            SmallImageList = new ImageList { ImageSize = new Size(1, Theme.P(40)) };
            SmallImageList.Images.Add(new Bitmap(1, Theme.P(40)));
            Columns.Add(I18n.T("col.name"), Theme.P(240));
            Columns.Add(I18n.T("col.cat"), Theme.P(100));
            Columns.Add(I18n.T("col.size"), Theme.P(104), HorizontalAlignment.Right);
            Columns.Add(I18n.T("col.risk"), Theme.P(88), HorizontalAlignment.Center);
        }

        Rectangle BoxRect(Rectangle row)
        {
            return new Rectangle(row.X + Theme.P(10), row.Y + (row.Height - Theme.P(16)) / 2, Theme.P(16), Theme.P(16));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ListViewItem row = GetItemAt(e.X, e.Y);
            CleanItem it = row == null ? null : row.Tag as CleanItem;
            if (it == null || e.Button != MouseButtons.Left) return;
            Rectangle box = BoxRect(row.Bounds);
            if (e.X < box.Right + Theme.P(6))
            {
                it.Checked = !it.Checked;
                Invalidate();
                if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle b = e.Bounds;
            using (SolidBrush bg = new SolidBrush(Theme.Surface)) g.FillRectangle(bg, b);
            string t = e.Header.Text + (e.ColumnIndex == SortColumn ? (SortDesc ? " ▼" : " ▲") : "");
            Theme.DrawPx(g, t, Theme.FPx(11.5f), Theme.TextFaint, new Rectangle(b.X + Theme.P(8), b.Y, b.Width - Theme.P(16), b.Height),
                ListHead.Align(e.Header.TextAlign) | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            using (Pen p = new Pen(Theme.Border)) g.DrawLine(p, b.Left, b.Bottom - 1, b.Right, b.Bottom - 1);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e) { e.DrawDefault = false; }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle b = e.Bounds;
            if (e.ColumnIndex == 0) b.Width = Columns[0].Width;
            using (SolidBrush bg = new SolidBrush(e.Item.Selected ? Theme.PrimarySoft : Theme.Surface)) g.FillRectangle(bg, b);
            if (b.Width < Theme.P(24)) return;
            CleanItem it = e.Item.Tag as CleanItem;
            int risk = it == null ? 0 : it.Risk;
            string text = e.SubItem.Text;
            Rectangle inner = new Rectangle(b.X + Theme.P(8), b.Y, b.Width - Theme.P(16), b.Height);
            switch (e.ColumnIndex)
            {
                case 0:
                    Rectangle box = BoxRect(b);
                    if (it != null && it.Checked)
                    {
                        Theme.FillRound(g, box, Theme.P(4), Theme.Primary);
                        IconPainter.Draw(g, new RectangleF(box.X + Theme.P(2), box.Y + Theme.P(2), box.Width - Theme.P(4), box.Height - Theme.P(4)), "check", Color.White);
                    }
                    else
                    {
                        Theme.FillRound(g, box, Theme.P(4), Theme.Surface);
                        Theme.StrokeRound(g, box, Theme.P(4), Theme.BorderStrong);
                    }
                    Theme.DrawPx(g, text, Theme.Base, Theme.Text, new Rectangle(box.Right + Theme.P(10), b.Y, Math.Max(1, b.Right - box.Right - Theme.P(14)), b.Height), Theme.LeftMid);
                    break;
                case 1:
                    Theme.DrawPx(g, text, Theme.Base, Theme.TextSub, inner, Theme.LeftMid);
                    break;
                case 2:
                    Theme.DrawPx(g, text, Theme.Bold, Theme.Text, inner, TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    break;
                default:
                    int pw = Math.Min(b.Width - Theme.P(12), Theme.P(56));
                    Rectangle pill = new Rectangle(b.X + (b.Width - pw) / 2, b.Y + (b.Height - Theme.P(24)) / 2, pw, Theme.P(24));
                    Theme.FillRound(g, pill, pill.Height / 2, Theme.RiskSoft(risk));
                    Theme.DrawPx(g, text, Theme.Small, Theme.RiskColor(risk), pill, Theme.Center);
                    break;
            }
        }

        /// <summary>贴在宿主面板里：原生滚动条推出右缘之外，改用自绘细滚动条。</summary>
        public void AttachHost(Panel host)
        {
            Dock = DockStyle.None;
            EventHandler fit = delegate
            {
                Bounds = new Rectangle(0, 0, host.ClientSize.Width + SystemInformation.VerticalScrollBarWidth, host.ClientSize.Height);
            };
            fit(host, EventArgs.Empty);
            host.Resize += fit;
            src = new ListViewSource(this);
            bar = new FlatScrollbar(host, src);
        }

        public string TestScrollProbe()
        {
            if (bar == null) return "scroll: 未挂载";
            bar.Sync();
            int start = src.Position();
            src.ScrollTo(src.Maximum()); int bottom = src.Position();
            src.ScrollTo(0); int top = src.Position();
            return "scroll: pos=" + start + " max=" + src.Maximum() + " 到底=" + bottom + " 回顶=" + top + " overlay=" + (bar.Visible ? "显示" : "隐藏")
                + " " + bar.Bounds + " host=" + Parent.Bounds + " list=" + Bounds + " rows=" + Items.Count;
        }
    }

    internal interface IScrollSource
    {
        int Position();
        int Maximum();
        int Page();
        void ScrollTo(int pos);
    }

    /// <summary>ScrollPanel 的滚动量（像素）。</summary>
    internal class PanelSource : IScrollSource
    {
        readonly ScrollPanel p;
        public PanelSource(ScrollPanel p) { this.p = p; }
        public int Position() { return -p.AutoScrollPosition.Y; }
        public int Maximum() { return Math.Max(0, p.DisplayRectangle.Height - p.ClientSize.Height); }
        public int Page() { return p.ClientSize.Height; }
        public void ScrollTo(int pos) { p.SetScroll(pos); }
    }

    /// <summary>ListView 的滚动量（行）。</summary>
    internal class ListViewSource : IScrollSource
    {
        readonly ListView lv;
        public ListViewSource(ListView lv) { this.lv = lv; }
        public int Page()
        {
            if (lv.Items.Count == 0) return 1;
            int rowH = Math.Max(1, lv.Items[0].Bounds.Height);
            ListViewItem top = lv.TopItem;
            return Math.Max(1, (lv.ClientSize.Height - (top == null ? 0 : top.Bounds.Top)) / rowH);
        }
        public int Position() { ListViewItem top = lv.TopItem; return top == null ? 0 : top.Index; }
        public int Maximum() { return Math.Max(0, lv.Items.Count - Page()); }
        public void ScrollTo(int pos)
        {
            if (lv.Items.Count == 0) return;
            lv.TopItem = lv.Items[Math.Max(0, Math.Min(Maximum(), pos))];
        }
    }

    /// <summary>多行 TextBox 的滚动量（行）。</summary>
    internal class TextBoxSource : IScrollSource
    {
        readonly TextBox tb;
        readonly int y0;
        public TextBoxSource(TextBox tb) { this.tb = tb; y0 = tb.GetPositionFromCharIndex(0).Y; }
        int LineH()
        {
            int i = tb.GetFirstCharIndexFromLine(1);
            int h = i > 0 ? Math.Abs(tb.GetPositionFromCharIndex(i).Y - tb.GetPositionFromCharIndex(0).Y) : 0;
            return h > 0 ? h : tb.Font.Height;
        }
        public int Position() { return (int)Math.Round(Math.Abs(tb.GetPositionFromCharIndex(0).Y - y0) / (double)LineH()); }
        public int Page() { return Math.Max(1, tb.ClientSize.Height / LineH()); }
        public int Maximum() { return Math.Max(0, tb.GetLineFromCharIndex(tb.TextLength) + 1 - Page()); }
        public void ScrollTo(int n)
        {
            tb.SelectionStart = tb.TextLength; tb.ScrollToCaret();
            int c = tb.GetFirstCharIndexFromLine(Math.Max(0, n));
            tb.SelectionStart = c < 0 ? tb.TextLength : c; tb.ScrollToCaret();
        }
    }

    /// <summary>细滚动条：把自己放进宿主右缘，内容可滚动时才显示；拖动滑块或点轨道翻页。</summary>
    internal class FlatScrollbar : Control
    {
        readonly Control host;
        readonly IScrollSource src;
        readonly Timer timer;
        bool hover, drag;
        int dragOff;

        public FlatScrollbar(Control host, IScrollSource src)
        {
            this.host = host;
            this.src = src;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            host.Controls.Add(this);
            BringToFront();
            Place();
            host.Resize += (s, e) => Place();
            timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) => { if (host.Visible) Sync(); };
            timer.Start();
            Sync();
        }

        void Place() { SetBounds(host.ClientSize.Width - Theme.P(10), 0, Theme.P(10), host.ClientSize.Height); }

        public void Sync()
        {
            Visible = src.Maximum() > 0;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }

        Rectangle Thumb()
        {
            int max = src.Maximum(), page = Math.Max(1, src.Page());
            int h = Math.Min(Height, Math.Max(Theme.P(30), (int)((long)Height * page / (max + page))));
            int y = max > 0 ? (int)((long)(Height - h) * Math.Min(max, src.Position()) / max) : 0;
            return new Rectangle((Width - Theme.P(4)) / 2, y, Theme.P(4), h);
        }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Rectangle t = Thumb();
            if (e.Y >= t.Top && e.Y < t.Bottom) { drag = true; dragOff = e.Y - t.Top; }
            else src.ScrollTo(src.Position() + (e.Y < t.Top ? -1 : 1) * Math.Max(1, src.Page()));
            Sync();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!drag) return;
            int max = src.Maximum(), span = Height - Thumb().Height;
            if (span > 0) src.ScrollTo((int)Math.Round((double)(e.Y - dragOff) * max / span));
            Sync();
        }

        protected override void OnMouseUp(MouseEventArgs e) { drag = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Color back = host.BackColor;
            foreach (Control c in host.Controls)
                if (c != this && !(c is ListHead)) { back = c.BackColor; break; }
            g.Clear(back);
            if (src.Maximum() > 0) Theme.FillRound(g, Thumb(), Theme.P(2), hover || drag ? Theme.TextFaint : Theme.BorderStrong);
        }
    }

    /// <summary>独立的表头条：给隐藏了原生表头的 ListView 画列名。</summary>
    internal class ListHead : Control
    {
        public ListView Target;

        public ListHead()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
            Height = Theme.P(26);
        }

        internal static TextFormatFlags Align(HorizontalAlignment a)
        {
            return a == HorizontalAlignment.Right ? TextFormatFlags.Right : a == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (Pen p = new Pen(Theme.Border)) g.DrawLine(p, 0, Height - 1, Width, Height - 1);
            if (Target == null) return;
            int x = 0;
            foreach (ColumnHeader col in Target.Columns)
            {
                Theme.DrawPx(g, col.Text, Theme.FPx(11.5f), Theme.TextFaint, new Rectangle(x + Theme.P(8), 0, col.Width - Theme.P(16), Height),
                    Align(col.TextAlign) | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                x += col.Width;
            }
        }
    }

    /// <summary>让 ListView 的某一列吃掉剩余宽度。</summary>
    internal static class ListViewFit
    {
        public static void Attach(ListView lv, int fillColumn, int pad)
        {
            EventHandler fit = delegate
            {
                int other = 0;
                for (int i = 0; i < lv.Columns.Count; i++) if (i != fillColumn) other += lv.Columns[i].Width;
                lv.Columns[fillColumn].Width = Math.Max(Theme.P(80), lv.ClientSize.Width - other - pad);
            };
            fit(lv, EventArgs.Empty);
            lv.Resize += fit;
        }
    }
}
