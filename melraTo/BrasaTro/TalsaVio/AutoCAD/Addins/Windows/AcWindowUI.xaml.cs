using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BrasaTro.TalsaVio.AutoCAD.Addins.Events;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;

namespace BrasaTro.TalsaVio.AutoCAD.Addins.Windows
{
    /// <summary>
    /// The script editor's window. Run closes it with true once the editor reports a ready script,
    /// and ScriptFile then names the script written for AutoCAD; Cancel closes it with false.
    /// </summary>
    public partial class acWindowUI : Window
    {
        public event AcWindowEventHandler OnRegisterClick;

        public acWindowUI()
        {
            InitializeComponent();
            ScriptEditor.OnScriptIsReadyChanged += ScriptEditor_ScriptIsReady;
            ScriptEditor.OnDrawingsAreReadyChanged += ScriptEditor_ScriptIsReady;
            ScriptEditor.OnScriptCollectionLoaded += ScriptEditor_ScriptIsReady;
            ScriptEditor.OnOperationAdded += ScriptEditor_ScriptIsReady;
        }

        /// <summary>The help page that F1 opens.</summary>
        public static string HelpFile { get; set; }

        public string LicenseType
        {
            get { return LicenseTypeText.Text; }
            set { LicenseTypeText.Text = value; }
        }

        public bool SingleDocumentMode
        {
            get { return ScriptEditor.SingleDocumentMode; }
            set { ScriptEditor.SingleDocumentMode = value; }
        }

        public bool IsDirty
        {
            get { return ScriptEditor.IsDirty; }
            set { ScriptEditor.IsDirty = value; }
        }

        public bool SaveCurrentDrawing
        {
            get { return ScriptEditor.SaveCurrentDrawing; }
            set { ScriptEditor.SaveCurrentDrawing = value; }
        }

        public string Folder
        {
            get { return ScriptEditor.Folder; }
            set { ScriptEditor.Folder = value; }
        }

        public StringCollection ScriptDrawingList
        {
            get { return ScriptEditor.Drawings; }
        }

        /// <summary>The script file written when Run was clicked; null until then.</summary>
        public string ScriptFile { get; private set; }

        private void ScriptEditor_ScriptIsReady(object sender, ScriptEditorUIEventHandlerArgs e)
        {
            RunButton.IsEnabled = e.ScriptIsReady;
        }

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            ScriptFile = ScriptEditor.ScriptExecutePath;
            DialogResult = true;
        }

        private void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnRegisterClick != null)
            {
                AcWindowEventArgs args = new AcWindowEventArgs();
                args.ScriptControl = ScriptEditor;
                OnRegisterClick(this, args);
            }
        }

        private void cmdHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFile);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ScriptEditor.Close(true);
        }
    }
}
