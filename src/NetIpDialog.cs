using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace DiskMate
{
    /// WinIP 配置：只读显示网卡当前的 IPv4 地址 / 前缀长度和 DNS
    internal class NetIpDialog : DialogShell
    {
        List<NetAdapter> adapters;
        int index;
        NetHero hero;
        FlatButton btnAdapter;
        NetStatus rowIp, rowDns;

        NetAdapter Current { get { if (adapters == null || adapters.Count == 0) return null; if (index >= adapters.Count) index = 0; return adapters[index]; } }

        public NetIpDialog()
        {
            ClientSize = new Size(Theme.P(600), Theme.P(366));
            Text = NetTools.NT("WinIP 配置", "WinIP 設定", "WinIP config");

            hero = new NetHero();
            hero.Title = Text;
            hero.Sub = NetTools.NT("查看网卡当前的 IPv4 地址、前缀长度和 DNS", "查看網卡目前的 IPv4 位址、首碼長度和 DNS", "Current IPv4 address, prefix length and DNS of an adapter");
            hero.SetBounds(0, 0, Theme.P(600), Theme.P(104));
            hero.CloseClick += (a, b) => Close();
            Controls.Add(hero);

            btnAdapter = new FlatButton();
            btnAdapter.Kind = BtnKind.Secondary;
            btnAdapter.Icon = "net";
            btnAdapter.Radius = Theme.P(12);
            btnAdapter.Font = Theme.FPx(11.5f, FontStyle.Regular);
            btnAdapter.SetBounds(Theme.P(24), Theme.P(118), Theme.P(552), Theme.P(52));
            btnAdapter.Click += (a, b) =>
            {
                if (adapters == null || adapters.Count <= 1) return;
                index = (index + 1) % adapters.Count;
                Bind();
            };
            Controls.Add(btnAdapter);

            rowIp = new NetStatus();
            rowIp.Kind = NetStatus.State.Info;
            rowIp.SetBounds(Theme.P(24), Theme.P(182), Theme.P(552), Theme.P(48));
            Controls.Add(rowIp);

            rowDns = new NetStatus();
            rowDns.Kind = NetStatus.State.Info;
            rowDns.SetBounds(Theme.P(24), Theme.P(242), Theme.P(552), Theme.P(48));
            Controls.Add(rowDns);

            FlatButton close = new FlatButton();
            close.Kind = BtnKind.Secondary;
            close.Radius = Theme.P(11);
            close.Font = Theme.FPx(11.5f, FontStyle.Regular);
            close.Text = NetTools.NT("关闭", "關閉", "Close");
            close.SetBounds(Theme.P(466), Theme.P(306), Theme.P(110), Theme.P(40));
            close.Click += (a, b) => Close();
            Controls.Add(close);

            Bind();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            NetTools.Trace("[WinIP] 打开 WinIP 配置面板");
            if (NetTools.HasCache) { adapters = NetTools.Read(false); Bind(); return; }
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                List<NetAdapter> read = new List<NetAdapter>();
                try { read = NetTools.Read(false); } catch { }
                if (IsDisposed) return;
                try { BeginInvoke(new Action(() => { if (!IsDisposed) { adapters = read; Bind(); } })); } catch { }
            });
        }

        void Bind()
        {
            NetAdapter a = Current;
            if (a == null)
            {
                btnAdapter.Text = rowIp.Text = NetTools.NT("正在读取网络配置…", "正在讀取網路設定…", "Reading network config…");
                rowDns.Text = "";
                if (adapters == null) return;
                rowIp.Kind = NetStatus.State.Bad;
                rowIp.Text = NetTools.NT("没有找到可配置的网卡，检查一下网线或无线开关。", "沒有找到可設定的網卡，檢查一下網路線或無線開關。", "No configurable adapter. Check the cable or Wi-Fi switch.");
                btnAdapter.Text = NetTools.NT("没有找到网卡", "沒有找到網卡", "No adapter found");
                return;
            }
            btnAdapter.Text = a.Name + "     ·     " + NetTools.NT("点这里换网卡", "點這裡換網卡", "click to switch");
            rowIp.Text = "IPv4：" + a.Ip + " / " + a.Prefix;
            rowDns.Text = NetTools.NT("DNS：", "DNS：", "DNS: ") + a.DnsText;
            NetTools.Trace("[WinIP] " + a.Name + "  " + a.Ip + " / " + a.Prefix + "  DNS " + a.DnsText);
        }
    }
}
