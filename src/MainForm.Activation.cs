using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;

namespace DiskMate
{
    public partial class MainForm : Form
    {
        void LayoutActPage()
        {
            if (pageAct == null || actCard == null) { return; }
            int cw = Math.Min(Theme.P(920), Math.Max(Theme.P(420), pageAct.Width - Theme.P(56)));
            int ch = Math.Min(Theme.P(610), Math.Max(Theme.P(380), pageAct.Height - Theme.P(36)));
            actCard.SetBounds(
                Math.Max(0, (pageAct.Width - cw) / 2),
                Math.Max(0, (pageAct.Height - ch) / 2 - Theme.P(4)), cw, ch);
            Panel[] views = { actViewGuide, actViewScan, actViewMain };
            for (int v = 0; v < views.Length; v++)
            {
                if (views[v] == null) { continue; }
                views[v].SetBounds(0, 0, cw, ch);
                views[v].BackColor = Theme.Surface;
                if (actHero != null) { actHero.SetBounds(0, 0, cw, ch); actHero.Relayout(); }
                var stg = views[v] as ScanStage;
                if (stg != null) { stg.Relayout(); }
                var rs = views[v] as RoundSurface;
                if (rs != null) { rs.Radius = actCard.Radius; rs.BackdropColor = pageAct.BackColor; rs.Invalidate(); }
            }
            int mid = cw / 2;
            bool canvas = (actViewScan is ScanStage);
            if (actGuideIcon != null)
            {
                // ── 未检测：图形引导 ──
                actGuideIcon.SetBounds(mid - Theme.P(32), Theme.P(44), Theme.P(64), Theme.P(64));
                actGuideTitle.SetBounds(Theme.P(24), Theme.P(126), cw - Theme.P(48), Theme.P(34));
                actGuideSub.SetBounds(Theme.P(64), Theme.P(168), cw - Theme.P(128), Theme.P(50));
                actGuideHint.SetBounds(Theme.P(24), Theme.P(228), cw - Theme.P(48), Theme.P(22));
                btnActScan.SetBounds(mid - Theme.P(112), Theme.P(262), Theme.P(224), Theme.P(48));
                actGuideFoot.SetBounds(Theme.P(24), Theme.P(326), cw - Theme.P(48), Theme.P(20));
                int fw = Theme.P(150) * 3 + Theme.P(10) * 2;
                int fx = (cw - fw) / 2;
                actFeat1.SetBounds(fx, Theme.P(368), Theme.P(150), Theme.P(28));
                actFeat2.SetBounds(fx + Theme.P(160), Theme.P(368), Theme.P(150), Theme.P(28));
                actFeat3.SetBounds(fx + Theme.P(320), Theme.P(368), Theme.P(150), Theme.P(28));
            }
            if (actRing != null && !canvas)
            {
                // ── 识别中：老式数码圆环 + 信息逐行出现 ──
                actRing.SetBounds(mid - Theme.P(62), Theme.P(40), Theme.P(124), Theme.P(124));
                actScanTitle.SetBounds(Theme.P(24), Theme.P(174), cw - Theme.P(48), Theme.P(30));
                actScanStep.SetBounds(Theme.P(24), Theme.P(206), cw - Theme.P(48), Theme.P(24));
                prgActScan.SetBounds(mid - Theme.P(220), Theme.P(240), Theme.P(440), Theme.P(10));
                actScanPct.SetBounds(Theme.P(24), Theme.P(256), cw - Theme.P(48), Theme.P(20));
                for (int i = 0; i < actRows.Count; i++)
                {
                    actRows[i].SetBounds(Theme.P(56), Theme.P(292) + i * Theme.P(46), cw - Theme.P(112), Theme.P(40));
                }
                actScanFoot.SetBounds(Theme.P(24), ch - Theme.P(54), cw - Theme.P(48), Theme.P(20));
            }
            if (actHeroIcon != null)
            {
                // ── 主界面 ──
                actHeroIcon.SetBounds(Theme.P(22), Theme.P(18), Theme.P(52), Theme.P(52));
                actHeroTitle.SetBounds(Theme.P(86), Theme.P(20), cw - Theme.P(86) - Theme.P(150), Theme.P(26));
                actHeroSub.SetBounds(Theme.P(86), Theme.P(48), cw - Theme.P(86) - Theme.P(150), Theme.P(20));
                actBadge.SetBounds(cw - Theme.P(24) - Theme.P(122), Theme.P(24), Theme.P(122), Theme.P(26));

                btnActDetect.SetBounds(Theme.P(24), Theme.P(88), Theme.P(176), Theme.P(46));
                btnActGo.SetBounds(Theme.P(212), Theme.P(88), Theme.P(176), Theme.P(46));
                actBtnHint.SetBounds(Theme.P(404), Theme.P(88), cw - Theme.P(404) - Theme.P(24), Theme.P(46));

                int wh = ch - Theme.P(70) - Theme.P(150);
                actOutWrap.SetBounds(Theme.P(20), Theme.P(150), cw - Theme.P(40), Math.Max(Theme.P(120), wh));
                actOut.SetBounds(Theme.P(14), Theme.P(12), actOutWrap.Width - Theme.P(28), actOutWrap.Height - Theme.P(24));

                prgActDetect.SetBounds(Theme.P(20), ch - Theme.P(64), cw - Theme.P(40), Theme.P(6));
                actState.SetBounds(Theme.P(24), ch - Theme.P(52), cw - Theme.P(300), Theme.P(20));
                btnActRetry.SetBounds(cw - Theme.P(24) - Theme.P(110), ch - Theme.P(56), Theme.P(110), Theme.P(36));
                btnActCopy.SetBounds(cw - Theme.P(24) - Theme.P(110) - Theme.P(10) - Theme.P(110), ch - Theme.P(56), Theme.P(110), Theme.P(36));
            }
        }

