/*
 * Startup checks against the backend: reading the maintenance switch and showing a blocking
 * notice, and looking for a newer client version to hand to the update dialog. The Fetch methods
 * return null when there is nothing to act on, connection failure included, and the Show methods
 * do nothing with null, so a caller can pass one result straight to the other.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;

// 启动时的维护状态与版本更新检查。
namespace DiskMate
{
    internal static class CloudGate
    {
        // 启动时查询维护状态，连不上就安静过去。
        // 维护开关打开时返回响应，否则返回 null，调用方据此决定要不要拦启动。
        public static CloudResp FetchMaintenance()
        {
            CloudResp resp = Cloud.Maintenance();
            // An unparseable reply has Maintenance false, so it also lets startup continue.
            return resp.Code != "NET" && resp.Maintenance ? resp : null;
        }

        public static void ShowMaintenance(CloudResp resp)
        {
            if (resp == null) { return; }
            // Empty server fields fall back to built-in text; a recovery time is appended only
            // when the server sent one.
            string title = string.IsNullOrEmpty(resp.Title) ? "系统维护中" : resp.Title;
            string body = (resp.Body ?? "").Trim();
            if (body.Length == 0) { body = "服务器正在进行维护，请稍后再打开软件。"; }
            if (!string.IsNullOrEmpty(resp.Until)) { body = body + Environment.NewLine + Environment.NewLine + "预计恢复时间：" + resp.Until; }
            body = body + Environment.NewLine + Environment.NewLine + "维护期间软件无法使用，点击下方按钮退出。";
            using (MaintenanceDialog dialog = new MaintenanceDialog(title, body))
            {
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.ShowDialog();
            }
        }

        // 有客户端更新时返回对应信息，没有或连不上返回 null。
        public static UpdateInfo FetchUpdate()
        {
            CloudResp resp = Cloud.LatestVersion();
            if (resp.Code == "NET" || string.IsNullOrEmpty(resp.Version)) { return null; }
            // Only a strictly newer version counts; an equal or older one is ignored.
            if (UpdateService.ParseVersion(resp.Version) <= AppInfo.Current) { return null; }
            UpdateInfo info = new UpdateInfo();
            info.Version = resp.Version;
            info.Url = resp.Url ?? "";
            // CRLF is first collapsed to LF so existing pairs are not doubled, then every LF is
            // expanded to CRLF for Windows text display.
            info.Notes = (resp.Notes ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            info.Source = "TZ后台";
            // Records the local date of the check, not a release date from the server.
            info.Date = DateTime.Now.ToString("yyyy-MM-dd");
            // An update without a download URL is dropped.
            return info.Url.Length == 0 ? null : info;
        }

        public static void ShowUpdate(IWin32Window owner, UpdateInfo info)
        {
            if (info == null) { return; }
            UpdateDialog.Show(owner, info);
        }
    }
}
