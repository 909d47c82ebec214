/*
 * Loads into AutoCAD as an extension application: on initialization it records the add-in's folder
 * and hooks the idle, system-variable-changed and document-activated events. The idle handler adds
 * the ribbon panel until it reports added and, once a drawing is active, runs the update check
 * until one call succeeds; an available update is shown as an InfoCenter balloon. Changes to
 * certain system variables reapply the panel source or load and unload a partial menu. License
 * checks report through the same balloon helper, and Terminate disposes the license object.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace BrasaTro.TalsaVio.AutoCAD.Addins
{
    [System.Runtime.InteropServices.Guid("0903B053-C611-4388-A859-BAAD16D7AC85")]
    public class melraTo_MyPlugin : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        internal static System.Reflection.Assembly PluginAssembly;
        /// <summary>
        /// Set to true only after CheckForUpdate returns without throwing; while it is false, each
        /// idle event with an active document tries the check again.
        /// </summary>
        private static bool _updateCheck = false;
        private static string _assemblyLicenseInformation;
        private static string _assemblyLocation;
        private System.Random rand = new Random();
        System.Windows.Forms.Timer timerCanCloseAutoCAD = new System.Windows.Forms.Timer();

        public melraTo_MyPlugin()
        {

        }
        internal static bool CheckForUpdateComplete
        {
            get {
                return _updateCheck;
            }
            set {
                _updateCheck = value;
            }
        }
        public static string LicenseInformation
        {
            get
            {
                return _assemblyLicenseInformation;
            }
            set {
                _assemblyLicenseInformation = value;
            }
        }
        public static string AssemblyLocation
        {
            get {
                return _assemblyLocation;
            }
            set {
                _assemblyLocation = value;
            }
        }

        /// <summary>
        /// AutoCAD calls this when the assembly loads. Errors are shown in a message box instead of
        /// being thrown, and handlers subscribed before a failure stay subscribed.
        /// </summary>
        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
        {
            try
            {
                // GetDirectoryName drops the file name, so AssemblyLocation is the folder the
                // add-in was loaded from.
                AssemblyLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Subscribed once here; the idle handler then fires for the whole session, which
                // is why it guards its own work with IsPanelAdded and CheckForUpdateComplete.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(ApplicationIdleEventHandler);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(Application_SystemVariableChanged);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);

                // Leaves ProfileEnabled off after initialization, writing it only when it is
                // currently on.
                if (AutoCadMenu.CustomizationHelper.ProfileEnabled)
                {
                    AutoCadMenu.CustomizationHelper.ProfileEnabled = false;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                MessageBox.Show(e.Message);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Runs the same checks as CheckLicenseStatus, but disables the timer once the license is
        /// valid; an invalid license leaves it enabled, so the balloon shows again on the next
        /// tick.
        /// </summary>
        private void timerCanCloseAutoCAD_Tick(object sender, EventArgs e)
        {
            try
            {
                // An unexpired evaluation shows its own message and returns; an expired one shows
                // a fixed message and returns. The validity check below is therefore reached only
                // for non-evaluation licenses, and for evaluations the timer stays enabled.
                if (Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.IsEvaluationLicense)
                {
                    
                    if (!Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.EvaluationExpired)
                    {
                        ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.EvaluationLicenseMessage, new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
                        return;
                    }
                }
                if (Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.IsEvaluationLicense)
                {
                    if (Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.EvaluationExpired)
                    {
                        ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), AutoCadMenu.StringTable2.GetString(398), new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
                        return;
                    }
                }
                if (!Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.IsLicenseValid)
                {
                    ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), AutoCadMenu.StringTable2.GetString(443) + Environment.NewLine + AutoCadMenu.StringTable2.GetString(482) + Environment.NewLine + AutoCadMenu.StringTable2.GetString(593), new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
                }
                else
                {
                    
                    timerCanCloseAutoCAD.Enabled = false;
                }
            }
            catch (Brasatro.Talsavio.Licensing.Licensevalidation.LicensingException ex)
            {
                ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), AutoCadMenu.StringTable2.GetString(614) + Environment.NewLine + ex.Message + Environment.NewLine + AutoCadMenu.StringTable2.GetString(661), new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
            }
            
        }

        private void Application_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            // The name is upper-cased before an exact comparison, so a key that holds lower-case
            // letters could never match.
            if (e.Name.ToUpper() == AutoCadMenu.StringTable2.GetString(732))
            {
                // The variable is read back from AutoCAD and converted to an integer; only the
                // value 1 reapplies the panel source.
                if (Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(AutoCadMenu.StringTable2.GetString(732))) == 1)
                {
                    AutoCadMenu.ScriptRibbon.ApplyPanelSource(true);
                }

            }
            else if (e.Name.ToUpper() == AutoCadMenu.StringTable2.GetString(755))
            {
                // Any change to this second variable reapplies the panel, whatever its new value.
                AutoCadMenu.ScriptRibbon.ApplyPanelSource(true);
            }

            // A separate if, not else if, so this third variable is checked whether or not one of
            // the first two matched.
            if (e.Name.ToUpper() == AutoCadMenu.StringTable2.GetString(774))
            {
                // The outer try swallows any failure here, including from InstallMenu or
                // LoadPartialMenu, so the handler never throws back into AutoCAD.
                try
                {
                    if (Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(AutoCadMenu.StringTable2.GetString(774))) == 1)
                    {
                        // InstallMenu runs only while MenuReady is false, so the menu file is
                        // installed before LoadPartialMenu reads it.
                        if (!AutoCadMenu.MenuManager.MenuReady)
                        {
                            AutoCadMenu.MenuManager.InstallMenu(); 
                        }
                        // The path is MenuFileDirectory, then the string at key 789, then
                        // MenuFile.
                        Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(AutoCadMenu.MenuManager.MenuFileDirectory + AutoCadMenu.StringTable2.GetString(789) + AutoCadMenu.MenuManager.MenuFile);
                    }
                    else
                    {
                        try
                        {
                            // An unload error is swallowed so the panel source is still reapplied
                            // afterwards.
                            Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(AutoCadMenu.MenuManager.MenuFile);
                        }
                        catch { }
                        AutoCadMenu.ScriptRibbon.ApplyPanelSource(true);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// Runs on every idle event. Panel errors are ignored so a failing ApplyPanelSource(false)
        /// cannot block the update check; the panel is retried each idle until IsPanelAdded is
        /// true.
        /// </summary>
        private void ApplicationIdleEventHandler(object sender, EventArgs e)
        {
            try
            {

                if (!AutoCadMenu.ScriptRibbon.IsPanelAdded)
                {
                    AutoCadMenu.ScriptRibbon.ApplyPanelSource(false); 
                }
                
                
            }
            catch { }

            // With no active drawing the handler returns, and the update check waits for a later
            // idle.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
                return;

            if (!CheckForUpdateComplete)
            {
                try
                {

                // Subscribing before CheckForUpdate means a notification raised during the call is
                // still handled. The handler is detached first, so a failed check that is tried
                // again on the next idle leaves one subscription.
                BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement.UpdateNotify.OnUpdateAvailable -= new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.AutoUpdateEventHandler(AutoUpdateAvailHandler);
                BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement.UpdateNotify.OnUpdateAvailable += new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.AutoUpdateEventHandler(AutoUpdateAvailHandler);
                BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement.UpdateNotify.CheckForUpdate(false, Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.HostAssembly);
                // Reached only if CheckForUpdate returns; when it throws, the flag stays false and
                // the check repeats on the next qualifying idle.
                CheckForUpdateComplete = true;
                }
                catch { }


            }
        }
        /// <summary>
        /// Formats the template at key 792 with the host assembly's name and the string at key 864
        /// as arguments 0 and 1, shows the balloon, then unsubscribes.
        /// </summary>
        private void AutoUpdateAvailHandler(object sender, BrasaTro.TalsaVio.Controls.ScriptEditor.Events.AutoUpdateEventArgs e)
        {
            string s = AutoCadMenu.StringTable2.GetString(792);
            ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(807), string.Format(s, Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.HostAssembly.GetName(), AutoCadMenu.StringTable2.GetString(864)), new System.Uri(AutoCadMenu.StringTable2.GetString(897)));

            // Removing a new delegate instance works because delegates compare equal by target and
            // method, so later notifications produce no balloon.
            BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement.UpdateNotify.OnUpdateAvailable -= new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.AutoUpdateEventHandler(AutoUpdateAvailHandler);
        }

        private void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
        }

        /// <summary>
        /// Uses the same branch order as the timer tick but never touches the timer, so it can be
        /// called on demand; a valid non-evaluation license shows nothing.
        /// </summary>
        internal static void CheckLicenseStatus()
        {
            try
            {
                if (Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.IsEvaluationLicense)
                {
                    if (!Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.EvaluationExpired)
                    {
                        ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.EvaluationLicenseMessage, new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
                        return;
                    }
                }
                if (Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.IsEvaluationLicense)
                {
                    if (Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.EvaluationExpired)
                    {
                        ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), AutoCadMenu.StringTable2.GetString(398), new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
                        return;
                    }
                }
                if (!Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.IsLicenseValid)
                {
                    ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), AutoCadMenu.StringTable2.GetString(443) + Environment.NewLine + AutoCadMenu.StringTable2.GetString(482) + Environment.NewLine + AutoCadMenu.StringTable2.GetString(593), new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
                }
            }
            catch (Brasatro.Talsavio.Licensing.Licensevalidation.LicensingException ex)
            {
                ShowInfoCenterBalloon(AutoCadMenu.StringTable2.GetString(208), AutoCadMenu.StringTable2.GetString(614) + Environment.NewLine + ex.Message + Environment.NewLine + AutoCadMenu.StringTable2.GetString(661), new System.Uri(AutoCadMenu.StringTable2.GetString(285)));
            }
        }
        /// <summary>
        /// Creates a new InfoCenterManager on each call and shows one result item marked new and
        /// favorite. Callers pass a fixed category and put the message in the title.
        /// </summary>
        internal static void ShowInfoCenterBalloon(string category, string title, Uri uri)
        {
            Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager mInfoCenterMgr = new Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager();
            
            Autodesk.Internal.InfoCenter.ResultItem myResult = new Autodesk.Internal.InfoCenter.ResultItem();
            myResult.Category = category;
            myResult.Title = title;
            myResult.Uri = uri;
            myResult.IsFavorite = true;
            myResult.IsNew = true;
            mInfoCenterMgr.PaletteManager.ShowBalloon(myResult);

        }
        /// <summary>
        /// AutoCAD calls this on shutdown; any failure while disposing the license is swallowed so
        /// shutdown continues.
        /// </summary>
        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
        {
            try
            {
                Brasatro.Talsavio.Licensing.AutoCAD.melraTo.InitializeLicense.Dispose();
            }
            catch
            {

            }
        }
    }
}
