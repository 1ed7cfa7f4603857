/*
 * A modal dialog announces an update and then runs its download, checksum check and installer
 * launch. The private constructor builds a fixed layout. Show opens it modally, and RenderTo
 * paints it off-screen into a PNG. Install calls StartDownload, which locks the buttons and runs
 * the three UpdateService steps on a background task. Every control change from that task goes
 * through Ui. Any failure reaches Fail, which unlocks the dialog for another attempt, while
 * success exits the application.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DiskMate
{
    /// <summary>
    /// Update available notice: shows the version and release notes,
    /// then downloads the installer with progress, verifies its sha256
    /// and launches the installer.
    /// </summary>
    internal class UpdateDialog : DialogShell
    {
        private readonly UpdateInfo info;
        private Label lblStatus;
        private ThinProgress bar;
        private FlatButton btnInstall;
        private FlatButton btnLater;
        /// <summary>
        /// Re-entry guard for StartDownload, set when a download begins and cleared only by Fail.
        /// </summary>
        private volatile bool downloading;

        private UpdateDialog(UpdateInfo i)
        {
            info = i;
            // Sizes and positions pass through Theme.P for scaling; the layout is absolute, not
            // docked.
            int cw = Theme.P(520);
            ClientSize = new System.Drawing.Size(cw, Theme.P(320));
            Text = I18n.F("update.newTitle", info.Version);

            Label head = new Label();
            head.AutoSize = false;
            head.Location = new System.Drawing.Point(Theme.P(30), Theme.P(26));
            head.Size = new System.Drawing.Size(cw - Theme.P(60), Theme.P(30));
            head.Font = Theme.F(14, FontStyle.Bold);
            head.ForeColor = Theme.Text;
            head.Text = I18n.F("update.newTitle", info.Version);
            Controls.Add(head);

            Label ver = new Label();
            ver.AutoSize = false;
            ver.Location = new System.Drawing.Point(Theme.P(30), Theme.P(60));
            ver.Size = new System.Drawing.Size(cw - Theme.P(60), Theme.P(20));
            ver.ForeColor = Theme.TextSub;
            ver.Font = Theme.Small;
            ver.Text = I18n.F("update.currentTo",
                AppInfo.Version, info.Version);
            Controls.Add(ver);

            Label lblNotes = new Label();
            lblNotes.AutoSize = false;
            lblNotes.Location = new System.Drawing.Point(Theme.P(30), Theme.P(94));
            lblNotes.Size = new System.Drawing.Size(cw - Theme.P(60), Theme.P(18));
            lblNotes.ForeColor = Theme.TextFaint;
            lblNotes.Font = Theme.Small;
            lblNotes.Text = I18n.T("update.notes");
            Controls.Add(lblNotes);

            Panel notesHost = new Panel();
            notesHost.BackColor = Theme.Bg;
            notesHost.Location = new System.Drawing.Point(Theme.P(30), Theme.P(116));
            notesHost.Size = new System.Drawing.Size(cw - Theme.P(60), Theme.P(108));
            Controls.Add(notesHost);
            TextBox notes = new TextBox();
            notes.Multiline = true;
            notes.ReadOnly = true;
            notes.ScrollBars = ScrollBars.Vertical;
            notes.BorderStyle = BorderStyle.FixedSingle;
            notes.BackColor = Theme.Bg;
            notes.ForeColor = Theme.TextSub;
            notes.Font = Theme.Base;
            notes.Location = new System.Drawing.Point(0, 0);
            // The text box is wider than its host panel by one scrollbar width, so the panel clips
            // the native vertical bar and the FlatScrollbar attached below shows instead.
            notes.Size = new System.Drawing.Size(notesHost.Width + SystemInformation.VerticalScrollBarWidth, notesHost.Height);
            // Empty or null notes display as "-".
            notes.Text = string.IsNullOrEmpty(info.Notes) ? "-" : info.Notes;
            notesHost.Controls.Add(notes);
            new FlatScrollbar(notesHost, new TextBoxSource(notes));

            lblStatus = new Label();
            lblStatus.AutoSize = false;
            lblStatus.Location = new System.Drawing.Point(Theme.P(30), Theme.P(232));
            lblStatus.Size = new System.Drawing.Size(cw - Theme.P(60), Theme.P(20));
            lblStatus.ForeColor = Theme.TextFaint;
            lblStatus.Font = Theme.Small;
            lblStatus.Text = "";
            Controls.Add(lblStatus);

            bar = new ThinProgress();
            bar.Location = new System.Drawing.Point(Theme.P(30), Theme.P(254));
            bar.Size = new System.Drawing.Size(cw - Theme.P(60), Theme.P(6));
            bar.Visible = false;
            Controls.Add(bar);

            btnLater = new FlatButton();
            btnLater.Kind = BtnKind.Secondary;
            btnLater.Text = I18n.T("update.later");
            btnLater.Size = new System.Drawing.Size(Theme.P(96), Theme.P(38));
            // Later sits left of Install with a 12-unit gap, and both keep a 30-unit right margin.
            btnLater.Location = new System.Drawing.Point(cw - Theme.P(30) - Theme.P(160) - Theme.P(12) - Theme.P(96), Theme.P(268));
            btnLater.Click += delegate { Close(); };
            Controls.Add(btnLater);

            btnInstall = new FlatButton();
            btnInstall.Kind = BtnKind.Primary;
            btnInstall.Text = I18n.T("update.install");
            btnInstall.Size = new System.Drawing.Size(Theme.P(160), Theme.P(38));
            btnInstall.Location = new System.Drawing.Point(cw - Theme.P(30) - Theme.P(160), Theme.P(268));
            btnInstall.Click += delegate { StartDownload(); };
            Controls.Add(btnInstall);
        }

        /// <summary>
        /// Renders the dialog for an update description into a PNG file.
        /// </summary>
        internal static void RenderTo(string path, UpdateInfo info)
        {
            using (UpdateDialog dlg = new UpdateDialog(info))
            {
                // The dialog is shown modelessly, and messages are pumped around Refresh so layout
                // and painting finish before the capture.
                dlg.Show();
                Application.DoEvents();
                dlg.Refresh();
                Application.DoEvents();
                using (Bitmap bmp = new Bitmap(dlg.Width, dlg.Height))
                {
                    // The capture covers the whole window size, frame included, not only the
                    // client area.
                    dlg.DrawToBitmap(bmp, new Rectangle(0, 0, dlg.Width, dlg.Height));
                    bmp.Save(path, ImageFormat.Png);
                }
                dlg.Close();
            }
        }

        public static void Show(IWin32Window owner, UpdateInfo info)
        {
            using (UpdateDialog dlg = new UpdateDialog(info))
                dlg.ShowDialog(owner);
        }

        private void StartDownload()
        {
            // A second Install click while a download runs does nothing.
            if (downloading) return;
            downloading = true;
            btnInstall.Enabled = false;
            btnLater.Enabled = false;
            btnInstall.Invalidate();
            btnLater.Invalidate();
            bar.Visible = true;
            bar.Value = 0;
            lblStatus.Text = I18n.T("update.downloading0");
            // The download, verification and installer launch run off the UI thread; any control
            // access inside goes through Ui.
            Task.Factory.StartNew(delegate
            {
                string err;
                string file = UpdateService.Download(info, delegate(long done, long total)
                {
                    // With an unknown total of 0 or less no progress is reported. Otherwise, for
                    // example, 512 of 2048 bytes gives 25 and the bar shows 0.25.
                    if (total > 0)
                    {
                        int pct = (int)(done * 100 / total);
                        Ui(delegate
                        {
                            bar.Value = pct / 100.0;
                            lblStatus.Text = I18n.F("update.downloading", pct, Theme.Fmt(done), Theme.Fmt(total));
                        });
                    }
                }, null, out err);
                // A null path means the download failed, and err carries the reason shown to the
                // user.
                if (file == null)
                {
                    Ui(delegate { Fail(I18n.F("update.downloadFailed", err)); });
                    return;
                }
                Ui(delegate
                {
                    lblStatus.Text = I18n.T("update.verifying");
                    bar.Value = 1.0;
                });
                string verr;
                if (!UpdateService.Verify(file, info, out verr))
                {
                    Ui(delegate { Fail(I18n.F("update.hashFailed", verr)); });
                    return;
                }
                string ierr;
                if (!UpdateService.RunInstaller(file, out ierr))
                {
                    // An installer launch failure reuses the download-failed message key.
                    Ui(delegate { Fail(I18n.F("update.downloadFailed", ierr)); });
                    return;
                }
                // After the installer starts, the buttons are hidden and messages are pumped so
                // the status repaints before the application exits.
                Ui(delegate
                {
                    lblStatus.Text = I18n.T("update.installing");
                    btnLater.Visible = false;
                    btnInstall.Visible = false;
                    Application.DoEvents();
                    Application.Exit();
                });
            });
        }

        /// <summary>
        /// Clears the guard, hides progress and re-enables both buttons, so Install can be tried
        /// again.
        /// </summary>
        private void Fail(string message)
        {
            downloading = false;
            bar.Visible = false;
            lblStatus.ForeColor = Theme.High;
            lblStatus.Text = message;
            btnInstall.Enabled = true;
            btnLater.Enabled = true;
            btnInstall.Invalidate();
            btnLater.Invalidate();
        }

        private void Ui(Action a)
        {
            // Once the form is disposed, queued updates are dropped.
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                // BeginInvoke posts asynchronously; an InvalidOperationException is swallowed for
                // the case where the handle is lost between the checks and the call.
                try { BeginInvoke(a); }
                catch (InvalidOperationException) { }
            }
            else a();
        }
    }
}
