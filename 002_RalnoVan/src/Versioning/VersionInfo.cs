using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace RalnoVan.Versioning
{
    /// <summary>
    /// Checks the version document at Settings.VersionUrl. Each line of it is
    /// "application name|latest version|download address".
    /// </summary>
    public static class VersionInfo
    {
        public static string LatestVersion { get; private set; }

        public static string DownloadUrl { get; private set; }

        /// <summary>
        /// True when the document names a version of this application newer than the running one.
        /// An automatic check also skips the version the user chose to ignore. Any failure to
        /// fetch or read the document gives false.
        /// </summary>
        public static bool CheckForAvailableUpdate(string applicationName, string ignoreVersion, bool userInitiated)
        {
            try
            {
                var request = WebRequest.Create(Properties.Settings.Default.VersionUrl);
                request.Timeout = 5000;
                string document;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    document = reader.ReadToEnd();

                foreach (string line in document.Split('\n'))
                {
                    string[] parts = line.Trim().Split('|');
                    if (parts.Length != 3 || parts[0] != applicationName)
                        continue;
                    Version latest = new Version(parts[1]);
                    Version running = Assembly.GetExecutingAssembly().GetName().Version;
                    LatestVersion = parts[1];
                    DownloadUrl = parts[2];
                    if (!userInitiated && parts[1] == ignoreVersion)
                        return false;
                    return latest > running;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Update check failed: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Download gives OK, Remind me later gives Cancel, Ignore this version gives Ignore.
        /// </summary>
        public static DialogResult ShowUpdateDialog()
        {
            using (var form = new Form { Text = "Update available", FormBorderStyle = FormBorderStyle.FixedDialog, Width = 420, Height = 150, StartPosition = FormStartPosition.CenterScreen, MaximizeBox = false, MinimizeBox = false })
            {
                var label = new Label { Text = "Version " + LatestVersion + " is available.", Left = 12, Top = 12, Width = 380 };
                var download = new Button { Text = "Download", DialogResult = DialogResult.OK, Left = 12, Top = 60, Width = 120 };
                var later = new Button { Text = "Remind me later", DialogResult = DialogResult.Cancel, Left = 142, Top = 60, Width = 120 };
                var ignore = new Button { Text = "Ignore this version", DialogResult = DialogResult.Ignore, Left = 272, Top = 60, Width = 120 };
                form.Controls.AddRange(new Control[] { label, download, later, ignore });
                form.AcceptButton = download;
                form.CancelButton = later;
                return form.ShowDialog();
            }
        }
    }
}