        void ActSwitchView(int state)
        {
            actViewGuide.Visible = false;
            if (actHero != null) { actHero.Visible = (state == 0); }
            actViewScan.Visible = (state == 1);
            actViewMain.Visible = (state == 2);
            if (state == 0)
            {
                // 回到初始引导时清掉上一次的识别结果
                actRowsShown = 0; foreach (ActInfoRow r in actRows) { r.Visible = false; r.State = 0; }
                actRing.Value = 0; actDetected = false; btnActGo.Enabled = false;
                actBadge.Text = "待检测"; actBadge.Accent = Theme.TextSub; actBadge.Soft = Color.FromArgb(241, 244, 251); actBadge.Invalidate();
                actBtnHint.Text = "先点「检测状态」，检测完成后才能激活"; actBtnHint.ForeColor = Theme.TextFaint;
            }
        }

        // ─────────────── 开始识别（第一页 → 老式数码圆环 → 主界面） ───────────────
        void ActStartScan()
        {
            if (actBusy) { return; }
            actBusy = true;
            actRowsShown = 0;
            actData = new ActData();
            ActSwitchView(1);
            actRing.Value = 0; prgActScan.Value = 0; actScanPct.Text = "0%";
            actScanStep.Text = "正在读取主板与设备标识（1/5）"; actScanTitle.Text = "正在识别本机信息…";
            actScanFoot.Text = "只读取系统信息，不写入、不修改任何内容";
            foreach (ActInfoRow r in actRows) { r.Visible = true; r.Reset(); }
            actWatch.Reset(); actWatch.Start();

            ActData data = actData;
            new Thread(delegate()
            {
                // 只读探测，和动画完全异步；哪怕探测报错也要能走完全程
                ActProbe(data);
            }) { IsBackground = true }.Start();
            actScanTimer.Start();
        }

