/*
 * Builds and runs the settings card and the startup-items page of the main form. On the settings
 * card, each switch and segmented control writes its value into AppSettings and calls Save as soon
 * as it changes, and RefreshSettingsView pulls the stored values back into the controls after a
 * reset or a directory change. The startup page moves through three views (intro, timed progress,
 * result list) through StartSwitchView. A 40 ms timer drives the progress display, and the real
 * collection runs only when it reaches 100%. StartCollect then gathers registry Run values and
 * Startup-folder files into startItems, using one shared set of keys to skip duplicates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DiskMate;

namespace DiskMate
{
    public partial class MainForm : Form
    {
        void CenterSetCard()
        {
            // Both controls are created elsewhere, so a resize that fires before they exist does
            // nothing.
            if (setCard == null || pageSet == null) return;
            // The card is centred, but its offset never drops below an 8-unit margin. When the
            // page is narrower than the card, it stays pinned near the left or top edge instead of
            // going to a negative position.
            setCard.Left = Math.Max(Theme.P(8), (pageSet.Width - setCard.Width) / 2);
            setCard.Top = Math.Max(Theme.P(8), (pageSet.Height - setCard.Height) / 2);
        }

        /// <summary>
        /// The layout has two columns, at x 28 and x 542. All coordinates are in design units, and
        /// SetLbl, SetBtn and Theme.P scale them. Each handler persists its change right away, so
        /// the settings file is never waiting on the Save button.
        /// </summary>
        void BuildSettingsItems()
        {
            SetGlyph gear = new SetGlyph();
            gear.SetBounds(Theme.P(28), Theme.P(26), Theme.P(44), Theme.P(44));
            setCard.Controls.Add(gear);
            SetLbl(setCard, "软件设置", 18, true, Theme.Text, 86, 28, 420, 30, "set.title");
            SetLbl(setCard, "所有改动即时保存 · 配置存放于 %LOCALAPPDATA%\\SYLAREX\\settings.ini",
                11, false, Theme.TextSub, 86, 60, 800, 20, "set.sub");
            SetLine(28, 96, 984);

            SetLbl(setCard, "常规", 13, true, Theme.Text, 28, 116, 200, 26, "set.general");
            SetLbl(setCard, "开机自动启动", 12.5f, false, Theme.Text, 28, 150, 320, 24, "set.autostart");
            swAuto = new PcSwitch(); swAuto.SetBounds(Theme.P(456), Theme.P(150), Theme.P(44), Theme.P(24));
            swAuto.On = AppSettings.AutoStart;
            // The flag is saved before SyncAutoStart runs, so the stored value and the system
            // registration both follow the switch.
            swAuto.Changed += delegate(object a, EventArgs b) { AppSettings.AutoStart = swAuto.On; AppSettings.Save(); AppSettings.SyncAutoStart(swAuto.On); };
            setCard.Controls.Add(swAuto);
            SetLbl(setCard, "登录 Windows 后自动运行，静默进入托盘", 11, false, Theme.TextFaint, 28, 176, 400, 18, "set.autostart.sub");

            SetLbl(setCard, "启动后最小化到托盘", 12.5f, false, Theme.Text, 28, 206, 320, 24, "set.tray");
            swTray = new PcSwitch(); swTray.SetBounds(Theme.P(456), Theme.P(206), Theme.P(44), Theme.P(24));
            swTray.On = AppSettings.TrayOnStart;
            // SyncAutoStart runs again with the unchanged AutoStart flag, so the existing
            // registration is re-applied after the tray flag changes.
            swTray.Changed += delegate(object a, EventArgs b) { AppSettings.TrayOnStart = swTray.On; AppSettings.Save(); AppSettings.SyncAutoStart(AppSettings.AutoStart); };
            setCard.Controls.Add(swTray);
            SetLbl(setCard, "托盘图标双击可随时还原主界面", 11, false, Theme.TextFaint, 28, 232, 400, 18, "set.tray.sub");
            SetLine(28, 266, 470);

            SetLbl(setCard, "备份与日志", 13, true, Theme.Text, 28, 284, 260, 26, "set.backup");
            SetLbl(setCard, "备份目录", 12.5f, false, Theme.Text, 28, 318, 320, 22, "set.backupDir");
            // No key is passed, so the real directory path is shown without going through
            // translation. It is kept in setPath so RefreshSettingsView can update it.
            setPath = SetLbl(setCard, AppSettings.BackupDir, 11.5f, false, Theme.TextSub, 28, 340, 470, 20, null);
            setPath.AutoEllipsis = true;
            FlatButton chg = SetBtn("更改目录", 28, 366, 118, 34, BtnKind.Secondary, "set.change");
            chg.Click += delegate(object a, EventArgs b) { ChangeBackupDir(); };
            FlatButton opn = SetBtn("打开目录", 154, 366, 118, 34, BtnKind.Secondary, "set.open");
            opn.Click += delegate(object a, EventArgs b) { OpenFolder(AppSettings.BackupDir); };
            FlatButton dflt = SetBtn("恢复默认", 280, 366, 118, 34, BtnKind.Ghost, "set.resetDefault");
            dflt.Click += delegate(object a, EventArgs b)
            {
                string from = AppSettings.BackupDir;
                string to = AppSettings.DefaultBackupDir;
                // When the current directory is already the default, it returns early, so backups
                // are never migrated onto themselves.
                if (from == to) return;
                // Migration has to come before BackupDir is overwritten, because it needs the old
                // directory as its source.
                AppSettings.MigrateBackups(from, to);
                AppSettings.BackupDir = to; AppSettings.Save();
                RefreshSettingsView();
            };

            SetLbl(setCard, "备份保留次数", 12.5f, false, Theme.Text, 28, 412, 320, 22, "set.keep");
            segKeep = new PcSeg(); segKeep.Items = KeepItems();
            segKeep.Size = Theme.Sz(320, 34); segKeep.SetBounds(Theme.P(28), Theme.P(436), Theme.P(320), Theme.P(34));
            segKeep.Selected = KeepIndex(AppSettings.BackupKeep);
            // The selected index maps through {5, 10, 20, 0}. Index 3 stores 0, which
            // StartPruneBackups reads as "never prune" because it returns when keep <= 0.
            segKeep.SelectedChanged += delegate(object a, EventArgs b) { AppSettings.BackupKeep = (new int[]{5, 10, 20, 0})[segKeep.Selected]; AppSettings.Save(); };
            setCard.Controls.Add(segKeep);
            SetLine(28, 490, 470);
            SetLbl(setCard, "日志保留天数", 12.5f, false, Theme.Text, 28, 508, 320, 22, "set.logDays");
            segLog = new PcSeg(); segLog.Items = LogItems();
            segLog.Size = Theme.Sz(320, 34); segLog.SetBounds(Theme.P(28), Theme.P(532), Theme.P(320), Theme.P(34));
            segLog.Selected = DaysIndex(AppSettings.LogDays);
            // The index maps through {7, 30, 90, 0}. PruneLogs runs right after Save, so a shorter
            // retention takes effect at once.
            segLog.SelectedChanged += delegate(object a, EventArgs b) { AppSettings.LogDays = (new int[]{7, 30, 90, 0})[segLog.Selected]; AppSettings.Save(); AppSettings.PruneLogs(); };
            setCard.Controls.Add(segLog);

            SetLbl(setCard, "清理", 13, true, Theme.Text, 542, 116, 200, 26, "set.clean");
            SetLbl(setCard, "删除方式", 12.5f, false, Theme.Text, 542, 150, 320, 24, "set.delMode");
            segDel = new PcSeg(); segDel.Items = DelItems();
            segDel.Size = Theme.Sz(340, 34); segDel.SetBounds(Theme.P(542), Theme.P(174), Theme.P(340), Theme.P(34));
            // Index 0 is the recycle-bin option and index 1 is permanent delete. The handler
            // stores the inverse mapping.
            segDel.Selected = AppSettings.UseRecycle ? 0 : 1;
            segDel.SelectedChanged += delegate(object a, EventArgs b) { AppSettings.UseRecycle = (segDel.Selected == 0); AppSettings.Save(); };
            setCard.Controls.Add(segDel);
            SetLbl(setCard, "进回收站可反悔；直接删除释放更彻底", 11, false, Theme.TextFaint, 542, 214, 420, 18, "set.delMode.sub");
            SetLine(542, 248, 470);

            SetLbl(setCard, "外观", 13, true, Theme.Text, 542, 266, 200, 26, "set.look");
            SetLbl(setCard, "主题", 12.5f, false, Theme.Text, 542, 300, 320, 24, "set.theme");
            segTheme = new PcSeg(); segTheme.Items = ThemeItems();
            segTheme.Size = Theme.Sz(340, 34); segTheme.SetBounds(Theme.P(542), Theme.P(324), Theme.P(340), Theme.P(34));
            segTheme.Selected = ThemeIndex(AppSettings.ThemeMode);
            segTheme.SelectedChanged += delegate(object a, EventArgs b)
            {
                // Indexes 0, 1 and 2 map to "light", "dark" and "system". This matches ThemeIndex,
                // which sends any unknown mode back to 0.
                string pick = segTheme.Selected == 0 ? "light" : (segTheme.Selected == 1 ? "dark" : "system");
                // When the stored mode is unchanged, this skips both the save and the live
                // re-theme.
                if (pick != AppSettings.ThemeMode)
                {
                    AppSettings.ThemeMode = pick; AppSettings.Save();
                    ApplyThemeLive(AppSettings.DarkTheme);
                }
            };
            setCard.Controls.Add(segTheme);
            SetLbl(setCard, "切换后立即生效，无需重启", 11, false, Theme.TextFaint, 542, 360, 470, 30, "set.theme.sub");
            SetLbl(setCard, "界面动效", 12.5f, false, Theme.Text, 542, 394, 320, 24, "set.anim");
            swAnim = new PcSwitch(); swAnim.SetBounds(Theme.P(970), Theme.P(394), Theme.P(44), Theme.P(24));
            swAnim.On = AppSettings.Animations;
            // Theme.Anim is updated together with the stored flag, so easing switches on or off
            // without a restart.
            swAnim.Changed += delegate(object a, EventArgs b) { AppSettings.Animations = swAnim.On; Theme.Anim = swAnim.On; AppSettings.Save(); };
            setCard.Controls.Add(swAnim);
            SetLbl(setCard, "关闭后取消滑块与开关缓动，低配机器更跟手", 11, false, Theme.TextFaint, 542, 416, 470, 30, "set.anim.sub");
            SetLine(542, 454, 470);

            SetLbl(setCard, "维护", 13, true, Theme.Text, 542, 472, 200, 26, "set.maint");
            FlatButton rst = SetBtn("恢复默认设置", 542, 504, 152, 38, BtnKind.Secondary, "set.resetAll");
            rst.Icon = "refresh";
            rst.Click += delegate(object a, EventArgs b) { ResetAllSettings(); };
            FlatButton logBtn = SetBtn("打开日志目录", 704, 504, 140, 38, BtnKind.Secondary, "set.openLogs");
            logBtn.Icon = "folder";
            logBtn.Click += delegate(object a, EventArgs b) { OpenFolder(AppSettings.LogDir); };
            SetLbl(setCard, "恢复默认只重置本页设置，已生成的备份与日志文件不会被删除", 11, false, Theme.TextFaint, 542, 552, 470, 30, "set.resetAll.sub");

            saveSetBtn = SetBtn("保存设置", 856, 504, 156, 38, BtnKind.Primary, "set.save");
            saveSetBtn.Icon = "check";
            saveSetBtn.Click += delegate(object a, EventArgs b) { SaveAllSettings(saveSetBtn); };
            // setFoot is kept so SaveAllSettings can swap in a status message and RestoreSetFoot
            // can put this text back.
            setFoot = SetLbl(setCard, "SYLAREX 1.0.2 · " + I18n.T("set.foot", "设置即时生效"), 10.5f, false, Theme.TextFaint, 28, 596, 984, 18, null);
        }

        // 「保存设置」：四项下拉的值已随选择即时写入 .ini，这里是一份可见的确认
        void SaveAllSettings(FlatButton btn)
        {
            // It saves again and then checks the result with VerifySaved. The outcome sets the
            // colour and text of the footer and the icon on the button.
            AppSettings.Save();
            bool ok = AppSettings.VerifySaved();
            if (setFoot != null)
            {
                setFoot.Text = (ok ? "✔ " : "✖ ") + I18n.T(ok ? "set.saved" : "set.saveFail",
                    ok ? "已保存，下次启动生效" : "保存失败，请以管理员身份运行");
                setFoot.ForeColor = ok ? Theme.Low : Theme.High;
            }
            if (btn != null) { btn.Icon = ok ? "check" : "warning"; btn.Invalidate(); }
            // The timer is created once and reused. Calling Stop before Start restarts the 3.8 s
            // countdown, so repeated clicks keep the status visible for a full period after the
            // last click.
            if (setTipTimer == null)
            {
                setTipTimer = new System.Windows.Forms.Timer();
                setTipTimer.Interval = 3800;
                setTipTimer.Tick += delegate(object a, EventArgs b) { RestoreSetFoot(); };
            }
            setTipTimer.Stop();
            setTipTimer.Start();
        }
        void RestoreSetFoot()
        {
            // The timer is stopped on its first tick, so it acts as a one-shot that hides the
            // status message.
            if (setTipTimer != null) setTipTimer.Stop();
            if (setFoot != null)
            {
                setFoot.ForeColor = Theme.TextFaint;
                setFoot.Text = "SYLAREX 1.0.2 · " + I18n.T("set.foot", "设置即时生效");
            }
            if (saveSetBtn != null) { saveSetBtn.Icon = "check"; saveSetBtn.Invalidate(); }
        }
        /// <summary>
        /// Runs the same path as clicking the save button, with the saved button as its target.
        /// </summary>
        internal void TestSaveSettings() { SaveAllSettings(saveSetBtn); }
        /// <summary>
        /// Rebuilds the item labels of the four segmented controls in the current language. Their
        /// selected indexes are left unchanged, because the item order stays the same. Any save
        /// status still showing in the footer is cancelled and the default footer text returns.
        /// </summary>
        void SetRelang()
        {
            if (segKeep != null) { segKeep.Items = KeepItems(); segKeep.Invalidate(); }
            if (segLog != null) { segLog.Items = LogItems(); segLog.Invalidate(); }
            if (segDel != null) { segDel.Items = DelItems(); segDel.Invalidate(); }
            if (segTheme != null) { segTheme.Items = ThemeItems(); segTheme.Invalidate(); }
            if (setFoot != null)
            {
                if (setTipTimer != null) setTipTimer.Stop();
                setFoot.ForeColor = Theme.TextFaint;
                setFoot.Text = "SYLAREX 1.0.2 · " + I18n.T("set.foot", "设置即时生效");
            }
        }
        static string[] KeepItems() { return new string[] { I18n.T("set.keep5", "5 次"), I18n.T("set.keep10", "10 次"), I18n.T("set.keep20", "20 次"), I18n.T("set.forever", "永久") }; }
        static string[] LogItems() { return new string[] { I18n.T("set.days7", "7 天"), I18n.T("set.days30", "30 天"), I18n.T("set.days90", "90 天"), I18n.T("set.forever", "永久") }; }
        static string[] DelItems() { return new string[] { I18n.T("set.recycle", "进回收站"), I18n.T("set.delete", "直接删除") }; }
        static string[] ThemeItems() { return new string[] { I18n.T("set.theme.light", "浅色"), I18n.T("set.theme.dark", "深色"), I18n.T("set.theme.system", "跟随系统") }; }

        /// <summary>
        /// When a key is given, the text is looked up through I18n with the literal as fallback,
        /// and the key is stored in Tag. UseMnemonic is off, so an '&amp;' in a path or label is
        /// shown as-is and not turned into an underline.
        /// </summary>
        Label SetLbl(Control host, string text, float px, bool bold, Color color, int x, int y, int w, int h, string key = null)
        {
            Label l = new Label();
            l.AutoSize = false; l.UseMnemonic = false; l.BackColor = Color.Transparent;
            l.Font = Theme.FPx(px, bold ? FontStyle.Bold : FontStyle.Regular);
            l.ForeColor = color; l.Text = key == null ? text : I18n.T(key, text);
            if (key != null) l.Tag = key;
            l.TextAlign = ContentAlignment.MiddleLeft;
            l.SetBounds(Theme.P(x), Theme.P(y), Theme.P(w), Theme.P(h));
            host.Controls.Add(l);
            return l;
        }

        void SetLine(int x, int y, int w)
        {
            Panel p = new Panel();
            p.BackColor = Theme.Border;
            // Only the height stays as a raw 1 pixel, so the divider keeps a hairline thickness at
            // any scale.
            p.SetBounds(Theme.P(x), Theme.P(y), Theme.P(w), 1);
            setCard.Controls.Add(p);
        }

        /// <summary>
        /// Adds the button straight to setCard, with a fixed font and radius. Only the label, kind
        /// and bounds vary between calls.
        /// </summary>
        FlatButton SetBtn(string text, int x, int y, int w, int h, BtnKind kind, string key = null)
        {
            FlatButton b = new FlatButton();
            b.Kind = kind; b.Text = key == null ? text : I18n.T(key, text);
            if (key != null) b.Tag = key;
            b.Font = Theme.FPx(11.5f, FontStyle.Regular);
            b.Radius = 9;
            b.SetBounds(Theme.P(x), Theme.P(y), Theme.P(w), Theme.P(h));
            setCard.Controls.Add(b);
            return b;
        }

        // 下拉绑定：store 取值集合 [5,10,20,0]
        static int KeepIndex(int keep) { return keep >= 20 ? 2 : (keep >= 10 ? 1 : (keep >= 5 && keep < 10 ? 0 : (keep < 5 ? 3 : 0))); }
        /// <summary>
        /// Uses the same banding for log days. For example, 45 gives index 1 (30 days), and 0 or
        /// any value below 7 gives index 3 (forever).
        /// </summary>
        static int DaysIndex(int days) { return days >= 90 ? 2 : (days >= 30 ? 1 : (days >= 7 && days < 30 ? 0 : (days < 7 ? 3 : 0))); }
        static int ThemeIndex(string mode) { return mode == "dark" ? 1 : (mode == "system" ? 2 : 0); }

        /// <summary>
        /// Each control is null-checked, so this is safe to call before the settings card has been
        /// built.
        /// </summary>
        void RefreshSettingsView()
        {
            if (setPath != null) setPath.Text = AppSettings.BackupDir;
            if (swAuto != null) swAuto.On = AppSettings.AutoStart;
            if (swTray != null) swTray.On = AppSettings.TrayOnStart;
            if (swAnim != null) swAnim.On = AppSettings.Animations;
            if (segKeep != null) segKeep.Selected = KeepIndex(AppSettings.BackupKeep);
            if (segLog != null) segLog.Selected = DaysIndex(AppSettings.LogDays);
            if (segDel != null) segDel.Selected = AppSettings.UseRecycle ? 0 : 1;
            if (segTheme != null) segTheme.Selected = ThemeIndex(AppSettings.ThemeMode);
        }

        void ChangeBackupDir()
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = I18n.T("set.pickDir", "选择启动项备份目录");
                dlg.ShowNewFolderButton = true;
                // Setting SelectedPath can throw on a path the dialog does not accept. The dialog
                // then just opens at its default location.
                try { dlg.SelectedPath = AppSettings.BackupDir; } catch { }
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    string sel = dlg.SelectedPath;
                    // A cancelled dialog, an empty pick or the current directory again all do
                    // nothing. No migration runs in any of these cases.
                    if (!string.IsNullOrEmpty(sel) && sel != AppSettings.BackupDir)
                    {
                        AppSettings.MigrateBackups(AppSettings.BackupDir, sel);
                        AppSettings.BackupDir = sel; AppSettings.Save();
                        RefreshSettingsView();
                    }
                }
            }
        }

        /// <summary>
        /// Returns without changing anything unless the user confirms. The defaults are: no
        /// autostart, no tray on start, the default backup directory, keep 10, 30 log days,
        /// permanent delete, animations on, and the light theme.
        /// </summary>
        void ResetAllSettings()
        {
            if (!PcConfirm.Ask(this, I18n.T("set.confirm.title", "恢复默认设置"),
                I18n.T("set.confirm.body", "开机自启、备份目录、保留次数、日志天数、删除方式、动效与主题都会回到出厂状态。"),
                I18n.T("set.confirm.ok", "恢复默认"), true))
                return;
            AppSettings.AutoStart = false;
            AppSettings.TrayOnStart = false;
            // Backups are moved before BackupDir is reset, so the existing backup files follow the
            // directory change.
            if (AppSettings.BackupDir != AppSettings.DefaultBackupDir) AppSettings.MigrateBackups(AppSettings.BackupDir, AppSettings.DefaultBackupDir);
            AppSettings.BackupDir = AppSettings.DefaultBackupDir;
            AppSettings.BackupKeep = 10;
            AppSettings.LogDays = 30;
            AppSettings.UseRecycle = false;
            AppSettings.Animations = true;
            AppSettings.ThemeMode = "light";
            AppSettings.Save();
            // The autostart registration is synced after Save, so it matches the stored false.
            AppSettings.SyncAutoStart(false);
            Theme.Anim = true;
            // ThemeMode has just been set to "light", so the live re-theme runs even when the
            // theme was already light.
            ApplyThemeLive(AppSettings.DarkTheme);
            RefreshSettingsView();
        }

        static void OpenFolder(string path)
        {
            try
            {
                // The directory is created first, so Explorer opens an existing folder even when
                // nothing has been written there yet. The path is quoted so spaces survive as one
                // argument. Any failure is ignored.
                Directory.CreateDirectory(path);
                Process.Start("explorer.exe", "\"" + path + "\"");
            }
            catch { }
        }

        static void RestartApp()
        {
            // A failed launch is ignored, but the current instance still exits.
            try { Process.Start(Application.ExecutablePath); } catch { }
            Application.Exit();
        }

        // 测试：恢复默认（不弹确认）
        public void TestResetSettings()
        {
            AppSettings.AutoStart = false;
            AppSettings.TrayOnStart = false;
            AppSettings.BackupDir = AppSettings.DefaultBackupDir;
            AppSettings.BackupKeep = 10;
            AppSettings.LogDays = 30;
            AppSettings.UseRecycle = false;
            AppSettings.Animations = true;
            AppSettings.ThemeMode = "light";
            AppSettings.Save();
            Theme.Anim = true;
            ApplyThemeLive(AppSettings.DarkTheme);
            RefreshSettingsView();
        }

        // ============== 启动项 · 自启动管理 ==============

        static string StartBackupDir
        {
            get
            {
                // An empty setting falls back to the default directory, so StartBackupFile always
                // combines with a non-empty base.
                string d = AppSettings.BackupDir; // 复用全局「备份与日志」里设的目录
                if (string.IsNullOrEmpty(d))
                    d = AppSettings.DefaultBackupDir;
                return d;
            }
        }
        static void StartPruneBackups()
        {
            try
            {
                int keep = AppSettings.BackupKeep;
                // A keep value of 0 or less means unlimited retention, and a missing index file
                // means there is nothing to trim.
                if (keep <= 0 || !File.Exists(StartBackupFile)) return;
                List<string> rows = new List<string>();
                // Blank lines are dropped here, so the rewritten index contains no empty rows.
                foreach (string ln in File.ReadAllLines(StartBackupFile, Encoding.UTF8))
                    if (ln.Trim().Length > 0) rows.Add(ln);
                if (rows.Count <= keep) return;
                // The oldest entries are at the front. For example, 12 rows with keep 10 give drop
                // = 2, so rows 0 and 1 lose their files and are removed from the index.
                int drop = rows.Count - keep;
                for (int i = 0; i < drop; i++)
                {
                    string[] f = rows[i].Split('|');
                    // The last '|'-separated field of each row is taken as the path of that
                    // entry's backup file.
                    string pt = f[f.Length - 1];
                    try
                    {
                        if (pt.Length > 0 && File.Exists(pt))
                        {
                            // When recycling is enabled and Recycle.Move reports success, the file
                            // is left to the recycle bin. In every other case it is deleted
                            // outright.
                            if (!(AppSettings.UseRecycle && Recycle.Move(pt, false))) File.Delete(pt);
                        }
                    }
                    catch { }
                }
                // Every dropped row is removed, even when its file was missing or could not be
                // deleted.
                rows.RemoveRange(0, drop);
                File.WriteAllLines(StartBackupFile, rows.ToArray(), Encoding.UTF8);
            }
            catch { }
        }
        static string StartBackupFile { get { return Path.Combine(StartBackupDir, "index.txt"); } }

        void BuildStartPage()
        {
            // 启动项 · 页面本体
            pageStart = new Panel();
            // The page starts hidden, and every resize re-runs LayoutStartPage to lay out the
            // page.
            pageStart.Dock = DockStyle.Fill; pageStart.BackColor = Theme.Bg; pageStart.Visible = false;
            content.Controls.Add(pageStart);
            pageStart.Resize += delegate(object se, EventArgs ev) { LayoutStartPage(); };
            startCard = new CardPanel();
            startCard.Radius = Theme.P(18);
            pageStart.Controls.Add(startCard);
            startHero = new ScanHero("bolt", "先扫描，再决定关哪些启动项", "扫描会列出注册表 Run 项与「启动」文件夹里的全部自启动程序，标出每一项的命令和来源。勾选后可以关闭或恢复，也可以自己添加一条启动项。全程可逆。",
                "只读扫描 · 关闭即备份 · 随时可恢复", "开始扫描", "扫描只读取注册表与启动文件夹，不会修改任何内容",
                new string[] { "bolt", "folder", "shield" },
                new string[] { "注册表自启：HKCU / HKLM 的 Run 项", "启动文件夹：用户与公共两份", "关闭即备份，可随时一键恢复" },
                new string[] { "scan", "check", "clock" },
                new string[] { "只读扫描", "可关可开", "约 3 秒" },
                new Color[] { Theme.Primary, Theme.RiskColor(0), Theme.RiskColor(1) });
            // The intro view's scan button starts the same timed scan as the rescan button in the
            // list view.
            startHero.Button.Click += delegate(object a, EventArgs b) { StartScanGo(); };
            startCard.Controls.Add(startHero);
            startRing = new PcRing(); startRing.Caption = "扫描中";
            startStage = new ScanStage("bolt", false, startRing);
            startStage.Visible = false;
            startStage.Title.Text = "正在扫描自启动项…";
            startStage.Step.Text = "正在读取注册表 Run 项与启动文件夹";
            startStage.Foot.Text = "只读取，不写入、不删除任何内容";
            startCard.Controls.Add(startStage);
            BuildStartList();
            // Each 40 ms tick advances the fake progress by one step. Reaching 55 steps takes
            // about 2.2 s.
            startTimer = new Timer();
            startTimer.Interval = 40;
            startTimer.Tick += delegate(object a, EventArgs b) { StartScanTick(a, b); };
            LayoutStartPage();
            // Starts on state 0, the intro view.
            StartSwitchView(0);
        }

        void BuildStartList()
        {
            // Only sizes are set for these controls, and no positions are assigned in this method.
            // All of them live inside startView, which is shown only in state 2.
            startView = new RoundSurface();
            startView.BackColor = Theme.Surface; startView.Visible = false;
            startCard.Controls.Add(startView);
            startTitle = StartLabel(Theme.FPx(19f, FontStyle.Bold), Theme.Text, "本机自启动项", ContentAlignment.MiddleLeft);
            startView.Controls.Add(startTitle);
            startSub = StartLabel(Theme.FPx(11.5f, FontStyle.Regular), Theme.TextSub, "", ContentAlignment.MiddleLeft);
            startView.Controls.Add(startSub);

            btnStartRescan = StartButton("重新扫描", "refresh", BtnKind.Secondary, 110, 34);
            btnStartRescan.Font = Theme.FPx(12f, FontStyle.Regular);
            btnStartRescan.Click += delegate(object a, EventArgs b) { StartScanGo(); };
            startView.Controls.Add(btnStartRescan);

            startStatAll = StartChip(Theme.Primary, "全部", "0"); startView.Controls.Add(startStatAll);
            startStatOn = StartChip(Theme.RiskColor(0), "已开启", "0"); startView.Controls.Add(startStatOn);
            startStatOff = StartChip(Theme.RiskColor(1), "已关闭", "0"); startView.Controls.Add(startStatOff);

            startScroll = new ScrollPanel();
            startScroll.BackColor = Theme.Surface; startScroll.AutoScroll = true;
            startView.Controls.Add(startScroll);

            startStatus = StartLabel(Theme.FPx(11f, FontStyle.Regular), Theme.TextFaint, "勾选上面的项目，再点下面的按钮执行", ContentAlignment.MiddleLeft);
            startView.Controls.Add(startStatus);
            btnStartAll = StartButton("全选", "", BtnKind.Secondary, 84, 40);
            btnStartAll.Font = Theme.FPx(12f, FontStyle.Regular);
            btnStartAll.Click += delegate(object a, EventArgs b) { StartToggleAll(); };
            startView.Controls.Add(btnStartAll);
            btnStartAdd = StartButton("自定义添加", "sparkle", BtnKind.Secondary, 124, 42);
            btnStartAdd.Font = Theme.FPx(12f, FontStyle.Regular);
            btnStartAdd.Click += delegate(object a, EventArgs b) { StartAddCustom(); };
            startView.Controls.Add(btnStartAdd);
            btnStartEnable = StartButton("开启启动项", "check", BtnKind.Secondary, 132, 42);
            btnStartEnable.Font = Theme.FPx(12.5f, FontStyle.Regular);
            btnStartEnable.Click += delegate(object a, EventArgs b) { StartEnableSelected(); };
            startView.Controls.Add(btnStartEnable);
            btnStartDisable = StartButton("关闭启动项", "close", BtnKind.Primary, 132, 42);
            btnStartDisable.Font = Theme.FPx(12.5f, FontStyle.Bold);
            btnStartDisable.Click += delegate(object a, EventArgs b) { StartDisableSelected(); };
            startView.Controls.Add(btnStartDisable);
        }

        Label StartLabel(Font font, Color color, string text, ContentAlignment align)
        {
            return new Label { AutoSize = false, BackColor = Theme.Surface, ForeColor = color, Font = font, Text = text, TextAlign = align, UseMnemonic = false };
        }
        FlatButton StartButton(string text, string icon, BtnKind kind, int w, int h)
        {
            FlatButton b = new FlatButton();
            b.Kind = kind; b.Text = text; b.Icon = icon; b.Radius = Theme.P(10);
            b.Font = Theme.FPx(12.5f, FontStyle.Regular);
            b.Size = new Size(Theme.P(w), Theme.P(h));
            return b;
        }
        PcStat StartChip(Color dot, string text, string value)
        {
            return new PcStat { Dot = dot, Text = text, Value = value };
        }

        /// <summary>
        /// State 0 shows the intro, 1 the progress stage and 2 the result list. Exactly one of the
        /// three views is visible at a time.
        /// </summary>
        void StartSwitchView(int state)
        {
            startState = state;
            if (startHero != null) startHero.Visible = state == 0;
            if (startStage != null) startStage.Visible = state == 1;
            if (startView != null) startView.Visible = state == 2;
        }
        /// <summary>
        /// Progress, ring and step text are reset before the timer starts, so a rescan starts again
        /// from 0%.
        /// </summary>
        void StartScanGo()
        {
            StartSwitchView(1);
            startTick = 0;
            if (startRing != null) { startRing.Value = 0; startRing.Caption = "扫描中"; }
            if (startStage != null) { startStage.Bar.Value = 0; startStage.Pct.Text = "0%"; startStage.Step.Text = "正在读取注册表 Run 项"; }
            if (startTimer != null) startTimer.Start();
        }
        void StartScanTick(object sender, EventArgs e)
        {
            startTick++;
            // Progress is tied to the tick count, not to any reading work. For example, at tick
            // 22, v = 0.4, so the display shows 40% and the folder-reading step.
            double v = Math.Min(1.0, startTick / 55.0);
            if (startStage != null)
            {
                startStage.Bar.Value = v;
                startStage.Pct.Text = ((int)(v * 100)).ToString() + "%";
                // The step text changes once v rises above 0.35, and again at 0.7.
                if (v > 0.35 && v < 0.7) startStage.Step.Text = "正在读取用户与公共「启动」文件夹";
                else if (v >= 0.7) startStage.Step.Text = "正在整理自启动项清单";
            }
            if (startRing != null) startRing.Value = v;
            // The timer stops before StartScanDone, so collection runs only once for each scan.
            if (v >= 1.0)
            {
                startTimer.Stop();
                StartScanDone();
            }
        }
        /// <summary>
        /// The list is collected and rendered while the stage view is still showing, and only after
        /// that does it switch to the list view.
        /// </summary>
        void StartScanDone()
        {
            StartCollect();
            StartRender();
            StartSwitchView(2);
        }

        void StartCollect()
        {
            // One seen set is shared by all readers and by StartReadBackup, which is passed the
            // same set, so each source can skip keys already recorded.
            startItems.Clear();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            StartReadRun(false, false, "用户启动项（HKCU）", seen);
            StartReadRun(true, false, "系统启动项（HKLM）", seen);
            // On 64-bit Windows, HKLM is read again through its 32-bit view, so the 32-bit Run
            // entries that are stored separately are listed too.
            if (Environment.Is64BitOperatingSystem) StartReadRun(true, true, "系统启动项（32 位）", seen);
            StartReadFolder(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "用户启动文件夹", seen);
            StartReadFolder(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), "公共启动文件夹", seen);
            StartReadBackup(seen);
        }
        // 读取一份 Run 键（hklm=机器级；wow64=32 位视图）
        void StartReadRun(bool hklm, bool wow64, string source, HashSet<string> seen)
        {
            try
            {
                var hive = hklm ? Microsoft.Win32.RegistryHive.LocalMachine : Microsoft.Win32.RegistryHive.CurrentUser;
                var view = wow64 ? Microsoft.Win32.RegistryView.Registry32 : Microsoft.Win32.RegistryView.Registry64;
                using (Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view))
                using (Microsoft.Win32.RegistryKey sk = baseKey.OpenSubKey(StartRunPath, false))
                {
                    if (sk == null) return;
                    foreach (string vn in sk.GetValueNames())
                    {
                        // The unnamed default value of the Run key is skipped.
                        if (string.IsNullOrEmpty(vn)) continue;
                        string cmd = sk.GetValue(vn) as string;
                        // A value that is not a string, such as a DWORD, is turned into text so it
                        // still shows up as a command.
                        if (cmd == null) cmd = Convert.ToString(sk.GetValue(vn));
                        // The dedup key includes hive, view and value name. The same name under
                        // HKCU and HKLM, or under both HKLM views, therefore produces separate
                        // items.
                        string key = (hklm ? "HKLM" : "HKCU") + (wow64 ? "|32" : "|64") + "|" + vn;
                        if (seen.Add(key))
                        {
                            // Every item found is marked enabled, and it keeps its hive and view
                            // flags so later enable or disable calls can go back to the same key.
                            startItems.Add(new StartItem { Name = vn, Command = (cmd ?? ""), Source = source, Enabled = true, Hklm = hklm, Wow64 = wow64, KeyPath = StartRunPath });
                        }
                    }
                }
            }
            catch { }
        }
        // source 描述来源
        void StartReadFolder(string folder, string source, HashSet<string> seen)
        {
            try
            {
                // A missing or empty folder path yields no items, which is not an error.
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
                // Only files directly in the folder are listed. Subfolders are ignored.
                foreach (string f in Directory.GetFiles(folder))
                {
                    string fn = Path.GetFileName(f);
                    // The desktop.ini file that Explorer keeps in the folder is not treated as a
                    // startup item.
                    if (fn.Equals("desktop.ini", StringComparison.OrdinalIgnoreCase)) continue;
                    if (seen.Contains("F|" + f)) continue; // 用全路径去重
                    seen.Add("F|" + f);
                    // The full file path serves as both the command and FilePath, and the display
                    // name is the file name without its extension.
                    startItems.Add(new StartItem { Name = Path.GetFileNameWithoutExtension(fn), Command = f, Source = source, Enabled = true, IsFolder = true, FilePath = f });
                }
            }
            catch { }
        }
    }
}
