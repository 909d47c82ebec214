using System;
using System.Net;
using System.Reflection;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Properties;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement
{
    /// <summary>
    /// Compares the released version with the installed one. The release is read from the update
    /// manifest at Settings.UpdateAddress: a text whose first line is the version, such as
    /// "2.1.0.0".
    /// </summary>
    public static class UpdateNotify
    {
        public static event AutoUpdateEventHandler OnUpdateAvailable;

        /// <summary>True when the last check found a release newer than the host assembly.</summary>
        public static bool UpdateAvailable { get; private set; }

        /// <summary>The released version the last check read.</summary>
        public static Version CurrentVersion { get; private set; }

        /// <summary>
        /// A manifest that cannot be read or holds no version throws, unless silent is true; then
        /// the check ends with no update found.
        /// </summary>
        public static void CheckForUpdate(bool silent, Assembly host)
        {
            Version installed = host.GetName().Version;
            UpdateAvailable = false;
            try
            {
                using (WebClient client = new WebClient())
                {
                    string manifest = client.DownloadString(Settings.Default.UpdateAddress);
                    CurrentVersion = new Version(manifest.Split('\r', '\n')[0].Trim());
                }
            }
            catch (Exception) when (silent)
            {
                return;
            }
            UpdateAvailable = CurrentVersion > installed;
            if (UpdateAvailable && OnUpdateAvailable != null)
            {
                AutoUpdateEventArgs e = new AutoUpdateEventArgs();
                e.CurrentVersion = CurrentVersion;
                e.InstalledVersion = installed;
                OnUpdateAvailable(null, e);
            }
        }
    }
}