        void ActScanTick(object sender, EventArgs e)
        {
            long elapsed = actWatch.ElapsedMilliseconds;
            double frac = Math.Min(1.0, (double)elapsed / ActScanMs);
            actRing.Value = frac;
            prgActScan.Value = frac;
            actScanPct.Text = ((int)Math.Round(frac * 100)).ToString() + "%";
            string[] steps = { "正在读取主板与设备标识（1/5）", "正在读取系统版本与安装时间（2/5）", "正在读取显卡与驱动信息（3/5）", "正在整理设备指纹（4/5）", "正在准备检测界面（5/5）" };
            actScanStep.Text = steps[Math.Min(steps.Length - 1, (int)(frac * steps.Length))];

            // 信息逐行出现，节奏固定，不等真实探测
            if (actRowsShown < actRows.Count && elapsed >= (actRowsShown + 1) * 1200L)
            {
                ActInfoRow row = actRows[actRowsShown];
                string val = ActRowValue(actRowsShown);
                if (string.IsNullOrEmpty(val)) { val = "读取中…"; }
                else { row.State = ActRowWarn(val) ? 3 : 2; }
                row.Value = val;
                row.Invalidate();
                actRowsShown++;
            }

            bool scansDone = actRowsShown >= actRows.Count && actData.Ready;
            if (!scansDone && elapsed > 14000) { scansDone = true; }
            if (frac >= 1.0 && scansDone)
            {
                actScanTimer.Stop(); actWatch.Stop();
                for (int i = 0; i < actRows.Count; i++)
                {
                    string raw = ActRowValue(i);
                    if (string.IsNullOrEmpty(raw)) { raw = "读取失败"; }
                    actRows[i].Value = raw;
                    actRows[i].State = ActRowWarn(raw) ? 3 : 2;
                    actRows[i].Invalidate();
                }
                actBusy = false;
                ActFinishScan();
            }
        }

        string ActRowValue(int i)
        {
            switch (i)
            {
                case 0: return actData.Uuid;
                case 1: return actData.Device;
                case 2: return actData.Gpu;
                case 3: return actData.Sys;
                case 4: return actData.Install;
                default: return "";
            }
        }

        void ActFinishScan()
        {
            actHeroSub.Text = "安装于 " + Short(actData.Install, 33) + " · 设备码 " + Short(actData.Device, 21);
            ActSwitchView(2);
            ActClearOut();
            ActOut("[就绪] 已识别本机信息", ActOutGroup, true);
            ActOut("  系统版本  " + actData.Sys, ActOutInfo, false);
            ActOut("  安装日期  " + actData.Install, ActOutInfo, false);
            ActOut("  设备码    " + actData.Device, ActOutVal, false);
            ActOut("  UUID      " + actData.Uuid, ActOutVal, false);
            ActOut("  显卡      " + actData.Gpu, ActOutInfo, false);
            ActOut("", ActOutInfo, false);
            ActOut("点「检测状态」查询本机的激活状态与版本信息（约 20 秒，只读）。", ActOutDim, false);
            actState.Text = "尚未检测";
            prgActDetect.Value = 0;
        }

        static bool ActRowWarn(string value)
        {
            if (string.IsNullOrEmpty(value)) { return false; }
            return value.IndexOf("未取到", StringComparison.Ordinal) >= 0
                || value.IndexOf("读取失败", StringComparison.Ordinal) >= 0
                || value == "未知";
        }

        static string Short(string text, int max)
        {
            if (string.IsNullOrEmpty(text)) { return "未知"; }
            if (text.Length <= max) { return text; }
            int keep = Math.Max(3, (max - 1) / 2);
            return text.Substring(0, keep) + "…" + text.Substring(text.Length - keep);
        }

        void ActClearOut()
        {
            actOut.ReadOnly = false;
            actOut.Clear();
            actOut.ReadOnly = true;
        }

