/*
 * Collects read-only system facts for display: OS name and build, CPU, motherboard, memory, GPU,
 * disk space, host name, IPv4 address and uptime. Values come from HKLM registry keys through the
 * shared ReadHklm helpers, from kernel32 calls, and from .NET networking and drive APIs. Public
 * methods catch failures and return a placeholder instead of throwing: text methods give the dash
 * string and numeric ones give -1, which SizeText turns back into the dash. Nothing is cached, so
 * each call reads its source again.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DiskMate
{
    /// <summary>只读硬件信息采集。</summary>
    internal static class Hardware
    {
        /// <summary>
        /// Sequential layout mirrors the native structure field for field so GlobalMemoryStatusEx
        /// can fill it; the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhys;
            public ulong AvailPhys;
            public ulong TotalPageFile;
            public ulong AvailPageFile;
            public ulong TotalVirtual;
            public ulong AvailVirtual;
            public ulong AvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

        [DllImport("kernel32.dll")]
        private static extern ulong GetTickCount64();

        /// <summary>
        /// Combines ProductName with DisplayVersion when both exist; an empty or unreadable
        /// ProductName falls back to the runtime's OS version string.
        /// </summary>
        public static string OsName()
        {
            string n = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            if (string.IsNullOrEmpty(n)) return Environment.OSVersion.VersionString;
            string dv = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");
            return string.IsNullOrEmpty(dv) ? n : n + " " + dv;
        }
        public static string OsVersion()
        {
            string dv = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");
            return string.IsNullOrEmpty(dv) ? "—" : dv;
        }
        /// <summary>
        /// Falls back to the runtime version only when the build number is missing; a missing UBR
        /// leaves the build number on its own.
        /// </summary>
        public static string OsBuild()
        {
            string b = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber");
            string u = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "UBR");
            if (string.IsNullOrEmpty(b)) return Environment.OSVersion.Version.ToString();
            return string.IsNullOrEmpty(u) ? b : b + "." + u;
        }
        public static bool Is64Bit { get { return Environment.Is64BitOperatingSystem; } }

        public static string CpuName()
        {
            string n = ReadHklm(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString");
            return string.IsNullOrEmpty(n) ? "—" : n.Trim();
        }
        public static int CpuLogicalCores { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// ~MHz is read as a raw object; Convert.ToInt32 turns a missing null value into 0, and
        /// both that case and a conversion failure print the dash, while 3600 prints 3.60 GHz.
        /// </summary>
        public static string CpuClock()
        {
            object v = ReadHklmObject(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "~MHz");
            int mhz = 0;
            try { mhz = Convert.ToInt32(v); } catch { mhz = 0; }
            return mhz <= 0 ? "—" : (mhz / 1000f).ToString("0.00") + " GHz";
        }

        /// <summary>
        /// Prefers manufacturer plus product, and falls back to whichever of the two is present.
        /// </summary>
        public static string Board()
        {
            string p = ReadHklm(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardProduct");
            string m = ReadHklm(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardManufacturer");
            if (string.IsNullOrEmpty(p)) return string.IsNullOrEmpty(m) ? "—" : m;
            return string.IsNullOrEmpty(m) ? p : m + " " + p;
        }

        /// <summary>
        /// All three outputs start at -1 so a failed native call leaves the sentinel that SizeText
        /// shows as the dash.
        /// </summary>
        public static void Memory(out float totalGb, out float usedGb, out float freeGb)
        {
            totalGb = -1f; usedGb = -1f; freeGb = -1f;
            MEMORYSTATUSEX st = new MEMORYSTATUSEX();
            // The native call requires Length to hold the structure size before it fills anything
            // in.
            st.Length = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            if (GlobalMemoryStatusEx(ref st))
            {
                const double GiB = 1024.0 * 1024.0 * 1024.0;
                totalGb = (float)(st.TotalPhys / GiB);
                // Used memory is derived as total minus available physical memory; with 16 GiB
                // total and 6 GiB available this gives 10.
                usedGb = (float)((st.TotalPhys - st.AvailPhys) / GiB);
                freeGb = (float)(st.AvailPhys / GiB);
            }
        }
        public static float MemLoadPercent()
        {
            MEMORYSTATUSEX st = new MEMORYSTATUSEX();
            st.Length = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            // MemoryLoad is the percentage from 0 to 100 that the OS reports directly, not a value
            // computed here.
            return GlobalMemoryStatusEx(ref st) ? st.MemoryLoad : -1f;
        }

        /// <summary>
        /// Each of these three accessors runs the full registry probe again and keeps only one of
        /// its outputs.
        /// </summary>
        public static string GpuName() { string n; float vr; string dv; return TryGpu(out n, out vr, out dv) ? n : "—"; }
        public static string GpuDriver() { string n; float vr; string dv; return TryGpu(out n, out vr, out dv) ? dv : "—"; }
        public static float GpuVramGb() { string n; float vr; string dv; return TryGpu(out n, out vr, out dv) ? vr : -1f; }

        /// <summary>
        /// Only these four adapter subkeys are probed, in order, and the first one with a driver
        /// description wins.
        /// </summary>
        private static readonly string[] GpuClassKeys = { "0000", "0001", "0002", "0003" };

        private static bool TryGpu(out string name, out float vramGb, out string driver)
        {
            name = null; driver = null; vramGb = -1f;
            foreach (string sub in GpuClassKeys)
            {
                try
                {
                    // A subkey that is absent, or that throws while being read, is skipped and the
                    // next one is tried.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\" + sub))
                    {
                        if (key == null) continue;
                        name = key.GetValue("DriverDesc") as string;
                        if (string.IsNullOrEmpty(name)) continue;
                        driver = key.GetValue("DriverVersion") as string;
                        long bytes = 0;
                        object raw = key.GetValue("HardwareInformation.qwMemorySize");
                        // The video memory size may be stored as 8 bytes of binary data, as a
                        // QWORD read back as long, or as a DWORD read back as int; any other form
                        // leaves bytes at 0.
                        byte[] bin = raw as byte[];
                        if (bin != null && bin.Length >= 8) bytes = BitConverter.ToInt64(bin, 0);
                        else if (raw is long) bytes = (long)raw;
                        else if (raw is int) bytes = (int)raw;
                        // An adapter with unknown memory still counts as found: the method returns
                        // true with vramGb left at -1.
                        if (bytes > 0) vramGb = (float)(bytes / (1024.0 * 1024.0 * 1024.0));
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// letter goes straight to DriveInfo, so a value like C works; a drive that is not ready,
        /// or an argument that throws, leaves both outputs at -1.
        /// </summary>
        public static void Disk(string letter, out float totalGb, out float freeGb)
        {
            totalGb = -1f; freeGb = -1f;
            try
            {
                System.IO.DriveInfo info = new System.IO.DriveInfo(letter);
                if (info.IsReady)
                {
                    totalGb = (float)(info.TotalSize / (1024.0 * 1024.0 * 1024.0));
                    // AvailableFreeSpace counts only the space available to the current user,
                    // which can be less than the drive's total free space when quotas apply.
                    freeGb = (float)(info.AvailableFreeSpace / (1024.0 * 1024.0 * 1024.0));
                }
            }
            catch { }
        }

        public static string HostName()
        {
            try { return Environment.MachineName; } catch { return "—"; }
        }
        public static string Ipv4()
        {
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Skips interfaces that are down and loopback adapters, then returns the first
                    // non-loopback IPv4 address in enumeration order; IPv6 addresses are ignored.
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    foreach (UnicastIPAddressInformation addr in ni.GetIPProperties().UnicastAddresses)
                        if (addr.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addr.Address))
                            return addr.Address.ToString();
                }
            }
            catch { }
            return "—";
        }
        public static string Uptime()
        {
            try
            {
                ulong ms = GetTickCount64();
                // GetTickCount64 gives milliseconds since boot; 90,061,000 ms yields 1 day, 1 hour
                // and 1 minute.
                int days = (int)(ms / 86400000UL);
                int hours = (int)((ms / 3600000UL) % 24U);
                int mins = (int)((ms / 60000UL) % 60U);
                // Shows only the two largest units: that example prints 1d 01h, 5 hours 7 minutes
                // prints 5h 07m, and anything under an hour prints just the minutes.
                return days > 0 ? days + "d " + hours.ToString("00") + "h" : (hours > 0 ? hours + "h " + mins.ToString("00") + "m" : mins + "m");
            }
            catch { return "—"; }
        }
        public static string SizeText(float gb)
        {
            // Negative sizes are the -1 sentinels from the readers above.
            if (gb < 0) return "—";
            // Switches to terabytes at 1024 GB: 2048 prints 2.0 TB and 512.3 prints 512.3 GB.
            return gb >= 1024 ? (gb / 1024f).ToString("0.0") + " TB" : gb.ToString("0.0") + " GB";
        }

        private static string ReadHklm(string path, string name)
        {
            // Non-string values such as DWORDs become the empty string, which callers treat the
            // same as a missing value.
            return ReadHklmObject(path, name) as string ?? "";
        }
        private static object ReadHklmObject(string path, string name)
        {
            // Returns null for a missing key, a missing value, or any exception while opening or
            // reading it.
            try { using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path)) return key == null ? null : key.GetValue(name); }
            catch { return null; }
        }
    }

    /// <summary>大卡片品牌标识，无光晕。</summary>
    internal class HeroLogo : Control
    {
        /// <summary>
        /// Static counterpart to the badge: with no timer it repaints only on resize or
        /// invalidation.
        /// </summary>
        public HeroLogo()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Surface;
            Size = new Size(Theme.P(58), Theme.P(58));
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Clears with the parent's colour so the area around the rounded logo matches the
            // container, then draws the logo over the full client area.
            g.Clear(Parent != null ? Parent.BackColor : Theme.Surface);
            Logo.Draw(g, new RectangleF(0f, 0f, Width, Height), Theme.P(17));
        }
    }
}
