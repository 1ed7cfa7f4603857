/*
 * ScanStage is the card shown while a scan runs, stacking a pulsing tile, a title, the current
 * step, a progress ring, a thin bar with a percent label, an optional cancel button and a footer,
 * all laid out from fixed design offsets. Callers update the public labels and Bar.Value. A 33 ms
 * timer that runs only while the card is visible advances the tile's pulse and copies the bar's
 * value into the ring. ScanStep pairs a label with an action that appends results to a shared
 * list.
 */
namespace DiskMate {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    // 扫描进行中舞台卡：大图标瓦 脉冲 + 标题 + 当前步骤 + 环形进度 + 进度条 + 取消按钮。常量尺寸。
    internal class ScanStage : RoundSurface {
        public const int CardWidth = 920;
        public const int CardHeight = 610;
        public Control Ring;
        public ThinProgress Bar;
        public Label Title, Step, Pct, Foot;
        public FlatButton Cancel;
        ScanHero.HeroTile tile;
        Timer anim;
        int phase;

        public ScanStage(string icon, bool withCancel, Control ring) {
            Size = new Size(Theme.P(CardWidth), Theme.P(CardHeight));
            Radius = Theme.P(18);
            // The tile is ScanHero's HeroTile, so the pulse and the dashed outline look the same
            // on both cards.
            tile = new ScanHero.HeroTile(icon);
            Controls.Add(tile);

            Title = MakeLabel(Theme.FPx(19, FontStyle.Bold), Theme.Text, ContentAlignment.MiddleCenter);
            Title.Text = "正在扫描…";
            Controls.Add(Title);

            Step = MakeLabel(Theme.FPx(12, FontStyle.Regular), Theme.TextSub, ContentAlignment.TopCenter);
            Step.Text = "正在读取系统信息…";
            Controls.Add(Step);

            // A ring supplied by the caller is used as-is, and a PcRing is created only when it is
            // null; only a PcRing is kept in step with the bar.
            Ring = ring; if (Ring == null) Ring = new PcRing();
            Ring.Size = new Size(Theme.P(124), Theme.P(124));
            Controls.Add(Ring);

            Bar = new ThinProgress();
            Bar.BackColor = Theme.Surface;
            Bar.Value = 0.0;
            Controls.Add(Bar);

            Pct = MakeLabel(Theme.FPx(11, FontStyle.Regular), Theme.TextFaint, ContentAlignment.MiddleCenter);
            Pct.Text = "0%";
            Controls.Add(Pct);

            if (withCancel) {
                Cancel = new FlatButton();
                Cancel.Kind = BtnKind.Secondary; Cancel.Icon = "close"; Cancel.Text = "取消扫描";
                Cancel.Radius = Theme.P(11); Cancel.Font = Theme.FPx(12, FontStyle.Bold);
                Cancel.Size = new Size(Theme.P(210), Theme.P(46));
                Controls.Add(Cancel);
            }
            Foot = MakeLabel(Theme.FPx(11, FontStyle.Regular), Theme.TextFaint, ContentAlignment.MiddleCenter);
            Foot.Text = "扫描只读取系统状态，不修改任何设置";
            Controls.Add(Foot);

            anim = new Timer();
            anim.Interval = 33;
            anim.Tick += new EventHandler(AnimTick);
            // Relayout runs here after all children exist; the call triggered when Size was set
            // returned early because the fields were still null.
            Relayout();
        }

        Label MakeLabel(Font font, Color color, ContentAlignment align) {
            return new Label { AutoSize = false, BackColor = Theme.Surface, ForeColor = color, Font = font, TextAlign = align, UseMnemonic = false };
        }

        public void Relayout() {
            if (tile == null || Title == null || Step == null || Ring == null || Bar == null || Pct == null || Foot == null) return;
            // 506 is the content height. Without Cancel its slot stays empty, and the footer
            // remains at top + 452.
            int total = Theme.P(506);
            int top = Math.Max(Theme.P(8), (Height - total) / 2);
            int w = Width;
            tile.SetBounds((w - Theme.P(84)) / 2, top, Theme.P(84), Theme.P(84));
            Title.SetBounds(Theme.P(30), top + Theme.P(100), w - Theme.P(60), Theme.P(34));
            Step.SetBounds(Theme.P(70), top + Theme.P(138), w - Theme.P(140), Theme.P(48));
            Ring.SetBounds((w - Theme.P(124)) / 2, top + Theme.P(194), Theme.P(124), Theme.P(124));
            Bar.SetBounds((w - Theme.P(520)) / 2, top + Theme.P(334), Theme.P(520), Theme.P(10));
            Pct.SetBounds(Theme.P(30), top + Theme.P(350), w - Theme.P(60), Theme.P(20));
            int footY = top + Theme.P(452);
            if (Cancel != null)
                Cancel.SetBounds((w - Theme.P(210)) / 2, top + Theme.P(386), Theme.P(210), Theme.P(46));
            Foot.SetBounds(Theme.P(30), footY, w - Theme.P(60), Theme.P(20));
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); Relayout(); }

        void AnimTick(object sender, EventArgs e) {
            phase += 4;
            if (phase > 3600) phase = 0;
            tile.Phase = phase;
            tile.Invalidate();
            double target = Bar.Value;
            PcRing ring = Ring as PcRing;
            // The ring is updated only when it differs from the bar by more than 0.003, so its
            // setter is not called on every tick for negligible differences.
            if (ring != null && Math.Abs(ring.Value - target) > 0.003) ring.Value = target;
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
            if (!Visible) { anim.Stop(); return; }
            phase = 0; anim.Start();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && anim != null) { anim.Stop(); anim.Dispose(); }
            base.Dispose(disposing);
        }
    }

    // 单个扫描步骤：标签 + 向结果列表追加 CleanItem 的动作。
    public class ScanStep {
        public string Label;
        /// <summary>
        /// Run receives the list shared across steps and appends the CleanItem entries it finds.
        /// </summary>
        public Action<List<CleanItem>> Run;
        public ScanStep(string label, Action<List<CleanItem>> run) { Label = label; Run = run; }
    }
}