        void ActOut(string text, Color color, bool bold)
        {
            if (text == null) { return; }
            actOut.ReadOnly = false;
            actOut.SelectionStart = actOut.TextLength;
            actOut.SelectionLength = 0;
            actOut.SelectionColor = color;
            actOut.SelectionFont = bold ? actMonoBold : actMono;
            actOut.AppendText(text + "\r\n");
            actOut.SelectionStart = actOut.TextLength;
            actOut.ScrollToCaret();
            actOut.ReadOnly = true;
        }

        void ActPost(string text, Color color, bool bold)
        {
            try { BeginInvoke((Action)delegate { ActOut(text, color, bold); }); } catch { }
        }

        // ─────────────── 检测状态 ───────────────
        void ActStartDetect()
        {
            if (actBusy) { return; }
            actBusy = true;
            actDetected = false;
            btnActDetect.Enabled = false; btnActGo.Enabled = false;
            actBtnHint.Text = "检测中，请稍候…（约 20 秒）";
            actBtnHint.ForeColor = Theme.TextFaint;
            actBadge.Text = "检测中"; actBadge.Accent = Theme.Primary; actBadge.Soft = Theme.PrimarySoft; actBadge.Invalidate();
            ActClearOut();
            ActOut("[检测] 正在连接 Windows 授权组件…", ActOutGroup, true);
            prgActDetect.Value = 0;
            actState.Text = "正在读取授权信息…";
            actWatch.Reset(); actWatch.Start();

            ActData data = actData;
            new Thread(delegate()
            {
                List<ActLine> lines = ActBuildReport(data);
                try
                {
                    BeginInvoke((Action)delegate
                    {
                        ActClearOut();
                        actLines = lines;
                        actLinePos = 0;
                        actPlayWatch.Reset(); actPlayWatch.Start();
                        actPlayTimer.Start();
                    });
                }
                catch { }
            }) { IsBackground = true }.Start();
        }

        void ActPlayTick(object sender, EventArgs e)
        {
            if (actLines == null) { actPlayTimer.Stop(); return; }
            double elapsed = actPlayWatch.ElapsedMilliseconds;
            while (actLinePos < actLines.Count && actLines[actLinePos].At <= elapsed)
            {
                ActLine line = actLines[actLinePos];
                ActOut(line.Text, line.Color, line.Bold);
                actLinePos++;
            }
            double frac = Math.Min(1.0, elapsed / ActDetectMs);
            prgActDetect.Value = frac;
            actState.Text = "检测中 · " + ((int)Math.Round(frac * 100)).ToString() + "% · 已用时 " + ((int)(elapsed / 1000)).ToString() + " 秒";
            if (actLinePos >= actLines.Count)
            {
                actPlayTimer.Stop();
                ActDetectDone();
            }
        }

        void ActDetectDone()
        {
            actBusy = false;
            actDetected = true;
            btnActDetect.Enabled = true; btnActGo.Enabled = true;
            actBtnHint.Text = "检测完成 · 现在可以选择激活方式"; actBtnHint.ForeColor = Theme.Primary;
            prgActDetect.Value = 1;
            actState.Text = "检测完成 · 用时 " + ((int)(actPlayWatch.ElapsedMilliseconds / 1000d)).ToString() + " 秒";
            bool on = actData.Activated;
            actBadge.Text = on ? "已激活" : "未激活";
            actBadge.Accent = on ? Theme.Low : Theme.High;
            actBadge.Soft = on ? Theme.LowSoft : Theme.HighSoft;
            actBadge.Invalidate();
        }

        // ─────────────── 激活系统 ───────────────
        void ActAskActivate()
        {
            if (actBusy || !actDetected) { return; }
            ActPick pick = ActDialog.Pick(this);
            if (pick == null) { return; }
            if (pick.Mode == "settings")
            {
                try
                {
                    Process.Start("ms-settings:activation");
                    ActOut("", ActOutInfo, false);
                    ActOut("[激活] 已打开 Windows「设置 → 系统 → 激活」", ActOutCmd, true);
                    ActOut("  在官方界面可以查看数字许可证、登录 Microsoft 账户或购买正版", ActOutDim, false);
                }
                catch (Exception ex) { ActOut("[错误] 打开设置失败：" + ex.Message, ActOutWarn, true); }
                return;
            }
            ActRunActivation(pick);
        }

