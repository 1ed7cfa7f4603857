/*
 * Runs the cleaning, the result list and the removal of old driver packages for the main window,
 * and adds test hooks that set up and inspect the layout. StartClean collects the checked items
 * from the shared all list and confirms them. A long-running task then calls Execute for each
 * item, measures what is left, and in a Ui callback either drops each item or shrinks it before
 * rebuilding the view. VisibleItems applies filterRisk, the search query and the list's sort
 * column; BindItems, RefreshStats, UpdateSelection and UpdateDetail turn that into rows, stat
 * cards, the clean button and the detail pane. Driver pruning parses pnputil output, groups
 * packages by original INF name and deletes all but the newest in each group, while the Test
 * methods set pages, sizes, themes and data and return bounds, overlaps, clipped text and scroll
 * positions as strings.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DiskMate
{
    public partial class MainForm : Form
    {
        // ===================== 扫描 / 清理 =====================
        void StartClean()
        {
            // Risk 1 and Risk 2 items are counted separately for the confirmation dialog, and
            // total is the sum of the estimated sizes, not a measured amount.
            var chosen = new List<CleanItem>();
            long total = 0; int midN = 0, highN = 0;
            foreach (var it in all) if (it.Checked) { chosen.Add(it); total += it.Size; if (it.Risk == 1) midN++; else if (it.Risk == 2) highN++; }
            // With nothing checked, only a warning banner appears, and the method returns before
            // busy is set or any work begins.
            if (chosen.Count == 0) { ShowBanner(BannerKind.Warn, I18n.T("toast.pickNone"), 6); return; }
            if (!ConfirmDialog.ShowClean(this, chosen, total, midN, highN)) return;
            // busy is set before the task starts, so UpdateSelection keeps the clean button
            // disabled until the completion callback clears the flag again.
            busy = true; btnCleanNow.Enabled = false;
            lblWorkStep.Text = I18n.T("work.preparing"); lblWorkCount.Text = ""; progressWork.Value = 0;
            // The work labels are reset before this phase is shown; the completion callback
            // switches back to phase 1.
            ShowPhase(3);
            Log("开始清理 · 共 " + chosen.Count + " 项", LogKind.Info);
            // LongRunning asks the scheduler to keep these blocking disk and process calls off the
            // shared pool; chosen is only read from here on.
            Task.Factory.StartNew(delegate
            {
                StringBuilder log = new StringBuilder();
                // Free space is sampled across all drives before any deletion, so the final banner
                // can compare it with the value taken afterwards.
                long freed = 0, before = Engine.TotalFree();
                int n = chosen.Count;
                for (int i = 0; i < n; i++)
                {
                    CleanItem it = chosen[i];
                    // idx copies the loop counter, so the delegate shows this iteration's number
                    // even if it runs after i has moved on.
                    int idx = i;
                    // Progress is the share of items already started: with 4 items the bar shows
                    // 0, 0.25, 0.5 and 0.75, and it never reaches 1 before the phase changes;
                    // Math.Max only guards against n being 0.
                    Ui(delegate { lblWorkStep.Text = I18n.F("work.current", it.Name); lblWorkCount.Text = (idx + 1) + " / " + n; progressWork.Value = (double)idx / Math.Max(1, n); });
                    try
                    {
                        // Each item has its own try, so a failure is logged and the remaining
                        // items still run; a failed item adds nothing to freed.
                        long f = Execute(it, log);
                        freed += f;
                        // log is also handed to Execute and the Engine calls, so lines appended
                        // here are taken under the builder's lock.
                        lock (log) log.AppendLine("    " + it.Name + " → 释放 " + Theme.Fmt(f));
                    }
                    catch (Exception ex) { lock (log) log.AppendLine("    失败：" + ex.Message); }
                }
                long after = Engine.TotalFree();
                // 清理后重算每一项的剩余大小：清干净的项从列表里移除，没清完的更新成真实剩余量。
                var remain = new Dictionary<CleanItem, long>();
                foreach (var it in chosen)
                {
                    long left = 0;
                    try
                    {
                        // A dir item sums the Free field that MeasureFree returns for each target;
                        // a target that throws adds nothing, so an unreadable folder counts as
                        // empty.
                        if (it.Kind == "dir")
                        {
                            foreach (var t in it.Targets) { try { left += Engine.MeasureFree(t, null).Free; } catch { } }
                        }
                        else if (it.Kind == "hiber") left = File.Exists(Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "hiberfil.sys")) ? it.Size : 0;
                        else if (it.Kind == "recycle") { try { left = Engine.RecycleBinReport().Total; } catch { left = 0; } }
                    }
                    catch { }
                    // Kinds not handled above, such as drivers, keep left at 0 and so leave the
                    // list, and any exception also leaves 0.
                    remain[it] = left;
                }
                // All list and control changes happen in this callback, and only after every item
                // has been measured.
                Ui(delegate
                {
                    // Items measured at 0 are removed and the rest take their measured size; for
                    // example, an item estimated at 500 MB with 120 MB left stays in the list at
                    // 120 MB. This runs before RefreshStats and BindItems so both read the updated
                    // list.
                    foreach (var kv in remain) { if (kv.Value <= 0) all.Remove(kv.Key); else kv.Key.Size = kv.Value; }
                    // busy is cleared before BindItems, whose UpdateSelection call can then enable
                    // the clean button again.
                    busy = false;
                    RefreshDrives();
                    RefreshStats();
                    BindItems();
                    ShowPhase(1);
                    // The whole log block is tagged Bad if any line contains the failure marker
                    // 失败; otherwise it is tagged Ok.
                    if (log.Length > 0) Log(log.ToString().TrimEnd(), log.ToString().IndexOf("失败", StringComparison.Ordinal) >= 0 ? LogKind.Bad : LogKind.Ok);
                    // 以可用空间的实际差值为准；差值不可用时退回到累计释放量。
                    long actual = Math.Max(0L, after - before);
                    // Example: freed 2 GB while free space barely moved because of other writes,
                    // so actual becomes 2 GB; if free space rose by 3 GB, actual stays 3 GB.
                    if (actual <= 0 && freed > 0) actual = freed;
                    Log("清理完成 · 释放 " + Theme.Fmt(freed) + "，可用空间增加 " + Theme.Fmt(actual), LogKind.Ok);
                    ShowBanner(BannerKind.Success, I18n.F("toast.cleanDone", Theme.Fmt(freed), Theme.Fmt(actual)), 12);
                });
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Carries out one item according to its Kind and returns the bytes it counts as freed;
        /// unknown kinds return 0. Exceptions from the unwrapped calls, such as ClearDir or Run,
        /// reach the per-item catch in StartClean.
        /// </summary>
        long Execute(CleanItem it, StringBuilder log)
        {
            switch (it.Kind)
            {
                case "dir":
                {
                    long total = 0;
                    foreach (string d in it.Targets)
                    {
                        long before = 0, after = 0;
                        // A failed measurement leaves before or after at 0 instead of stopping the
                        // folder.
                        try { before = Engine.DirSize(d); } catch { }
                        long removed = Engine.ClearDir(d, log);
                        try { after = Engine.DirSize(d); } catch { }
                        // Takes the larger of what ClearDir reports and the measured shrink: if
                        // ClearDir reports 300 MB but the folder fell from 1 GB to 600 MB, 400 MB
                        // counts, and a folder that grew counts only the reported amount.
                        total += Math.Max(removed, Math.Max(0, before - after));
                    }
                    return total;
                }
                case "recycle":
                {
                    // The amount EmptyRecycleBins returns is what counts; the report afterwards
                    // only adds a log note when entries remain.
                    long used = Engine.EmptyRecycleBins(log);
                    long left = 0;
                    try { left = Engine.RecycleBinReport().Total; } catch { }
                    if (log != null && left > 0) log.AppendLine("    回收站仍显示 " + Theme.Fmt(left) + "（条目被占用或无权限删除）");
                    return used;
                }
                case "hiber":
                    // Success is judged by whether hiberfil.sys still exists at the root of the
                    // system drive, not by the exit code of powercfg.
                    Engine.Run("powercfg.exe", "-h off", log, null, 60000);
                    string hf = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "hiberfil.sys");
                    // Once the file is gone, the item's estimated Size is reported as freed.
                    return File.Exists(hf) ? 0 : it.Size;
                case "drivers":
                    return PruneDrivers(log);
                default:
                    return 0;
            }
        }

        // ===================== 列表 =====================
        List<CleanItem> VisibleItems()
        {
            var result = new List<CleanItem>();
            // The query is lowercased once, and a null search control means no text filter.
            string q = search == null ? "" : search.Query.ToLowerInvariant();
            foreach (CleanItem it in all)
            {
                // A negative filterRisk shows all risk levels; 0, 1 or 2 keeps only that level.
                if (filterRisk >= 0 && it.Risk != filterRisk) continue;
                // The name, category and note are joined with spaces and lowercased, then searched
                // for the query as a substring, so a query can match across the join.
                if (q.Length > 0 && (it.Name + " " + it.Category + " " + it.Note).ToLowerInvariant().IndexOf(q) < 0) continue;
                result.Add(it);
            }
            // Without a list control the sort falls back to column 2 descending, which reaches the
            // size comparison.
            int col = lvItems == null ? 2 : lvItems.SortColumn; bool desc = lvItems == null || lvItems.SortDesc;
            result.Sort(delegate(CleanItem a, CleanItem b)
            {
                int c;
                switch (col)
                {
                    case 0: c = string.Compare(a.Name, b.Name, StringComparison.CurrentCulture); break;
                    case 1: c = string.Compare(a.Category, b.Category, StringComparison.CurrentCulture); break;
                    case 3: c = a.Risk.CompareTo(b.Risk); break;
                    default: c = a.Size.CompareTo(b.Size); break;
                }
                // Ties are broken by size descending before the desc flip, so when desc is set,
                // tied rows end up in ascending size order.
                if (c == 0) c = b.Size.CompareTo(a.Size);
                return desc ? -c : c;
            });
            return result;
        }

        void BindItems()
        {
            // BeginUpdate and EndUpdate stop the list from repainting after every row while it is
            // rebuilt.
            lvItems.BeginUpdate(); lvItems.Items.Clear();
            foreach (CleanItem it in VisibleItems())
            {
                var row = new ListViewItem(new string[] { it.Name, it.Category, Theme.Fmt(it.Size), Theme.RiskText(it.Risk) });
                // Tag keeps the CleanItem itself, which UpdateDetail reads back from the selected
                // row.
                row.Tag = it; row.ImageIndex = 0;
                lvItems.Items.Add(row);
            }
            lvItems.EndUpdate();
            lblEmpty.Visible = lvItems.Items.Count == 0;
            // The empty label tells apart having no items at all from having items that the filter
            // or search hides.
            lblEmpty.Text = all.Count == 0 ? I18n.T("empty.none") : I18n.T("empty.filter");
            // The rows were rebuilt, so the selection summary and the detail pane are refreshed
            // from the new state.
            UpdateSelection();
            UpdateDetail();
        }

        void SetFilter(int risk)
        {
            filterRisk = risk;
            // At most one card is marked selected: Total for any negative value, otherwise the
            // card for 0, 1 or 2.
            cardTotal.Selected = risk < 0; cardLow.Selected = risk == 0; cardMid.Selected = risk == 1; cardHigh.Selected = risk == 2;
            cardTotal.Invalidate(); cardLow.Invalidate(); cardMid.Invalidate(); cardHigh.Invalidate();
            BindItems();
        }

        long TotalSize() { long s = 0; foreach (CleanItem it in all) s += it.Size; return s; }

        void RefreshStats()
        {
            int[] cnt = new int[3]; long[] sum = new long[3];
            // Items with a Risk outside 0 to 2 still count toward the total card through TotalSize
            // but toward no risk card.
            foreach (CleanItem it in all) { if (it.Risk >= 0 && it.Risk <= 2) { cnt[it.Risk]++; sum[it.Risk] += it.Size; } }
            cardTotal.Value = Theme.Fmt(TotalSize()); cardTotal.Sub = I18n.F("stat.items", all.Count);
            cardLow.Value = Theme.Fmt(sum[0]); cardLow.Sub = I18n.F("stat.count", cnt[0]);
            cardMid.Value = Theme.Fmt(sum[1]); cardMid.Sub = I18n.F("stat.count", cnt[1]);
            cardHigh.Value = Theme.Fmt(sum[2]); cardHigh.Sub = I18n.F("stat.count", cnt[2]);
            cardTotal.Invalidate(); cardLow.Invalidate(); cardMid.Invalidate(); cardHigh.Invalidate();
        }

        void UpdateSelection()
        {
            int n = 0; long total = 0;
            foreach (CleanItem it in all) if (it.Checked) { n++; total += it.Size; }
            lblSelected.Text = n == 0 ? I18n.T("sel.none") : I18n.F("sel.some", n, Theme.Fmt(total));
            // Enabling the button needs at least one checked item and no clean in progress.
            btnCleanNow.Enabled = n > 0 && !busy;
            btnCleanNow.Text = n == 0 ? I18n.T("btn.clean") : I18n.F("btn.cleanN", Theme.Fmt(total));
            btnCleanNow.Invalidate();
        }

        void SelectOnlyLow()
        {
            // Every low-risk item is checked and every other item unchecked, including items
            // hidden by the current filter or search.
            foreach (CleanItem it in all) it.Checked = (it.Risk == 0);
            // The rows are not rebuilt; the list is only repainted, then the summary and detail
            // pane are updated.
            lvItems.Invalidate(); UpdateSelection(); UpdateDetail();
        }

        void SelectNone()
        {
            foreach (CleanItem it in all) it.Checked = false;
            lvItems.Invalidate(); UpdateSelection(); UpdateDetail();
        }

        void UpdateDetail()
        {
            // With no row selected, current is cleared and the pane shows its hint with the badge
            // and both buttons hidden.
            if (lvItems.SelectedItems.Count == 0)
            {
                current = null;
                lblDetName.Text = I18n.T("det.nothing");
                lblDetSize.Text = "";
                lblDetImpact.Text = I18n.T("det.hint");
                lblDetAdvice.Text = "";
                lblDetPath.Text = "";
                badgeDetRisk.Visible = false;
                btnDetToggle.Visible = false; btnOpenFolder.Visible = false;
                LayoutDetail();
                return;
            }
            current = lvItems.SelectedItems[0].Tag as CleanItem;
            // A row whose Tag is not a CleanItem leaves the labels unchanged, but current stays
            // null.
            if (current == null) return;
            lblDetName.Text = current.Name;
            lblDetSize.Text = Theme.Fmt(current.Size);
            lblDetImpact.Text = current.Impact;
            // Advice falls back to Note when Advice is empty.
            lblDetAdvice.Text = string.IsNullOrEmpty(current.Advice) ? current.Note : current.Advice;
            badgeDetRisk.Text = Theme.RiskText(current.Risk);
            badgeDetRisk.Accent = Theme.RiskColor(current.Risk);
            badgeDetRisk.Soft = Theme.RiskSoft(current.Risk);
            badgeDetRisk.Visible = true;
            badgeDetRisk.Invalidate();
            StringBuilder sb = new StringBuilder();
            // At most three targets are listed; a fourth adds one ellipsis line and stops, so five
            // targets show three paths followed by the ellipsis.
            if (current.Targets != null) { int shown = 0; foreach (string d in current.Targets) { if (shown >= 3) { sb.AppendLine("…"); break; } sb.AppendLine(d); shown++; } }
            // Items without targets show their Note in the path label.
            if (sb.Length == 0) sb.Append(current.Note);
            lblDetPath.Text = sb.ToString().TrimEnd();
            // The open-folder button shows only when the first target exists as a directory.
            bool hasDir = current.Targets != null && current.Targets.Length > 0 && Directory.Exists(current.Targets[0]);
            btnOpenFolder.Visible = hasDir;
            btnDetToggle.Visible = true;
            btnDetToggle.Text = current.Checked ? I18n.T("det.remove") : I18n.T("det.add");
            btnDetToggle.Kind = current.Checked ? BtnKind.Secondary : BtnKind.Primary;
            btnDetToggle.Invalidate();
            LayoutDetail();
        }

        void OpenCurrentFolder()
        {
            if (current == null || current.Targets == null) return;
            foreach (string d in current.Targets)
            {
                // Opens the first target that exists and then stops; a failed Process.Start is
                // ignored.
                if (Directory.Exists(d)) { try { Process.Start("explorer.exe", "\"" + d + "\""); } catch { } break; }
            }
        }

        // ===================== 旧驱动包 =====================
        static List<DriverPkg> ParseDrivers(string text)
        {
            // Reads key: value lines from pnputil and accepts either Chinese or English key names.
            // Each Published Name line closes the current package and starts a new one, and lines
            // before the first one are ignored.
            var list = new List<DriverPkg>();
            DriverPkg cur = null;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                int c = line.IndexOf(':');
                // c <= 0 skips lines with no colon or with a leading colon; only the first colon
                // splits the line, so a value may contain more colons.
                if (c <= 0) continue;
                string key = line.Substring(0, c).Trim(), val = line.Substring(c + 1).Trim();
                if (key == "发布名称" || key.Equals("Published Name", StringComparison.OrdinalIgnoreCase))
                { if (cur != null) list.Add(cur); cur = new DriverPkg { Inf = val }; }
                else if (cur != null)
                {
                    if (key == "原始名称" || key.Equals("Original Name", StringComparison.OrdinalIgnoreCase)) cur.Original = val;
                    else if (key == "驱动程序版本" || key.Equals("Driver Version", StringComparison.OrdinalIgnoreCase))
                    {
                        cur.RawVersion = val;
                        string[] parts = val.Split(' ');
                        cur.Date = DateTime.MinValue; cur.Ver = new Version(0, 0, 0, 0);
                        if (parts.Length >= 2)
                        {
                            DateTime dt;
                            if (DateTime.TryParseExact(parts[0], new[] { "MM/dd/yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) cur.Date = dt;
                            Version v;
                            if (Version.TryParse(parts[1], out v)) cur.Ver = v;
                        }
                    }
                }
            }
            // The last package has no following Published Name line, so it is added here.
            if (cur != null) list.Add(cur);
            return list;
        }

        internal static DriverPlan BuildDriverPlan()
        {
            DriverPlan plan = new DriverPlan();
            string text = Engine.Capture("pnputil.exe", "/enum-drivers", Engine.Oem);
            List<DriverPkg> pkgs = ParseDrivers(text);
            // With no packages parsed, an empty plan is returned without estimating any space.
            if (pkgs.Count == 0) return plan;

            // Packages are grouped by original INF name, ignoring case; a package without an
            // original name is never placed in Remove.
            Dictionary<string, List<DriverPkg>> groups = new Dictionary<string, List<DriverPkg>>(StringComparer.OrdinalIgnoreCase);
            foreach (DriverPkg p in pkgs)
            {
                if (string.IsNullOrEmpty(p.Original)) continue;
                List<DriverPkg> g;
                if (!groups.TryGetValue(p.Original, out g)) { g = new List<DriverPkg>(); groups[p.Original] = g; }
                g.Add(p);
            }
            foreach (KeyValuePair<string, List<DriverPkg>> kv in groups)
            {
                // A group with a single package has nothing older to remove.
                if (kv.Value.Count <= 1) continue;
                // Sorts ascending by date and then by version, so the newest ends up last and
                // every earlier entry goes into plan.Remove; for example, three packages sharing
                // one original name leave two to delete.
                kv.Value.Sort(delegate(DriverPkg a, DriverPkg b)
                {
                    int c = a.Date.CompareTo(b.Date);
                    return c != 0 ? c : a.Ver.CompareTo(b.Ver);
                });
                for (int i = 0; i < kv.Value.Count - 1; i++) plan.Remove.Add(kv.Value[i]);
            }

            // 预估空间：按目录名前缀归组，每组取最大的一个作为保留的基线，其余计为可清理的旧版本。
            string driverStore = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "DriverStore", "FileRepository");
            // Example: folders a_1 (10 MB), a_2 (30 MB) and b_1 (5 MB) give a total of 45 MB and
            // keep 30 + 5 MB, so the estimate is 10 MB. This is derived from folder names, not
            // from the packages in plan.Remove.
            long total = 0;
            Dictionary<string, long> bestPerDevice = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            // Any error while listing or sizing folders leaves EstimatedBytes at its default, and
            // the removal list is still returned.
            try
            {
                foreach (string sub in Directory.EnumerateDirectories(driverStore))
                {
                    long sz = Engine.DirSize(sub);
                    total += sz;
                    string name = Path.GetFileName(sub);
                    int us = name.IndexOf('_');
                    // The device key is the part of the folder name before the first underscore,
                    // or the whole name if there is none.
                    string device = us > 0 ? name.Substring(0, us) : name;
                    long cur;
                    if (!bestPerDevice.TryGetValue(device, out cur) || sz > cur) bestPerDevice[device] = sz;
                }
                long keep = 0;
                foreach (long v in bestPerDevice.Values) keep += v;
                plan.EstimatedBytes = Math.Max(0L, total - keep);
            }
            catch { }
            return plan;
        }

        static long PruneDrivers(StringBuilder log)
        {
            // Bytes freed are measured as the change in free space on the system drive across all
            // deletions, not summed per package.
            long before = Engine.FreeOf(Environment.SystemDirectory);
            DriverPlan plan = BuildDriverPlan();
            int ok = 0, blocked = 0;
            foreach (DriverPkg p in plan.Remove)
            {
                StringBuilder sb = new StringBuilder();
                // Quotes are stripped from the INF name before it is wrapped in quotes inside the
                // argument.
                string inf = (p.Inf ?? "").Replace("\"", "");
                // An exit code of 0 counts as deleted and any other code as refused; each
                // package's output goes to a local builder that is then discarded.
                if (Engine.Run("pnputil.exe", "/delete-driver \"" + inf + "\"", sb, null, 120000) == 0) ok++; else blocked++;
            }
            log.AppendLine(string.Format("旧驱动包：删除 {0} 个，系统拒绝 {1} 个，释放 {2}", ok, blocked, Theme.Fmt(Math.Max(0, Engine.FreeOf(Environment.SystemDirectory) - before))));
            return Math.Max(0, Engine.FreeOf(Environment.SystemDirectory) - before);
        }

        // ===================== 测试接口 =====================
        public void TestBeginScan()
        {
            BeginScan();
        }

        public string TestLanguage(string code)
        {
            // The language is set first, and the control texts are read afterwards, so the report
            // shows what each control holds after the switch.
            I18n.Set(code);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("lang=" + I18n.Lang + "  (" + I18n.NativeName(I18n.Lang) + ")");
            sb.AppendLine("  nav=" + navClean.Text + " / " + navBig.Text + " / " + navCache.Text + " / " + navGame.Text + " / " + navLog.Text);
            sb.AppendLine("  page=" + lblPageTitle.Text + " — " + lblPageSub.Text);
            sb.AppendLine("  bar=" + btnSelectLow.Text + " | " + btnSelectNone.Text + " | " + btnCleanNow.Text + " | " + btnRescan.Text);
            sb.AppendLine("  sel=" + lblSelected.Text + " | ph=" + search.Placeholder + " | empty=" + lblEmpty.Text);
            sb.AppendLine("  cards=" + cardTotal.Title + " / " + cardLow.Title + " / " + cardMid.Title + " / " + cardHigh.Title);
            sb.AppendLine("  detail=" + btnDetToggle.Text + " | " + btnOpenFolder.Text);
            sb.AppendLine("  lang.btn=" + btnLang.Text + " | chip=" + chipAdmin.Text + " | admin=" + lblAdmin.Text);
            // The first item's texts are included only when the list is not empty.
            if (all.Count > 0)
            {
                CleanItem it = all[0];
                sb.AppendLine("  item0=" + it.Name + " [" + it.Category + "]");
                sb.AppendLine("        impact=" + it.Impact);
                sb.AppendLine("        advice=" + it.Advice);
            }
            return sb.ToString();
        }

        public void TestResize(Size windowSize)
        {
            Size = windowSize;
            PerformLayout();
            // DoEvents lets pending layout and paint messages run before the caller reads any
            // bounds.
            Application.DoEvents();
        }

        void CheckOverlap(StringBuilder sb, string tag, Control a, Control b)
        {
            if (a == null || b == null) return;
            // When either control is hidden, the pair is reported as hidden and not tested.
            if (!a.Visible || !b.Visible) { sb.AppendLine("  " + tag + " : hidden (a=" + a.Visible + ", b=" + b.Visible + ")"); return; }
            // Both rectangles are converted to this form's client coordinates, so controls in
            // different containers can be compared.
            Rectangle ra = new Rectangle(PointToClient(a.PointToScreen(Point.Empty)), a.Size);
            Rectangle rb = new Rectangle(PointToClient(b.PointToScreen(Point.Empty)), b.Size);
            sb.AppendLine("  " + tag + (ra.IntersectsWith(rb) ? "  >>> OVERLAP " : "  ok ") + ra + " vs " + rb);
        }

        public string TestOverlaps()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("window=" + Size + " client=" + ClientSize);
            CheckOverlap(sb, "selected / 全选低风险", lblSelected, btnSelectLow);
            CheckOverlap(sb, "search / 全选低风险", search, btnSelectLow);
            CheckOverlap(sb, "detailScroll / 加入清理", detailScroll, btnDetToggle);
            CheckOverlap(sb, "detailScroll / 打开目录", detailScroll, btnOpenFolder);
            CheckOverlap(sb, "listCard / detailCard", lvItems, detailCard);
            CheckOverlap(sb, "btnLang / dmC", btnLang, dmC);
            CheckOverlap(sb, "dmC / dmD", dmC, dmD);
            CheckOverlap(sb, "dmD / lblAdmin", dmD, lblAdmin);
            CheckOverlap(sb, "lblAdmin / lblVersion", lblAdmin, lblVersion);
            // Also dumps the two meter controls' bounds, or null, together with the meter and
            // small-font heights, for reading overlap results.
            sb.AppendLine("  dmC=" + (dmC == null ? "null" : dmC.Bounds.ToString() + " vis=" + dmC.Visible) + " dmD=" + (dmD == null ? "null" : dmD.Bounds.ToString() + " vis=" + dmD.Visible) + " meterH=" + (dmC == null ? 0 : DiskMeter.PreferredHeight) + " fontH=" + Theme.Small.Height);
            sb.AppendLine("  detailCard=" + detailCard.Bounds + " scroll=" + detailScroll.Bounds + " toggle=" + btnDetToggle.Bounds + " folder=" + btnOpenFolder.Bounds);
            return sb.ToString();
        }

        public string TestLayoutDump()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("content=" + content.Bounds + " pageResults=" + pageResults.Bounds);
            // Lists the children of the results page and their children, two levels deep.
            foreach (Control c in pageResults.Controls)
            {
                sb.AppendLine("  " + c.GetType().Name + " " + c.Bounds + " vis=" + c.Visible);
                foreach (Control g in c.Controls) sb.AppendLine("      " + g.GetType().Name + " " + g.Bounds + " vis=" + g.Visible);
            }
            sb.AppendLine("detailCard=" + detailCard.Bounds + " parentVisible=" + detailCard.Parent.Visible);
            sb.AppendLine("listHost=" + listHost.Bounds + " lvItems=" + lvItems.Bounds + " rows=" + lvItems.Items.Count);
            sb.AppendLine("--- topbar children ---");
            foreach (Control c in topbar.Controls)
            {
                sb.AppendLine("  T " + c.GetType().Name + " " + c.Bounds + " vis=" + c.Visible + " z=" + topbar.Controls.GetChildIndex(c));
                foreach (Control g in c.Controls) sb.AppendLine("     t " + g.GetType().Name + " " + g.Bounds + " vis=" + g.Visible + " bg=" + g.BackColor);
            }
            sb.AppendLine("--- mainHost children ---");
            foreach (Control c in mainHost.Controls) sb.AppendLine("  M " + c.GetType().Name + " " + c.Bounds + " vis=" + c.Visible + " z=" + mainHost.Controls.GetChildIndex(c));
            return sb.ToString();
        }

        public void TestShowResults(List<CleanItem> items)
        {
            ShowPage(1);
            // The item list is replaced directly and the risk filter cleared, without running a
            // scan.
            all = items; filterRisk = -1;
            lastScanAt = DateTime.Now; UpdateLastScanText();
            BindItems(); RefreshStats(); ShowPhase(1);
            if (lvItems.Items.Count > 0) { lvItems.Items[0].Selected = true; UpdateDetail(); }
            // Cycles through the mid and high filters and back to showing all, leaving filterRisk
            // at -1 with the total card selected.
            SetFilter(1); SetFilter(2); SetFilter(-1);
            SelectOnlyLow(); UpdateSelection();
            // SetFilter rebuilt the rows, so the first row is selected and focused again to fill
            // the detail pane.
            if (lvItems.Items.Count > 0) { lvItems.Items[0].Selected = true; lvItems.Items[0].Focused = true; UpdateDetail(); }
        }

        public string TestScrollProbe()
        {
            string a = lvItems == null ? "scroll: 无列表" : lvItems.TestScrollProbe();
            string b = "detail: 无面板";
            // The detail probe runs only when detailScroll is a ScrollPanel; it scrolls to the
            // maximum and back to 0, recording the position at the start, the bottom and the top.
            if (detailScrollBar != null && detailScroll is ScrollPanel)
            {
                PanelSource src = new PanelSource((ScrollPanel)detailScroll);
                detailScrollBar.Sync();
                int start = src.Position();
                src.ScrollTo(src.Maximum()); int bottom = src.Position();
                src.ScrollTo(0); int top = src.Position();
                b = "detail: pos=" + start + " max=" + src.Maximum() + " 到底=" + bottom + " 回顶=" + top + " overlay=" + (detailScrollBar.Visible ? "显示" : "隐藏") + " " + detailScrollBar.Bounds + " host=" + detailScrollHost.Bounds + " panel=" + detailScroll.Bounds;
            }
            return a + "  |  " + b;
        }

        // 启发式布局审计：找出「文字宽度超出控件」的标签（会被截断或挤到下一项里），
        // 以及「不开自动滚动、却被裁掉一部分的容器」。
        public string TestTextFit()
        {
            StringBuilder sb = new StringBuilder();
            int issues = 0;
            List<Control> flat = new List<Control>();
            // Collect flattens the whole control tree of the form, parents before their children.
            Collect(this, flat);
            foreach (Control c in flat)
            {
                if (!c.Visible || c.Parent == null) continue;
                Rectangle r = c.Bounds, pa = c.Parent.ClientRectangle;
                // A child of an AutoScroll parent is never flagged as clipped.
                bool scrolls = c.Parent is ScrollableControl && ((ScrollableControl)c.Parent).AutoScroll;
                // ItemList and ScrollPanel may overrun the parent's width by up to one scrollbar
                // width and its height by Theme.P(2) without being flagged, as long as they do not
                // start more than P(2) above or to the left.
                bool internalScroll = (c is ItemList || c is ScrollPanel) && (r.Width - pa.Width <= SystemInformation.VerticalScrollBarWidth && r.Height <= pa.Height + Theme.P(2) && r.Left >= -Theme.P(2)) && !(r.Top < -Theme.P(2));
                // In all other cases, any edge lying more than Theme.P(2) outside the parent's
                // client area counts as clipped.
                if (!scrolls && !internalScroll && (r.Right > pa.Width + Theme.P(2) || r.Bottom > pa.Height + Theme.P(2) || r.Left < -Theme.P(2) || r.Top < -Theme.P(2)))
                {
                    sb.AppendLine("  CLIP " + ControlName(c) + " " + r + " 超出父容器 " + pa);
                    issues++;
                }
                string text = c.Text;
                if (string.IsNullOrEmpty(text) || c is TextBox || c is ListView || c is TreeView || c is ComboBox) continue;
                if (c.Height >= c.Font.Height * 2) continue;   // 多行标签不算
                // AutoSize controls size themselves to their text, so they are skipped.
                if (c.AutoSize) continue;
                // The text is measured on a single line with no size limit; for example, text
                // needing 130 px in a 120 px label is reported whenever Theme.P(2) is under 10.
                Size t = TextRenderer.MeasureText(text, c.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding);
                if (t.Width > c.Width + Theme.P(2))
                {
                    sb.AppendLine("  TEXT " + ControlName(c) + " 文字需 " + t.Width + "px，控件宽 " + c.Width + "px：\"" + text + "\"");
                    issues++;
                }
            }
            sb.AppendLine("  issues=" + issues + "  controls=" + flat.Count);
            return sb.ToString();
        }

        static void Collect(Control root, List<Control> into)
        {
            // Walks depth-first, adding each control before its children.
            foreach (Control c in root.Controls) { into.Add(c); if (c.Controls.Count > 0) Collect(c, into); }
        }

        static string ControlName(Control c)
        {
            string nm = c.GetType().Name;
            if (!string.IsNullOrEmpty(c.Name)) nm += "#" + c.Name;
            return nm;
        }

        // 当前界面原地换一套配色（不重启、不截图）。只把“当前系统配色”定义的颜色映射到
        // “目标系统配色”，字体、尺寸等一律不动。
        void ApplyThemeLive(bool dark)
        {
            // Nothing happens when the requested mode is already active; otherwise SwitchPalette
            // yields an old-to-new color map that Theme.Repaint receives with this form.
            if (dark == Theme.Dark) return;
            Dictionary<Color, Color> map = Theme.SwitchPalette(dark);
            Theme.Repaint(this, map);
            // Invalidate(true) includes every child, and Update paints the invalid areas right
            // away.
            Invalidate(true);
            Update();
        }

        public void TestThemeShot(bool dark, int idx)
        {
            // Messages are pumped after each step so the page, the palette change and the repaint
            // each finish before the next step.
            TestShowPage(idx);
            Application.DoEvents();
            ApplyThemeLive(dark);
            Application.DoEvents();
            Refresh();
            Application.DoEvents();
        }

        public void TestShowPage(int idx)
        {
            // Index 30 shows page 9, and 10 shows page 10 with its animation skipped; any other
            // index from 9 up goes to TestShowStage, and lower ones go straight to ShowPage.
            if (idx == 30) { ShowPage(9); Refresh(); return; }
            if (idx == 10) { ShowPage(10); if (meView != null) meView.SkipAnimation(); Refresh(); return; }
            if (idx >= 9) { TestShowStage(idx); return; }
            ShowPage(idx);
            // Page 4 also calls EnterGamePage after it is shown.
            if (idx == 4) EnterGamePage();
            Refresh();
        }
    }
}
