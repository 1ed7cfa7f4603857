/*
 * ScrollPanel scrolls by a fixed step per wheel message and clamps every requested offset.
 * SearchBox wraps a borderless TextBox in a painted rounded frame with an icon and a placeholder,
 * repainting on focus and text changes and raising QueryChanged on every edit.
 */
namespace DiskMate {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    // 支持定位与鼠标滚轮的 Panel。
    internal class ScrollPanel : Panel {
        const int WM_MOUSEWHEEL = 0x020A;
        public ScrollPanel() {
            SetStyle(ControlStyles.Selectable, true);
        }
        public void SetScroll(int y) {
            // Clamps y to 0..max, where max is how far the content extends past the visible
            // height; AutoScrollPosition is set with a positive offset but reads back as negative.
            int max = Math.Max(0, DisplayRectangle.Height - ClientSize.Height);
            AutoScrollPosition = new Point(0, Math.Max(0, Math.Min(max, y)));
        }
        protected override void WndProc(ref Message m) {
            if (m.Msg == WM_MOUSEWHEEL) {
                int delta = (short)((m.WParam.ToInt64() >> 16) & 0xFFFF);
                // The delta is the signed high word of WParam. Each message moves P(64) whatever
                // its size, and forward rotation scrolls up; handled messages skip base
                // processing.
                if (delta != 0) { SetScroll(Math.Max(0, -AutoScrollPosition.Y) - Math.Sign(delta) * Theme.P(64)); return; }
            }
            base.WndProc(ref m);
        }
        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            // Focus on mouse enter routes later wheel messages here, and the Selectable style
            // allows it; any exception is ignored.
            try { if (!ContainsFocus) Focus(); } catch { }
        }
    }

    // 结果页搜索框：搜索图标 + 无边框输入框 + 占位文字。圆角 9，白色填充，
    // 聚焦时边框与图标变品牌色；Esc 清空输入。
    internal class SearchBox : Panel {
        TextBox input;
        bool focused;
        public string Query { get { return input.Text.Trim(); } }
        public event EventHandler QueryChanged;
        public string Placeholder = "搜索清理项";

        public SearchBox() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
            Size = new Size(260, 38);
            Cursor = Cursors.IBeam;
            input = new TextBox();
            input.BorderStyle = BorderStyle.None;
            input.Font = Theme.Base; input.ForeColor = Theme.Text; input.BackColor = Theme.Surface;
            input.Location = new Point(36, 11);
            // The input starts 36 px in, after the icon, and leaves 20 px on the right; on resize
            // its width stays at least 20.
            input.Width = Width - 56;
            input.TextChanged += (s, e) => {
                if (QueryChanged != null) QueryChanged(this, EventArgs.Empty);
                Invalidate();
            };
            input.GotFocus += (s, e) => { focused = true; Invalidate(); };
            input.LostFocus += (s, e) => { focused = false; Invalidate(); };
            input.KeyDown += (s, e) => {
                // Clearing on Escape goes through TextChanged, so QueryChanged fires as well.
                if (e.KeyCode == Keys.Escape) input.Text = "";
            };
            Controls.Add(input);
            Click += (s, e) => input.Focus();
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            if (input != null) input.Width = Math.Max(20, Width - 56);
        }

        public void Clear() { input.Text = ""; }
        public void FocusInput() { input.Focus(); }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Parent != null ? Parent.BackColor : Theme.Bg);
            Rectangle rc = new Rectangle(0, 0, Width - 1, Height - 1);
            Theme.FillRound(g, rc, 9, Theme.Surface);
            Theme.StrokeRound(g, rc, 9, focused ? Theme.Primary : Theme.BorderStrong);
            IconPainter.Draw(g, new RectangleF(13f, (Height - 15) / 2f, 15f, 15f), "search", focused ? Theme.Primary : Theme.TextFaint);
            // The placeholder is drawn at the input's own position, and only when the input is
            // empty and unfocused.
            if (input.TextLength == 0 && !focused)
                using (SolidBrush b = new SolidBrush(Theme.TextFaint))
                    g.DrawString(Placeholder, Theme.Base, b, 36f, 11f);
        }
    }

}
