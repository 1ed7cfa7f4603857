/*
 * Three owner-drawn WinForms controls built from Theme colors and rounded shapes. Each one clears
 * to its parent's background before drawing, so the area outside its rounded corners matches the
 * container. Badge draws a pill with centered text, CardPanel a rounded card with optional shadow
 * layers, and Banner a colored message strip with an icon, a close button and an optional timer
 * that raises Dismissed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 状态徽章：圆角底色，可选描边。
    internal class Badge : Control
    {
        public Color Accent = Theme.Primary;
        public Color Soft = Theme.PrimarySoft;
        public bool Bordered;

        public Badge()
        {
            // Double buffering with all painting in WM_PAINT avoids flicker; OnPaint redraws the
            // whole surface.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Font = Theme.Small;
            Size = new Size(72, 24);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            // Width-1 and Height-1 keep the stroked outline inside the client area.
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            // A radius of half the height makes both ends fully round.
            Theme.FillRound(graphics, rect, Height / 2, Soft);
            if (Bordered)
            {
                Theme.StrokeRound(graphics, rect, Height / 2, Color.FromArgb(70, Accent));
            }
            TextRenderer.DrawText(graphics, Text, Font, rect, Accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    // 圆角卡片容器：白色表面 + 细边 + 柔和多层阴影。
    internal class CardPanel : Panel
    {
        public int Radius = 14;
        public Color BorderColor = Theme.Border;
        public Color FillColor = Theme.Surface;
        public bool Shadow = true;

        public CardPanel()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Parent != null ? Parent.BackColor : Theme.Bg);
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            if (Shadow)
            {
                for (int offset = 3; offset >= 1; offset--)
                {
                    // Each layer is inset by offset on the left, right and bottom and shifted down
                    // one extra pixel; the three layers are drawn before the card fill.
                    Rectangle shadow = new Rectangle(offset, offset + 1, Width - 1 - offset * 2, Height - 1 - offset * 2);
                    Theme.FillRound(graphics, shadow, Radius, Color.FromArgb(6, 20, 40, 90));
                }
            }
            Theme.FillRound(graphics, rect, Radius, FillColor);
            Theme.StrokeRound(graphics, rect, Radius, BorderColor);
        }
    }

    // 结果条：成功 / 警告 / 错误，带说明文字，可按给定秒数自动消失。
    internal class Banner : Control
    {
        /// <summary>
        /// Selects Accent and Soft; an unrecognized kind falls back to the primary colors.
        /// </summary>
        public BannerKind Kind;
        public string Message = "";
        /// <summary>
        /// Created on the first Show and reused afterwards; disposed together with the control.
        /// </summary>
        private Timer hide;

        public event EventHandler Dismissed;

        private Color Accent
        {
            get
            {
                if (Kind == BannerKind.Success)
                {
                    return Theme.Low;
                }
                if (Kind == BannerKind.Warn)
                {
                    return Theme.Mid;
                }
                if (Kind == BannerKind.Error)
                {
                    return Theme.High;
                }
                return Theme.Primary;
            }
        }

        private Color Soft
        {
            get
            {
                if (Kind == BannerKind.Success)
                {
                    return Theme.LowSoft;
                }
                if (Kind == BannerKind.Warn)
                {
                    return Theme.MidSoft;
                }
                if (Kind == BannerKind.Error)
                {
                    return Theme.HighSoft;
                }
                return Theme.PrimarySoft;
            }
        }

        public Banner()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Bg;
            Height = 48;
            Font = Theme.Base;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// seconds of zero or less leaves the banner up until closed. The timer tick only raises
        /// Dismissed; hiding the banner is up to the handler.
        /// </summary>
        public void Show(BannerKind kind, string message, int seconds)
        {
            Kind = kind;
            Message = message;
            Invalidate();
            if (hide == null)
            {
                hide = new Timer();
                hide.Interval = 1000;
                hide.Tick += delegate
                {
                    hide.Stop();
                    if (Dismissed != null)
                    {
                        Dismissed(this, EventArgs.Empty);
                    }
                };
            }
            hide.Stop();
            if (seconds > 0)
            {
                hide.Start();
            }
            // The interval is never shorter than one second.
            hide.Interval = Math.Max(1000, seconds * 1000);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && hide != null)
            {
                hide.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises Dismissed even if no timer was ever created.
        /// </summary>
        public void DismissNow()
        {
            if (hide != null)
            {
                hide.Stop();
            }
            if (Dismissed != null)
            {
                Dismissed(this, EventArgs.Empty);
            }
        }

        private bool hoverClose;
        /// <summary>
        /// Set during OnPaint; until the first painted message it is empty, so mouse hits match
        /// nothing.
        /// </summary>
        private Rectangle closeRect;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Repaints only when the pointer crosses the close-button edge, not on every move.
            bool inside = closeRect.Contains(e.Location);
            if (inside != hoverClose)
            {
                hoverClose = inside;
                Cursor = inside ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hoverClose = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (closeRect.Contains(e.Location))
            {
                DismissNow();
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Parent != null ? Parent.BackColor : Theme.Bg);
            // An empty message paints only the background.
            if (Message.Length == 0)
            {
                return;
            }
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            Theme.FillRound(graphics, rect, 10, Soft);
            // Warn and Error get the warning icon; any other kind gets the check mark.
            IconPainter.Draw(graphics, new RectangleF(16F, (Height - 18) / 2F, 18F, 18F), Kind == BannerKind.Warn || Kind == BannerKind.Error ? "warning" : "check", Accent);
            // Text starts at x 46 to clear the icon, and its width leaves room for the close
            // button on the right.
            TextRenderer.DrawText(graphics, Message, Theme.Base,
                new Rectangle(46, 0, Width - 92, Height), Accent,
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            // 右侧关闭按钮。
            closeRect = new Rectangle(Width - 38, (Height - 22) / 2, 22, 22);
            if (hoverClose)
            {
                Theme.FillRound(graphics, closeRect, 6, Color.FromArgb(30, Accent));
            }
            IconPainter.Draw(graphics, new RectangleF(closeRect.X + 4, closeRect.Y + 4, 14, 14), "close", Color.FromArgb(180, Accent));
        }
    }
}
