using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>一项游戏优化：只读检测 + 执行动作。Check/Apply 在后台线程运行，不碰任何控件。</summary>
    internal sealed class GameFix
    {
        public string Icon;
        public Color Accent;
        public int Risk;
        public string[] Titles, Descs;          // {zh-CN, zh-TW, en}
        public Func<GameFix, bool> Check;       // 只读检测，写 Note，可能抛出
        public Func<GameFix, string> Apply;     // 执行，返回成功文案，失败时抛出
        public int State = -1;                  // -1 未检测 0 可优化 1 已最优 2 执行中 3 失败 4 已完成 5 待生效
        public bool Checked;
        public string Note = "";
        public string Title { get { return GameText.Pick(Titles[0], Titles[1], Titles[2]); } }
        public string Desc { get { return GameText.Pick(Descs[0], Descs[1], Descs[2]); } }
        public bool IsDone() { return Check(this); }
    }

    /// <summary>执行窗口里的一行：0 待执行 1 执行中 2 成功 3 失败。</summary>
    internal sealed class GameRunItem
    {
        public GameFix Fix;
        public int State;
        public string Msg = "";
        public float Anim;
        public float Mark;
    }

    internal static class GameText
    {
        static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]>
        {
            { "all", new[] { "全选", "全選", "Select all" } },
            { "unall", new[] { "全不选", "全不選", "Select none" } },
            { "run", new[] { "开始优化", "開始優化", "Apply tweaks" } },
            { "idle", new[] { "尚未扫描", "尚未掃描", "Not scanned yet" } },
            { "scanning", new[] { "正在扫描…", "正在掃描…", "Scanning…" } },
            { "none", new[] { "没有勾选任何项", "沒有勾選任何項", "Nothing selected" } },
            { "card.running", new[] { "执行中", "執行中", "Running" } },
            { "card.finished", new[] { "已完成", "已完成", "Done" } },
            { "card.failed", new[] { "失败", "失敗", "Failed" } },
        };

        public static string Pick(string cn, string tw, string en) { return PcText.Pick(cn, tw, en); }

        public static string T(string key)
        {
            string[] v;
            return table.TryGetValue(key, out v) ? Pick(v[0], v[1], v[2]) : key;
        }
    }

    /// <summary>加速页的一张卡片：图标、标题、说明、风险、当前状态与勾选框。</summary>
    internal class GameCard : Control
    {
        public static readonly object Placed = new object();
        public event EventHandler Toggled;
        private GameFix fix;

        public GameFix Fix { get { return fix; } set { fix = value; Invalidate(); } }

        public GameCard()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Bg;
        }

        public void SyncCheck() { Invalidate(); }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = fix != null && fix.State == 0 ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (fix == null || fix.State != 0) return;
            fix.Checked = !fix.Checked;
            Invalidate();
            if (Toggled != null) Toggled(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(Theme.Bg);
            if (fix == null || Width < 8 || Height < 8) return;
            bool tick = fix.State == 0 && fix.Checked;
            Rectangle body = new Rectangle(0, 0, Width - 1, Height - 1);
            Theme.FillRound(g, body, Theme.P(14), Theme.Surface);
            Theme.StrokeRound(g, body, Theme.P(14), tick ? Theme.Primary : Theme.Border);

            Rectangle tile = new Rectangle(Theme.P(16), Theme.P(16), Theme.P(40), Theme.P(40));
            Theme.FillRound(g, tile, Theme.P(11), Color.FromArgb(34, fix.Accent));
            IconPainter.Draw(g, new RectangleF(tile.X + Theme.P(10), tile.Y + Theme.P(10), tile.Width - Theme.P(20), tile.Height - Theme.P(20)), fix.Icon, fix.Accent);

            string st; Color sc;
            switch (fix.State)
            {
                case 0: st = GameText.Pick("可优化", "可優化", "Can tune"); sc = Theme.Primary; break;
                case 1: st = GameText.Pick("已最优", "已最佳", "Optimal"); sc = Theme.Low; break;
                case 2: st = GameText.T("card.running"); sc = Theme.Primary; break;
                case 3: st = GameText.T("card.failed"); sc = Theme.High; break;
                case 4: st = GameText.T("card.finished"); sc = Theme.Low; break;
                case 5: st = GameText.Pick("待生效", "待生效", "Pending restart"); sc = Theme.Mid; break;
                default: st = GameText.Pick("未检测", "未檢測", "Not checked"); sc = Theme.TextFaint; break;
            }
            int right = Width - (fix.State == 0 ? Theme.P(48) : Theme.P(16));
            Theme.FitText(g, st, 8.5f, FontStyle.Bold, sc, new Rectangle(right - Theme.P(96), Theme.P(14), Theme.P(96), Theme.P(22)), TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            if (fix.State == 0)
            {
                Rectangle box = new Rectangle(Width - Theme.P(38), Theme.P(15), Theme.P(20), Theme.P(20));
                if (tick)
                {
                    Theme.FillRound(g, box, Theme.P(6), Theme.Primary);
                    IconPainter.Draw(g, new RectangleF(box.X + Theme.P(3), box.Y + Theme.P(3), box.Width - Theme.P(6), box.Height - Theme.P(6)), "check", Color.White);
                }
                else Theme.StrokeRound(g, box, Theme.P(6), Theme.BorderStrong);
            }

            int x = tile.Right + Theme.P(14);
            Theme.FitText(g, fix.Title, 10f, FontStyle.Bold, Theme.Text, new Rectangle(x, Theme.P(14), Math.Max(10, right - Theme.P(100) - x), Theme.P(22)), TextFormatFlags.VerticalCenter);
            Theme.FitText(g, fix.Desc, 8.5f, FontStyle.Regular, Theme.TextSub, new Rectangle(x, Theme.P(38), Math.Max(10, Width - Theme.P(16) - x), Theme.P(20)), TextFormatFlags.VerticalCenter);

            string risk = Theme.RiskText(fix.Risk);
            Color rc = Theme.RiskColor(fix.Risk);
            Rectangle tag = new Rectangle(x, Theme.P(68), Theme.MeasurePx(g, risk, Theme.F(8f)) + Theme.P(16), Theme.P(20));
            Theme.FillRound(g, tag, tag.Height / 2, Color.FromArgb(30, rc));
            Theme.FitText(g, risk, 8f, FontStyle.Regular, rc, tag, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            Theme.FitText(g, fix.Note, 8f, FontStyle.Regular, Theme.TextFaint, new Rectangle(tag.Right + Theme.P(10), tag.Y, Math.Max(10, Width - Theme.P(16) - tag.Right - Theme.P(10)), tag.Height), TextFormatFlags.VerticalCenter);
        }
    }
}