        void ActRunActivation(ActPick pick)
        {
            actBusy = true;
            btnActDetect.Enabled = false; btnActGo.Enabled = false;
            actBtnHint.Text = "正在执行激活命令，请勿关闭窗口";
            actBtnHint.ForeColor = Theme.TextFaint;
            actState.Text = "激活中…"; prgActDetect.Value = 0;
            ActPick job = pick;
            new Thread(delegate()
            {
                ActRunWorker(job);
            }) { IsBackground = true }.Start();
        }

        void ActRunWorker(ActPick pick)
        {
            ActPost("", ActOutInfo, false);
            string title = pick.Mode == "key" ? "正版产品密钥" : "单位 KMS 服务器";
            ActPost("[激活] 方式：" + title, ActOutGroup, true);
            ActPost("  只调用 Windows 自带的 slmgr，不改动系统文件", ActOutDim, false);
            string slmgr = Path.Combine(Environment.SystemDirectory, "slmgr.vbs");
            bool ok = true;
            if (pick.Mode == "key")
            {
                string key = ActSafeArg(pick.Value);
                ok = ActExec("cscript.exe", "\"//nologo\" \"" + slmgr + "\" /ipk " + key, "cscript //nologo slmgr.vbs /ipk " + ActMask(key));
            }
            else
            {
                string host = ActSafeArg(pick.Value);
                if (host.IndexOf(':') < 0) { host = host + ":1688"; }
                ok = ActExec("cscript.exe", "\"//nologo\" \"" + slmgr + "\" /skms " + host, "cscript //nologo slmgr.vbs /skms " + host);
            }
            if (ok) { ok = ActExec("cscript.exe", "\"//nologo\" \"" + slmgr + "\" /ato", "cscript //nologo slmgr.vbs /ato"); }
            ActExec("cscript.exe", "\"//nologo\" \"" + slmgr + "\" /xpr", "cscript //nologo slmgr.vbs /xpr");
            ActPost("", ActOutInfo, false);
            if (ok) { ActPost("[结果] 激活命令已全部执行。点「检测状态」复查一次，确认授权真的写进去了。", ActOutOk, true); }
            else { ActPost("[结果] 激活没有完成，错误码就在上面的输出里。密钥不对 / 服务器连不上都会这样。", ActOutWarn, true); }
            try
            {
                BeginInvoke((Action)delegate
                {
                    actBusy = false;
                    btnActDetect.Enabled = true; btnActGo.Enabled = actDetected;
                    actState.Text = "激活命令执行完毕 · " + (ok ? "成功" : "有失败项");
                    actBtnHint.Text = "建议点「检测状态」复查授权结果";
                    actBtnHint.ForeColor = Theme.TextFaint;
                });
            }
            catch { }
        }

