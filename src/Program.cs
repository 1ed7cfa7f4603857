using System;
using System.Threading;
using System.Windows.Forms;

namespace DiskMate
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            CloudResp down = CloudGate.FetchMaintenance();
            if (down != null) { CloudGate.ShowMaintenance(down); return; }
            var form = new MainForm();
            form.Shown += (s, e) => new Thread(() => {
                UpdateInfo info = CloudGate.FetchUpdate();
                if (info != null) form.Ui(() => form.ApplyCloudUpdate(info));
            }) { IsBackground = true }.Start();
            Application.Run(form);
        }
    }
}
