namespace BrasaTro.TalsaVio.AutoCAD.Addins.UI.Commands {

    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Input;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.ApplicationServices;
    using BrasaTro.TalsaVio.AutoCAD;
    using AutoCadMenu;

    /// <summary>
    /// This handler reports that it can never run, so a button bound to it stays disabled and
    /// Execute is never reached.
    /// </summary>
    public class ScriptEditorAddinCommandHandler : ICommand {
        public bool CanExecute(Object parameter) {
            return false;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(Object parameter) {
        }
    }

    /// <summary>
    /// Dispatches on the ribbon button's Id. Each known Id sends a fixed command string to the
    /// active drawing, and an unknown Id does nothing.
    /// </summary>
    public class ScriptEditorCommandHandler : ICommand {
        public bool CanExecute(Object parameter) {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(Object parameter) {
            string buttonId;
            // Any failure is swallowed, so a click does nothing instead of raising an error in the
            // host. Failures include a parameter that isn't a RibbonButton or having no active
            // document.
            try {
                {
                    buttonId = ((Autodesk.Windows.RibbonButton)(parameter)).Id;
                    if ((buttonId == StringTable2.GetString(4606))) {
                        // The arguments are activate = true, wrapUpInactiveDoc = false and
                        // echoCommand = false. The command runs in the active document once the
                        // host is idle, without being echoed on the command line.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(StringTable2.GetString(6099), true, false, false);
                    }
                    else {
                        if ((buttonId == StringTable2.GetString(4641))) {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(StringTable2.GetString(6130), true, false, false);
                        }
                    }
                }
            }
            catch {
            }
        }
    }
}