        // 只保留密钥 / 主机名里会出现的字符，防止拼进命令行的参数被改写
        static string ActSafeArg(string value)
        {
            if (string.IsNullOrEmpty(value)) { return ""; }
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if ((c < 128 && char.IsLetterOrDigit(c)) || c == '-' || c == '.' || c == ':' || c == '_' || c == '[' || c == ']')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        static string ActMask(string key)
        {
            if (string.IsNullOrEmpty(key)) { return ""; }
            if (key.Length <= 10) { return key; }
            return key.Substring(0, 5) + "-•••••-•••••-" + key.Substring(key.Length - 5);
        }

        // 真执行：逐行流式输出，按代码页 936（GBK）解码，
        // slmgr 等工具在简体中文系统上输出的就是 GBK 中文
        bool ActExec(string file, string args, string display)
        {
            ActPost("> " + display, ActOutCmd, false);
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(file, args);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                psi.StandardOutputEncoding = Encoding.GetEncoding(936);
                psi.StandardErrorEncoding = Encoding.GetEncoding(936);
                using (Process p = new Process())
                {
                    p.StartInfo = psi;
                    p.OutputDataReceived += delegate(object s, DataReceivedEventArgs e)
                    {
                        if (!string.IsNullOrEmpty(e.Data)) { ActPost("  " + e.Data.Trim(), ActClassify(e.Data), false); }
                    };
                    p.ErrorDataReceived += delegate(object s, DataReceivedEventArgs e)
                    {
                        if (!string.IsNullOrEmpty(e.Data)) { ActPost("  " + e.Data.Trim(), ActOutWarn, false); }
                    };
                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    if (p.WaitForExit(60000)) { p.WaitForExit(); }
                    else { try { p.Kill(); } catch { } }
                    int code = p.HasExited ? p.ExitCode : -1;
                    ActPost(code == 0 ? "  ✔ 退出码 " + code : "  ✘ 退出码 " + code, code == 0 ? ActOutOk : ActOutWarn, false);
                    return (code == 0);
                }
            }
            catch (Exception ex) { ActPost("  " + ex.Message, ActOutWarn, false); return false; }
        }

