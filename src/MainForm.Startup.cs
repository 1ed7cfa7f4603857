/*
 * Works on startup entries that are either registry values or files in a startup folder, and shows
 * them as selectable rows. Disabling an entry first appends a pipe-separated line to a backup file
 * and then deletes the value or moves the file away. Restoring writes the value back or copies the
 * file back, then drops the matching backup lines. StartReadBackup lists the disabled entries
 * again from that file, StartRender builds the rows, and row selection drives StartSyncStatus. The
 * same partial class also runs the tray icon and the close prompt, and declares small data holders
 * and painted controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DiskMate
{
    // ═══════════════════════════════════════════════════════════════════
    //  启动项管理
    //  关闭是先把原值存一份备份再移除，"恢复"才写回去。
    // ═══════════════════════════════════════════════════════════════════
    public partial class MainForm : Form
    {
        /// <summary>
        /// Fixed output palette; the Out colours further down repeat the first seven of these
        /// values.
        /// </summary>
        static readonly Color ActOutBg = Color.FromArgb(11, 18, 32);
        static readonly Color ActOutCmd = Color.FromArgb(125, 211, 252);
        static readonly Color ActOutOk = Color.FromArgb(74, 222, 128);
        static readonly Color ActOutInfo = Color.FromArgb(203, 213, 225);
        static readonly Color ActOutGroup = Color.FromArgb(147, 197, 253);
        static readonly Color ActOutWarn = Color.FromArgb(252, 165, 165);
        static readonly Color ActOutDim = Color.FromArgb(100, 116, 139);
        static readonly Color ActOutKey = Color.FromArgb(253, 224, 71);
        static readonly Color ActOutVal = Color.FromArgb(103, 232, 249);

        /// <summary>
        /// Both name lists hold lower-case process names with no file extension.
        /// </summary>
        static readonly string[] GameKeepNames = new string[] { "wechat", "weixin", "wechatappex", "wechatbrowser", "wxwork", "wework", "qq", "qqnt", "qqprotect", "qqsc", "qqguild", "tim" };
        static readonly string[] GameProtectNames = new string[]
        {
            "system", "system idle process", "registry", "smss", "csrss", "wininit", "winlogon", "services", "lsass", "lsaiso",
            "svchost", "dwm", "fontdrvhost", "conhost", "sihost", "ctfmon", "explorer", "taskhostw", "runtimebroker", "dllhost",
            "spoolsv", "audiodg", "wudfhost", "msmpeng", "nissrv", "securityhealthservice", "securityhealthsystray", "startmenuexperiencehost", "searchhost", "searchapp",
            "textinputhost", "shellexperiencehost", "applicationframehost", "lockapp", "logonui", "backgroundtaskhost", "wmiprvse", "sppsvc", "rtkauduservice64", "nvcontainer"
        };
        /// <summary>
        /// Size thresholds in bytes, in rising order: 100 MiB, 200 MiB, 500 MiB and 1 GiB.
        /// </summary>
        static readonly long[] BigThresholds = new long[] { 100L * 1024 * 1024, 200L * 1024 * 1024, 500L * 1024 * 1024, 1024L * 1024 * 1024 };

        static readonly Color OutBg = Color.FromArgb(11, 18, 32);
        static readonly Color OutCmd = Color.FromArgb(125, 211, 252);
        static readonly Color OutOk = Color.FromArgb(74, 222, 128);
        static readonly Color OutInfo = Color.FromArgb(203, 213, 225);
        static readonly Color OutGroup = Color.FromArgb(147, 197, 253);
        static readonly Color OutWarn = Color.FromArgb(252, 165, 165);
        static readonly Color OutDim = Color.FromArgb(100, 116, 139);

        // 从备份文件读回已关闭的启动项，作为"已关闭"列出
        void StartReadBackup(HashSet<string> seen)
        {
            // Each backup line has eight pipe-separated fields: kind, hive, view, key path or
            // folder, value or file name, source, command and file path; shorter lines are
            // skipped. Any read error is swallowed, so a missing or broken file only leaves
            // disabled entries unlisted.
            try
            {
                if (!File.Exists(StartBackupFile)) return;
                foreach (string raw in File.ReadAllLines(StartBackupFile, Encoding.UTF8))
                {
                    if (string.IsNullOrEmpty(raw)) continue;
                    string[] t = raw.Split('|');
                    if (t.Length < 8) continue;
                    StartItem it = new StartItem();
                    // A first field of F marks a moved startup-folder file; any other head, such
                    // as the hive written by StartBackupLine, means a registry value.
                    it.IsFolder = t[0] == "F";
                    it.Hklm = t[1] == "HKLM";
                    it.Wow64 = t[2] == "32";
                    it.KeyPath = t[3];
                    it.Name = t[4];
                    it.Source = t[5];
                    it.Command = t[6];
                    it.FilePath = t[7];
                    // Everything read back from the backup is disabled, which StartRender shows
                    // with risk 1.
                    it.Enabled = false;
                    // This key shape must match the one built in StartEnableSelected and rebuilt
                    // in StartRemoveBackup. A 32-bit HKCU value named Foo gives HKCU|32|Foo, and a
                    // file gives F plus its moved path. If the caller already put the same key in
                    // seen, the entry is not added a second time.
                    string key = it.IsFolder ? "F|" + it.FilePath : (it.Hklm ? "HKLM" : "HKCU") + (it.Wow64 ? "|32" : "|64") + "|" + it.Name;
                    if (seen.Add(key)) startItems.Add(it);
                }
            }
            catch { }
        }

        void StartRender()
        {
            if (startScroll == null) return;
            // Old rows are removed and disposed before rebuilding, so controls from an earlier
            // render do not pile up in the scroll panel.
            foreach (PcOptRow r in startRows) { startScroll.Controls.Remove(r); r.Dispose(); }
            startRows.Clear();
            int on = 0, off = 0;
            foreach (StartItem it in startItems)
            {
                PcOptRow row = new PcOptRow();
                row.Icon = "bolt";
                // Folder items take their icon from the file path; registry items take it from the
                // exe found in the command.
                row.Badge = StartIconOf(it.IsFolder ? it.FilePath : it.Command);
                row.Title = it.Name;
                row.Current = StartShort(it.Command, 68);
                row.Target = it.Source;
                // Risk follows Enabled: 0 for enabled, 1 for disabled. Selection is reset to
                // unchecked on every render.
                row.Risk = it.Enabled ? 0 : 1;
                row.RiskLabel = it.Enabled ? "已开启" : "已关闭";
                row.Selected = false;
                row.Tag = it;
                // Any checkbox change on a row recomputes the status line.
                row.Changed += delegate { StartSyncStatus(); };
                startScroll.Controls.Add(row);
                startRows.Add(row);
                if (it.Enabled) on++; else off++;
            }
            // Only startStatAll is null-checked; startStatOn and startStatOff are assumed to exist
            // whenever it does, as in LayoutStartPage.
            if (startStatAll != null)
            {
                startStatAll.Value = startItems.Count.ToString();
                startStatOn.Value = on.ToString();
                startStatOff.Value = off.ToString();
                startStatAll.Invalidate(); startStatOn.Invalidate(); startStatOff.Invalidate();
            }
            if (startSub != null)
                startSub.Text = "共 " + startItems.Count + " 项 · 已开启 " + on + " 项 · 已关闭 " + off + " 项；勾选后点下面的按钮执行";
            // Layout and status run last, once the row list and the on/off counters are final.
            LayoutStartRows();
            StartSyncStatus();
        }

        static string StartShort(string text, int max)
        {
            // Null or empty text becomes an empty string. With max 68, a 100-character command
            // keeps its first 68 characters plus an ellipsis, and text of exactly 68 characters is
            // returned unchanged.
            if (string.IsNullOrEmpty(text)) return "";
            return text.Length <= max ? text : text.Substring(0, max) + "…";
        }

        void LayoutStartRows()
        {
            if (startScroll == null) return;
            // Width is the panel's client width less Theme.P(26), but never below Theme.P(200).
            int w = Math.Max(Theme.P(200), startScroll.ClientSize.Width - Theme.P(26));
            // AutoScrollPosition.Y is zero or negative, so starting from it puts rows at their
            // scrolled position. Each row is Theme.P(60) high on a Theme.P(68) pitch.
            int y = startScroll.AutoScrollPosition.Y;
            foreach (PcOptRow r in startRows) { r.SetBounds(0, y, w, Theme.P(60)); y += Theme.P(68); }
        }

        void StartSyncStatus()
        {
            // Counts the selected rows and, separately, how many of them are disabled items, so
            // the message can say how many can be restored.
            int sel = 0, selOffToOn = 0;
            foreach (PcOptRow r in startRows)
            {
                if (!r.Selected) continue;
                sel++;
                StartItem it = r.Tag as StartItem;
                // A row whose Tag is not a StartItem still counts as selected, but never as
                // restorable.
                if (it != null && !it.Enabled) selOffToOn++;
            }
            if (startStatus != null)
            {
                startStatus.ForeColor = sel > 0 ? Theme.TextSub : Theme.TextFaint;
                startStatus.Text = sel == 0 ? "勾选上面的项目，再点下面的按钮执行"
                    : "已选 " + sel + " 项" + (selOffToOn > 0 ? "（其中 " + selOffToOn + " 项已关闭，可恢复）" : "") + " · 关闭会先备份，随时能恢复";
            }
        }

        void StartToggleAll()
        {
            // 全选/全不选：有任一没勾就全选，否则全取消
            bool anyOff = false;
            // With three rows of which one is unchecked, anyOff becomes true and all three get
            // checked. Pressing again with all checked clears all three. With no rows nothing
            // changes.
            foreach (PcOptRow r in startRows) if (!r.Selected) { anyOff = true; break; }
            foreach (PcOptRow r in startRows) { r.Selected = anyOff; r.Invalidate(); }
            StartSyncStatus();
        }

        List<StartItem> StartSelected(bool wantEnabled)
        {
            // Returns the checked rows whose item has the requested Enabled state. Disable asks
            // for true and restore for false, so a mixed selection is split between the two
            // actions.
            List<StartItem> list = new List<StartItem>();
            foreach (PcOptRow r in startRows)
            {
                if (!r.Selected) continue;
                StartItem it = r.Tag as StartItem;
                if (it != null && it.Enabled == wantEnabled) list.Add(it);
            }
            return list;
        }

        // ── 关闭启动项：先备份原值，再移除 ──
        void StartDisableSelected()
        {
            // Only checked enabled items are taken. Each item runs in its own try, so one failure
            // is logged and the rest still run, and done counts only successes.
            List<StartItem> list = StartSelected(true);
            if (list.Count == 0)
            {
                StartShowStatus("没有勾选可关闭的项目（已关闭的项不能重复关闭）", Theme.RiskColor(1));
                return;
            }
            int done = 0;
            foreach (StartItem it in list)
            {
                try
                {
                    if (it.IsFolder)
                    {
                        // 快捷方式在启动文件夹：挪到备份目录（文件名前加时间），文件夹里腾空
                        Directory.CreateDirectory(Path.Combine(StartBackupDir, "files"));
                        // The HHmmssfff time prefix keeps two shortcuts with the same file name
                        // from colliding in the files folder.
                        string moved = Path.Combine(StartBackupDir, "files", DateTime.Now.ToString("HHmmssfff") + "_" + Path.GetFileName(it.FilePath));
                        string folder = Path.GetDirectoryName(it.FilePath);
                        string fileName = Path.GetFileName(it.FilePath);
                        // The file is moved before its backup line is written. The line stores the
                        // original folder in the key path slot, the file name in the name slot and
                        // the moved path last, which is how StartEnableSelected reads them back.
                        File.Move(it.FilePath, moved);
                        File.AppendAllText(StartBackupFile, "F|-|-|" + folder + "|" + fileName + "|" + it.Source + "|" + it.Command + "|" + moved + Environment.NewLine, Encoding.UTF8);
                        done++;
                    }
                    else
                    {
                        RegistryHive hive = it.Hklm ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
                        RegistryView view = it.Wow64 ? RegistryView.Registry32 : RegistryView.Registry64;
                        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                        using (RegistryKey key = baseKey.OpenSubKey(it.KeyPath, true))
                        {
                            // If the key does not exist, the item is skipped with no backup line
                            // and is not counted.
                            if (key == null) continue;
                            Directory.CreateDirectory(StartBackupDir);
                            // The backup line is appended before the value is deleted, so the
                            // command text is on disk by the time it leaves the registry. Passing
                            // false to DeleteValue means an already missing value does not throw.
                            File.AppendAllText(StartBackupFile, StartBackupLine(it.Hklm ? "HKLM" : "HKCU", it, "") + Environment.NewLine, Encoding.UTF8);
                            key.DeleteValue(it.Name, false);
                            done++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(it.Name + " 关闭失败：" + ex.Message);
                }
            }
            // Pruning and the rescan run once after the whole batch, not per item. The message
            // reports done, which can be lower than the number selected.
            StartPruneBackups();
            StartScanDone();
            StartShowStatus("已关闭 " + done + " 项启动项，备份已完成，可随时恢复", Theme.RiskColor(0));
        }

        /// <summary>
        /// Builds the eight-field line that StartReadBackup parses. With head HKCU and a 64-bit
        /// HKCU value named Foo it gives HKCU|HKCU|64|keyPath|Foo|source|command|filePath. A
        /// non-empty backupFile replaces the last field.
        /// </summary>
        string StartBackupLine(string head, StartItem item, string backupFile)
        {
            // 备份文件一行一项，字段之间用 | 分隔；StartReadBackup 只认这一种格式
            return head + "|" + (item.Hklm ? "HKLM" : "HKCU") + "|" + (item.Wow64 ? "32" : "64") + "|" +
                   item.KeyPath + "|" + item.Name + "|" + item.Source + "|" + item.Command + "|" + (backupFile.Length > 0 ? backupFile : item.FilePath);
        }

        // ── 恢复选中项（只恢复备份里还记着的） ──
        void StartEnableSelected()
        {
            // Only checked disabled items are taken. An item's key goes into restored only when
            // its write finished without an exception, so failed items keep their backup line for
            // another try.
            List<StartItem> list = StartSelected(false);
            if (list.Count == 0)
            {
                StartShowStatus("没有勾选可恢复的项目（已开启的项本来就是开的）", Theme.RiskColor(1));
                return;
            }
            int done = 0;
            List<string> restored = new List<string>();
            foreach (StartItem it in list)
            {
                try
                {
                    if (it.IsFolder)
                    {
                        // An empty folder slot falls back to the current user's Startup folder.
                        // CreateDirectory does nothing if the folder already exists.
                        string folder = string.IsNullOrEmpty(it.KeyPath) ? Environment.GetFolderPath(Environment.SpecialFolder.Startup) : it.KeyPath;
                        Directory.CreateDirectory(folder);
                        string target = Path.Combine(folder, it.Name);
                        // The saved copy overwrites any file of the same name in the startup
                        // folder. The backup copy is then deleted on a best-effort basis, and a
                        // failed delete is ignored.
                        if (File.Exists(it.FilePath)) { File.Copy(it.FilePath, target, true); try { File.Delete(it.FilePath); } catch { } }
                    }
                    else
                    {
                        RegistryHive hive = it.Hklm ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
                        RegistryView view = it.Wow64 ? RegistryView.Registry32 : RegistryView.Registry64;
                        // CreateSubKey opens the key for writing and creates it if it is missing.
                        // The command is written back as a plain string under the original name,
                        // hive and view.
                        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                        using (RegistryKey key = baseKey.CreateSubKey(it.KeyPath))
                        {
                            if (key != null) key.SetValue(it.Name, it.Command, RegistryValueKind.String);
                        }
                    }
                    // StartRemoveBackup rebuilds this same key from each backup line to decide
                    // which lines to drop, so the two formats must stay identical.
                    restored.Add(it.IsFolder ? "F|" + it.FilePath : (it.Hklm ? "HKLM" : "HKCU") + (it.Wow64 ? "|32" : "|64") + "|" + it.Name);
                    done++;
                }
                catch (Exception ex)
                {
                    Log(it.Name + " 恢复失败：" + ex.Message);
                }
            }
            // Backup lines are removed once for the whole batch, then StartScanDone runs.
            StartRemoveBackup(restored);
            StartScanDone();
            StartShowStatus("已恢复 " + done + " 项启动项", Theme.RiskColor(0));
        }

        void StartRemoveBackup(List<string> names)
        {
            try
            {
                // Rewrites the backup file, keeping each line whose rebuilt key is not in names.
                // Blank lines are dropped and lines with fewer than eight fields are always kept.
                // Errors are swallowed, so a failed read leaves the file untouched.
                if (!File.Exists(StartBackupFile)) return;
                List<string> keep = new List<string>();
                foreach (string raw in File.ReadAllLines(StartBackupFile, Encoding.UTF8))
                {
                    if (string.IsNullOrEmpty(raw)) continue;
                    string[] t = raw.Split('|');
                    bool drop = false;
                    if (t.Length >= 8)
                        foreach (string n in names) if (string.Equals(t[0] == "F" ? "F|" + t[7] : t[1] + "|" + t[2] + "|" + t[4], n, StringComparison.OrdinalIgnoreCase)) { drop = true; break; }
                    if (!drop) keep.Add(raw);
                }
                File.WriteAllLines(StartBackupFile, keep.ToArray(), Encoding.UTF8);
            }
            catch { }
        }

        // ── 手动添加一条启动项（写入 HKCU Run，当前用户登录即生效） ──
        void StartAddCustom()
        {
            // Cancelling the dialog does nothing. Name and command are trimmed, and both must be
            // non-empty.
            using (StartupAddDialog dlg = new StartupAddDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                string name = dlg.ItemName.Trim();
                string cmd = dlg.ItemCommand.Trim();
                if (name.Length == 0 || cmd.Length == 0)
                {
                    StartShowStatus("名称和命令都不能为空", Theme.RiskColor(1));
                    return;
                }
                try
                {
                    // The value always goes to StartRunPath under the current user in the 64-bit
                    // view. SetValue replaces an existing value of the same name rather than
                    // adding a second one.
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                    using (RegistryKey key = baseKey.CreateSubKey(StartRunPath))
                    {
                        if (key != null) key.SetValue(name, cmd, RegistryValueKind.String);
                    }
                    StartScanDone();
                    StartShowStatus("已添加启动项「" + name + "」，下次开机生效", Theme.RiskColor(0));
                }
                catch (Exception ex)
                {
                    // On failure the message uses risk colour 2 and the list is not rescanned.
                    StartShowStatus("添加失败：" + ex.Message, Theme.RiskColor(2));
                }
            }
        }

        void StartShowStatus(string text, Color color)
        {
            // Status text is also logged, so a message survives after the label is overwritten.
            if (startStatus != null) { startStatus.Text = text; startStatus.ForeColor = color; }
            Log(text);
        }

        void LayoutStartPage()
        {
            if (pageStart == null || startCard == null) return;
            // Card size is the page size less margins, clamped to Theme.P(420)–Theme.P(920) wide
            // and Theme.P(380)–Theme.P(610) tall. It is then centred and shifted up by Theme.P(4),
            // and Math.Max(0, …) keeps it from going past the top or left edge.
            int cardW = Math.Min(Theme.P(920), Math.Max(Theme.P(420), pageStart.Width - Theme.P(56)));
            int cardH = Math.Min(Theme.P(610), Math.Max(Theme.P(380), pageStart.Height - Theme.P(36)));
            startCard.SetBounds(Math.Max(0, (pageStart.Width - cardW) / 2), Math.Max(0, (pageStart.Height - cardH) / 2 - Theme.P(4)), cardW, cardH);
            // Every layer fills the whole card. Round layers copy the card's radius and the page
            // colour so their corners blend into the page.
            foreach (Panel layer in new Panel[] { startHero, startStage, startView })
            {
                if (layer == null) continue;
                layer.SetBounds(0, 0, cardW, cardH);
                layer.BackColor = Theme.Surface;
                if (startHero != null) { startHero.SetBounds(0, 0, cardW, cardH); startHero.Relayout(); }
                ScanStage stage = layer as ScanStage;
                if (stage != null) stage.Relayout();
                RoundSurface round = layer as RoundSurface;
                if (round != null) { round.Radius = startCard.Radius; round.BackdropColor = pageStart.BackColor; round.Invalidate(); }
            }
            if (startTitle != null) startTitle.SetBounds(Theme.P(24), Theme.P(14), cardW - Theme.P(48) - Theme.P(120), Theme.P(30));
            if (btnStartRescan != null) btnStartRescan.SetBounds(cardW - Theme.P(24) - Theme.P(110), Theme.P(14), Theme.P(110), Theme.P(34));
            if (startSub != null) startSub.SetBounds(Theme.P(24), Theme.P(46), cardW - Theme.P(48), Theme.P(20));
            int sx = Theme.P(24), sy = Theme.P(76);
            if (startStatAll != null)
            {
                startStatAll.SetBounds(sx, sy, Theme.P(104), Theme.P(28)); sx += Theme.P(112);
                startStatOn.SetBounds(sx, sy, Theme.P(104), Theme.P(28)); sx += Theme.P(112);
                startStatOff.SetBounds(sx, sy, Theme.P(104), Theme.P(28));
            }
            // Buttons are placed right to left from the right margin: disable, restore, add and
            // then select-all, with small gaps between them. The status label gets the width left
            // at the left side.
            int btnY = cardH - Theme.P(58);
            if (btnStartDisable != null) btnStartDisable.SetBounds(cardW - Theme.P(24) - Theme.P(132), btnY, Theme.P(132), Theme.P(42));
            if (btnStartEnable != null) btnStartEnable.SetBounds(cardW - Theme.P(24) - Theme.P(132) - Theme.P(12) - Theme.P(132), btnY, Theme.P(132), Theme.P(42));
            if (btnStartAdd != null) btnStartAdd.SetBounds(cardW - Theme.P(24) - Theme.P(132) - Theme.P(12) - Theme.P(132) - Theme.P(12) - Theme.P(124), btnY, Theme.P(124), Theme.P(42));
            if (btnStartAll != null) btnStartAll.SetBounds(cardW - Theme.P(24) - Theme.P(132) - Theme.P(12) - Theme.P(132) - Theme.P(12) - Theme.P(124) - Theme.P(10) - Theme.P(84), btnY + Theme.P(1), Theme.P(84), Theme.P(40));
            if (startStatus != null) startStatus.SetBounds(Theme.P(24), btnY + Theme.P(10), cardW - Theme.P(24) - Theme.P(520), Theme.P(22));
            if (startScroll != null)
            {
                // The list height is snapped to a whole number of row pitches. If areaH is 400,
                // Theme.P(68) is 68 and Theme.P(4) is 4, then visibleRows is 5 and the panel is
                // 344 high, so no row is cut off at the bottom.
                int areaH = Math.Max(Theme.P(140), cardH - Theme.P(112) - Theme.P(74));
                int visibleRows = Math.Max(1, (areaH - Theme.P(4)) / Theme.P(68));
                startScroll.SetBounds(Theme.P(20), Theme.P(112), cardW - Theme.P(40), Math.Max(Theme.P(136), visibleRows * Theme.P(68) + Theme.P(4)));
                LayoutStartRows();
            }
        }

        public string TestAddDialogShot(string path)
        {
            // Shows the dialog without blocking and pumps messages so it is created and painted.
            // It then fills sample values, forces full opacity and captures the window to a PNG at
            // path. The dialog is closed afterwards and path is returned.
            StartupAddDialog dlg = new StartupAddDialog();
            dlg.Show();
            Application.DoEvents();
            dlg.DemoFill("记事本", "\"C:\\Windows\\System32\\notepad.exe\"");
            dlg.Opacity = 1;
            Application.DoEvents();
            using (Bitmap bmp = new Bitmap(dlg.Width, dlg.Height))
            {
                dlg.DrawToBitmap(bmp, new Rectangle(0, 0, dlg.Width, dlg.Height));
                bmp.Save(path, ImageFormat.Png);
            }
            dlg.Close();
            return path;
        }

        // ── 启动项图标：从启动命令里取出 exe 路径，提取真实的程序图标（带缓存） ──
        static readonly Dictionary<string, Image> startIconCache = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// For a quoted command, returns the text inside the first quote pair, so "C:\A B\x.exe" /s
        /// gives C:\A B\x.exe. An empty pair or a missing closing quote falls through. Otherwise it
        /// takes text up to and including the first .exe, so C:\x.exe /s gives C:\x.exe. Failing
        /// that, it takes text up to the first space, or the whole command.
        /// </summary>
        static string StartExeOf(string command)
        {
            string cmd = (command ?? "").Trim();
            if (cmd.Length == 0) return "";
            if (cmd[0] == '"')
            {
                int q = cmd.IndexOf('"', 1);
                if (q > 1) return cmd.Substring(1, q - 1);
            }
            int at = cmd.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            if (at > 0) return cmd.Substring(0, at + 4);
            int sp = cmd.IndexOf(' ');
            return sp > 0 ? cmd.Substring(0, sp) : cmd;
        }
        static Image StartIconOf(string command)
        {
            // Environment variables in the path are expanded before the existence check. The
            // result, null included when the file is missing or extraction fails, is cached under
            // the unexpanded path with case-insensitive keys, so each distinct path is tried only
            // once.
            string exe = StartExeOf(command);
            if (exe.Length == 0) return null;
            Image cached;
            if (startIconCache.TryGetValue(exe, out cached)) return cached;
            Image res = null;
            try
            {
                string path = Environment.ExpandEnvironmentVariables(exe);
                if (File.Exists(path))
                    using (Icon ic = Icon.ExtractAssociatedIcon(path))
                        if (ic != null) res = ic.ToBitmap();
            }
            catch { res = null; }
            startIconCache[exe] = res;
            return res;
        }

        internal bool HasTrayIcon { get { return tray != null; } }

        private void BuildTray()
        {
            // Any failure while creating the icon leaves tray null. HasTrayIcon then reports
            // false, and choosing the tray on close falls back to a plain minimize.
            try
            {
                tray = new NotifyIcon();
                // Uses the program's own icon, or the stock application icon when none is
                // returned.
                tray.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath) ?? SystemIcons.Application;
                tray.Text = "SYLAREX";
                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Font = Theme.Base;
                menu.Items.Add("打开主界面", null, delegate { RestoreFromTray(); });
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add("退出 SYLAREX", null, delegate { ExitFromTray(); });
                tray.ContextMenuStrip = menu;
                tray.DoubleClick += delegate { RestoreFromTray(); };
                tray.Visible = true;
            }
            catch { tray = null; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Starting hidden waits until the form has been shown once, and happens only when the
            // tray icon exists.
            if (StartInTray && tray != null) EnterTray();
        }

        private void EnterTray()
        {
            // Minimizing, dropping the taskbar button and hiding together leave the tray icon as
            // the way back. A failure showing the balloon is ignored.
            WindowState = FormWindowState.Minimized;
            ShowInTaskbar = false;
            Hide();
            Log("已缩小到托盘 · 双击托盘图标可还原", LogKind.Info);
            try
            {
                tray.BalloonTipTitle = "SYLAREX";
                tray.BalloonTipText = "已最小化到托盘，双击图标可还原主界面。";
                tray.ShowBalloonTip(2500);
            }
            catch { }
        }

        private void RestoreFromTray()
        {
            // The taskbar button and visibility come back before the window state is reset; then
            // the window is activated and raised.
            ShowInTaskbar = true;
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
            BringToFront();
            Log("从托盘还原主界面", LogKind.Info);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user-initiated close while not exiting is intercepted. Closes with another
            // reason, or after exiting is set, go straight to the base handler.
            if (!exiting && e.CloseReason == CloseReason.UserClosing)
            {
                // The close is cancelled before the dialog opens. Whatever it returns, even an
                // exception swallowed below, the window stays unless No leads to ExitFromTray.
                e.Cancel = true;
                try
                {
                    using (ExitDialog dlg = new ExitDialog())
                    {
                        DialogResult r = dlg.ShowDialog(this);
                        // Yes goes to the tray, or only minimizes when there is no tray icon. No
                        // exits the program. Any other result leaves the window as it was.
                        if (r == DialogResult.Yes)
                        {
                            Log("关闭窗口 · 选择「缩小到托盘」", LogKind.Warn);
                            if (tray != null) EnterTray();
                            else WindowState = FormWindowState.Minimized;
                        }
                        else if (r == DialogResult.No)
                        {
                            Log("关闭窗口 · 选择「退出程序」", LogKind.Warn);
                            exiting = true;
                            ExitFromTray();
                        }
                        else
                        {
                            Log("关闭窗口 · 已取消", LogKind.Info);
                        }
                    }
                }
                catch { }
                return;
            }
            base.OnFormClosing(e);
        }

        private void ExitFromTray()
        {
            // Setting exiting first lets OnFormClosing pass through the closes that
            // Application.Exit triggers. The tray icon is hidden and disposed so it does not
            // linger, and Environment.Exit(0) then ends the process outright.
            exiting = true;
            Log("软件退出 · " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), LogKind.System);
            try { if (tray != null) { tray.Visible = false; tray.Dispose(); tray = null; } } catch { }
            try { Application.Exit(); } catch { }
            Environment.Exit(0);
        }

        sealed class ActData
        {
            /// <summary>
            /// Ready and Activated are volatile, so a flag set on one thread is seen by another
            /// thread that reads it.
            /// </summary>
            public volatile bool Ready;
            public volatile bool Activated;      // 已是激活状态
            public string Uuid = "";
            public string Device = "";
            public string Gpu = "";
            public string Sys = "";
            public string Install = "";
        }

        sealed class ActLine
        {
            public bool Bold;
            public int Delay;
            public double At;
            public string Text = "";
            public Color Color = Theme.TextSub;
        }

        public class DriverPlan
        {
            public long EstimatedBytes;
            public List<DriverPkg> Remove = new List<DriverPkg>();
        }

        sealed class PcCmd
        {
            public string Text;
            public string Expect;
            public PcCmd(string text, string expect)
            {
                Text = text;
                Expect = expect;
            }
        }

        sealed class PcGroup
        {
            public string Name;
            public List<PcCmd> Cmds = new List<PcCmd>();
            public PcGroup(string name)
            {
                Name = name;
            }
            /// <summary>
            /// Add returns the same group, so commands can be chained.
            /// </summary>
            public PcGroup Add(string text, string expect)
            {
                Cmds.Add(new PcCmd(text, expect));
                return this;
            }
        }

        sealed class PcOutLine
        {
            public int Kind;
            public string Text;
            public int Delay;
            public PcOutLine(int kind, string text, int delay)
            {
                Kind = kind;
                Text = text;
                Delay = delay;
            }
        }

        sealed class PcItem
        {
            public int Cat;
            public string Icon;
            public string Title;
            public string Current;
            public string Target;
            public int Risk;
            public string Group;
            public List<PcCmd> Cmds = new List<PcCmd>();
            public PcItem(int cat, string icon, string title, string cur, string target, int risk, string group)
            {
                Cat = cat;
                Icon = icon;
                Title = title;
                Current = cur;
                Target = target;
                Risk = risk;
                Group = group;
            }
            /// <summary>
            /// Like PcGroup.Add, it returns this so commands can be chained after the constructor.
            /// </summary>
            public PcItem Add(string text, string expect)
            {
                Cmds.Add(new PcCmd(text, expect));
                return this;
            }
        }

        internal class PcIconTile : Control
        {
            public string Icon = "cpu";
            public Color Accent = Theme.Primary;
            public Color Soft = Theme.PrimarySoft;

            public PcIconTile()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Color.Transparent;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Clearing to the parent's back colour stands in for transparency in the corners
                // outside the rounded path.
                g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
                using (GraphicsPath path = Theme.Round(new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1)), Theme.P(18)))
                using (SolidBrush brush = new SolidBrush(Soft))
                    g.FillPath(brush, path);
                // The icon inset is a quarter of the width, but at least Theme.P(10). A 64-wide
                // tile with Theme.P(10) under 16 gets 16 on each side, leaving a 32-wide icon box.
                int pad = Math.Max(Theme.P(10), Width / 4);
                IconPainter.Draw(g, new RectangleF(pad, pad, Width - pad * 2, Height - pad * 2), Icon, Accent);
            }
        }

        internal class PcBadge : Control
        {
            public Color Accent = Theme.Primary;
            public Color Soft = Theme.PrimarySoft;

            public PcBadge()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Color.Transparent;
                Font = Theme.FPx(11f, FontStyle.Bold);
                ForeColor = Theme.Primary;
                Text = "演示模式";
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
                Rectangle bounds = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
                // A corner radius of half the height turns the rounded rectangle into a pill.
                Theme.FillRound(g, bounds, Height / 2, Soft);
                int left = Theme.P(10);
                int dot = Theme.P(6);
                using (SolidBrush brush = new SolidBrush(Accent))
                    g.FillEllipse(brush, left, (Height - dot) / 2, dot, dot);
                // The text starts after the left padding, the dot and a Theme.P(6) gap, and its
                // width ends Theme.P(8) short of the right edge.
                Rectangle textRect = new Rectangle(left + dot + Theme.P(6), 0, Width - left - dot - Theme.P(14), Height);
                Theme.DrawPx(g, Text, Font, Accent, textRect, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }

        sealed partial class StartupAddDialog : DialogShell
        {
            /// <summary>
            /// Exposes the raw text of the two boxes; StartAddCustom does the trimming and the
            /// empty check.
            /// </summary>
            readonly StartField fieldName;
            readonly StartField fieldCmd;
            readonly StartField fieldPreview;
            readonly TextBox boxName;
            readonly TextBox boxCmd;
            readonly StartIconBox previewIcon;
            readonly Label lblPreview;
            readonly Timer fade;
            readonly Timer pulse;
            double phase;
            double flash;
            bool hoverClose;

            public string ItemName { get { return boxName.Text; } }
            public string ItemCommand { get { return boxCmd.Text; } }

            /// <summary>
            /// Fills both boxes and refreshes the preview directly, as TestAddDialogShot uses it.
            /// </summary>
            public void DemoFill(string name, string cmd)
            {
                boxName.Text = name;
                boxCmd.Text = cmd;
                SyncPreview();
            }
        }
    }
}
