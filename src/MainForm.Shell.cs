using System.Windows.Forms;

namespace DiskMate
{
    public partial class MainForm
    {
        // ============== 窗口骨架：侧栏 / 顶栏 / 横幅 / 内容区 ==============
        Panel sidebar, mainHost, topbar, bannerHost, content;
        NavItem navHome, navClean, navBig, navCache, navGame, navPc, navAct, navStart, navLog;
        FlatButton btnSet, btnLang, btnRescan;
        VersionCard versionCard;
        UpdateInfo CloudUpdate;
        // 磁盘条与两行侧栏文字不挂到界面上，只为排版检查保留
        DiskMeter dmC, dmD;
        Label lblAdmin, lblVersion;
        PageMark pageMark;
        Label lblPageTitle, lblPageSub, lblLastScan;
        Badge chipAdmin;
        AccountCard accountCard;
        Banner banner;
        Panel pageClean, pageBig, pageCache, pageLog, pageMe;
        PersonalPage meView;
        int activePage;
        int meterTop;

        // ============== 日志 ==============
        string logDir, logFile;
        RichTextBox txtLog;
        // 日志框超过这么多字符时删掉最前面的 600 行
        const int LogMaxChars = 300000;

        // ============== 托盘 ==============
        NotifyIcon tray;
        bool exiting;
        bool StartInTray { get { return AppSettings.TrayOnStart; } }
    }
}