        static Color ActClassify(string line)
        {
            string s = line == null ? "" : line;
            if (s.IndexOf("错误", StringComparison.Ordinal) >= 0 || s.IndexOf("失败", StringComparison.Ordinal) >= 0
                || s.IndexOf("Error", StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf("0x", StringComparison.OrdinalIgnoreCase) >= 0) { return ActOutWarn; }
            if (s.IndexOf("成功", StringComparison.Ordinal) >= 0 || s.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0) { return ActOutOk; }
            if (s.IndexOf("密钥", StringComparison.Ordinal) >= 0 || s.IndexOf("Product Key", StringComparison.OrdinalIgnoreCase) >= 0) { return ActOutKey; }
            if (s.IndexOf("KMS", StringComparison.OrdinalIgnoreCase) >= 0) { return ActOutVal; }
            if (s.IndexOf("未激活", StringComparison.Ordinal) >= 0 || s.IndexOf("通知", StringComparison.Ordinal) >= 0
                || s.IndexOf("Unlicensed", StringComparison.OrdinalIgnoreCase) >= 0) { return ActOutWarn; }
            if (s.IndexOf("已激活", StringComparison.Ordinal) >= 0 || s.IndexOf("永久", StringComparison.Ordinal) >= 0
                || s.IndexOf("Licensed", StringComparison.OrdinalIgnoreCase) >= 0) { return ActOutOk; }
            return ActOutInfo;
        }

        // ─────────────── 检测报告（全部只读） ───────────────
        List<ActLine> ActBuildReport(ActData data)
        {
            List<ActLine> lines = new List<ActLine>();
            ActAdd(lines, "[检测] Windows 授权状态检查 · 只读", ActOutGroup, true, 400);
            ActAdd(lines, "  只查询、不写入：不会改密钥，也不会改变激活状态", ActOutDim, false, 700);

            ActAdd(lines, "① 系统与设备", ActOutGroup, true, 800);
            ActAdd(lines, "  系统版本    " + data.Sys, ActOutInfo, false, 320);
            ActAdd(lines, "  安装日期    " + data.Install, ActOutInfo, false, 300);
            ActAdd(lines, "  设备码      " + data.Device, ActOutVal, false, 300);
            ActAdd(lines, "  UUID        " + data.Uuid, ActOutVal, false, 300);
            ActAdd(lines, "  显卡        " + data.Gpu, ActOutInfo, false, 420);

            ActAdd(lines, "② 授权详情（slmgr /dlv）", ActOutGroup, true, 900);
            string slmgr = Path.Combine(Environment.SystemDirectory, "slmgr.vbs");
            ActAdd(lines, "> cscript //nologo slmgr.vbs /dlv", ActOutCmd, false, 500);
            string dlv = ActShell("cscript.exe", "\"//nologo\" \"" + slmgr + "\" /dlv", 25000);
            if (string.IsNullOrEmpty(dlv))
            {
                ActAdd(lines, "  （授权组件没有返回内容，可能被安全软件拦截）", ActOutWarn, false, 700);
            }
            else
            {
                string[] rows = dlv.Replace("\r", "").Split('\n');
                int emitted = 0;
                foreach (string raw in rows)
                {
                    string row = raw.Trim();
                    if (row.Length == 0) { continue; }
                    ActAdd(lines, "  " + row, ActClassify(row), false, 240);
                    emitted++;
                    if (emitted > 46) { break; }
                }
            }

            ActAdd(lines, "③ 到期时间（slmgr /xpr）", ActOutGroup, true, 800);
            ActAdd(lines, "> cscript //nologo slmgr.vbs /xpr", ActOutCmd, false, 450);
            string xpr = ActShell("cscript.exe", "\"//nologo\" \"" + slmgr + "\" /xpr", 20000);
            if (string.IsNullOrEmpty(xpr)) { ActAdd(lines, "  （没有取回到期信息）", ActOutWarn, false, 600); }
            else
            {
                foreach (string raw in xpr.Replace("\r", "").Split('\n'))
                {
                    string row = raw.Trim();
                    if (row.Length > 0) { ActAdd(lines, "  " + row, ActClassify(row), false, 320); }
                }
            }

            string license = ActField(dlv, "许可证状态");
            if (license.Length == 0) { license = ActField(dlv, "License Status"); }
            string desc = ActField(dlv, "描述");
            if (desc.Length == 0) { desc = ActField(dlv, "Description"); }
            string partial = ActField(dlv, "部分产品密钥");
            if (partial.Length == 0) { partial = ActField(dlv, "Partial Product Key"); }
            string kms = ActField(dlv, "KMS 计算机名");
            if (string.IsNullOrEmpty(kms)) { kms = ActField(dlv, "KMS 主机"); }
            if (string.IsNullOrEmpty(kms)) { kms = ActField(dlv, "KMS machine name"); }
            bool activated = ActIsActivated(license, dlv);
            data.Activated = activated;

            ActAdd(lines, "④ 结论", ActOutGroup, true, 900);
            ActAdd(lines, "  授权状态    " + (activated ? "已激活" : "未激活 / 仅剩宽限期"), activated ? ActOutOk : ActOutWarn, true, 380);
            ActAdd(lines, "  授权渠道    " + (string.IsNullOrEmpty(desc) ? "未知" : ActActChannel(desc)), ActOutInfo, false, 320);
            ActAdd(lines, "  部分密钥    " + (string.IsNullOrEmpty(partial) ? "未取到" : partial), ActOutKey, false, 320);
            ActAdd(lines, "  KMS 主机    " + (string.IsNullOrEmpty(kms) ? "无（非 KMS 授权）" : kms), ActOutVal, false, 320);
            if (activated)
            {
                ActAdd(lines, "  建议        已经是激活状态，不需要再做任何操作", ActOutOk, false, 400);
            }
            else
            {
                ActAdd(lines, "  建议        点「激活系统」，用你自己的正版密钥或单位 KMS 服务器激活", ActOutWarn, false, 420);
                ActAdd(lines, "              没有密钥就点「打开 Windows 激活设置」走官方渠道", ActOutDim, false, 400);
            }
            ActAdd(lines, "检测结束 · 以上全部为只读查询", ActOutDim, false, 500);

            double total = 0;
            foreach (ActLine l in lines) { total += l.Delay; }
            double factor = total <= 0 ? 1 : (ActDetectMs - 800) / total;
            double t = 400;
            foreach (ActLine l in lines) { t += l.Delay * factor; l.At = t; }
            return lines;
        }

        static void ActAdd(List<ActLine> list, string text, Color color, bool bold, int delay)
        {
            ActLine line = new ActLine();
            line.Text = text; line.Color = color; line.Bold = bold; line.Delay = delay;
            list.Add(line);
        }

        static string ActField(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) { return ""; }
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                string row = raw.Trim();
                int colon = row.IndexOf(':');
                if (colon > 0 && row.Substring(0, colon).Trim().IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return row.Substring(colon + 1).Trim();
                }
            }
            return "";
        }

