using System;
using System.Net;
using System.Runtime.Serialization;
using BrasaTro.TalsaVio.AutoCAD.Addins;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Properties;
using BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement;
using Brasatro.Talsavio.Licensing.AutoCAD.melraTo;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>The update check against the update manifest, and the command that runs it.</summary>
    public class UpdateTests : IDisposable
    {
        private readonly TempFolder folder = new TempFolder();
        private readonly string address = Settings.Default.UpdateAddress;

        private void Release(string version)
        {
            Settings.Default.UpdateAddress = new Uri(folder.File("release.txt", version + "\n")).AbsoluteUri;
        }

        public void Dispose()
        {
            Settings.Default.UpdateAddress = address;
            folder.Dispose();
        }

        [Fact]
        public void NewerReleaseIsReportedOnceAndTheSameOneIsNot()
        {
            AutoUpdateEventArgs raised = null;
            AutoUpdateEventHandler handler = (sender, e) => raised = e;
            UpdateNotify.OnUpdateAvailable += handler;
            try
            {
                Release("2.1.0.0");
                UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);
                Assert.True(UpdateNotify.UpdateAvailable);
                Assert.Equal(new Version(2, 1, 0, 0), raised.CurrentVersion);
                Assert.Equal(new Version(2, 0, 0, 1), raised.InstalledVersion);

                raised = null;
                Release("2.0.0.1");
                UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);
                Assert.False(UpdateNotify.UpdateAvailable);
                Assert.Equal(new Version(2, 0, 0, 1), UpdateNotify.CurrentVersion);
                Assert.Null(raised);
            }
            finally
            {
                UpdateNotify.OnUpdateAvailable -= handler;
            }
        }

        [Fact]
        public void UnreachableManifestThrowsUnlessSilent()
        {
            Settings.Default.UpdateAddress = "http://127.0.0.1:9/melraTo.txt";

            Assert.Throws<WebException>(() => UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly));
            UpdateNotify.CheckForUpdate(true, InitializeLicense.HostAssembly);
            Assert.False(UpdateNotify.UpdateAvailable);
        }

        [Fact]
        public void CheckUpdateCommandSaysUpToDateOrPointsToTheDownload()
        {
            // The command class's constructor touches the editor window, which WPF would have to
            // load, so the command runs on an instance made without it.
            melraTo_MyCommands commands = (melraTo_MyCommands)FormatterServices.GetUninitializedObject(typeof(melraTo_MyCommands));

            Release("2.0.0.1");
            using (ConsoleCapture console = new ConsoleCapture())
            {
                commands.CheckUpdate();
                Assert.Contains("Your version is up-to-date", console.Text);
            }

            Release("3.0.0.0");
            using (ConsoleCapture console = new ConsoleCapture())
            {
                // The command then opens the download page in a browser, which this machine may lack.
                Record.Exception(() => commands.CheckUpdate());
                Assert.Contains("[Update Check] Your version", console.Text);
                Assert.Contains("is older than current version 3.0.0.0", console.Text);
                Assert.DoesNotContain("up-to-date", console.Text);
            }
        }
    }
}
