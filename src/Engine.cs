using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace DiskMate
{
    /// <summary>文件与进程的底层实现，与界面无关。</summary>
    static class Engine
    {
        /// <summary>DISM、net、icacls 一类命令行工具输出的是 OEM 代码页；取不到时退回 Default。</summary>
        public static Encoding Oem
        {
            get
            {
                // The code page comes from the current culture; if no encoding can be built for
                // it, the process default is used instead.
                try { return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage); }
                catch { return Encoding.Default; }
            }
        }

        /// <summary>统计目录的占用字节，读不到的文件和目录一律跳过。<para>cancel 不为空时每处理 64 个目录看一次，被取消时抛出 OperationCanceledException。</para></summary>
        public static long DirSize(string path, Func<bool> cancel)
        {
            var total = 0L;
            // A null, empty or missing path yields 0 rather than an exception.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return 0;
            // An explicit stack replaces recursion, so a very deep tree cannot overflow the call
            // stack; visit order does not matter for a sum.
            var stack = new Stack<string>();
            stack.Push(path);
            var ticks = 0L;
            while (stack.Count > 0)
            {
                // ticks counts pops, so cancel is only called on the 64th, 128th and later pops; a
                // tree with fewer than 64 directories is never checked.
                if (cancel != null && (++ticks & 63) == 0 && cancel()) throw new OperationCanceledException();
                var dir = stack.Pop();
                try
                {
                    // If enumerating files fails, the rest of that directory's files are lost, but
                    // its subdirectories are still tried separately below.
                    foreach (var f in Directory.EnumerateFiles(dir))
                    {
                        try { total += new FileInfo(f).Length; } catch { }
                    }
                }
                catch { }
                try
                {
                    foreach (var sub in Directory.EnumerateDirectories(dir))
                    {
                        try
                        {
                            var di = new DirectoryInfo(sub);
                            // 跳过重解析点，避免符号链接/挂载点造成死循环或重复计数
                            if ((di.Attributes & FileAttributes.ReparsePoint) == 0) stack.Push(sub);
                        }
                        catch { }
                    }
                }
                catch { }
            }
            return total;
        }
        /// <summary>无取消回调的重载。</summary>
        public static long DirSize(string path) { return DirSize(path, null); }

        /// <summary>实测目录里真正删得掉的字节数，以及被占用的项目数与字节数。</summary>
        public static FreeStat MeasureFree(string dir, Func<bool> cancel)
        {
            // A single FreeStat is shared down the whole recursion, and every level adds into it.
            var st = new FreeStat();
            MeasureTree(dir, st, cancel);
            return st;
        }

        /// <summary>只遍历不删，用独占打开试探判断文件是否被占用；从不写出任何文件。</summary>
        private static void MeasureTree(string dir, FreeStat st, Func<bool> cancel)
        {
            // Unlike DirSize, cancel is polled once per directory on entry, and recursion depth
            // follows the depth of the tree.
            if (cancel != null && cancel()) throw new OperationCanceledException();
            string[] files;
            try { files = Directory.GetFiles(dir); } catch { files = new string[0]; }
            foreach (var f in files)
            {
                var len = 0L;
                try { len = new FileInfo(f).Length; } catch { }
                var lockable = false;
                try
                {
                    // Exclusive read access fails if another handle is open or read access is
                    // denied, so both cases count as blocked; the stream is closed at once.
                    using (new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.None)) { }
                    lockable = true;
                }
                catch { }
                // If the length could not be read, len stays 0, so the file still counts in
                // Blocked or Free but adds no bytes.
                if (lockable) st.Free += len;
                else { st.Blocked += 1; st.BlockedBytes += len; }
            }
            string[] subs;
            try { subs = Directory.GetDirectories(dir); } catch { subs = new string[0]; }
            foreach (var s in subs)
            {
                // If reading the attributes throws, the catch falls through and the directory is
                // still descended into.
                try { if ((new DirectoryInfo(s).Attributes & FileAttributes.ReparsePoint) != 0) continue; } catch { }
                MeasureTree(s, st, cancel);
            }
        }

        /// <summary>删除目录里的全部文件与子目录，占用中的文件、被策略锁住的项目一律跳过，绝不因某一个文件失败而中止。</summary>
        public static long ClearDir(string dir, StringBuilder log)
        {
            if (!Directory.Exists(dir)) return 0;
            var skipped = 0;
            // skipped is passed by ref through every recursion level, so only one total is logged.
            var freed = ClearTree(dir, ref skipped);
            if (log != null && skipped > 0) log.AppendLine("    跳过占用中的项目 " + skipped + " 个");
            return freed;
        }

        /// <summary>
        /// Empties dir but never removes dir itself. Files go first, then each subdirectory is
        /// emptied depth-first before its own non-recursive removal, and the sum of lengths
        /// actually dropped is returned.
        /// </summary>
        private static long ClearTree(string dir, ref int skipped)
        {
            long freed = 0;
            string[] files;
            try { files = Directory.GetFiles(dir); } catch { files = new string[0]; }
            foreach (var f in files)
            {
                var len = 0L;
                try { len = new FileInfo(f).Length; } catch { }
                try
                {
                    // Clearing attributes first removes ReadOnly, which would otherwise block
                    // deletion. A failure here or in DropFile counts the file as skipped.
                    File.SetAttributes(f, FileAttributes.Normal);
                    DropFile(f);
                    // The length is added after DropFile returns, so a file moved to the recycle
                    // bin counts as freed just like a deleted one.
                    freed += len;
                }
                catch { skipped++; }
            }
            string[] subs;
            try { subs = Directory.GetDirectories(dir); } catch { subs = new string[0]; }
            foreach (var s in subs)
            {
                bool link = false;
                try { link = (new DirectoryInfo(s).Attributes & FileAttributes.ReparsePoint) != 0; } catch { }
                if (link) continue;   // 重解析点直接跳过，绝不钻进去
                freed += ClearTree(s, ref skipped);
                // The non-recursive removal throws if anything inside survived. For example, one
                // locked file in s gives skipped 1 for the file plus 1 for s, so skipped becomes
                // 2.
                try { DropDir(s, false); }
                catch { skipped++; }
            }
            return freed;
        }

        /// <summary>本机各固定磁盘的根目录。</summary>
        public static string[] FixedDriveRoots()
        {
            var l = new List<string>();
            try
            {
                foreach (var d in DriveInfo.GetDrives())
                {
                    // Each drive is queried inside its own try, so a drive that throws is skipped
                    // without losing the others.
                    try { if (d.DriveType == DriveType.Fixed && d.IsReady) l.Add(d.RootDirectory.FullName); } catch { }
                }
            }
            catch { }
            return l.ToArray();
        }

        public static long RecycleBinSize()
        {
            long total = 0;
            foreach (var r in FixedDriveRoots()) total += DirSize(Path.Combine(r, "$Recycle.Bin"));
            return total;
        }

        /// <summary>回收站的真实占用：有对应 $I 记录的 $R 项目计入 Total。<para>OrphanBytes 是找不到对应 $I 的 $R 残留。</para></summary>
        public static RecycleStat RecycleBinReport()
        {
            var st = new RecycleStat();
            foreach (var r in FixedDriveRoots())
            {
                var rb = Path.Combine(r, "$Recycle.Bin");
                if (!Directory.Exists(rb)) continue;
                var liveBytes = 0L;
                // Each child of $Recycle.Bin is scanned one level deep for $R files and $R
                // directories.
                foreach (var sid in SafeDirs(rb))
                {
                    foreach (var f in SafeFiles(sid))
                    {
                        if (!IsPayload(f)) continue;
                        var len = 0L;
                        try { len = new FileInfo(f).Length; } catch { }
                        if (!File.Exists(MetaOf(f))) { st.OrphanBytes += len; st.OrphanCount++; }
                        else liveBytes += len;
                    }
                    foreach (var d in SafeDirs(sid))
                    {
                        if (!IsPayload(d)) continue;
                        var len = DirSize(d);
                        if (!File.Exists(MetaOf(d))) { st.OrphanBytes += len; st.OrphanCount++; }
                        else liveBytes += len;
                    }
                }
                st.Total += liveBytes;
                // DriveCount counts drives with live bytes, not drives that merely have a bin
                // folder.
                if (liveBytes > 0) st.DriveCount++;
            }
            return st;
        }

        private static bool IsPayload(string path)
        {
            var n = Path.GetFileName(path);
            // The length test rejects a bare "$R" with nothing after the prefix.
            return n.Length > 2 && n.StartsWith("$R", StringComparison.OrdinalIgnoreCase);
        }
        private static string MetaOf(string payload)
        {
            var n = Path.GetFileName(payload);
            if (n.Length < 2) return payload;
            // Swaps the two-character prefix in the same directory, e.g. "$RAB12.txt" maps to
            // "$IAB12.txt".
            return Path.Combine(Path.GetDirectoryName(payload), "$I" + n.Substring(2));
        }
        private static string[] SafeDirs(string dir)
        {
            try { return Directory.GetDirectories(dir); } catch { return new string[0]; }
        }
        private static string[] SafeFiles(string dir)
        {
            try { return Directory.GetFiles(dir); } catch { return new string[0]; }
        }

        /// <summary>全部固定磁盘的可用空间之和。</summary>
        public static long TotalFree()
        {
            long total = 0;
            foreach (var r in FixedDriveRoots())
            {
                // A drive that fails to report free space adds nothing.
                try { total += new DriveInfo(r).AvailableFreeSpace; } catch { }
            }
            return total;
        }

        /// <summary>清空本机各固定磁盘回收站。<para>先让 Shell 自己删，剩下的再逐个处理。</para></summary>
        public static long EmptyRecycleBins(StringBuilder log)
        {
            // Measured before the Shell pass, so the returned difference covers both passes.
            var before = RecycleBinSize();
            foreach (var r in FixedDriveRoots())
            {
                try
                {
                    var hr = Native.SHEmptyRecycleBin(IntPtr.Zero, r, 0x7u);   // 不弹窗、不出声
                    // A nonzero result is only logged, and the manual sweep below runs regardless.
                    if (hr != 0 && log != null) log.AppendLine("    回收站 " + r + " Shell 返回 0x" + hr.ToString("X8"));
                }
                catch (Exception ex) { if (log != null) log.AppendLine("    回收站 " + r + " Shell 失败：" + ex.Message); }
            }
            foreach (var r in FixedDriveRoots())
            {
                var rb = Path.Combine(r, "$Recycle.Bin");
                if (!Directory.Exists(rb)) continue;
                string[] sids;
                try { sids = Directory.GetDirectories(rb); } catch { continue; }
                // Only the contents of each child folder are removed; the child folders themselves
                // remain.
                foreach (var sid in sids) ClearRecycleFolder(sid, log);
            }
            // 用回收站总量做前后两次差，比逐文件计数更贴近“实际腾出多少”。
            var after = RecycleBinSize();
            // Clamped so that growth of the bins during the run yields 0 instead of a negative
            // number.
            return Math.Max(0, before - after);
        }

        /// <summary>
        /// Uses File.Delete and Directory.Delete directly rather than DropFile or DropDir, so
        /// AppSettings.UseRecycle has no effect here.
        /// </summary>
        private static void ClearRecycleFolder(string dir, StringBuilder log)
        {
            // 先删文件，再删目录。
            string[] files;
            try { files = Directory.GetFiles(dir); } catch { files = new string[0]; }
            foreach (var f in files)
            {
                try
                {
                    File.SetAttributes(f, FileAttributes.Normal);
                    File.Delete(f);   // 回收站里的残留直接删，不再移回回收站
                }
                catch { if (log != null) log.AppendLine("    占用中跳过：" + Path.GetFileName(f)); }
            }
            string[] subs;
            try { subs = Directory.GetDirectories(dir); } catch { subs = new string[0]; }
            foreach (var s in subs)
            {
                try
                {
                    // 子级文件可能带 ReadOnly；先铺一遍再删。
                    try
                    {
                        // If the subtree walk throws partway, the remaining attributes stay as
                        // they were, but the recursive delete is still attempted.
                        foreach (var fi in new DirectoryInfo(s).GetFiles("*", SearchOption.AllDirectories))
                        {
                            try { fi.Attributes = FileAttributes.Normal; } catch { }
                        }
                    }
                    catch { }
                    // Any failure inside the subtree logs only the top-level name once.
                    Directory.Delete(s, true);
                }
                catch { if (log != null) log.AppendLine("    占用中跳过：" + Path.GetFileName(s)); }
            }
        }

        /// <param name="sink">进程结束后把标准输出与标准错误依次追加到这里。</param>
        public static int Run(string file, string args, StringBuilder sink, Encoding enc, int timeoutMs)
        {
            try
            {
                var psi = new ProcessStartInfo(file, args);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                // With enc null, the default encodings are used for both streams.
                if (enc != null) { psi.StandardOutputEncoding = enc; psi.StandardErrorEncoding = enc; }
                // 两路输出都要读：只读一路会让子进程在另一路写满管道时直接卡死。
                var so = new StringBuilder();
                var se = new StringBuilder();
                int code;
                using (var p = new Process())
                {
                    p.StartInfo = psi;
                    // These handlers run on other threads while the process runs, hence the locks
                    // on each buffer.
                    p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (so) so.AppendLine(e.Data); };
                    p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (se) se.AppendLine(e.Data); };
                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    // On timeout, partial output is dropped and -1 is returned. An exception, such
                    // as a failed start, returns -2; otherwise the exit code is returned.
                    if (!p.WaitForExit(timeoutMs)) { try { p.Kill(); } catch { } if (sink != null) sink.AppendLine("! 超时"); return -1; }
                    // The parameterless wait also waits for the asynchronous readers to drain, so
                    // the final lines are not lost.
                    p.WaitForExit();
                    code = p.ExitCode;
                }
                if (sink != null)
                {
                    string so2, se2;
                    // Standard output is written in full before standard error, so the two streams
                    // are not interleaved, and an empty stream adds no line.
                    lock (so) so2 = so.ToString().TrimEnd();
                    lock (se) se2 = se.ToString().TrimEnd();
                    if (so2.Length > 0) sink.AppendLine(so2);
                    if (se2.Length > 0) sink.AppendLine(se2);
                }
                return code;
            }
            catch (Exception ex) { if (sink != null) sink.AppendLine("! " + ex.Message); return -2; }
        }

        /// <summary>
        /// Returns standard output only, with a fixed 120-second limit; any exception yields an
        /// empty string.
        /// </summary>
        public static string Capture(string file, string args, Encoding enc)
        {
            try
            {
                var psi = new ProcessStartInfo(file, args);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                if (enc != null) psi.StandardOutputEncoding = enc;
                using (var p = Process.Start(psi))
                {
                    // No handler is attached, so error lines are read and discarded.
                    p.BeginErrorReadLine();   // 标准错误也要读走，否则写满管道会卡住子进程
                    var read = p.StandardOutput.ReadToEndAsync();
                    if (!p.WaitForExit(120000)) try { p.Kill(); } catch { }
                    // Result blocks until standard output ends, which happens once the process
                    // exits or is killed and the pipe closes.
                    return read.Result;
                }
            }
            catch { return ""; }
        }

        public static long FreeOf(string anyPath)
        {
            // Reports free space on the volume holding anyPath; any failure gives 0.
            try { return new DriveInfo(Path.GetPathRoot(anyPath)).AvailableFreeSpace; }
            catch { return 0; }
        }

        /// <summary>可释放的字节数，以及被占用、删不掉的项目数与字节数。</summary>
        public class FreeStat
        {
            public long Free;
            public long BlockedBytes;
            public int Blocked;
        }

        public class RecycleStat
        {
            public long Total;       // 有 $I 登记的项目体积
            public long OrphanBytes; // 找不到对应 $I 的 $R 残留
            public int OrphanCount;
            /// <summary>
            /// Number of drives whose bins held live bytes.
            /// </summary>
            public int DriveCount;
        }

        // ---- 删除：开启回收站选项时先尝试移入回收站 ----

        private static void DropFile(string path)
        {
            // If Move returns false, control falls through to a permanent delete.
            if (AppSettings.UseRecycle && Recycle.Move(path, false)) return;
            File.Delete(path);
        }

        private static void DropDir(string path, bool recursive)
        {
            if (AppSettings.UseRecycle && Recycle.Move(path, true)) return;
            // Called with recursive false from ClearTree, so a non-empty directory throws here.
            Directory.Delete(path, recursive);
        }
    }
}
