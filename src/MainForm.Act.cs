using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DiskMate
{
    // 系统激活页（第 6 页）的控件与构建
    public partial class MainForm
    {
        Panel pageAct;
        CardPanel actCard;
        RoundSurface actViewGuide, actViewScan, actViewMain;
        ScanHero actHero;
        PcIconTile actGuideIcon, actHeroIcon;
        Label actGuideTitle, actGuideSub, actGuideHint, actGuideFoot;
        PcStat actFeat1, actFeat2, actFeat3;
        PcRing actRing;
        Label actScanTitle, actScanStep, actScanPct, actScanFoot;
        ThinProgress prgActScan, prgActDetect;
        Label actHeroTitle, actHeroSub, actBtnHint, actState;
        PcBadge actBadge;
        FlatButton btnActScan, btnActDetect, btnActGo, btnActRetry, btnActCopy;
        Panel actOutWrap;
        RichTextBox actOut;
        Font actMono, actMonoBold;
        System.Windows.Forms.Timer actScanTimer, actPlayTimer;
        bool actBusy;
        bool actDetected;
        int actRowsShown;
        List<ActLine> actLines;
        int actLinePos;

        private static int ActScanMs { get { return 8000; } }
        private static int ActDetectMs { get { return 20000; } }

        void BuildActPage()
        {
            pageAct = new Panel();
            pageAct.Dock = DockStyle.Fill;
            pageAct.BackColor = Theme.Bg;
            pageAct.Visible = false;
            content.Controls.Add(pageAct);
            pageAct.Resize += delegate { LayoutActPage(); };

            actCard = new CardPanel();
            actCard.Radius = Theme.P(18);
            pageAct.Controls.Add(actCard);

            // 引导（始终隐藏，由 actHero 代替）
            actViewGuide = new RoundSurface();
            actViewGuide.Visible = false;
            actCard.Controls.Add(actViewGuide);
            actGuideIcon = new PcIconTile();
            actGuideIcon.Icon = "seal";
            actViewGuide.Controls.Add(actGuideIcon);
            actGuideTitle = PcLabel(Theme.FPx(21f, FontStyle.Bold), Theme.Text, "先识别本机，再检测激活状态", ContentAlignment.MiddleCenter);
            actGuideSub = PcLabel(Theme.FPx(12.5f, FontStyle.Regular), Theme.TextSub, "读取主板 UUID、设备码、显卡、系统版本与安装日期，再调用 Windows 自带的 slmgr 只读查询授权状态。检测完成后才允许激活，只使用你自己的正版密钥或单位 KMS 服务器。", ContentAlignment.MiddleCenter);
            actGuideHint = PcLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.Primary, "只读识别 · 只读检测 · 检测完成才允许激活", ContentAlignment.MiddleCenter);
            actGuideFoot = PcLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "只读取系统信息，不写入、不修改任何内容", ContentAlignment.MiddleCenter);
            btnActScan = PcButton("开始识别", "scan", BtnKind.Primary, 224, 48);
            btnActScan.Click += delegate { ActStartScan(); };
            actFeat1 = PcStatChip(Theme.Primary, "只读识别", "");
            actFeat2 = PcStatChip(Theme.RiskColor(0), "只读检测", "");
            actFeat3 = PcStatChip(Theme.RiskColor(1), "确认后激活", "");
            actViewGuide.Controls.AddRange(new Control[] { actGuideTitle, actGuideSub, actGuideHint, actGuideFoot, btnActScan, actFeat1, actFeat2, actFeat3 });

            actHero = new ScanHero("seal", "先识别本机，再检测激活状态",
                "读取主板 UUID、设备码、显卡、系统版本与安装日期，再调用 Windows 自带的 slmgr 只读查询授权状态。检测完成后才允许激活，只使用你自己的正版密钥或单位 KMS 服务器。",
                "只读识别 · 只读检测 · 检测完成才允许激活", "开始识别", "只读取系统信息，不写入、不修改任何内容",
                new[] { "cpu", "search", "shield" }, new[] { "主板 UUID、设备码、显卡、系统版本与安装日期", "slmgr /dlv 与 /xpr 只读查询授权状态与到期时间", "正版产品密钥或单位 KMS 服务器，确认后才执行" },
                new[] { "search", "list", "check" }, new[] { "只读识别", "只读检测", "确认后激活" }, new[] { Theme.Primary, Theme.RiskColor(0), Theme.RiskColor(1) });
            actHero.Button.Click += delegate { ActStartScan(); };
            actCard.Controls.Add(actHero);

            // 识别中
            actViewScan = new RoundSurface();
            actViewScan.Visible = false;
            actCard.Controls.Add(actViewScan);
            actRing = new PcRing();
            actRing.Caption = "识别中";
            actScanTitle = PcLabel(Theme.FPx(19f, FontStyle.Bold), Theme.Text, "正在识别本机信息…", ContentAlignment.MiddleCenter);
            actScanStep = PcLabel(Theme.FPx(12f, FontStyle.Regular), Theme.TextSub, "", ContentAlignment.MiddleCenter);
            actScanPct = PcLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "0%", ContentAlignment.MiddleCenter);
            actScanFoot = PcLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "只读取系统信息，不写入、不修改任何内容", ContentAlignment.MiddleCenter);
            prgActScan = new ThinProgress();
            prgActScan.BackColor = Theme.Surface;
            actViewScan.Controls.AddRange(new Control[] { actRing, actScanTitle, actScanStep, actScanPct, actScanFoot, prgActScan });
            foreach (string t in new[] { "UUID", "设备码", "显卡", "系统版本", "安装日期" })
            {
                ActInfoRow row = new ActInfoRow();
                row.Title = t;
                row.Visible = false;
                actViewScan.Controls.Add(row);
                actRows.Add(row);
            }

            // 检测与激活
            actViewMain = new RoundSurface();
            actViewMain.Visible = false;
            actCard.Controls.Add(actViewMain);
            actHeroIcon = new PcIconTile();
            actHeroIcon.Icon = "seal";
            actHeroTitle = PcLabel(Theme.FPx(17f, FontStyle.Bold), Theme.Text, "Windows 授权状态", ContentAlignment.MiddleLeft);
            actHeroSub = PcLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.TextSub, "", ContentAlignment.MiddleLeft);
            actBadge = new PcBadge();
            btnActDetect = PcButton("检测状态", "search", BtnKind.Secondary, 176, 46);
            btnActDetect.Click += delegate { ActStartDetect(); };
            btnActGo = PcButton("激活系统", "seal", BtnKind.Primary, 176, 46);
            btnActGo.Click += delegate { ActAskActivate(); };
            actBtnHint = PcLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.TextFaint, "", ContentAlignment.MiddleLeft);
            actState = PcLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "", ContentAlignment.MiddleLeft);
            actOutWrap = new Panel();
            actOutWrap.BackColor = Theme.Surface;
            actOutWrap.Paint += delegate (object s, PaintEventArgs e)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle r = new Rectangle(0, 0, Math.Max(1, actOutWrap.Width - 1), Math.Max(1, actOutWrap.Height - 1));
                Theme.FillRound(e.Graphics, r, Theme.P(12), ActOutBg);
                Theme.StrokeRound(e.Graphics, r, Theme.P(12), Color.FromArgb(30, 60, 90, 140));
            };
            actOut = new RichTextBox();
            actOut.BorderStyle = BorderStyle.None;
            actOut.BackColor = ActOutBg;
            actOut.ForeColor = ActOutInfo;
            actMono = new Font("Consolas", 13f, FontStyle.Regular, GraphicsUnit.Pixel);
            actMonoBold = new Font("Consolas", 13f, FontStyle.Bold, GraphicsUnit.Pixel);
            actOut.Font = actMono;
            actOut.ReadOnly = true;
            actOut.WordWrap = true;
            actOut.ScrollBars = RichTextBoxScrollBars.Vertical;
            actOut.DetectUrls = false;
            actOut.TabStop = false;
            actOutWrap.Controls.Add(actOut);
            prgActDetect = new ThinProgress();
            prgActDetect.BackColor = Theme.Surface;
            btnActRetry = PcButton("重新识别", "refresh", BtnKind.Secondary, 110, 36);
            btnActRetry.Font = Theme.FPx(12f, FontStyle.Regular);
            btnActRetry.Click += delegate { if (actBusy) return; ActSwitchView(0); };
            btnActCopy = PcButton("复制结果", "", BtnKind.Secondary, 110, 36);
            btnActCopy.Font = Theme.FPx(12f, FontStyle.Regular);
            btnActCopy.Click += delegate { try { Clipboard.SetText(actOut.Text); } catch { } };
            actViewMain.Controls.AddRange(new Control[] { actHeroIcon, actHeroTitle, actHeroSub, actBadge, btnActDetect, btnActGo, actBtnHint, actState, actOutWrap, prgActDetect, btnActRetry, btnActCopy });

            actScanTimer = new System.Windows.Forms.Timer();
            actScanTimer.Interval = 40;
            actScanTimer.Tick += ActScanTick;
            actPlayTimer = new System.Windows.Forms.Timer();
            actPlayTimer.Interval = 40;
            actPlayTimer.Tick += ActPlayTick;

            LayoutActPage();
            ActSwitchView(0);
        }
    }
}
