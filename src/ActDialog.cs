/*
 * Builds and runs a modal dialog for choosing how to activate Windows: with a product key, with a
 * KMS host, or by opening the system activation settings. Pick constructs the dialog, lays it out
 * with Build and shows it. The three options act as one radio group through Select, and SyncInput
 * keeps the input row and button label in step with the chosen option. Accept validates the input
 * and fills the ActPick that Pick returns. RenderTo runs the same layout off-screen to save a PNG.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>
    /// 选择激活方式：产品密钥 / KMS 服务器 / 系统设置（自有外壳）。
    /// 工具只调用 Windows 自带的授权组件 slmgr，不内置任何密钥或服务器。
    /// </summary>
    internal class ActDialog : DialogShell
    {
        /// <summary>
        /// Radio group of three; Select keeps exactly one of them Selected after any pick.
        /// </summary>
        ActOption optKey, optKms, optSettings;
        Panel inBox;
        TextBox inText;
        Label inHint;
        FlatButton okBtn;
        /// <summary>
        /// Stays null unless Accept completes; cancelling or closing the window makes Pick return
        /// null.
        /// </summary>
        ActPick result;

        /// <summary>
        /// Blocks until the dialog closes, then reads result before the using block disposes the
        /// form.
        /// </summary>
        public static ActPick Pick(IWin32Window owner)
        {
            using (var d = new ActDialog())
            {
                d.Build();
                d.ShowDialog(owner);
                return d.result;
            }
        }

        // 截图自检用
        internal static void RenderTo(string path)
        {
            try
            {
                // Shows the form without blocking, and pumps messages before and after Refresh so
                // layout and painting finish before DrawToBitmap captures it; any failure is
                // printed, not thrown.
                using (var d = new ActDialog())
                {
                    d.Build();
                    d.Show();
                    Application.DoEvents();
                    d.Refresh();
                    Application.DoEvents();
                    // Width and Height are the outer window size, so the capture includes the
                    // frame as well as the client area.
                    using (var bmp = new Bitmap(d.Width, d.Height))
                    {
                        d.DrawToBitmap(bmp, new Rectangle(0, 0, d.Width, d.Height));
                        bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    d.Close();
                    Console.WriteLine("actshot ok: " + path);
                }
            }
            catch (Exception e) { Console.WriteLine("actshot failed: " + e.Message); }
        }

        void Build()
        {
            // Every coordinate below passes through Theme.P; W and H are reused to right-align the
            // buttons and to size the full-width rows.
            int W = Theme.P(600), H = Theme.P(484), pad = Theme.P(24);
            ClientSize = new Size(W, H);
            Text = "系统激活";

            // 顶部图标与标题
            var seal = new MainForm.PcIconTile { Icon = "seal" };
            seal.SetBounds(pad, Theme.P(24), Theme.P(44), Theme.P(44));
            Controls.Add(seal);
            var t1 = new Label
            {
                AutoSize = false,
                Font = Theme.FPx(15f, FontStyle.Bold), ForeColor = Theme.Text,
                Text = "选择激活方式", UseMnemonic = false
            };
            t1.SetBounds(Theme.P(80), Theme.P(24), W - Theme.P(108), Theme.P(26));
            Controls.Add(t1);
            var t2 = new Label
            {
                AutoSize = false,
                Font = Theme.FPx(11f, FontStyle.Regular), ForeColor = Theme.TextSub,
                Text = "三种方式都只调用 Windows 自带的授权组件（slmgr），不改动系统文件",
                UseMnemonic = false
            };
            t2.SetBounds(Theme.P(80), Theme.P(50), W - Theme.P(108), Theme.P(20));
            Controls.Add(t2);

            // 三个方式（单选）
            optKey = MakeOption("seal", "我有正版产品密钥", "零售 / 正版授权，25 位密钥，写入后联网激活", "key", Theme.P(84));
            optKms = MakeOption("net", "用单位或学校的 KMS 服务器", "已获得授权的 KMS 主机，例如 kms.company.local:1688", "kms", Theme.P(152));
            optSettings = MakeOption("os", "打开 Windows 激活设置", "查看数字许可证、登录微软账户或购买正版", "settings", Theme.P(220));
            // The key option is on by default, so the SyncInput call at the end of Build shows the
            // key hint and input box.
            optKey.Selected = true;

            // 输入框（密钥 / 服务器地址）
            inHint = new Label
            {
                AutoSize = false,
                Font = Theme.FPx(10.5f, FontStyle.Regular), ForeColor = Theme.TextFaint, UseMnemonic = false
            };
            inHint.SetBounds(Theme.P(26), Theme.P(290), W - Theme.P(52), Theme.P(18));
            Controls.Add(inHint);
            inBox = new Panel
            {
                BackColor = Theme.Surface
            };
            inBox.SetBounds(pad, Theme.P(310), W - Theme.P(48), Theme.P(44));
            inBox.Paint += InBoxPaint;
            Controls.Add(inBox);
            inText = new TextBox
            {
                BorderStyle = BorderStyle.None,
                Font = Theme.FPx(12.5f, FontStyle.Regular),
                ForeColor = Theme.Text, BackColor = Theme.SurfaceAlt
            };
            // The TextBox sits inside inBox, inset 14 and 13, so the rounded border drawn in
            // InBoxPaint frames it.
            inText.SetBounds(Theme.P(14), Theme.P(13), W - Theme.P(76), Theme.P(20));
            inBox.Controls.Add(inText);

            var tip = new Label
            {
                AutoSize = false,
                Font = Theme.FPx(10.5f, FontStyle.Regular), ForeColor = Theme.TextFaint,
                Text = "本工具不内置任何密钥或公共 KMS 服务器，只执行你已获得授权的密钥 / 服务器。激活失败会原样打印 Windows 的错误码。",
                UseMnemonic = false
            };
            tip.SetBounds(pad, Theme.P(362), W - Theme.P(48), Theme.P(34));
            Controls.Add(tip);

            // 底部按钮
            var cancel = new FlatButton
            {
                Kind = BtnKind.Secondary, Text = "取消"
            };
            cancel.SetBounds(W - pad - Theme.P(96), H - Theme.P(64), Theme.P(96), Theme.P(40));
            // Leaves result null, so Pick returns null.
            cancel.Click += (a, b) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(cancel);
            okBtn = new FlatButton
            {
                Kind = BtnKind.Primary, Text = "开始激活"
            };
            // Placed left of Cancel: raw right edge 600−24−96−12 = 468, width 140.
            okBtn.SetBounds(W - pad - Theme.P(96) - Theme.P(12) - Theme.P(140), H - Theme.P(64), Theme.P(140), Theme.P(40));
            okBtn.Click += (a, b) => Accept();
            Controls.Add(okBtn);

            // Must run last, because it reads every option and touches inHint, inBox, okBtn and
            // inText.
            SyncInput();
        }

        ActOption MakeOption(string icon, string title, string desc, string mode, int top)
        {
            var o = new ActOption();
            o.Icon = icon; o.Title = title; o.Desc = desc; o.Mode = mode;
            // Takes its width from ClientSize, so it depends on ClientSize having been set earlier
            // in Build.
            o.SetBounds(Theme.P(24), top, ClientSize.Width - Theme.P(48), Theme.P(60));
            o.Picked += (a, b) => Select(o);
            Controls.Add(o);
            return o;
        }

        void Select(ActOption picked)
        {
            foreach (var o in new[] { optKey, optKms, optSettings })
            {
                // Skips options that are not yet assigned.
                if (o == null) continue;
                o.Selected = (o == picked);
                o.Invalidate();
            }
            inText.Clear();     // 切换方式时清空上次输入（密钥不留痕）
            SyncInput();
        }

        void SyncInput()
        {
            // In settings mode the input row is hidden; the KMS hint text is still set but is not
            // visible.
            bool needInput = optKey.Selected || optKms.Selected;
            inHint.Visible = needInput;
            inBox.Visible = needInput;
            // Resets the red error colour that Accept may have applied.
            inHint.ForeColor = Theme.TextFaint;
            inHint.Text = optKey.Selected
                ? "填入 25 位产品密钥（含连字符，形如 XXXXX-XXXXX-XXXXX-XXXXX-XXXXX）"
                : "填入 KMS 主机地址，端口默认 1688";
            okBtn.Text = optSettings.Selected ? "打开设置" : "开始激活";
            // Focus and Invalidate let InBoxPaint redraw the border in its focused colour.
            inText.Focus();
            inBox.Invalidate();
        }

        void InBoxPaint(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Shrinks by one pixel so the stroke stays inside the panel, and clamps to at least 1
            // for a zero-size panel.
            var r = new Rectangle(0, 0, Math.Max(1, inBox.Width - 1), Math.Max(1, inBox.Height - 1));
            Theme.FillRound(g, r, Theme.P(10), Theme.SurfaceAlt);
            Theme.StrokeRound(g, r, Theme.P(10), inText.Focused ? Theme.Primary : Theme.BorderStrong);
        }

        void Accept()
        {
            if (optSettings.Selected)
            {
                result = new ActPick { Mode = "settings" };
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            string v = (inText.Text ?? "").Trim();
            // Hyphens are removed before counting, so four groups of five (20 characters) pass;
            // any other characters are counted as well.
            if (optKey.Selected && v.Replace("-", "").Length < 20)
            {
                inHint.ForeColor = Theme.High;
                inHint.Text = "密钥不完整：正版密钥是 25 位，应该像 XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
                return;
            }
            // Only length is checked; no host or port format is parsed.
            if (optKms.Selected && v.Length < 3)
            {
                inHint.ForeColor = Theme.High;
                inHint.Text = "请填入 KMS 主机地址，例如 kms.company.local:1688";
                return;
            }
            // Value holds the trimmed text; the settings path returns no Value.
            result = new ActPick { Mode = optKey.Selected ? "key" : "kms", Value = v };
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
