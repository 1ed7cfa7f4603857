using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 启动管理（第 7 页）：字段与「添加启动项」弹窗的另一半
    public partial class MainForm : Form
    {
        const string StartRunPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        Panel pageStart;
        CardPanel startCard;
        ScanHero startHero;
        ScanStage startStage;
        RoundSurface startView;
        PcRing startRing;
        Timer startTimer;
        Label startTitle, startSub, startStatus;
        FlatButton btnStartRescan, btnStartAll, btnStartAdd, btnStartEnable, btnStartDisable;
        PcStat startStatAll, startStatOn, startStatOff;
        ScrollPanel startScroll;
        int startState, startTick;

        sealed partial class StartupAddDialog : DialogShell
        {
            Rectangle closeRect;

            public StartupAddDialog()
            {
                Radius = Theme.P(16);
                ClientSize = new Size(Theme.P(560), Theme.P(372));
                Text = "添加启动项";
                int cw = ClientSize.Width, fw = cw - Theme.P(52);

                fieldName = new StartField("list", "名称");
                fieldName.SetBounds(Theme.P(26), Theme.P(96), fw, Theme.P(44));
                boxName = fieldName.Box;
                fieldCmd = new StartField("files", "命令");
                fieldCmd.SetBounds(Theme.P(26), Theme.P(150), fw, Theme.P(44));
                boxCmd = fieldCmd.Box;
                fieldPreview = new StartField("", "");
                fieldPreview.SetBounds(Theme.P(26), Theme.P(206), fw, Theme.P(72));
                fieldPreview.Box.Visible = false;
                previewIcon = new StartIconBox();
                previewIcon.SetBounds(Theme.P(14), Theme.P(14), Theme.P(44), Theme.P(44));
                lblPreview = new Label { AutoSize = false, UseMnemonic = false, BackColor = Theme.Surface, ForeColor = Theme.TextSub, Font = Theme.FPx(11.5f, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
                lblPreview.SetBounds(Theme.P(70), Theme.P(6), fw - Theme.P(82), Theme.P(60));
                fieldPreview.Controls.Add(previewIcon);
                fieldPreview.Controls.Add(lblPreview);
                Controls.Add(fieldName);
                Controls.Add(fieldCmd);
                Controls.Add(fieldPreview);
                boxName.TextChanged += delegate { SyncPreview(); };
                boxCmd.TextChanged += delegate { SyncPreview(); };

                FlatButton ok = new FlatButton { Kind = BtnKind.Primary, Icon = "check", Text = "添加", Font = Theme.Small, Size = new Size(Theme.P(120), Theme.P(40)) };
                ok.Location = new Point(cw - Theme.P(26) - ok.Width, Theme.P(306));
                ok.Click += delegate
                {
                    if (boxName.Text.Trim().Length == 0 || boxCmd.Text.Trim().Length == 0)
                    {
                        flash = 1;
                        (boxName.Text.Trim().Length == 0 ? boxName : boxCmd).Focus();
                        return;
                    }
                    DialogResult = DialogResult.OK; Close();
                };
                Controls.Add(ok);
                FlatButton cancel = new FlatButton { Kind = BtnKind.Secondary, Text = "取消", Font = Theme.Small, Size = new Size(Theme.P(104), Theme.P(40)) };
                cancel.Location = new Point(ok.Left - Theme.P(12) - cancel.Width, ok.Top);
                cancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
                Controls.Add(cancel);

                Opacity = 0;
                fade = new Timer { Interval = 16 };
                fade.Tick += delegate
                {
                    if (IsDisposed) { fade.Stop(); return; }
                    double v = Math.Min(1.0, Opacity + 0.14);
                    if (v >= 1) fade.Stop();
                    try { Opacity = v; } catch { }
                };
                pulse = new Timer { Interval = 40 };
                pulse.Tick += delegate
                {
                    if (IsDisposed) { pulse.Stop(); return; }
                    phase += 0.12;
                    flash = Math.Max(0, flash - 0.04);
                    previewIcon.Glow = (Math.Sin(phase) + 1) / 2;
                    previewIcon.Invalidate();
                    fieldName.Flash = boxName.Text.Trim().Length == 0 ? flash : 0;
                    fieldCmd.Flash = boxCmd.Text.Trim().Length == 0 ? flash : 0;
                    fieldName.Invalidate(); fieldCmd.Invalidate();
                };
                SyncPreview();
            }

            void SyncPreview()
            {
                string name = boxName.Text.Trim(), cmd = boxCmd.Text.Trim();
                previewIcon.Image = StartIconOf(cmd);
                previewIcon.Invalidate();
                lblPreview.Text = name.Length == 0 || cmd.Length == 0 ? "填写名称和命令后，这里显示将写入的内容"
                    : "HKCU\\" + StartRunPath + "\n" + name + " = " + cmd;
            }

            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                if (Theme.Anim) fade.Start(); else Opacity = 1;
                pulse.Start();
                try { boxName.Focus(); } catch { }
            }

            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                fade.Stop(); pulse.Stop();
                base.OnFormClosed(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                bool h = closeRect.Contains(e.Location);
                if (h != hoverClose) { hoverClose = h; Cursor = h ? Cursors.Hand : Cursors.Default; Invalidate(); }
                base.OnMouseMove(e);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                if (hoverClose) { hoverClose = false; Cursor = Cursors.Default; Invalidate(); }
                base.OnMouseLeave(e);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left && closeRect.Contains(e.Location)) { DialogResult = DialogResult.Cancel; Close(); return; }
                base.OnMouseDown(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                int cw = ClientSize.Width;
                Rectangle badge = new Rectangle(Theme.P(26), Theme.P(26), Theme.P(40), Theme.P(40));
                Theme.FillRound(g, badge, Theme.P(12), Theme.PrimarySoft);
                IconPainter.Draw(g, new RectangleF(badge.X + Theme.P(10), badge.Y + Theme.P(10), Theme.P(20), Theme.P(20)), "sparkle", Theme.Primary);
                Theme.DrawPx(g, Text, Theme.FPx(16, FontStyle.Bold), Theme.Text, new Rectangle(Theme.P(78), Theme.P(26), cw - Theme.P(140), Theme.P(24)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                Theme.DrawPx(g, "写入 HKCU\\…\\Run，当前用户登录即生效", Theme.FPx(11, FontStyle.Regular), Theme.TextSub, new Rectangle(Theme.P(78), Theme.P(52), cw - Theme.P(140), Theme.P(18)), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                closeRect = new Rectangle(cw - Theme.P(54), Theme.P(22), Theme.P(32), Theme.P(32));
                if (hoverClose) Theme.FillRound(g, closeRect, Theme.P(8), Theme.SurfaceAlt);
                IconPainter.Draw(g, new RectangleF(closeRect.X + Theme.P(9), closeRect.Y + Theme.P(9), Theme.P(14), Theme.P(14)), "close", hoverClose ? Theme.Text : Theme.TextFaint);
            }
        }
    }
}
