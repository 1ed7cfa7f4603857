/*
 * Shows a borderless, rounded popup that tracks a batch of game tweaks as they run: one animated
 * row per fix, a header with a ring gauge, a thin progress bar and a footer with Close, Copy and
 * Retry buttons. The caller builds it with the list of fixes, then reports progress through
 * MarkRunning, MarkResult, SetProgress, SetNotice, SetRetryAction and finally SetDone. A 33 ms UI
 * timer advances a shared clock and eases the displayed progress and row fade-ins, then repaints.
 * All drawing happens in OnPaint from the current fields, and mouse handlers hit-test against
 * layout rectangles that are fixed once in the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Media;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace DiskMate
{
    internal class GameRunWindow : Form
    {
        /// <summary>
        /// Running animation clock that grows by 0.033 per timer tick; the header sweep, ring
        /// pulse, bar shine and row spinner all take their phase from it.
        /// </summary>
        private float tick;
        /// <summary>
        /// Displayed progress from 0 to 1, which eases toward targetProg on each timer tick rather
        /// than jumping.
        /// </summary>
        private float prog;
        private float targetProg;
        /// <summary>
        /// Pixels by which the row list is scrolled up; it is kept at 0 or above by ShowRow and
        /// OnMouseWheel.
        /// </summary>
        private int scrollY;
        /// <summary>
        /// Set only by SetDone; it switches the titles, colours and footer text to the summary form
        /// and gates the Retry button.
        /// </summary>
        private bool finished;
        private int okCount;
        private int failCount;
        private double elapsed;
        private bool dragging;
        private int dragDx;
        private int dragDy;
        /// <summary>
        /// Button and area rectangles in client coordinates, computed once in the constructor from
        /// the initial size and reused for painting and hit-testing.
        /// </summary>
        private Rectangle closeRect;
        private Rectangle copyRect;
        private Rectangle bodyRect;
        private Rectangle footerRect;
        private int headH;
        private int footH;
        private int barH;
        private int rowH;
        private int gap;
        private int pad;
        private int bodyTop;
        private bool overClose;
        private bool overCopy;
        private Rectangle retryRect;
        private bool overRetry;
        private Action retryAction;
        private readonly List<GameRunItem> items = new List<GameRunItem>();
        private readonly System.Windows.Forms.Timer anim = new System.Windows.Forms.Timer();
        private string notice = "";

        public GameRunWindow(List<GameFix> fixes, Form owner)
        {
            this.headH = Theme.P(92);
            this.barH = Theme.P(6);
            this.footH = Theme.P(64);
            this.pad = Theme.P(16);
            this.gap = Theme.P(8);
            this.rowH = Theme.P(58);
            this.bodyTop = this.headH + this.barH;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            BackColor = Theme.Surface;
            Text = "SYLAREX · 游戏优化";
            // The height asked for is header plus bar, body padding, every row and the footer,
            // then clamped to between P(240) and P(560); with many fixes the body scrolls instead
            // of growing.
            int want = this.bodyTop + this.pad * 2 + CountHeight(fixes.Count) + this.footH;
            Size = new Size(Theme.P(660), Math.Max(Theme.P(240), Math.Min(Theme.P(560), want)));
            // Pinning the minimum size to the computed size keeps the fixed layout rectangles
            // valid.
            MinimumSize = Size;
            foreach (GameFix fix in fixes)
            {
                GameRunItem item = new GameRunItem();
                item.Fix = fix;
                this.items.Add(item);
            }
            // The body fills the space between the progress bar and the footer, and the three
            // buttons are laid out right to left: Close against the right padding, Copy 12 to its
            // left and Retry 10 to the left of Copy.
            this.bodyRect = new Rectangle(0, this.bodyTop, Width, Height - this.bodyTop - this.footH);
            this.footerRect = new Rectangle(0, Height - this.footH, Width, this.footH);
            this.closeRect = new Rectangle(Width - this.pad - Theme.P(100), Height - this.footH + Theme.P(16), Theme.P(100), Theme.P(34));
            this.copyRect = new Rectangle(this.closeRect.X - Theme.P(12) - Theme.P(88), this.closeRect.Y, Theme.P(88), Theme.P(34));
            this.retryRect = new Rectangle(this.copyRect.X - Theme.P(10) - Theme.P(104), this.closeRect.Y, Theme.P(104), Theme.P(34));
            if (owner != null)
            {
                // Centres the popup over the owner, nudged P(10) down; without an owner the
                // location stays at its default.
                Location = new Point(owner.Left + (owner.Width - Width) / 2, owner.Top + (owner.Height - Height) / 2 + Theme.P(10));
            }
            // About 30 frames a second; the per-tick step of 0.033 matches this interval, so tick
            // roughly counts seconds.
            this.anim.Interval = 33;
            this.anim.Tick += new EventHandler(this.AnimOnTick);
            this.anim.Start();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds a window class style bit to the parameters the base form supplies, before
                // the native window is created.
                cp.ClassStyle |= 0x20000;
                return cp;
            }
        }

        /// <summary>
        /// Height of n rows including the gap after each, so 5 rows with rowH 58 and gap 8 give
        /// 330.
        /// </summary>
        private int CountHeight(int n)
        {
            return n * (this.rowH + this.gap);
        }

        /// <summary>
        /// Each frame advances the clock, moves prog 12% of the remaining distance toward
        /// targetProg (from 0 toward 0.5 it goes 0.06, then about 0.113), fades rows in by 0.12 so
        /// each reaches full after nine ticks, and requests a repaint.
        /// </summary>
        private void AnimOnTick(object sender, EventArgs e)
        {
            this.tick += 0.033f;
            this.prog += (this.targetProg - this.prog) * 0.12f;
            foreach (GameRunItem it in this.items)
            {
                if (it.Anim < 1f)
                {
                    it.Anim = Math.Min(1f, it.Anim + 0.12f);
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Puts the row for this fix into the running state with no fade, sets the running caption
        /// and scrolls it into view; a fix that is not in the list is ignored.
        /// </summary>
        public void MarkRunning(GameFix fix)
        {
            GameRunItem item = Find(fix);
            if (item != null)
            {
                item.State = 1;
                item.Anim = 1f;
                item.Msg = GameText.T("card.running");
                ShowRow(item);
                Invalidate();
            }
        }

        /// <summary>
        /// Stores the outcome as state 2 for success or 3 for failure, with a null message stored
        /// as an empty string.
        /// </summary>
        public void MarkResult(GameFix fix, bool ok, string msg)
        {
            GameRunItem item = Find(fix);
            if (item != null)
            {
                item.State = ok ? 2 : 3;
                item.Msg = msg ?? "";
                // Restarting Mark near zero lets PaintRow grow the success badge in from nothing.
                item.Mark = 0.01f;
                ShowRow(item);
                Invalidate();
            }
        }

        /// <summary>
        /// Only the elapsed time and the target are set; the visible value catches up through the
        /// timer.
        /// </summary>
        public void SetProgress(int done, int total, double secs)
        {
            this.elapsed = secs;
            if (total > 0)
            {
                // Math.Max keeps the bar from moving backward if counts arrive out of order, and a
                // zero total leaves the target unchanged; 3 of 8 done gives 0.375.
                this.targetProg = Math.Max(this.targetProg, (float)done / total);
            }
            Invalidate();
        }

        /// <summary>
        /// Records the final counts used by the header colours, footer text and Retry button, and
        /// drives the target to a full bar.
        /// </summary>
        public void SetDone(int ok, int fail, double secs)
        {
            this.finished = true;
            this.okCount = ok;
            this.failCount = fail;
            this.elapsed = secs;
            this.targetProg = 1f;
            Invalidate();
        }

        public void SetNotice(string text)
        {
            this.notice = text ?? "";
            Invalidate();
        }

        public void SetRetryAction(Action action)
        {
            this.retryAction = action;
            Invalidate();
        }

        /// <summary>
        /// Matches by reference, so only the same GameFix instances passed to the constructor are
        /// found; an equal but different object returns null.
        /// </summary>
        private GameRunItem Find(GameFix fix)
        {
            foreach (GameRunItem it in this.items)
            {
                if (object.ReferenceEquals(it.Fix, fix))
                {
                    return it;
                }
            }
            return null;
        }

        /// <summary>
        /// Scrolls down just enough for the row to sit at the bottom of the visible body; it never
        /// scrolls up, so rows above the current view stay hidden.
        /// </summary>
        private void ShowRow(GameRunItem item)
        {
            int top = this.items.IndexOf(item) * (this.rowH + this.gap);
            // Visible space for a row's top edge: body height minus both paddings and one row
            // height.
            int view = this.bodyRect.Height - this.pad * 2 - this.rowH;
            if (top - this.scrollY > view)
            {
                this.scrollY = Math.Max(0, top - view);
            }
        }

        private static Color Alpha(Color c, int a)
        {
            return Color.FromArgb(a, c.R, c.G, c.B);
        }

        /// <summary>
        /// Linear blend from a to b by t, clamped to 0..1; alpha is dropped, so the result is
        /// opaque.
        /// </summary>
        private static Color Mix(Color a, Color b, float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));
            return Color.FromArgb((int)(a.R + (b.R - a.R) * t), (int)(a.G + (b.G - a.G) * t), (int)(a.B + (b.B - a.B) * t));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // The rounded outline is rebuilt on each paint and set as the window Region, so the
            // corners outside it are cut from the window and all painting is clipped to the same
            // shape.
            using (GraphicsPath outline = Theme.Round(new Rectangle(0, 0, Width - 1, Height - 1), Theme.P(18)))
            {
                Region = new Region(outline);
                g.SetClip(outline);
                g.Clear(Theme.Surface);
                PaintHeader(g);
                PaintProgress(g);
                PaintBody(g);
                // Sections are painted in this order because PaintBody changes the clip and draws
                // its top shade over the bottom of the header area.
                PaintFooter(g);
                g.ResetClip();
            }
            // The border is stroked after the clip is reset so its full pen width is visible at
            // the edge.
            Theme.StrokeRound(g, new Rectangle(0, 0, Width - 1, Height - 1), Theme.P(18), Theme.BorderStrong);
        }

        private void PaintHeader(Graphics g)
        {
            Rectangle r = new Rectangle(0, 0, Width, this.headH);
            // The header turns green only when the run finished without failures; otherwise it
            // keeps the primary colours.
            Color a = this.finished && this.failCount == 0 ? Color.FromArgb(16, 122, 84) : Theme.PrimaryDark;
            Color b = this.finished && this.failCount == 0 ? Theme.Low : Theme.Primary;
            using (LinearGradientBrush bg = new LinearGradientBrush(r, a, b, 20f))
            {
                g.FillRectangle(bg, r);
            }

            float span = Width + Theme.P(240);
            // A light slanted band sweeps left to right every 2.4 clock units, travelling from
            // P(120) left of the window to P(120) past its right edge.
            float sx = (this.tick % 2.4f) / 2.4f * span - Theme.P(120);
            PointF[] wave = new PointF[4];
            wave[0] = new PointF(sx, 0f);
            wave[1] = new PointF(sx + Theme.P(56), 0f);
            wave[2] = new PointF(sx + Theme.P(16), this.headH);
            wave[3] = new PointF(sx - Theme.P(40), this.headH);
            using (SolidBrush w = new SolidBrush(Color.FromArgb(34, Color.White)))
            {
                g.FillPolygon(w, wave);
            }

            Rectangle iconRect = new Rectangle(this.pad, this.headH / 2 - Theme.P(24), Theme.P(48), Theme.P(48));
            Theme.FillRound(g, iconRect, Theme.P(24), Color.FromArgb(46, Color.White));
            IconPainter.Draw(g, new RectangleF(iconRect.X + Theme.P(12), iconRect.Y + Theme.P(12), iconRect.Width - Theme.P(24), iconRect.Height - Theme.P(24)), "bolt", Color.White);

            // The ring around the icon pulses with the sine of the clock, giving an alpha between
            // 70 and 130.
            float ring = 0.5f + 0.5f * (float)Math.Sin(this.tick * 2.2f);
            using (Pen rp = new Pen(Color.FromArgb((int)(70f + 60f * ring), Color.White), 1.4f))
            {
                g.DrawEllipse(rp, iconRect.X - Theme.P(5), iconRect.Y - Theme.P(5), iconRect.Width + Theme.P(10), iconRect.Height + Theme.P(10));
            }

            string title = this.finished ? GameText.Pick("优化完成", "優化完成", "All done") : GameText.Pick("游戏优化 · 执行中", "遊戲優化 · 執行中", "Game booster · running");
            Theme.FitText(g, title, 13f, FontStyle.Bold, Color.White, new Rectangle(iconRect.Right + Theme.P(14), Theme.P(18), Width - iconRect.Right - Theme.P(160), Theme.P(28)), TextFormatFlags.VerticalCenter);

            // These counts come from the row states rather than from the numbers given to SetDone,
            // so the subtitle follows each MarkResult call as it arrives.
            int okCnt = 0;
            int failCnt = 0;
            foreach (GameRunItem it in this.items)
            {
                if (it.State == 2)
                {
                    okCnt++;
                }
                else if (it.State == 3)
                {
                    failCnt++;
                }
            }
            string sub = this.finished
                ? string.Format(GameText.Pick("共 {0} 项 · 成功 {1} · 失败 {2}", "共 {0} 項 · 成功 {1} · 失敗 {2}", "{0} tweaks · {1} ok · {2} failed"), this.items.Count, okCnt, failCnt)
                : string.Format(GameText.Pick("已完成 {0} / {1} 项", "已完成 {0} / {1} 項", "{0} of {1} done"), okCnt + failCnt, this.items.Count);
            Theme.FitText(g, sub, 8.5f, FontStyle.Regular, Color.FromArgb(190, Color.White), new Rectangle(iconRect.Right + Theme.P(14), Theme.P(48), Width - iconRect.Right - Theme.P(160), Theme.P(20)), TextFormatFlags.VerticalCenter);

            Point c = new Point(Width - this.pad - Theme.P(26), this.headH / 2);
            int rad = Theme.P(26);
            using (Pen track = new Pen(Color.FromArgb(60, Color.White), Theme.P(4)))
            {
                g.DrawEllipse(track, c.X - rad, c.Y - rad, rad * 2, rad * 2);
            }
            using (Pen arc = new Pen(Color.White, Theme.P(4)))
            {
                // A tiny minimum sweep keeps DrawArc from getting a zero angle when nothing has
                // progressed; the arc starts at the top and runs clockwise.
                float pp = Math.Max(0.001f, this.prog);
                g.DrawArc(arc, c.X - rad, c.Y - rad, rad * 2, rad * 2, -90f, 360f * pp);
            }
            // The label is rounded from the eased value, so it climbs smoothly; 0.376 shows 38%.
            string pct = ((int)Math.Round(this.prog * 100f)) + "%";
            Theme.FitText(g, pct, 10f, FontStyle.Bold, Color.White, new Rectangle(c.X - rad, c.Y - Theme.P(10), rad * 2, Theme.P(20)), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        private void PaintProgress(Graphics g)
        {
            Rectangle track = new Rectangle(0, this.headH, Width, this.barH);
            using (SolidBrush tb = new SolidBrush(Theme.Border))
            {
                g.FillRectangle(tb, track);
            }
            // The fill width follows the eased progress, and fills of two pixels or less are
            // skipped.
            int w = Math.Max(0, (int)(Width * this.prog));
            if (w > 2)
            {
                Color c0 = this.finished && this.failCount == 0 ? Theme.Low : Theme.Primary;
                Color c1 = this.finished && this.failCount == 0 ? Color.FromArgb(16, 122, 84) : Theme.PrimaryDark;
                // The brush rectangle is kept at least one pixel wide since a gradient brush
                // cannot be built over zero width.
                using (LinearGradientBrush fb = new LinearGradientBrush(new Rectangle(0, this.headH, Math.Max(w, 1), this.barH), c0, c1, 0f))
                {
                    g.FillRectangle(fb, new Rectangle(0, this.headH, w, this.barH));
                }
                float span = w + Theme.P(80);
                // A triangular shine crosses the filled part every 1.6 clock units, starting P(40)
                // before it.
                float sx = (this.tick % 1.6f) / 1.6f * span - Theme.P(40);
                using (SolidBrush shine = new SolidBrush(Color.FromArgb(70, Color.White)))
                {
                    g.FillPolygon(shine, new PointF[] { new PointF(sx, this.headH), new PointF(sx + Theme.P(22), this.headH), new PointF(sx, this.headH + this.barH) });
                }
            }
        }

        /// <summary>
        /// Fills the body, clips to the body within the rounded outline, and draws only rows that
        /// overlap the visible band.
        /// </summary>
        private void PaintBody(Graphics g)
        {
            Rectangle body = this.bodyRect;
            using (SolidBrush bb = new SolidBrush(Theme.Surface))
            {
                g.FillRectangle(bb, body);
            }
            ClipToOutline(g, body);
            for (int i = 0; i < this.items.Count; i++)
            {
                GameRunItem it = this.items[i];
                // Row top on screen: body top plus padding plus index times row pitch, less the
                // scroll offset; with pitch 66, row 3 at scroll 100 lands at bodyTop + pad + 98.
                int y = this.bodyTop + this.pad + i * (this.rowH + this.gap) - this.scrollY;
                if (y + this.rowH >= this.bodyTop && y <= body.Bottom)
                {
                    PaintRow(g, it, y);
                }
            }
            g.ResetClip();
            // After the rows, the clip is widened to the whole window so the fade can lie over the
            // top edge of the body.
            g.SetClip(new Rectangle(0, 0, Width - 1, Height - 1));
            // An opaque-to-clear strip of surface colour under the progress bar softens rows
            // scrolling up under the header.
            using (LinearGradientBrush shade = new LinearGradientBrush(new Rectangle(0, this.bodyTop, Width, Theme.P(14)), Color.FromArgb(255, Theme.Surface), Color.FromArgb(0, Theme.Surface), 90f))
            {
                g.FillRectangle(shade, new Rectangle(0, this.bodyTop, Width, Theme.P(14)));
            }
            PaintScrollbar(g, body);
        }

        /// <summary>
        /// SetClip with a path replaces any earlier clip, then the rectangle is intersected, so
        /// drawing stays inside both the rounded window and r.
        /// </summary>
        private void ClipToOutline(Graphics g, Rectangle r)
        {
            using (GraphicsPath curve = Theme.Round(new Rectangle(0, 0, Width - 1, Height - 1), Theme.P(18)))
            {
                g.SetClip(curve);
            }
            g.SetClip(r, CombineMode.Intersect);
        }

        /// <summary>
        /// Draws one row with its fade-in applied: as Anim goes from 0 to 1 the row slides P(18) to
        /// 0 from the right and its alpha rises from 0 to 255.
        /// </summary>
        private void PaintRow(Graphics g, GameRunItem item, int y)
        {
            float a01 = Math.Max(0f, Math.Min(1f, item.Anim));
            int slide = (int)((1f - a01) * Theme.P(18));
            int alpha = (int)(255f * a01);
            Rectangle row = new Rectangle(this.pad + slide, y, Width - this.pad * 2 - Theme.P(10), this.rowH);

            Color ac = item.Fix.Accent;
            // Pending rows use the plain alternate surface; running rows get a 7% tint of the
            // fix's accent colour and finished ones 4%.
            Color fill = item.State == 0 ? Theme.SurfaceAlt : Mix(Theme.Surface, ac, item.State == 1 ? 0.07f : 0.04f);
            Theme.FillRound(g, row, Theme.P(12), Alpha(fill, alpha));
            Theme.StrokeRound(g, row, Theme.P(12), Alpha(item.State == 1 ? ac : Theme.Border, alpha));

            Rectangle stripe = new Rectangle(row.X + 1, row.Y + Theme.P(11), Theme.P(4), row.Height - Theme.P(22));
            Theme.FillRound(g, stripe, Theme.P(2), Alpha(ac, (int)(210f * a01)));

            Rectangle iconRect = new Rectangle(row.X + Theme.P(14), row.Y + Theme.P(13), Theme.P(32), Theme.P(32));
            Theme.FillRound(g, iconRect, Theme.P(9), Alpha(Mix(Theme.Surface, ac, 0.13f), alpha));
            IconPainter.Draw(g, new RectangleF(iconRect.X + Theme.P(9), iconRect.Y + Theme.P(9), iconRect.Width - Theme.P(18), iconRect.Height - Theme.P(18)), item.Fix.Icon, Alpha(ac, alpha));

            Rectangle titleRect = new Rectangle(iconRect.Right + Theme.P(12), row.Y + Theme.P(11), row.Width - Theme.P(150) - iconRect.Width, Theme.P(20));
            Theme.FitText(g, item.Fix.Title, 9.5f, FontStyle.Bold, Alpha(Theme.Text, alpha), titleRect, TextFormatFlags.VerticalCenter);

            Rectangle descRect = new Rectangle(iconRect.Right + Theme.P(12), row.Y + Theme.P(31), row.Width - Theme.P(150) - iconRect.Width, Theme.P(18));
            string detail = item.Msg;
            Color detailColor = item.State == 3 ? Theme.High : (item.State == 1 ? ac : Theme.TextSub);
            // The fix's note is appended to the message for every state except success, or stands
            // alone when the message is empty.
            if (item.Fix.Note != null && item.Fix.Note.Length > 0 && item.State != 2)
            {
                detail = detail.Length > 0 ? detail + "  " + item.Fix.Note : item.Fix.Note;
            }
            Theme.FitText(g, detail, 8f, FontStyle.Regular, Alpha(detailColor, alpha), descRect, TextFormatFlags.VerticalCenter);

            string statusText;
            Color statusColor;
            // State 1 is running, 2 succeeded, 3 failed; any other value is painted as pending.
            switch (item.State)
            {
                case 1:
                    statusText = GameText.T("card.running");
                    statusColor = ac;
                    break;
                case 2:
                    statusText = GameText.T("card.finished");
                    statusColor = Theme.Low;
                    break;
                case 3:
                    statusText = GameText.T("card.failed");
                    statusColor = Theme.High;
                    break;
                default:
                    statusText = GameText.Pick("待执行", "待執行", "Pending");
                    statusColor = Theme.TextFaint;
                    break;
            }
            Rectangle statusRect = new Rectangle(row.Right - Theme.P(112), row.Y + Theme.P(11), Theme.P(70), Theme.P(20));
            Theme.FitText(g, statusText, 8.5f, FontStyle.Bold, Alpha(statusColor, alpha), statusRect, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

            Rectangle marker = new Rectangle(row.Right - Theme.P(38), row.Y + this.rowH / 2 - Theme.P(9), Theme.P(18), Theme.P(18));
            // The running marker is two arcs on opposite sides that spin 330 degrees per clock
            // unit.
            if (item.State == 1)
            {
                using (Pen sp = new Pen(Alpha(ac, alpha), 2f))
                {
                    g.DrawArc(sp, marker.X, marker.Y, marker.Width, marker.Height, (this.tick * 330f) % 360f, 110f);
                }
                using (Pen sp2 = new Pen(Alpha(ac, (int)(120f * a01)), 2f))
                {
                    g.DrawArc(sp2, marker.X, marker.Y, marker.Width, marker.Height, (this.tick * 330f) % 360f + 180f, 70f);
                }
            }
            else if (item.State == 2)
            {
                // Mark advances here on each paint rather than in the timer, and 1 - (1 - m)^3
                // eases it out; at 0.09 the badge is drawn at about 25% of the row alpha.
                item.Mark = Math.Min(1f, item.Mark + 0.08f);
                float k = 1f - (float)Math.Pow(1f - item.Mark, 3.0);
                using (SolidBrush b = new SolidBrush(Alpha(Theme.LowSoft, (int)(alpha * k))))
                {
                    g.FillEllipse(b, marker.X, marker.Y, marker.Width, marker.Height);
                }
                IconPainter.Draw(g, new RectangleF(marker.X + Theme.P(4), marker.Y + Theme.P(4), marker.Width - Theme.P(8), marker.Height - Theme.P(8)), "check", Alpha(Theme.Low, alpha));
            }
            else if (item.State == 3)
            {
                using (SolidBrush b = new SolidBrush(Alpha(Theme.HighSoft, alpha)))
                {
                    g.FillEllipse(b, marker.X, marker.Y, marker.Width, marker.Height);
                }
                IconPainter.Draw(g, new RectangleF(marker.X + Theme.P(4), marker.Y + Theme.P(4), marker.Width - Theme.P(8), marker.Height - Theme.P(8)), "warning", Alpha(Theme.High, alpha));
            }
            else
            {
                using (Pen p = new Pen(Alpha(Theme.Border, alpha), 1.2f))
                {
                    g.DrawEllipse(p, marker.X, marker.Y, marker.Width, marker.Height);
                }
            }
        }

        private void PaintScrollbar(Graphics g, Rectangle body)
        {
            // Content height is both paddings plus every row pitch; when it fits in the body no
            // scrollbar is drawn.
            int content = this.pad * 2 + this.items.Count * (this.rowH + this.gap);
            int maxScroll = Math.Max(0, content - body.Height);
            if (maxScroll <= 0)
            {
                return;
            }
            int view = body.Height - this.pad * 2;
            // Thumb length is the visible share of the content, but at least P(30); a 300 view
            // over 600 of content gives 150.
            int thumbH = Math.Max(Theme.P(30), (int)((float)view * view / content));
            // The thumb position is the scroll fraction of maxScroll applied to the free track, so
            // it reaches the track's end exactly when scrollY equals maxScroll.
            int thumbY = (int)((view - thumbH) * ((float)this.scrollY / maxScroll));
            Rectangle thumb = new Rectangle(body.Right - Theme.P(6), body.Y + this.pad + thumbY, Theme.P(3), thumbH);
            Theme.FillRound(g, thumb, Theme.P(2), Theme.BorderStrong);
        }

        private void PaintFooter(Graphics g)
        {
            Rectangle bar = this.footerRect;
            using (SolidBrush fb = new SolidBrush(Theme.SurfaceAlt))
            {
                g.FillRectangle(fb, bar);
            }
            using (Pen div = new Pen(Theme.Border, 1f))
            {
                g.DrawLine(div, 0, bar.Y, Width, bar.Y);
            }

            // During the run only elapsed seconds are shown; after it, seconds and the success
            // count, with a failure count appended only when there were failures.
            string stat = this.finished
                ? string.Format(GameText.Pick("耗时 {0} 秒 · 成功 {1} 项", "耗時 {0} 秒 · 成功 {1} 項", "{0}s · {1} applied"), this.elapsed.ToString("0.0"), this.okCount)
                : string.Format(GameText.Pick("已用 {0} 秒", "已用 {0} 秒", "{0}s elapsed"), this.elapsed.ToString("0.0"));
            if (this.finished && this.failCount > 0)
            {
                stat += string.Format(GameText.Pick(" · 失败 {0} 项", " · 失敗 {0} 項", " · {0} failed"), this.failCount);
            }
            if (this.notice != null && this.notice.Length > 0)
            {
                // A notice from SetNotice goes in front of the stats, and the text is fitted to
                // the space left of the Retry button's position.
                stat = this.notice + "  ·  " + stat;
            }
            Theme.FitText(g, stat, 8.5f, FontStyle.Regular, Theme.TextSub, new Rectangle(this.pad, bar.Y, this.retryRect.X - this.pad - Theme.P(8), bar.Height), TextFormatFlags.VerticalCenter);

            Color copyBack = this.overCopy ? Theme.Surface : Theme.SurfaceAlt;
            Theme.FillRound(g, this.copyRect, Theme.P(9), copyBack);
            Theme.StrokeRound(g, this.copyRect, Theme.P(9), Theme.Border);
            Theme.FitText(g, GameText.Pick("复制结果", "複製結果", "Copy"), 8.5f, FontStyle.Regular, Theme.TextSub, this.copyRect, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // Retry is drawn only when the run finished with failures, the same condition used for
            // its hover state and click handling.
            if (this.finished && this.failCount > 0)
            {
                Theme.FillRound(g, this.retryRect, Theme.P(9), this.overRetry ? Theme.PrimarySoft : Theme.Surface);
                Theme.StrokeRound(g, this.retryRect, Theme.P(9), Theme.Primary);
                Theme.FitText(g, GameText.Pick("重试失败项", "重試失敗項", "Retry failed"), 8.5f, FontStyle.Bold, Theme.Primary, this.retryRect, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            Color closeColor = this.overClose ? Theme.PrimaryDark : Theme.Primary;
            Theme.FillRoundGrad(g, this.closeRect, Theme.P(9), closeColor, Mix(closeColor, Color.Black, 0.06f));
            Theme.FitText(g, GameText.Pick("关闭", "關閉", "Close"), 9f, FontStyle.Bold, Color.White, this.closeRect, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Updates hover flags and repaints only when one changes, shows the hand cursor over any
        /// active button, and moves the window while a header drag is in progress.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool oc = this.closeRect.Contains(e.Location);
            bool oy = this.copyRect.Contains(e.Location);
            bool or = this.finished && this.failCount > 0 && this.retryRect.Contains(e.Location);
            if (oc != this.overClose || oy != this.overCopy || or != this.overRetry)
            {
                this.overClose = oc;
                this.overCopy = oy;
                this.overRetry = or;
                Invalidate();
            }
            Cursor = (oc || oy || or) ? Cursors.Hand : Cursors.Default;
            if (this.dragging)
            {
                // The window follows the screen cursor less the offset captured at mouse down, so
                // the grab point stays under the pointer.
                Location = new Point(Cursor.Position.X - this.dragDx, Cursor.Position.Y - this.dragDy);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A drag starts only with the left button inside the header band, since the window has
            // no system title bar.
            if (e.Button == MouseButtons.Left && e.Y < this.headH)
            {
                this.dragging = true;
                this.dragDx = Cursor.Position.X - Left;
                this.dragDy = Cursor.Position.Y - Top;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button release ends a drag; only left-button releases go on to act on the
            // buttons.
            this.dragging = false;
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (this.closeRect.Contains(e.Location))
            {
                Close();
            }
            else if (this.finished && this.failCount > 0 && this.retryRect.Contains(e.Location))
            {
                // The retry callback is read into a local first and run after Close, so it starts
                // once this window has begun closing.
                Action act = this.retryAction;
                Close();
                if (act != null)
                {
                    act();
                }
            }
            else if (this.copyRect.Contains(e.Location))
            {
                CopyResult();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int content = this.pad * 2 + this.items.Count * (this.rowH + this.gap);
            int maxScroll = Math.Max(0, content - this.bodyRect.Height);
            // Each wheel notch moves P(48) in the direction opposite to the wheel delta's sign,
            // clamped to 0..maxScroll; the delta's size is ignored.
            this.scrollY = Math.Max(0, Math.Min(maxScroll, this.scrollY - Math.Sign(e.Delta) * Theme.P(48)));
            Invalidate();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the window, since there is no caption close button.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Builds one line per row as a state tag, the fix title and its message, then puts the
        /// text on the clipboard; any error, such as the clipboard being busy, is caught and
        /// dropped.
        /// </summary>
        private void CopyResult()
        {
            try
            {
                string body = "";
                foreach (GameRunItem it in this.items)
                {
                    string state = it.State == 2 ? "[OK] " : (it.State == 3 ? "[!!] " : "[--] ");
                    body += state + it.Fix.Title + "  " + it.Msg + Environment.NewLine;
                }
                Clipboard.SetText(body);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops and releases the animation timer so no further ticks fire into a disposed form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.anim.Stop();
                this.anim.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
