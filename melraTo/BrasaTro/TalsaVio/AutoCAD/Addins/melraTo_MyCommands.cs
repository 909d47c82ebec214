/*
 * Defines the add-in's AutoCAD commands for editing, running and managing command scripts, plus
 * about, help, registration and update-check commands. The constructor locates the assembly and
 * picks the help file: the online file if a HEAD request to it gets a response, otherwise a local
 * .chm beside the assembly. It then writes a note to the command line and loads the license. The
 * editor command shows a modal window, refuses in multi-document mode when a drawing picked for
 * the script is already open, and queues a "_script" command in the active drawing. It keeps that
 * command in an instance field, so the run command can offer to send it again. Both commands
 * reload the license and check the activation count first, and the editor command then deletes
 * editor temp files older than seven days.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using AutoCadMenu;
using BrasaTro.TalsaVio.Generics;
using BrasaTro.TalsaVio.AutoCAD.Addins;
using BrasaTro.TalsaVio.AutoCAD.Addins.Windows;
using BrasaTro.TalsaVio.Controls.ScriptEditor;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions;
using System.Collections.Specialized;
using BrasaTro.TalsaVio.Controls.ScriptEditor.UpdateManagement;
using Brasatro.Talsavio.Licensing.AutoCAD.melraTo;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BrasaTro.TalsaVio.AutoCAD.Addins
{
    /// <summary>
    /// This is the class that contains the entry points for your
    /// plug-in commands.
    /// </summary>
    public class melraTo_MyCommands
    {
        #region constantes

        /// <summary>
        /// Format string whose {0} takes a script path; it turns FILEDIA off around ._SCRIPT so the
        /// script command reads its file name from the command line instead of a dialog, then turns
        /// FILEDIA back on.
        /// </summary>
        public const string C_SCRIPTCOMMANDFORMAT = "FILEDIA 0 ._SCRIPT {0}\\rFILEDIA 1";

        #endregion

        /// <summary>
        /// Static and set by the constructor, so InitializeScriptFolder and the local help path
        /// both need an instance to have been built first; otherwise AssemblyFile is null.
        /// </summary>
        internal static Assembly ExecutingAssembly;
        internal static FileInfo AssemblyFile;
        /// <summary>
        /// Holds the last "_script &lt;path&gt;;" command built by the editor or the file dialog.
        /// Empty or null means nothing is stored, and then the run command does not offer its
        /// run-again keyword.
        /// </summary>
        private string RunGeneratedScript_CommandString = "";
        internal string LastStatus = "";

        /// <summary>
        /// Any failure here, from the network check, the license load or a missing active document,
        /// is shown in a message box rather than thrown, so the object is still created.
        /// </summary>
        public melraTo_MyCommands()
        {
            try
            {
                // Must run before the help path is chosen, because the local fallback is built
                // from the assembly's folder.
                ExecutingAssembly = Assembly.GetExecutingAssembly();
                AssemblyFile = new FileInfo(ExecutingAssembly.Location);
                // This getter sends a network request, so construction waits for it to answer or
                // fail.
                if (OnlineHelpAvailable)
                {
                    //TALDAREN Online Help is Available -- Set the path to that
                    acWindowUI.HelpFile = taldarenBrand.TALDARENHelpFile;
                }
                else
                {
                    //TALDAREN Online Help is not Available -- Set the path to the local installed version
                    acWindowUI.HelpFile = AssemblyFile.DirectoryName + @"\ACS2012.chm";
                }
                // Needs an active document; with none, the resulting exception lands in the catch
                // below.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(System.Environment.NewLine + @"See more about scripting for AutoCAD on http://www.toolmaker.example/ACScript/" + StringLiterals._C_CRLF);
                bool LicenseValid = InitializeLicense.Load();
                melraTo_MyPlugin.CheckLicenseStatus();

            }
            catch (Autodesk.AutoCAD.Runtime.Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            catch (System.Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }

        }

        /// <summary>
        /// Sends a HEAD request to the configured help address with redirects off and returns true
        /// when any response comes back. A WebException, such as an unreachable host or an error
        /// status, gives false. WebRequest.Create runs before the try, so a malformed address
        /// throws to the caller instead.
        /// </summary>
        public static Boolean OnlineHelpAvailable
        {
            get
            {
                Boolean oResult = default(Boolean);
                HttpWebRequest oWebRequest = default(HttpWebRequest);

                oWebRequest = (HttpWebRequest)WebRequest.Create(taldarenBrand.TALDARENHelpFile);
                oWebRequest.AllowAutoRedirect = false;
                oWebRequest.Method = "HEAD";

                try
                {
                    WebResponse oResponse = oWebRequest.GetResponse();
                    oResponse.Close();
                    oResult = true;
                }
                catch (WebException)
                {
                    oResult = false;
                }

                return oResult;
            }
        }

        /// <summary>
        /// Picks the license text shown in the editor window. An invalid license gives the
        /// not-registered text. A valid evaluation license gives the expiration text plus the
        /// evaluation message. A valid non-evaluation license whose EvaluationExpired flag is set
        /// gives the expired text. Any other case returns an empty string.
        /// </summary>
        private string GetLicenseMessage()
        {
            string l_message = "";
            if (!InitializeLicense.IsLicenseValid)
            {
                l_message = taldarenBrand.TALDARENNotRegisteredMessage;

            }
            else
            {
                if (InitializeLicense.IsEvaluationLicense)
                {
                    l_message = taldarenBrand.TALDARENEvaluationLicExpiration + InitializeLicense.EvaluationLicenseMessage;
                }
                else if (InitializeLicense.EvaluationExpired)
                {
                    l_message = taldarenBrand.TALDARENEvaluationLicExpired;
                }
            }
            return l_message;
        }

        /// <summary>
        /// Adds the ribbon tab to the workspaces and secures the config file in the assembly folder
        /// only when no profile is enabled. It needs AssemblyFile, which the constructor sets.
        /// </summary>
        internal static void InitializeScriptFolder()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(@"0");

            CustomizationHelper.AddRibbonTabToWorkspaces();
            if (!CustomizationHelper.IsAnyProfileEnabled)
            {
                CustomizationHelper.SecureConfigFile(AssemblyFile.DirectoryName);
            }
        }

        /// <summary>
        /// Flow: reload the license, check activations, set up the window, ask about saving in
        /// single-document mode, then show the window. Depending on the window's result it queues
        /// the script or only stores its command, and finally it clears old temp files.
        /// </summary>
        [CommandMethod("CMSA_TOOLS", "CMSA_TLSC_EDIT", "CMSA_TLSC_EDIT", CommandFlags.Modal, null, "TALDARENScriptAC.chm", "How_it_works")]
        public void _taldarenScript()
        {
            acWindowUI cWindow = default(acWindowUI);

            bool LicenseValid = InitializeLicense.Load();
            melraTo_MyPlugin.CheckLicenseStatus();

            cWindow = new acWindowUI();
            // The window title doubles as the title of the balloon shown when no activations are
            // left.
            if (!IsLicenseValid(cWindow.Title))
            {
                return;
            }

            Document oDoc = Application.DocumentManager.MdiActiveDocument;
            DocumentCollection oOpenDocuments = Application.DocumentManager;


            int lSingleDocMode = 0;
            int lSingleDirty = 0;
            System.Windows.Forms.DialogResult lDialogResult = default(System.Windows.Forms.DialogResult);
            bool? lDialogOk;
            StringCollection lScriptErrors = default(StringCollection);

            try
            {
                cWindow.OnRegisterClick += new BrasaTro.TalsaVio.AutoCAD.Addins.Events.AcWindowEventHandler(cWindow_OnRegisterClick);
                cWindow.LicenseType = GetLicenseMessage();
                // A nonzero SDI system variable means AutoCAD is in single-document mode.
                // DWGTITLED is read only then and passed to the window as IsDirty.
                lSingleDocMode = System.Convert.ToInt32(Application.GetSystemVariable("SDI"));
                cWindow.SingleDocumentMode = lSingleDocMode > 0;
                if (cWindow.SingleDocumentMode)
                {
                    lSingleDirty = System.Convert.ToInt32(Application.GetSystemVariable("DWGTITLED"));
                    cWindow.IsDirty = lSingleDirty > 0;
                }
            }
            catch (System.Exception err)
            {
                // A setup error is only reported; the command still goes on to show the window.
                System.Windows.MessageBox.Show(err.Message);
            }

            try
            {
                // A drawing whose name contains the editor temp marker gets no working folder from
                // DWGPREFIX and is never offered for saving.
                if (!oOpenDocuments.MdiActiveDocument.Name.Contains(StringLiterals._CMSSCRIPTEDITORTEMP))
                {
                    cWindow.Folder = Application.GetSystemVariable("DWGPREFIX").ToString();
                }

                if (oOpenDocuments.MdiActiveDocument.Name.Contains(StringLiterals._CMSSCRIPTEDITORTEMP))
                {
                    cWindow.SaveCurrentDrawing = false;
                }
                else if (!oOpenDocuments.MdiActiveDocument.Name.Contains(StringLiterals._CMSSCRIPTEDITORTEMP) && cWindow.SingleDocumentMode == true)
                {
                    // The save question is asked only in single-document mode for a normal
                    // drawing; in multi-document mode SaveCurrentDrawing keeps the window's own
                    // value.
                    lDialogResult = System.Windows.Forms.MessageBox.Show(@"Should we save the current drawing prior running the script?", "TALDARENScriptAC", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    {
                        switch (lDialogResult)
                        {

                            case System.Windows.Forms.DialogResult.Yes:
                                cWindow.SaveCurrentDrawing = true;
                                break;
                            case System.Windows.Forms.DialogResult.No:
                                cWindow.SaveCurrentDrawing = false;
                                break;
                            case System.Windows.Forms.DialogResult.Cancel:
                                // Cancel ends the command before the window opens, so
                                // ClearTempFiles is not reached on this path.
                                return;
                        }

                    }
                }
            }

            catch{ }

            try
            {
                lDialogOk = Application.ShowModalWindow(cWindow);

                // The dialog result decides the path: true leads to the open-drawing check and
                // queues the script, anything else only stores the script command for later.
                if (lDialogOk.Value)
                {
                    lScriptErrors = new StringCollection();
                    // Compares file names only, not folders. For example, an open C:\a\plan.dwg
                    // matches D:\b\plan.dwg in the script list, and a name listed twice is added
                    // twice.
                    foreach (Document lDocument in oOpenDocuments)
                    {
                        FileInfo lThisDocument = new FileInfo(lDocument.Name);
                        foreach (var lFile in cWindow.ScriptDrawingList)
                        {
                            if (new FileInfo(lFile).Name == lThisDocument.Name)
                            {
                                lScriptErrors.Add(lThisDocument.Name);
                            }
                        }
                    }
                    if (lScriptErrors.Count > 0)
                    {
                        // Conflicts block the run only in multi-document mode; in single-document
                        // mode the script is queued anyway.
                        if (!(cWindow.SingleDocumentMode))
                        {
                            string lMsg = "";
                            string lFileNames = "";
                            // {0} receives the conflicting names, one per line. For example, a.dwg
                            // and b.dwg produce "a.dwg", newline, "b.dwg", newline, inside the
                            // plural message.
                            if (lScriptErrors.Count == 1)
                            {
                                lMsg = StringLiterals.MessageCantGenerateScript + System.Environment.NewLine + System.Environment.NewLine +
                                    StringLiterals._4SpacesFirst_1SpaceAfter + @"*{0}" + System.Environment.NewLine +
                                    @"    It is opened in AutoCAD..." + System.Environment.NewLine +
                                    @"    1. Save this drawing as other name;" + System.Environment.NewLine +
                                    @"    2. Run the pre-configured script;";
                            }
                            else
                            {
                                lMsg = StringLiterals.MessageCantGenerateScripts + System.Environment.NewLine + System.Environment.NewLine +
                                    StringLiterals._4SpacesFirst_1SpaceAfter + @"*{0}" + System.Environment.NewLine +
                                    @"    They are opened in AutoCAD..." + System.Environment.NewLine +
                                    @"    1. Save those drawings as other names;" + System.Environment.NewLine +
                                    @"    2. Run the pre-configured scripts;";

                            }
                            foreach(string lScriptError in lScriptErrors)
                            {
                                FileInfo lThisDocument = new FileInfo(lScriptError);
                                lFileNames = lFileNames + lThisDocument.Name + System.Environment.NewLine;
                            }
                            Application.ShowAlertDialog(string.Format(lMsg, lFileNames));
                            return;
                        }
                    }

                    // Stored in the field before sending, so the run command can offer to send it
                    // again.
                    RunGeneratedScript_CommandString = "_script " + cWindow.ScriptFile + ";";
                    Autodesk.AutoCAD.ApplicationServices.Document oActiveDrawing = oDoc;
                    // The path is sent as it is, so a folder starting with "r" stays intact. With
                    // activate true, wrapUpInactiveDoc false and echo true, the command runs in
                    // this document and shows on the command line.
                    oActiveDrawing.SendStringToExecute(RunGeneratedScript_CommandString, true, false, true);
                }
                else
                {
                    // When the window is closed without OK, the script path it reports is stored
                    // for the run command but not executed.
                    string sScriptFile = cWindow.ScriptFile;
                    if (sScriptFile != null)
                    {
                        RunGeneratedScript_CommandString = "_script " + sScriptFile + ";";
                    }
                }
            }
            catch (LicenseException)
            {
                // A license failure during the window or queueing opens the registration window
                // instead.
                _taldarenRegister();
            }

            ClearTempFiles();
            cWindow = null;
        }

        private void cWindow_OnRegisterClick(object sender, Events.AcWindowEventArgs e)
        {
            try
            {
                ShowLicenseNotice();
            }
            catch (System.Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Reads the license flags in order: valid, then evaluation, then not expired. The
        /// evaluation text is built only when all three hold.
        /// </summary>
        internal static void ShowLicenseNotice()
        {
            if (InitializeLicense.IsLicenseValid == true)
            {
                if (InitializeLicense.IsEvaluationLicense == true)
                {
                    if (InitializeLicense.EvaluationExpired == true)
                    {
                    }
                    else
                    {
                        if (InitializeLicense.IsEvaluationLicense == true)
                        {
                            string _msg = taldarenBrand.TALDARENEvaluationLicExpiration + InitializeLicense.EvaluationLicenseMessage;
                        }

                    }
                }
            }
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLSC_ABOUT", "CMSA_TLSC_ABOUT", CommandFlags.Modal, null, "TALDARENScriptAC.chm", "How_it_works")]
        public void _taldarenAbout()
        {
            // The license is loaded before the about window is built so that the window reflects
            // the current license state.
            bool res = InitializeLicense.Load();
            Application.ShowModalWindow(InitializeLicense.ShowAboutWindow());
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLSC_HELP", "CMSA_TLSC_HELP", CommandFlags.Modal, null, "TALDARENScriptAC.chm", "How_it_works")]
        public void _taldarenHelp()
        {
            // Opens whatever the configured help path holds, without the online check the
            // constructor makes.
            System.Windows.Forms.Help.ShowHelp(null, taldarenBrand.TALDARENHelpFile);
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLSC_REG", "CMSA_TLSC_REG", CommandFlags.Modal, null, "TALDARENScriptAC.chm", "Register_Addin")]
        public void _taldarenRegister()
        {
            // The title must be set before ShowRegisterWindow builds the window; registration
            // events are turned off after the modal window closes.
            InitializeLicense.WindowTitle = "Register TALDARENScriptAC";
            Application.ShowModalWindow(InitializeLicense.ShowRegisterWindow(false));
            InitializeLicense.DisableRegistrationEvents();
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLSC_CHECKUPDATE", "CMSA_TLSC_CHECKUPDATE", CommandFlags.Modal)]
        public void CheckUpdate()
        {
            string Msg = "";

            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(System.Environment.NewLine + @"CMSACS Script for AutoCAD Update Check" + System.Environment.NewLine + "==================================================" + System.Environment.NewLine);
            // The first argument is false, and the result is read through UpdateNotify's static
            // properties.
            UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);
            if (UpdateNotify.UpdateAvailable)
            {
                Msg = "Your version" + " {0} ({2}) " + "is older than current version {3}" + System.Environment.NewLine + @"The download page will now open" + System.Environment.NewLine + "Please update your application.";
                melraTo_MyPlugin.ShowInfoCenterBalloon("Update Check", String.Format(Msg, InitializeLicense.HostAssembly.GetName(), @"Toolmaker Labs", InitializeLicense.HostAssembly.GetName().Version.ToString(), UpdateNotify.CurrentVersion.ToString()), new Uri(@"http://www.toolmaker.example/?page_id=140"));
                // Opens the download page in the default browser, then returns so the up-to-date
                // line is skipped.
                System.Diagnostics.Process.Start(@"http://www.toolmaker.example/?page_id=140");
                return;
            }

            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Your version is up-to-date" + System.Environment.NewLine);
        }

        private void UpdateNow_OnClick(object sender, BrasaTro.TalsaVio.Controls.ScriptEditor.Events.AutoUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Flow: reload the license, check activations, prompt for a keyword, then send the stored
        /// or newly picked "_script" command to the active drawing.
        /// </summary>
        [CommandMethod("CMSA_TOOLS", "CMSA_TLSC_RUN", "CMSA_TLSC_RUN", CommandFlags.Modal, null, "TALDARENScriptAC.chm", "Run_Generated_Script")]
        public void _taldarenRunScript()
        {
            string Msg = default(string);
            Document oDoc = default(Document);
            PromptKeywordOptions pko = default(PromptKeywordOptions);
            PromptResult pr = default(PromptResult);
            System.Windows.Forms.OpenFileDialog dlg = default(System.Windows.Forms.OpenFileDialog);

            bool LicenseValid = InitializeLicense.Load();
            melraTo_MyPlugin.CheckLicenseStatus();


            try
            {
                Msg = "What script would like to run ?";

                if (!IsLicenseValid(Msg))
                {
                    return;
                }

                oDoc = Application.DocumentManager.MdiActiveDocument;
                Editor oEditor = oDoc.Editor;

                pko = new PromptKeywordOptions(Msg);
                pko.Keywords.Add("Select_a_script_file");
                // Without a valid license only the select keyword is offered. With one, the
                // default is the run-again keyword when a command is stored, and otherwise the
                // keyword that opens the editor.
                if (InitializeLicense.IsLicenseValid)
                {
                    pko.Keywords.Add("See_drawing_script_and_exit");
                    if (RunGeneratedScript_CommandString != "" && RunGeneratedScript_CommandString != null)
                    {
                        pko.Keywords.Add("Run_last_drawing_script_file"); pko.Keywords.Default = "Run_last_drawing_script_file";
                    }
                    else
                    {
                        pko.Keywords.Default = "See_drawing_script_and_exit";
                    }
                }
                pko.Message = Msg;
                pko.AppendKeywordsToMessage = true;
                // An empty or null keyword result, as from Enter with no default, ends the command
                // at the check below.
                pko.AllowNone = true;

                pr = oEditor.GetKeywords(pko);

                if (pr.StringResult == "" || pr.StringResult == null)
                {
                    return;
                }

                // Keywords are matched by lowercase prefix: "select" for the file choice and "see"
                // for the editor. "Run_last_drawing_script_file" matches neither, so it falls
                // through to sending the stored command.
                if (pr.StringResult.ToLower().StartsWith("select"))
                {
                    dlg = new System.Windows.Forms.OpenFileDialog();
                    dlg.Title = "Open TALDARENScriptAC script file";
                    dlg.DefaultExt = "scr";
                    dlg.Filter = "AutoCAD Script Files (*.scr)|*.scr";
                    dlg.AddExtension = true;
                    dlg.AutoUpgradeEnabled = true;
                    dlg.CheckPathExists = true;
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Only a confirmed dialog replaces the stored command.
                        RunGeneratedScript_CommandString = "_script " + dlg.FileName + ";";
                    }
                }

                else if (pr.StringResult.ToLower().StartsWith("see"))
                {
                    // Opening the editor ends this command; the editor queues its own script.
                    _taldarenScript();
                    return;
                }

                try
                {
                    // Sent as it is, as in the editor command. If the file dialog was cancelled,
                    // this resends the previously stored command, or an empty string when none
                    // was stored.
                    oDoc.SendStringToExecute(RunGeneratedScript_CommandString, true, false, true);
                }
                catch{ }
            }
            catch { }
        }

        /// <summary>
        /// The result depends only on the activation count. It is false, and a balloon is shown,
        /// when the current count equals the maximum, and it is also false when reading the counts
        /// throws. For example, with a maximum of 3, a count of 3 gives false, while 2 or 4 give
        /// true.
        /// </summary>
        private bool IsLicenseValid(string windowTitle)
        {
            bool Result = false;

            Result = false;
            bool res = InitializeLicense.Load();

            try
            {
                if (InitializeLicense.CurrentActivationCount == InitializeLicense.MaxActivations)
                {
                    melraTo_MyPlugin.ShowInfoCenterBalloon(windowTitle, "Your license seems to be valid, but have no more offline activations left." + System.Environment.NewLine + "Please contact the sales department at sales@toolmaker.example" + System.Environment.NewLine + "Send us your Installation information and we will replace your license code.", new Uri("http://www.toolmaker.example/"));
                }
                else
                {
                    Result = true;
                }
            }
            catch{ }
            return Result;
        }

        /// <summary>
        /// Lists files in the folder named by the temp environment variable that start with the
        /// editor temp marker. A file is deleted when its creation time is more than seven days
        /// before now: one created eight days ago goes, and one created exactly seven days ago
        /// stays.
        /// </summary>
        private void ClearTempFiles()
        {
            string[] files = Directory.GetFiles(Environment.GetEnvironmentVariable("temp"), StringLiterals._CMSSCRIPTEDITORTEMP + "*.*");
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                DateTime creationTime = File.GetCreationTime(file);
                DateTime now = DateTime.Now;
                if (now.Subtract(creationTime) > new TimeSpan(7, 0, 0, 0))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
