/*
 * Shows a dialog that reads the machine's network adapters and displays one adapter's current DNS
 * servers. From it the user can flush the resolver cache, fill and apply a DNS pair, or switch the
 * adapter back to automatic DNS. Every system call goes through NetTools on a thread-pool thread,
 * and Push hands each result back to the UI thread. The busy flag, set by BeginLoad and SetBusy,
 * lets only one such action start at a time. After an apply or a switch to automatic,
 * RefreshAdapters rereads the adapters and BindAdapter copies the selected adapter's values back
 * into the button, strip and input fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>
    /// DNS 解析缓存：
    ///   刷新 DNS 解析缓存（立即生效） · 换一组更快的公共 DNS · 挑一张网卡
    /// 网页打不开、转圈半天，多半是 DNS 卡住了：先刷缓存，再换一组更快的。
    ///
    /// 自定义 DNS 地址填进一个可写的文本框，点「应用 DNS」生效。
    /// </summary>
    class NetDnsDialog : DialogShell
    {
        // 常用公共 DNS：
        // 阿里 223.5.5.5/223.6.6.6 · 腾讯 119.29.29.29/182.254.116.116 · 114 114.114.114.114/114.114.115.115 · Google 8.8.8.8/8.8.4.4 · Cloudflare 1.1.1.1/1.0.0.1
        static readonly string[,] Presets = new string[,] {
            { "阿里 DNS", "223.5.5.5", "223.6.6.6" },
            { "腾讯 DNS", "119.29.29.29", "182.254.116.116" },
            { "114 DNS", "114.114.114.114", "114.114.115.115" },
            { "Google", "8.8.8.8", "8.8.4.4" },
            { "Cloudflare", "1.1.1.1", "1.0.0.1" }
        };
        /// <summary>
        /// Rows of Presets are name, primary and secondary address. BrandColors, the chips array
        /// and the constructor's loop bound of 5 must all stay in the same order and count as those
        /// rows, because each is indexed by the same preset number.
        /// </summary>
        static readonly Color[] BrandColors = new Color[] {
            Color.FromArgb(255, 106, 0),     // 阿里
            Color.FromArgb(18, 183, 245),    // 腾讯
            Color.FromArgb(43, 127, 255),    // 114
            Color.FromArgb(66, 133, 244),    // Google
            Color.FromArgb(246, 130, 31)    // Cloudflare
        };

        /// <summary>
        /// Stays null until the first read finishes. OnShown uses null to decide whether a load is
        /// still needed, and Current treats null or empty as "no adapter".
        /// </summary>
        List<NetAdapter> adapters;
        int index;                      // 当前选中的网卡
        bool busy;                      // 正在和系统通信
        int picked = -1;                // 当前选中的预设（-1 = 没选）

        NetHero hero;
        FlatButton btnAdapter;
        NetStatus strip;
        /// <summary>
        /// Filled by the constructor loop with one chip per preset. BindAdapter and PickPreset walk
        /// it to set the selection highlight.
        /// </summary>
        NetChip[] chips = new NetChip[5];
        NetInput inDns1, inDns2;
        NetStatus status;
        FlatButton btnFlush, btnApply, btnAuto;

        /// <summary>
        /// Wraps index back to 0 when a reread returns fewer adapters. For example, with index 2
        /// and a new list of 2 adapters, Current resets index to 0 and returns the first adapter.
        /// </summary>
        NetAdapter Current { get { if (adapters == null || adapters.Count == 0) return null; if (index >= adapters.Count) index = 0; return adapters[index]; } }

        /// <summary>
        /// Builds all controls at fixed scaled positions, then binds once with no adapters yet, so
        /// the fields show the "reading" placeholders until OnShown loads data.
        /// </summary>
        public NetDnsDialog()
        {
            ClientSize = new Size(Theme.P(600), Theme.P(654));
            Text = NetTools.NT("DNS 解析缓存", "DNS 解析快取", "DNS cache");

            // 面板头
            hero = new NetHero();
            hero.Icon = "search";
            hero.Title = NetTools.NT("DNS 解析缓存", "DNS 解析快取", "DNS cache");
            hero.Sub = NetTools.NT("网页打不开、转圈半天，多半是 DNS 卡住了：先刷缓存，再换一组更快的", "網頁打不開、轉圈半天，多半是 DNS 卡住了：先清快取，再換一組更快的", "Pages stalling is often DNS: flush the cache, then switch to a faster resolver");
            hero.SetBounds(0, 0, Theme.P(600), Theme.P(104));
            hero.CloseClick += (a, b) => Close();
            Controls.Add(hero);

            // 网卡切换
            btnAdapter = new FlatButton();
            btnAdapter.Kind = BtnKind.Secondary;
            btnAdapter.Icon = "net";
            btnAdapter.Radius = Theme.P(12);
            btnAdapter.Font = Theme.FPx(11.5f, FontStyle.Regular);
            btnAdapter.SetBounds(Theme.P(24), Theme.P(118), Theme.P(552), Theme.P(52));
            btnAdapter.Click += (a, b) =>
            {
                if (busy) return;
                if (adapters == null || adapters.Count <= 1) return;
                // Cycles through the adapters: with 3 adapters, index 2 becomes (2+1)%3 = 0.
                // Clicks are ignored while busy or when there is only one adapter to choose.
                index = (index + 1) % adapters.Count;
                BindAdapter();
                NetTools.Trace("[DNS] 切换到网卡：" + Current.Name + "  " + Current.Ip);
            };
            Controls.Add(btnAdapter);

            // 当前 DNS（刷新缓存不会改它；切网卡或应用之后会更新）
            strip = new NetStatus();
            strip.Kind = NetStatus.State.Info;
            strip.SetBounds(Theme.P(24), Theme.P(182), Theme.P(552), Theme.P(48));
            strip.Text = NetTools.NT("正在读取当前 DNS…", "正在讀取目前 DNS…", "Reading current DNS…");
            Controls.Add(strip);

            Label pickTitle = new Label();
            pickTitle.AutoSize = false;
            pickTitle.BackColor = Theme.Surface;
            pickTitle.Font = Theme.FPx(11f, FontStyle.Bold);
            pickTitle.ForeColor = Theme.TextFaint;
            pickTitle.SetBounds(Theme.P(24), Theme.P(244), Theme.P(552), Theme.P(20));
            pickTitle.Text = NetTools.NT("一键换公共 DNS", "一鍵換公共 DNS", "One-click public resolvers");
            Controls.Add(pickTitle);

            // 常用公共 DNS（一键切换）
            for (int i = 0; i < 5; i++)
            {
                NetChip chip = new NetChip();
                chip.Title = Presets[i, 0];
                chip.Ip1 = Presets[i, 1];
                chip.Ip2 = Presets[i, 2];
                chip.Brand = BrandColors[i];
                // Chips are 102 wide on a 112 pitch, leaving a 10-unit gap. The fifth starts at
                // 24+448 = 472 and ends at 574, inside the 552-wide row that begins at 24.
                chip.SetBounds(Theme.P(24) + i * Theme.P(112), Theme.P(268), Theme.P(102), Theme.P(66));
                // The loop variable is shared by every lambda created in a for loop, so each chip
                // copies it into id; otherwise every click would see the final value 5.
                int id = i;
                chip.Click += (a, b) => PickPreset(id);
                Controls.Add(chip);
                chips[i] = chip;
            }

            // 自定义 DNS
            inDns1 = MakeField(NetTools.NT("首选 DNS", "慣用 DNS", "DNS 1"), Theme.P(352));
            inDns2 = MakeField(NetTools.NT("备用 DNS", "其他 DNS", "DNS 2"), Theme.P(404));

            // 操作按钮
            btnFlush = new FlatButton();
            btnFlush.Kind = BtnKind.Secondary;
            btnFlush.Radius = Theme.P(11);
            btnFlush.Icon = "refresh";
            btnFlush.Font = Theme.FPx(11.5f, FontStyle.Regular);
            btnFlush.Text = NetTools.NT("刷新解析缓存", "清除解析快取", "Flush cache");
            btnFlush.SetBounds(Theme.P(24), Theme.P(462), Theme.P(140), Theme.P(40));
            btnFlush.Click += (a, b) => DoFlush();
            Controls.Add(btnFlush);

            btnApply = new FlatButton();
            btnApply.Kind = BtnKind.Primary;
            btnApply.Radius = Theme.P(11);
            btnApply.Icon = "check";
            btnApply.Font = Theme.FPx(11.5f, FontStyle.Bold);
            btnApply.Text = NetTools.NT("应用 DNS", "套用 DNS", "Apply DNS");
            btnApply.SetBounds(Theme.P(176), Theme.P(462), Theme.P(122), Theme.P(40));
            btnApply.Click += (a, b) => ApplyDns();
            Controls.Add(btnApply);

            btnAuto = new FlatButton();
            btnAuto.Kind = BtnKind.Secondary;
            btnAuto.Radius = Theme.P(11);
            btnAuto.Icon = "bolt";
            btnAuto.Font = Theme.FPx(11.5f, FontStyle.Regular);
            btnAuto.Text = NetTools.NT("恢复自动获取", "恢復自動取得", "Back to automatic");
            btnAuto.SetBounds(Theme.P(310), Theme.P(462), Theme.P(146), Theme.P(40));
            btnAuto.Click += (a, b) => DoAuto();
            Controls.Add(btnAuto);

            // 状态条
            status = new NetStatus();
            status.Kind = NetStatus.State.Idle;
            status.SetBounds(Theme.P(24), Theme.P(516), Theme.P(552), Theme.P(58));
            status.Text = NetTools.NT("正在准备…", "正在準備…", "Getting ready…");
            Controls.Add(status);

            // 底部关闭
            FlatButton close = new FlatButton();
            close.Kind = BtnKind.Secondary;
            close.Radius = Theme.P(11);
            close.Font = Theme.FPx(11.5f, FontStyle.Regular);
            close.Text = NetTools.NT("关闭", "關閉", "Close");
            close.SetBounds(Theme.P(466), Theme.P(596), Theme.P(110), Theme.P(40));
            close.Click += (a, b) => Close();
            Controls.Add(close);

            BindAdapter();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            NetTools.Trace("[DNS] 打开 DNS 解析缓存面板");
            // A non-null list means the adapters are already loaded, so showing the dialog again
            // does not start another read.
            if (adapters != null) return;
            // 上次读到的网卡还在，直接用它往下读当前 DNS
            if (NetTools.HasCache) { adapters = NetTools.Read(false); BindAdapter(); status.Kind = NetStatus.State.Idle;
                status.Text = NetTools.NT("可以先点「刷新解析缓存」，或者挑一组公共 DNS。", "可以先點「清除解析快取」，或者挑一組公共 DNS。", "Flush the cache first, or pick a public resolver."); return; }
            BeginLoad();
        }

        /// 后台读网卡
        void BeginLoad()
        {
            // The adapter button stays disabled if the read finds nothing, because BindAdapter
            // re-enables it only when it has an adapter to show.
            busy = true;
            btnAdapter.Enabled = false;
            btnAdapter.Text = NetTools.NT("正在读取网络配置…", "正在讀取網路設定…", "Reading network config…");
            strip.Text = NetTools.NT("正在读取当前 DNS…", "正在讀取目前 DNS…", "Reading current DNS…");
            status.Kind = NetStatus.State.Busy;
            status.Text = NetTools.NT("正在读取网卡信息，请稍等 1-3 秒…", "正在讀取網卡資訊，請稍等 1-3 秒…", "Reading adapter info, 1-3 seconds…");
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                List<NetAdapter> read = null;
                // Any exception leaves read as null, which the UI-thread handler reports the same
                // way as an empty list.
                try { read = NetTools.Read(false); } catch { }
                Push(() =>
                {
                    busy = false;
                    adapters = read;
                    BindAdapter();
                    if (adapters == null || adapters.Count == 0)
                    {
                        status.Kind = NetStatus.State.Bad;
                        status.Text = NetTools.NT("没有找到可配置的网卡，检查一下网线或无线开关。", "沒有找到可設定的網卡，檢查一下網路線或無線開關。", "No configurable adapter. Check the cable or Wi-Fi switch.");
                        return;
                    }
                    status.Kind = NetStatus.State.Idle;
                    status.Text = NetTools.NT("可以先点「刷新解析缓存」，或者挑一组公共 DNS。", "可以先點「清除解析快取」，或者挑一組公共 DNS。", "Flush the cache first, or pick a public resolver.");
                });
            });
        }

        /// <summary>
        /// Queues the action onto the UI thread. It skips it if the form was disposed before
        /// queueing or before the action runs, and it swallows exceptions BeginInvoke throws when
        /// the handle is gone, so late background results are dropped.
        /// </summary>
        void Push(Action action) { if (IsDisposed) return; try { BeginInvoke(new Action(() => { if (!IsDisposed) action(); })); } catch { } }

        /// 一行输入框
        NetInput MakeField(string label, int y)
        {
            Label l = new Label();
            l.AutoSize = false;
            l.BackColor = Theme.Surface;
            l.Font = Theme.FPx(11.5f, FontStyle.Regular);
            l.ForeColor = Theme.TextSub;
            l.SetBounds(Theme.P(24), y + Theme.P(8), Theme.P(90), Theme.P(26));
            l.Text = label;
            l.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(l);
            NetInput box = new NetInput("search");
            box.SetBounds(Theme.P(118), y, Theme.P(458), Theme.P(42));
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Copies the current adapter into the UI and clears any preset selection. It runs after
        /// every load, adapter switch and refresh, so unapplied text in the fields is replaced by
        /// the adapter's actual servers.
        /// </summary>
        void BindAdapter()
        {
            NetAdapter a = Current;
            if (a == null)
            {
                btnAdapter.Text = NetTools.NT("正在读取网络配置…", "正在讀取網路設定…", "Reading network config…");
                strip.Text = NetTools.NT("正在读取当前 DNS…", "正在讀取目前 DNS…", "Reading current DNS…");
                inDns1.Text = "";
                inDns2.Text = "";
                return;
            }
            btnAdapter.Enabled = true;
            btnAdapter.Text = a.Name + "     " + a.Ip + " / " + a.Prefix + "     ·     " + NetTools.NT("点这里换网卡", "點這裡換網卡", "click to switch");
            strip.Text = NetTools.NT("当前 DNS：", "目前 DNS：", "Current DNS: ") + a.DnsText;
            string[] parts = a.Dns.Split(',');
            inDns1.Text = parts.Length > 0 ? parts[0] : "";
            inDns2.Text = parts.Length > 1 ? parts[1] : "";
            picked = -1;
            if (picked < 0)
            {
                for (int i = 0; i < chips.Length; i++) chips[i].Selected = false;
            }
        }

        /// 选中一组预设，填进输入框，等用户点「应用 DNS」
        void PickPreset(int id)
        {
            // Selecting a preset changes only the fields and chip highlights; nothing reaches the
            // system until ApplyDns runs.
            picked = id;
            for (int i = 0; i < chips.Length; i++) chips[i].Selected = (i == id);
            inDns1.Text = Presets[id, 1];
            inDns2.Text = Presets[id, 2];
            status.Kind = NetStatus.State.Idle;
            status.Text = NetTools.NT(
                "已填入 " + Presets[id, 0] + "（" + Presets[id, 1] + " / " + Presets[id, 2] + "），点「应用 DNS」生效",
                "已填入 " + Presets[id, 0] + "（" + Presets[id, 1] + " / " + Presets[id, 2] + "），點「套用 DNS」生效",
                "Filled " + Presets[id, 0] + " (" + Presets[id, 1] + " / " + Presets[id, 2] + "), click Apply");
            NetTools.Trace("[DNS] 选中预设 " + Presets[id, 0] + "  " + Presets[id, 1] + " / " + Presets[id, 2]);
        }

        // ---- 动作 ----

        static bool IpOk(string s)
        {
            // Trims before parsing, so surrounding spaces pass. An address that parses but is not
            // IPv4, such as an IPv6 one, is rejected.
            if (string.IsNullOrEmpty(s)) return false;
            IPAddress ip; if (!IPAddress.TryParse(s.Trim(), out ip)) return false;
            return ip.AddressFamily == AddressFamily.InterNetwork;
        }

        /// <summary>
        /// Passing a null message leaves the status strip untouched; the completion handlers use
        /// this so they can write their own success or error text right after.
        /// </summary>
        void SetBusy(bool value, string message)
        {
            busy = value;
            btnApply.Enabled = !value;
            btnFlush.Enabled = !value;
            btnAuto.Enabled = !value;
            btnAdapter.Enabled = !value;
            if (message != null)
            {
                status.Kind = value ? NetStatus.State.Busy : NetStatus.State.Idle;
                status.Text = message;
            }
        }


        /// <summary>
        /// Treats empty trimmed output from NetTools.Flush as success. Any text, including an
        /// exception message, is shown as the error.
        /// </summary>
        void DoFlush()
        {
            if (busy) return;
            SetBusy(true, NetTools.NT("正在刷新 DNS 解析缓存…", "正在清除 DNS 解析快取…", "Flushing the DNS cache…"));
            NetTools.Trace("[DNS] 刷新解析缓存");
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                string output;
                // Exceptions are turned into output text so the UI handler still runs and clears
                // the busy state.
                try { output = NetTools.Flush(); }
                catch (Exception ex) { output = ex.Message; }
                Push(() =>
                {
                    SetBusy(false, null);
                    string text = output.Trim();
                    if (text.Length == 0)
                    {
                        status.Kind = NetStatus.State.Ok;
                        status.Text = NetTools.NT("DNS 缓存已清空，网页会重新解析一遍，打开速度恢复正常。", "DNS 快取已清空，網頁會重新解析一次，開啟速度恢復正常。", "DNS cache flushed. Pages resolve again from scratch.");
                        NetTools.Trace("[完成] DNS 解析缓存已刷新");
                    }
                    else
                    {
                        status.Kind = NetStatus.State.Bad;
                        status.Text = text;
                    }
                });
            });
        }

        void DoAuto()
        {
            // The adapter is captured before queueing, so the background call and the result
            // message use this adapter even if the list is replaced before it completes.
            NetAdapter a = Current;
            if (a == null || busy) return;
            SetBusy(true, NetTools.NT("正在恢复自动获取…", "正在恢復自動取得…", "Switching back to automatic…"));
            NetTools.Trace("[DNS] 恢复自动获取 · " + a.Name);
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                string output;
                try { output = NetTools.DnsDhcp(a.Name); }
                catch (Exception ex) { output = ex.Message; }
                Push(() =>
                {
                    SetBusy(false, null);
                    string text = output.Trim();
                    if (text.Length == 0)
                    {
                        status.Kind = NetStatus.State.Ok;
                        status.Text = NetTools.NT("已改为自动获取 DNS，并刷新了缓存。", "已改為自動取得 DNS，並清除了快取。", "DNS is automatic again and the cache was flushed.");
                    }
                    else
                    {
                        status.Kind = NetStatus.State.Bad;
                        status.Text = text;
                    }
                    // Rereads even after a failure, so the strip and fields show whatever the
                    // system actually holds now.
                    RefreshAdapters();
                });
            });
        }

        void ApplyDns()
        {
            NetAdapter a = Current;
            if (a == null || busy) return;
            // Both fields are trimmed here; BindAdapter fills them with the split entries
            // untrimmed.
            string d1 = inDns1.Text.Trim();
            string d2 = inDns2.Text.Trim();
            // The primary address is required. The secondary may be empty; if it is filled, it
            // must also pass IpOk.
            if (!IpOk(d1))
            {
                status.Kind = NetStatus.State.Bad;
                status.Text = NetTools.NT("首选 DNS 必须是一个 IPv4 地址，例如 223.5.5.5。", "慣用 DNS 必須是 IPv4 位址，例如 223.5.5.5。", "DNS 1 must be an IPv4 address, for example 223.5.5.5.");
                return;
            }
            // 第二个可以留空；填了就得是 IP
            if (d2.Length > 0 && !IpOk(d2))
            {
                status.Kind = NetStatus.State.Bad;
                status.Text = NetTools.NT("备用 DNS 格式不对，可以留空。", "其他 DNS 格式不對，可以留空。", "DNS 2 is invalid. You can leave it empty.");
                return;
            }
            // The validated strings d1 and d2 are captured here, so edits to the fields while the
            // call runs do not change what is applied.
            SetBusy(true, NetTools.NT("正在把 DNS 换成 " + d1 + "…", "正在把 DNS 換成 " + d1 + "…", "Switching DNS to " + d1 + "…"));
            NetTools.Trace("[DNS] 应用 DNS · " + a.Name + " → " + d1 + (d2.Length > 0 ? " / " + d2 : ""));
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                string output;
                try { output = NetTools.ApplyDns(a.Name, d1, d2); }
                catch (Exception ex) { output = ex.Message; }
                Push(() =>
                {
                    SetBusy(false, null);
                    string text = output.Trim();
                    if (text.Length == 0)
                    {
                        status.Kind = NetStatus.State.Ok;
                        status.Text = NetTools.NT(
                            "已生效：" + a.Name + " 的 DNS 换成 " + d1 + (d2.Length > 0 ? " / " + d2 : "") + "，缓存已刷新。",
                            "已生效：" + a.Name + " 的 DNS 換成 " + d1 + (d2.Length > 0 ? " / " + d2 : "") + "，快取已清除。",
                            "Applied: " + a.Name + " now uses " + d1 + (d2.Length > 0 ? " / " + d2 : "") + ", cache flushed.");
                    }
                    else
                    {
                        status.Kind = NetStatus.State.Bad;
                        status.Text = text;
                    }
                    // BindAdapter, reached through the refresh, clears the chip highlight set by
                    // PickPreset once the new values are read.
                    RefreshAdapters();
                });
            });
        }

        // 动作之后重新读当前 DNS，界面保持和系统一致
        void RefreshAdapters()
        {
            // Unlike BeginLoad and the actions, this reread does not set busy, so buttons are
            // usable while it runs. It passes true to NetTools.Read where the other reads pass
            // false.
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                List<NetAdapter> read = null;
                try { read = NetTools.Read(true); } catch { }
                Push(() =>
                {
                    // A failed reread keeps the previous list, so Current and BindAdapter still
                    // have an adapter to show.
                    if (read != null) adapters = read;   // 重读失败时保留上一份网卡列表
                    BindAdapter();
                });
            });
        }
    }
}