        static bool ActIsActivated(string status, string all)
        {
            string s = status == null ? "" : status;
            if (s.IndexOf("未授权", StringComparison.Ordinal) >= 0 || s.IndexOf("通知", StringComparison.Ordinal) >= 0
                || s.IndexOf("Unlicensed", StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf("Notification", StringComparison.OrdinalIgnoreCase) >= 0) { return false; }
            if (s.IndexOf("已授权", StringComparison.Ordinal) >= 0 || s.IndexOf("Licensed", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            if (!string.IsNullOrEmpty(status)) { return false; }
            string a = all == null ? "" : all;
            if (a.IndexOf("已激活", StringComparison.Ordinal) >= 0 || a.IndexOf("永久激活", StringComparison.Ordinal) >= 0) { return true; }
            return false;
        }

        static string ActActChannel(string desc)
        {
            string s = desc == null ? "" : desc;
            if (s.IndexOf("KMS", StringComparison.OrdinalIgnoreCase) >= 0) { return "KMS 客户端（内网批量授权）"; }
            if (s.IndexOf("MAK", StringComparison.OrdinalIgnoreCase) >= 0) { return "MAK 批量授权密钥"; }
            if (s.IndexOf("RETAIL", StringComparison.OrdinalIgnoreCase) >= 0) { return "零售 / 数字许可证"; }
            if (s.IndexOf("OEM", StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf("OEM_DM", StringComparison.OrdinalIgnoreCase) >= 0) { return "OEM 预装"; }
            if (s.IndexOf("VOLUME", StringComparison.OrdinalIgnoreCase) >= 0) { return "批量授权"; }
            return s;
        }

        // 识别本机信息（只读）
        void ActProbe(ActData data)
        {
            try
            {
                data.Device = ActDevice();
                data.Uuid = ActUuid();
                data.Gpu = ActGpu();
                data.Sys = ActSysName();
                data.Install = ActInstallDate();
            }
            catch { }
            data.Ready = true;
        }

        static string ActReg(string path, string name)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(path))
                {
                    if (key == null) { return ""; }
                    object v = key.GetValue(name);
                    return v == null ? "" : v.ToString();
                }
            }
            catch { return ""; }
        }

        static string ActDevice()
        {
            string guid = ActReg(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            if (!string.IsNullOrEmpty(guid)) { return guid.ToUpperInvariant(); }
            return "未取到";
        }

        static string ActUuid()
        {
            string o = ActShell("wmic.exe", "csproduct get uuid /value", 5000);
            if (!string.IsNullOrEmpty(o))
            {
                foreach (string raw in o.Replace("\r", "").Split('\n'))
                {
                    string row = raw.Trim();
                    if (row.StartsWith("UUID=", StringComparison.OrdinalIgnoreCase))
                    {
                        string val = row.Substring(5).Trim();
                        if (val.Length > 0 && !val.Equals("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF", StringComparison.OrdinalIgnoreCase))
                        {
                            return val.ToUpperInvariant();
                        }
                    }
                }
            }
            string p = ActShell("powershell.exe", "-NoProfile -ExecutionPolicy Bypass -Command \"(Get-CimInstance Win32_ComputerSystemProduct).UUID\"", 8000);
            if (!string.IsNullOrEmpty(p))
            {
                foreach (string raw in p.Replace("\r", "").Split('\n'))
                {
                    string row = raw.Trim();
                    if (row.Length >= 30 && row.IndexOf('-') > 0) { return row.ToUpperInvariant(); }
                }
            }
            return "未取到（需要在管理员下有 WMI）";
        }

    }
}
