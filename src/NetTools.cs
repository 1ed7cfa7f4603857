using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DiskMate
{
    /// 一张可配置的网卡（IPv4）
    internal class NetAdapter
    {
        public string Name = "";
        public string Ip = "";
        public int Prefix;
        public string Dns = "";        // IPv4 DNS 用 "," 连起来，没有就是 ""
        public string DnsText = "—";   // 显示用：" / " 连起来，没有就是 "—"
    }

    /// 网络工具：读网卡、刷 DNS 缓存、改 DNS（ipconfig / netsh）
    internal static class NetTools
    {
        public static Action<string> Log;
        static readonly object gate = new object();
        static List<NetAdapter> cache;

        public static string NT(string cn, string tw, string en) { return PcText.Pick(cn, tw, en); }

        public static void Trace(string line)
        {
            Action<string> log = Log;
            if (log != null) try { log(line); } catch { }
        }

        public static void WarmAsync()
        {
            ThreadPool.QueueUserWorkItem(delegate(object s) { try { Read(true); } catch { } });
        }

        public static bool HasCache { get { lock (gate) return cache != null && cache.Count > 0; } }

        public static List<NetAdapter> Read(bool refresh)
        {
            if (!refresh) lock (gate) if (cache != null && cache.Count > 0) return cache;
            List<NetAdapter> list = new List<NetAdapter>();
            try
            {
                List<NetAdapter> rest = new List<NetAdapter>();
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel) continue;
                    IPInterfaceProperties ip = ni.GetIPProperties();
                    UnicastIPAddressInformation v4 = null;
                    foreach (UnicastIPAddressInformation u in ip.UnicastAddresses)
                        if (u.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(u.Address)) { v4 = u; break; }
                    if (v4 == null) continue;
                    int prefix = 0;
                    if (v4.IPv4Mask != null) foreach (byte b in v4.IPv4Mask.GetAddressBytes()) for (int i = 0; i < 8; i++) if ((b & (1 << i)) != 0) prefix++;
                    List<string> dns = new List<string>();
                    foreach (IPAddress d in ip.DnsAddresses) if (d.AddressFamily == AddressFamily.InterNetwork) dns.Add(d.ToString());
                    bool gw = false;
                    foreach (GatewayIPAddressInformation g in ip.GatewayAddresses)
                        if (g.Address.AddressFamily == AddressFamily.InterNetwork && !g.Address.Equals(IPAddress.Any)) gw = true;
                    NetAdapter a = new NetAdapter();
                    a.Name = ni.Name;
                    a.Ip = v4.Address.ToString();
                    a.Prefix = prefix;
                    a.Dns = string.Join(",", dns);
                    a.DnsText = dns.Count > 0 ? string.Join(" / ", dns) : "—";
                    (gw ? list : rest).Add(a);
                }
                list.AddRange(rest);
            }
            catch { list = new List<NetAdapter>(); }
            lock (gate) cache = list;
            return list;
        }

        public static string Flush() { return Exec("ipconfig.exe", "/flushdns"); }

        public static string DnsDhcp(string adapterName)
        {
            string r = Exec("netsh.exe", "interface ip set dns name=\"" + adapterName + "\" source=dhcp");
            if (r == "") r = Flush();
            if (r != "") return r;
            Trace("[完成] " + adapterName + " 已改为自动获取 DNS");
            return "";
        }

        public static string ApplyDns(string adapterName, string dns1, string dns2)
        {
            string r = Exec("netsh.exe", "interface ip set dns name=\"" + adapterName + "\" static " + dns1 + " primary validate=no");
            if (r == "" && dns2 != "") r = Exec("netsh.exe", "interface ip add dns name=\"" + adapterName + "\" " + dns2 + " index=2 validate=no");
            if (r == "") r = Flush();
            if (r != "") return r;
            Trace("[完成] " + adapterName + " 的 DNS 已改为 " + dns1 + (dns2 != "" ? " / " + dns2 : ""));
            return "";
        }

        // 跑一条命令：退出码 0 = ""；否则返回输出（或"命令返回 N"）
        static string Exec(string file, string args)
        {
            Trace("[命令] " + file + " " + args);
            try
            {
                ProcessStartInfo si = new ProcessStartInfo(file, args);
                si.UseShellExecute = false;
                si.CreateNoWindow = true;
                si.RedirectStandardOutput = true;
                si.RedirectStandardError = true;
                try { si.StandardOutputEncoding = Encoding.GetEncoding(936); si.StandardErrorEncoding = Encoding.GetEncoding(936); } catch { }
                using (Process p = new Process())
                {
                    StringBuilder err = new StringBuilder();
                    p.StartInfo = si;
                    p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (err) err.AppendLine(e.Data); };
                    p.Start();
                    p.BeginErrorReadLine();
                    Task<string> output = p.StandardOutput.ReadToEndAsync();
                    if (!p.WaitForExit(20000))
                    {
                        try { p.Kill(); } catch { }
                        Trace("[失败] " + file + "：命令超时");
                        return "命令超时";
                    }
                    p.WaitForExit();
                    if (p.ExitCode == 0) return "";
                    string text;
                    lock (err) text = (output.Result + err).Trim();
                    if (text == "") text = "命令返回 " + p.ExitCode;
                    Trace("[返回] " + p.ExitCode + " · " + text.Split('\n')[0].Trim());
                    return text;
                }
            }
            catch (Exception ex)
            {
                Trace("[失败] " + file + "：" + ex.Message);
                return ex.Message;
            }
        }
    }
}
