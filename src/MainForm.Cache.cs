using System.Diagnostics;
using System.Windows.Forms;

namespace DiskMate
{
    public partial class MainForm
    {
        // ============== 缓存清理（第 3 页）字段 ==============
        FlatButton btnCacheData, btnCacheLag, btnCacheIp, btnCacheDns;
        Label lblCacheState;
        RichTextBox txtCacheOut;
        Process cacheProc;
        bool cacheBusy;

        // 数据清理：临时文件、崩溃转储、错误报告（都会自己重建）；脚本本身在 %TEMP% 里，跳过自己
        private const string CacheDataScript =
            "@echo off\r\n" +
            "echo [1/4] 清理用户临时文件\r\n" +
            "for %%f in (\"%TEMP%\\*\") do if /i not \"%%~nxf\"==\"%~nx0\" del /f /q \"%%f\" >nul 2>nul\r\n" +
            "for /d %%d in (\"%TEMP%\\*\") do rd /s /q \"%%d\" >nul 2>nul\r\n" +
            "echo [2/4] 清理系统临时文件\r\n" +
            "del /f /q \"%SystemRoot%\\Temp\\*\" >nul 2>nul\r\n" +
            "for /d %%d in (\"%SystemRoot%\\Temp\\*\") do rd /s /q \"%%d\" >nul 2>nul\r\n" +
            "echo [3/4] 清理崩溃转储\r\n" +
            "del /f /q \"%LOCALAPPDATA%\\CrashDumps\\*\" >nul 2>nul\r\n" +
            "echo [4/4] 清理错误报告\r\n" +
            "for /d %%d in (\"%ProgramData%\\Microsoft\\Windows\\WER\\ReportQueue\\*\") do rd /s /q \"%%d\" >nul 2>nul\r\n" +
            "for /d %%d in (\"%ProgramData%\\Microsoft\\Windows\\WER\\ReportArchive\\*\") do rd /s /q \"%%d\" >nul 2>nul\r\n" +
            "echo 数据清理完成\r\n" +
            "exit /b 1\r\n";

        // 卡顿清理：DNS、缩略图/图标、着色器、预读取、字体缓存
        private const string CacheLagScript =
            "@echo off\r\n" +
            "echo [1/5] 刷新 DNS 解析缓存\r\n" +
            "ipconfig /flushdns >nul 2>nul\r\n" +
            "echo [2/5] 清理缩略图与图标缓存\r\n" +
            "del /f /q \"%LOCALAPPDATA%\\Microsoft\\Windows\\Explorer\\*.db\" >nul 2>nul\r\n" +
            "echo [3/5] 清理 DirectX 着色器缓存\r\n" +
            "del /f /q \"%LOCALAPPDATA%\\D3DSCache\\*\" >nul 2>nul\r\n" +
            "for /d %%d in (\"%LOCALAPPDATA%\\D3DSCache\\*\") do rd /s /q \"%%d\" >nul 2>nul\r\n" +
            "echo [4/5] 清理预读取文件\r\n" +
            "del /f /q \"%SystemRoot%\\Prefetch\\*.pf\" >nul 2>nul\r\n" +
            "echo [5/5] 清理字体缓存\r\n" +
            "del /f /q \"%LOCALAPPDATA%\\FontCache\\*\" >nul 2>nul\r\n" +
            "echo 卡顿清理完成\r\n" +
            "exit /b 1\r\n";
    }
}
