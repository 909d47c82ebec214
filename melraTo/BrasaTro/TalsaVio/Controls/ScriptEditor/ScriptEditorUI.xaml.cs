/*
 * Hosts a WPF user control in which the user picks drawing files from a folder and builds a list
 * of script commands, and joins both into script text held by a ScriptCollection. A
 * FileCollection, taken from application settings and written back to them, holds every file read
 * from the folder and marks which ones are selected; the selected ones become the script's
 * FileList. Changes in the command list box and in the ScriptCollection arrive as events. Each
 * handler refreshes the lists and the preview and passes the change on through the control's own
 * events, often OnSaveStateChanged. Most ScriptCollection and command handlers are attached in the
 * Loaded handler, and state is written to settings on Close, on Save, or on unload while closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Properties;

using LicenseException = BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions.LicenseException;
using FSC = BrasaTro.FileSystem.Controls;


namespace BrasaTro.TalsaVio.Controls.ScriptEditor
{
    /// <summary>
    /// Interaction logic for ScriptEditorUI.xaml
    /// </summary>
    public partial class ScriptEditorUI : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after changes to files, commands and the save or exit options. Its arguments
        /// carry the ScriptCollection, the number of drawings in its FileList and whether a script
        /// is ready.
        /// </summary>
        public event ScriptEditorUIRoutedEventHandler OnSaveStateChanged;
        public event ScriptEditorUIEventHandler OnOperationAdded;
        public event ScriptEditorUIEventHandler OnOperationRemoved;
        public event ScriptEditorUIEventHandler OnCommandsCleared;
        public event ScriptEditorUIEventHandler OnOperationListChanged;
        public event ScriptEditorUIEventHandler OnFileListLoaded;
        public event ScriptEditorUIEventHandler OnOperationListLoaded;
        public event ScriptEditorUIEventHandler OnACADScriptFileLoaded;

        public event ScriptEditorUIEventHandler OnScriptIsReadyChanged;

        public event ScriptEditorUIEventHandler OnDrawingsAreReadyChanged;

        public event ScriptEditorUIEventHandler OnScriptCollectionLoaded;
        public event ScriptEditorUIEventHandler OnScriptReset;

        public event ScriptEditorUIEventHandler OnProgressChangedUp;
        public event ScriptEditorUIEventHandler OnProgressChangedDown;
        /// <summary>
        /// SelectAllFiles raises OnProgressBarIsRequired before selecting and
        /// OnProgressBarIsNotRequired afterwards, both with null arguments, so handlers must not
        /// read the arguments.
        /// </summary>
        public event ScriptEditorUIEventHandler OnProgressBarIsRequired;
        public event ScriptEditorUIEventHandler OnProgressBarIsNotRequired;
        public event ScriptEditorUIEventHandler OnScriptCollectionInitialized;

        /// <summary>
        /// After the constructor this holds the same instance as Settings.Default.FileCollection.
        /// Selections made through it change the settings object and reach disk at the next
        /// Settings.Default.Save. FillFiles stores any replacement collection back in settings.
        /// </summary>
        private FileCollection _FileSystemList;
        /// <summary>
        /// Created on the first read of the ScriptCollection property, which also attaches the
        /// OnScriptFilesLoaded handler.
        /// </summary>
        private ScriptCollection _ScriptCollection;

        /// <summary>
        /// Cursor to put back after a long step. The file methods store Arrow here, show Wait, and
        /// restore this value at the end. _ScriptCollection_OnScriptFileLoading stores it and
        /// _ScriptCollection_OnScriptFileLoaded restores it.
        /// </summary>
        private Cursor _cursor = null;
        private bool bEditMode = false;

        internal ScriptCommand SelectedOperation;
        private static string sPreviousUsedLispFunction;

        /// <summary>
        /// Static, so every instance of the control shares the help location set by the most recent
        /// constructor. It holds either the online page or the local HelpFiles path.
        /// </summary>
        internal static string HelpFile
        {
            get { return ScriptEditorUI.sPreviousUsedLispFunction; }
            set { ScriptEditorUI.sPreviousUsedLispFunction = value; }
        }

        private string _LogFile;
        public string LogFile
        {
            get { return _LogFile; }
            set { _LogFile = value; }
        }

        /// <summary>
        /// Returns the Name of the selected TabItem. With no tab selected the cast yields null, and
        /// reading Name then throws.
        /// </summary>
        public string SelectedTab
        {
            get { return ((TabItem)tabScript.SelectedItem).Name; }
        }

        public Boolean HasFileToProcessSelected
        {
            get { return lvwProcessFiles.SelectedItems.Count > 0; }
        }

        public Boolean HasFileSelected
        {
            get { return lvwSelectFiles.SelectedItems.Count > 0; }
        }


        /// <summary>
        /// HasCommands, HasFiles and HasScript return the licence flag once their lists have items.
        /// An unlicensed control with three commands still reports false.
        /// </summary>
        public Boolean HasCommands
        {
            get { return scriptCommandListBox.HasItems ? Files.IsLicenced : false; }
        }

        public Boolean HasFiles
        {
            get { return lvwProcessFiles.HasItems ? Files.IsLicenced : false; }
        }

        /// <summary>
        /// True only when both the file list and the command list have items and the control is
        /// licensed. With two files and no commands it is false whatever the licence.
        /// </summary>
        public Boolean HasScript
        {
            get { return lvwProcessFiles.HasItems && scriptCommandListBox.HasItems ? Files.IsLicenced : false; }
        }


        /// <summary>
        /// Falls back to Settings.Default.FileCollection when the field is null, and returns the
        /// full list of files read from the folder.
        /// </summary>
        public ObservableCollection<FileObject> FileList
        {
            get
            {
                if (_FileSystemList == null)
                    _FileSystemList = Settings.Default.FileCollection;
                return _FileSystemList.FileList;
            }
        }


        /// <summary>
        /// Uses the same fallback as FileList but returns only the entries marked selected;
        /// RefreshFiles and RefreshPreview make these the script's FileList.
        /// </summary>
        public ObservableCollection<FileObject> SelectedFiles
        {
             get
             {
                 if (_FileSystemList == null)
                     _FileSystemList = Settings.Default.FileCollection;
                 return _FileSystemList.Selectedfiles;
             }
        }

        /// <summary>
        /// The other ScriptCollection handlers are attached in ctlScriptEditorUI_Loaded, so events
        /// raised before then reach only OnScriptFilesLoaded.
        /// </summary>
        public ScriptCollection ScriptCollection
        {
            get {
                if (_ScriptCollection == null)
                {
                    _ScriptCollection = new ScriptCollection();
                    _ScriptCollection.OnScriptFilesLoaded +=
                        new ScriptCollectionEventHandler(_ScriptCollection_OnScriptFilesLoaded);
                }
                    return _ScriptCollection; }
        }

        /// <summary>
        /// Reads and writes the licence flag stored on the file collection, which HasCommands,
        /// HasFiles, HasScript and SelectAllFiles consult.
        /// </summary>
        public bool IsLicensed
        {
            get {  return Files.IsLicenced; }
            set { Files.IsLicenced = value; }
        }

        private bool isClosing;
        public bool IsClosing
        {
            get { return isClosing; }
            set { isClosing = value; }
        }

        /// <summary>
        /// SaveCurrentDrawing and SingleDocumentMode pass straight through to the ScriptCollection,
        /// creating it if needed.
        /// </summary>
        public bool SaveCurrentDrawing
        {
            get { return this.ScriptCollection.SaveCurrentDrawing; }
            set { this.ScriptCollection.SaveCurrentDrawing = value; }
        }

        public bool SingleDocumentMode
        {
            get { return this.ScriptCollection.SingleDocumentMode; }
            set { this.ScriptCollection.SingleDocumentMode = value; }
        }


        /// <summary>
        /// Unlike HasScript, this ignores the licence: two files and one command enable the preview
        /// even when the control is unlicensed.
        /// </summary>
        public Boolean PreviewEnabled
        {
            get { return lvwProcessFiles.HasItems ? scriptCommandListBox.HasItems : false; }
        }

        public Boolean ClearFilesEnabled
        {
            get { return lvwProcessFiles.HasItems || lvwSelectFiles.HasItems; }
        }

        public Boolean IsDirty
        {
            get { return this.ScriptCollection.IsDirty; }
            set { this.ScriptCollection.IsDirty = value; }
        }

        /// <summary>
        /// Returns an empty string while the list box is null.
        /// </summary>
        public String Header
        {
            get { return scriptCommandListBox == null ? "" : scriptCommandListBox.Header; }
        }

        public StringCollection Drawings
        {
            get { return ScriptCollection.Drawings; }
        }

        /// <summary>
        /// Any exception raised while the collection builds its script text is swallowed and
        /// returned as null, so callers must handle null as well as text.
        /// </summary>
        public string Script
        {
            get { string script;
                try
                {
                    script = this.ScriptCollection.Script;
                }
                catch {
                    script = null;
                }

                return script;
            }
        }

        private StringCollection _OpenDrawings;
        public StringCollection OpenDrawings
        {
            get { return _OpenDrawings; }
            set { _OpenDrawings = value; }
        }

        /// <summary>
        /// Selects each file named by the loaded script, first creating an entry for any name the
        /// collection lacks. When the address box is empty and entries exist, the Path of the first
        /// entry fills the box.
        /// </summary>
        void _ScriptCollection_OnScriptFilesLoaded(object sender, ScriptCollectionEventArgs e)
        {
            if (e.FileNames != null)
            {
                foreach (String sFile in e.FileNames)
                {
                    FileObject fo = new FileObject(sFile);
                    if (Files[fo.FileName] == null)
                        Files.Add(fo);
                    Files[fo.FileName].IsSelected = true;
                }
            }
            // Reassigned after the selection changes, so the script takes its drawings from the
            // updated selection.
            _ScriptCollection.FileList = Files.Selectedfiles;
            if (this.acbAddress.Text == "" && Files.Count > 0)
                this.acbAddress.Text = Files[0].Path;
            this.RefreshFiles();
        }

        /// <summary>
        /// Shows the list box's Header in tbOperations when another command type is picked.
        /// </summary>
        private void scriptCommandListBox_OnCommandTypeSelectionChanged(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            this.tbOperations.Text = this.Header;
        }

        private void _ScriptCollection_OnLispCommandFound(object sender, ScriptCollectionEventArgs e)
        {
        }

        /// <summary>
        /// Stores the collection and commands in settings and saves them. SavePreviousFiles then
        /// stores the file collection and saves again. Unlike the overload below, IsClosing is left
        /// as it is.
        /// </summary>
        public void Close()
        {
            Settings.Default.ScriptCollection = this.ScriptCollection;
            Settings.Default.Commands = Operations;
            Settings.Default.Save();

            SavePreviousFiles();

        }

        /// <summary>
        /// Sets IsClosing before saving, so a later Unloaded event runs UserControl_Unloaded and
        /// saves the same state once more.
        /// </summary>
        public void Close(Boolean bIsClosing)
        {
            this.IsClosing = bIsClosing;

            Settings.Default.ScriptCollection = this.ScriptCollection;
            Settings.Default.Commands = Operations;
            Settings.Default.Save();

            SavePreviousFiles();

        }

        /// <summary>
        /// Rebuilds the command list from the loaded collection inside the list box's
        /// ScriptCommands instance, so its handlers stay attached.
        /// </summary>
        private void _ScriptCollection_OnScriptCollectionLoaded(object sender, ScriptCollectionEventArgs e)
        {
            this.RefreshFiles();

            Operations.Clear();
            foreach (ScriptCommand cmd in (ScriptCommands)e.Operations)
                this.Operations.Add(cmd);

            this.RefreshOperations();

            this.tabProcessing.IsEnabled = true;
            // ScriptIsReady is read after the refresh, so it reflects the rebuilt commands and the
            // current files.
            if (this.OnScriptCollectionLoaded != null)
            {
                ScriptEditorUIEventHandlerArgs se = new ScriptEditorUIEventHandlerArgs();
                se.ScriptIsReady = HasScript;
                this.OnScriptCollectionLoaded.Invoke(this, se);
            }
        }

        /// <summary>
        /// Handles a bulk load of commands: refreshes the lists and the preview, then passes the
        /// command event's ready flag on to both outgoing events.
        /// </summary>
        private void _Operations_OnOperationsLoaded(object sender, ScriptOperationEventArgs e)
        {
            Console.WriteLine("_Operations_OnOperationsLoaded");

            this.RefreshOperations();
            this.RefreshPreview();
            this.tbPreview.Text = this.ScriptCollection.Script;
            if (this.OnDrawingsAreReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs se = new ScriptEditorUIEventHandlerArgs();
                // The ready flag is passed on from the command event as it is, not recomputed from
                // HasScript.
                se.ScriptIsReady = e.ScriptIsReady;
                this.OnDrawingsAreReadyChanged.Invoke(this, se);
            }
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                // Count is the number of drawings in the script's FileList, not the number of
                // commands; every OnSaveStateChanged argument built here uses the same count.
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = e.ScriptIsReady;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        /// <summary>
        /// OnOperationRemoved carries the number of commands left after the removal. The other two
        /// events carry the ready flag taken from the command event.
        /// </summary>
        private void _Operations_OnOperationRemoved(object sender, ScriptOperationEventArgs e)
        {
            if (this.OnOperationRemoved != null)
            {
                ScriptEditorUIEventHandlerArgs se = new ScriptEditorUIEventHandlerArgs();
                se.Count = this.Operations.Count;
                se.DataObject = this;
                this.OnOperationRemoved.Invoke(this, se);
            }

            if(this.OnDrawingsAreReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                ea.ScriptIsReady = e.ScriptIsReady;
                this.OnDrawingsAreReadyChanged.Invoke(this, ea);
            }

            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = e.ScriptIsReady;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        /// <summary>
        /// Refreshes the list, which through RefreshOperations also rebuilds the preview, then
        /// reports the new order as a change of save state.
        /// </summary>
        private void _Operations_OnOperationOrderChanged(object sender, ScriptOperationEventArgs e)
        {
           this.RefreshOperations();
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = e.ScriptIsReady;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        private void _Operations_OnOperationEdited(object sender, ScriptOperationEventArgs e)
        {
            this.RefreshOperations();
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = e.ScriptIsReady;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        /// <summary>
        /// Unlike the removal handler, this one reads readiness from HasScript rather than from the
        /// event, so an unlicensed control reports false here.
        /// </summary>
        void _Operations_OnOperationAdded(object sender, ScriptOperationEventArgs e)
        {
            this.RefreshOperations();
            OnPropertyChanged("SaveState");
            if (this.OnOperationAdded != null)
            {
                ScriptEditorUIEventHandlerArgs se = new ScriptEditorUIEventHandlerArgs();
                se.Count = this.Operations.Count;
                se.DataObject = this;
                se.ScriptIsReady = this.HasScript;
                this.OnOperationAdded.Invoke(this, se);
            }
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        void _ScriptCollection_OnScriptFileLoaded(object sender, ScriptCollectionEventArgs e)
        {
            // The loaded file's commands replace those in the list box's collection, which keeps
            // the handlers attached to it.
            this.Operations.Clear();
            foreach (ScriptCommand cmd in (ScriptCommands)e.DataObject)
                this.Operations.Add(cmd);
            this.RefreshOperations();
            OnPropertyChanged("SaveState");

            // The processing tab is enabled once the loaded commands are in place.
            this.tabProcessing.IsEnabled = true;
            if (this.OnScriptIsReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs se = new ScriptEditorUIEventHandlerArgs();
                se.DataObject = this.ScriptCollection;
                se.Count = this.ScriptCollection.FileList.Count();
                se.ScriptIsReady = this.HasScript;
                this.OnScriptIsReadyChanged.Invoke(this, se);
            }

            // Restores the cursor that _ScriptCollection_OnScriptFileLoading stored before it
            // showed Wait, which ends the busy state begun when the load started.
            this.Cursor = _cursor;
        }

        /// <summary>
        /// Announces the file count after a script object is removed; ScriptIsReady is not set on
        /// these arguments. The cursor is then set to Arrow directly instead of restoring _cursor.
        /// </summary>
        void _ScriptCollection_OnScriptObjectRemoved(object sender, ScriptCollectionEventArgs e)
        {
            if (this.OnScriptIsReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs ae = new ScriptEditorUIEventHandlerArgs();
                ae.DataObject = this.ScriptCollection;
                ae.Count = this.ScriptCollection.FileList.Count();
                this.OnScriptIsReadyChanged.Invoke(this, ae);
            }

            this.tabProcessing.IsEnabled = true;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Adds the drawing reported by the script, or selects the existing entry of that name. Any
        /// failure, such as an event without a file object, is ignored so that the save-state event
        /// still fires.
        /// </summary>
        void _ScriptCollection_OnScriptObjectAdded(object sender, ScriptCollectionEventArgs e)
        {
            if (Operations == null)
                Operations = scriptCommandListBox.Commands;
            try
            {
                if (_FileSystemList[e.FileSystemObject.FileName] == null)
                    _FileSystemList.Add(e.FileSystemObject);
                else
                    _FileSystemList[e.FileSystemObject.FileName].IsSelected = true;
                RefreshFiles();
            }
            catch { }

            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = e.ScriptIsReady;
                this.OnSaveStateChanged.Invoke(this, ea);
            }

            this.RefreshPreview();
        }

        /// <summary>
        /// Setting the folder rereads it at once through FillFiles, which also saves the folder in
        /// settings when it has changed.
        /// </summary>
        public string Folder
        {
            get { return acbAddress.Text; }
            set
            {
                acbAddress.Text = value;
                FillFiles();
            }
        }

        public string ScriptExecutePath
        {
            get
            {
                string script = this.ScriptCollection.Script;

                if (script != null)
                    if (script != "")
                    {

                        DateTime dt = DateTime.Now;
                        Random r = new Random((int)dt.Ticks);
                        string sFilename = Environment.GetEnvironmentVariable("TEMP") + @"\Script" + r.GetHashCode().ToString() + ".scr";
                        this.ScriptCollection.SaveScript(sFilename);
                        return sFilename.Replace(@"\", "//");
                    }
                return null;
            }
        }



        /// <summary>
        /// Makes sure a FileCollection exists in settings and adopts it before the components are
        /// created. It then restores the saved folder and the previous selection and picks a help
        /// location.
        /// </summary>
        public ScriptEditorUI()
        {
            if (Settings.Default.FileCollection == null)
            {
                Settings.Default.FileCollection = new FileCollection();
                Settings.Default.Save();
            }
            this._FileSystemList = Settings.Default.FileCollection;
            InitializeComponent();

            this.acbAddress.Text = Settings.Default.Folder;

            // Reads the folder only when the saved collection is empty. A non-empty saved
            // collection is shown as stored, even if the folder has changed on disk since.
            if(this._FileSystemList.Count == 0)
                this.FillFiles();

            try
            {
                // Names saved in SelectedFileList are added when IndexOf does not find them, then
                // marked selected. A failure on one name is ignored and the loop moves on; a
                // failure outside the loop body, such as a null list, skips the rest.
                foreach (String s in Settings.Default.SelectedFileList)
                {
                    if (this._FileSystemList.IndexOf(s) == -1)
                    {
                        FileObject fo = new FileObject(s);
                        this._FileSystemList.Add(fo);
                    } 
                try
                {
                    this._FileSystemList[s].IsSelected = true;
                }
                catch { }

                }
            }
            catch { }

            this.RefreshFiles();

            // OnlineHelpAvailable makes a blocking HEAD request, so construction waits on the
            // network. When the request fails, functions.htm in the HelpFiles folder beside the
            // assembly is used instead.
            if (OnlineHelpAvailable == true)
            {
                HelpFile = @"http://help.example/manuals/scripteditor/online_help/functions.htm";
            }
            else
            {
                FileInfo fi = new FileInfo(Assembly .GetExecutingAssembly().Location);
                HelpFile = fi.DirectoryName + @"\HelpFiles\functions.htm";
            }
            bEditMode = false;
        }

        private void LoadPrevious()
        {
            if (Settings.Default.Folder == null)
            {
                Settings.Default.Folder = "";
                Settings.Default.Save();
            }
            else if (Settings.Default.Folder != "")
            {
                this.acbAddress.Text = Settings.Default.Folder;
                this._FileSystemList = Settings.Default.FileCollection;
                this.FillFiles();
                foreach (String s in Settings.Default.SelectedFileList)
                    this._FileSystemList[s].IsSelected = true;
            }

            if (Settings.Default.ScriptCollection == null)
            {
                Settings.Default.ScriptCollection = new ScriptCollection();
                Settings.Default.Save();
            }
            this._ScriptCollection = Settings.Default.ScriptCollection;
            this._ScriptCollection.SaveOnClose = Settings.Default.SaveOnClose;
            this._ScriptCollection.OnScriptFilesLoaded +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnScriptFilesLoaded);

            try
            {
                this.RefreshFiles();
                this.RefreshOperations();
                this.RefreshPreview();
            }
            catch { }

            if (this.OnScriptCollectionInitialized != null)
            {
                ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                this.OnScriptCollectionInitialized.Invoke(this, ea);
            }
        }

        /// <summary>
        /// Stores the file collection reference in settings and saves. Close, Save and
        /// UserControl_Unloaded call it.
        /// </summary>
        private void SavePreviousFiles()
        {
            Settings.Default.FileCollection = this._FileSystemList;
            Settings.Default.Save();
        }

        private void LoadPreviousFiles()
        {
            if (Settings.Default.FileCollection == null)
            {
                Settings.Default.FileCollection = new FileCollection();
                Settings.Default.Save();
            }

            for (int i = 0; i < Settings.Default.FileCollection.Count; i++)
            {
                FileObject fo = Settings.Default.FileCollection[i];
                foreach (FileObject selected in this.ScriptCollection.FileList)
                {
                    if (selected.Path == fo.Path)
                    {
                        Settings.Default.FileCollection[i].IsSelected = true;
                        break;
                    }
                }
            }

            this._FileSystemList = Settings.Default.FileCollection;
            this.btClearFolders.GetBindingExpression(Button.IsEnabledProperty).UpdateTarget();
            this.RefreshFiles();
        }

        #region Properties

        /// <summary>
        /// Returns the field directly, without the settings fallback that FileList uses.
        /// </summary>
        public FileCollection Files
        {
            get { return _FileSystemList; }
        }

        /// <summary>
        /// Reads and writes the list box's command collection. The handlers attached in
        /// ctlScriptEditorUI_Loaded belong to the instance held at that time.
        /// </summary>
        public ScriptCommands Operations
        {
            get { return scriptCommandListBox.Commands; }
            set { scriptCommandListBox.Commands = value; }
        }

        #endregion

        /// <summary>
        /// Copies the collection's SaveOnClose and ExitOnFinish to the list box and raises
        /// OnACADScriptFileLoaded with the file count. It then announces SaveState and rebuilds the
        /// preview.
        /// </summary>
        public void RefreshOperations()
        {
            this.scriptCommandListBox.RefreshOperations();
            this.scriptCommandListBox.SaveOnClose = this.ScriptCollection.SaveOnClose;
            this.scriptCommandListBox.ExitOnFinish = this.ScriptCollection.ExitOnFinish;

            this.tabProcessing.IsEnabled = true;
            if (this.OnACADScriptFileLoaded != null)
            {
                ScriptEditorUIEventHandlerArgs se = new ScriptEditorUIEventHandlerArgs();
                se.DataObject = this.ScriptCollection;
                se.Count = this.ScriptCollection.FileList.Count();
                this.OnACADScriptFileLoaded.Invoke(this, se);
            }

            this.OnPropertyChanged("SaveState");
            this.RefreshPreview();
        }

        /// <summary>
        /// Shows Wait, reloads both list views from their bindings and makes the selected files the
        /// script's FileList. It then updates the Clear button, the preview and the Add and Remove
        /// buttons before showing the arrow cursor again.
        /// </summary>
        public void RefreshFiles()
        {
            this.Cursor = Cursors.Wait;

            // UpdateTarget makes both list views read their sources again, so changes to the
            // collection since the last refresh appear in them.
            this.lvwSelectFiles.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
            this.lvwProcessFiles.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
            this.ScriptCollection.FileList = this._FileSystemList.Selectedfiles;
            // Settings.Default.ScriptCollection is assigned here but reaches disk only at a later
            // Settings.Default.Save.
            Settings.Default.ScriptCollection = this.ScriptCollection;

            this.btClearFolders.GetBindingExpression(Button.IsEnabledProperty).UpdateTarget();

            this.RefreshPreview();

            // The Add and Remove buttons follow the current highlights in each list.
            this.btnAddSelected.IsEnabled = this.HasFileSelected;
            this.btnRemoveSelected.IsEnabled = this.HasFileToProcessSelected;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Does the same as ResetFileSelection and also clears Settings.Default.Commands, which is
        /// the only difference between the two methods.
        /// </summary>
        public void ClearScript()
        {


            this.tabScript.SelectedIndex = 0;
            // The in-memory collection is cleared first, so the RefreshFiles below shows empty
            // lists before the saved lists are cleared.
            this._FileSystemList.Clear();
            this.acbAddress.Text = "";
            this.tabProcessing.IsEnabled = true;

            this.RefreshFiles();

            this.RefreshPreview(); 

            Settings.Default.FileList.Clear();
            Settings.Default.Folder = "";
            Settings.Default.SelectedFileList.Clear();
            Settings.Default.FileCollection.ClearFileList();
            Settings.Default.FileCollection.Clear();
            Settings.Default.Commands.Clear();
            Settings.Default.Save();


            OnPropertyChanged("SaveState");

            // Readiness is reported as false directly rather than read from HasScript.
            if (this.OnScriptIsReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                ea.ScriptIsReady = false;
                this.OnScriptIsReadyChanged.Invoke(this, ea);
            }

        }


        /// <summary>
        /// Empties the file collection, the folder and the saved file and selection lists. It
        /// leaves the commands in settings alone and reports that no script is ready.
        /// </summary>
        public void ResetFileSelection()
        {
            this.tabScript.SelectedIndex = 0;
            this._FileSystemList.Clear();
            this.acbAddress.Text = "";
            this.tabProcessing.IsEnabled = true;

            this.RefreshFiles();


            this.RefreshPreview(); 

            Settings.Default.FileList.Clear();
            Settings.Default.Folder = "";
            Settings.Default.SelectedFileList.Clear();
            Settings.Default.FileCollection.ClearFileList();
            Settings.Default.FileCollection.Clear();
            Settings.Default.Save();


            OnPropertyChanged("SaveState");

            if (this.OnScriptIsReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                ea.ScriptIsReady = false;
                this.OnScriptIsReadyChanged.Invoke(this, ea);
            }



        }

        /// <summary>
        /// Unselects every file, clears the commands, refreshes, and rereads the current folder so
        /// that its file list is current; it ends by reporting that no script is ready.
        /// _ScriptCollection_OnScriptFileLoading calls it before a loaded script fills the lists
        /// again.
        /// </summary>
        public void ResetScript()
        {
            this.tabScript.SelectedIndex = 0;
            // UnSelectAllFiles itself raises OnDrawingsAreReadyChanged and OnSaveStateChanged and
            // saves the file list, so a reset fires those events before OnScriptIsReadyChanged.
            this.UnSelectAllFiles();
            this.Operations.Clear();
            this.RefreshFiles();
            this.RefreshOperations();
            this.RefreshPreview();

            this.tabProcessing.IsEnabled = true;
            if (this.Folder != null)
                this.acbAddress.Text = this.Folder ;
            else
                this.acbAddress.Text = "";

            this.FillFiles();
            OnPropertyChanged("SaveState");

            if (this.OnScriptIsReadyChanged != null)
            {
                ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                ea.ScriptIsReady = false;
                this.OnScriptIsReadyChanged.Invoke(this, ea);
            }
        }

        /// <summary>
        /// Rebuilds the script from the selected files and the list box's commands and shows it.
        /// When the preview tab's enabled state flips here, tabPreview_IsEnabledChanged runs.
        /// </summary>
        public void RefreshPreview()
        {
            this.ScriptCollection.FileList = this._FileSystemList.Selectedfiles;
            this.ScriptCollection.Commands = this.scriptCommandListBox.Commands;
            this.tbPreview.Text = this.ScriptCollection.Script;
            this.tabPreview.IsEnabled = PreviewEnabled;
            OnPropertyChanged("SaveState");
        }


        #region File Procedures
        /// <summary>
        /// Marks unselected files as selected, within the licence limit, then saves, refreshes and
        /// reports readiness. Exceptions other than LicenseException are ignored, and the cursor
        /// stored in _cursor is restored afterwards.
        /// </summary>
        void SelectAllFiles()
        {
            this._cursor = Cursors.Arrow;
            this.Cursor = Cursors.Wait;

            try
            {
                if (this.OnProgressBarIsRequired != null)
                    this.OnProgressBarIsRequired.Invoke(this, null);
                for (int i = 0; i < this._FileSystemList.Count; i++)
                {
                    if (!this._FileSystemList[i].IsSelected)
                    {
                        // Without a licence the loop stops at the first unselected file whose
                        // index is above 3. In a folder of ten unselected drawings only indexes 0
                        // to 3 are selected, while an already selected file at index 5 is skipped
                        // before this test and does not stop the loop.
                        if (IsLicensed == false)
                            if (i > 3)
                                break;
                        this._FileSystemList[i].IsSelected = true;
                    }
                }
                // The selection is saved before the refresh, so settings already hold it if a
                // later step fails and the failure is swallowed.
                this.SaveFileList();
                this.RefreshFiles();
                if (this.OnProgressBarIsNotRequired != null)
                    this.OnProgressBarIsNotRequired.Invoke(this, null);
                if (this.OnDrawingsAreReadyChanged != null)
                {
                    ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnDrawingsAreReadyChanged.Invoke(this, ea);
                }

                if (this.OnSaveStateChanged != null)
                {
                    ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                    ea.DataObject = this.ScriptCollection;
                    ea.Count = this.ScriptCollection.FileList.Count();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnSaveStateChanged.Invoke(this, ea);
                }

                this.RefreshPreview();
            }
            catch (LicenseException)
            {
                // A LicenseException shows a Yes/No prompt about the full licence. Yes throws a
                // new LicenseException to the caller; No lets the method finish normally.
                if (System.Windows.MessageBox.Show("The trial version of Bluefield Drafting is limited to a few drawings." +
                    Environment.NewLine + "Do you want to update to the fully licensed version.",
                    "Fully Licensed Version", MessageBoxButton.YesNo, MessageBoxImage.Warning,
                    MessageBoxResult.Yes, MessageBoxOptions.None) == 
        MessageBoxResult.Yes)
                {
                    throw (new LicenseException());
                }
            }
            catch { }
            this.Cursor = _cursor;
        }

        /// <summary>
        /// Selects each file highlighted in the file list, saves the selection and refreshes, then
        /// reports readiness and save state.
        /// </summary>
        void SelectFile()
        {
            this._cursor = Cursors.Arrow;
            this.Cursor = Cursors.Wait;

            try
            {
                foreach (FileObject fo in (IEnumerable)this.lvwSelectFiles.SelectedItems)
                {
                    // FileName is the lookup key into the collection, so a highlighted item whose
                    // name is not found throws, and the rest of the method is skipped.
                    this._FileSystemList[fo.FileName].IsSelected = true;
                }
                this.SaveFileList();
                this.RefreshFiles();

                if (this.OnDrawingsAreReadyChanged != null)
                {
                    ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnDrawingsAreReadyChanged.Invoke(this, ea);
                }
                
                if (this.OnSaveStateChanged != null)
                {
                    ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                    ea.DataObject = this.ScriptCollection;
                    ea.Count = this.ScriptCollection.FileList.Count();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnSaveStateChanged.Invoke(this, ea);
                }
                this.RefreshPreview();
            }
            catch { }
            this.Cursor = _cursor;
        }

        /// <summary>
        /// Unselects each file highlighted in the process list. Unlike SelectFile, the file list is
        /// saved only after the events have been raised.
        /// </summary>
        void UnSelectFile()
        {
            this._cursor = Cursors.Arrow;
            this.Cursor = Cursors.Wait;

            try
            {
                foreach (FileObject fo in (IEnumerable)this.lvwProcessFiles.SelectedItems)
                    this._FileSystemList[fo.FileName].IsSelected = false;

                this.RefreshFiles();
                this.RefreshPreview();
                if (this.OnDrawingsAreReadyChanged != null)
                {
                    ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnDrawingsAreReadyChanged.Invoke(this, ea);
                }

                if (this.OnSaveStateChanged != null)
                {
                    ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                    ea.DataObject = this.ScriptCollection;
                    ea.Count = this.ScriptCollection.FileList.Count();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnSaveStateChanged.Invoke(this, ea);
                }
                this.SaveFileList();
            }
            catch { }
            this.Cursor = _cursor;
        }

        /// <summary>
        /// Clears IsSelected on every selected file, then refreshes, reports and saves in the same
        /// way as UnSelectFile.
        /// </summary>
        void UnSelectAllFiles()
        {
            this._cursor = Cursors.Arrow;
            this.Cursor = Cursors.Wait;

            try
            {
                foreach (FileObject fo in this._FileSystemList.Selectedfiles)
                    fo.IsSelected = false;
                this.RefreshFiles();
                if (this.OnDrawingsAreReadyChanged != null)
                {
                    ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnDrawingsAreReadyChanged.Invoke(this, ea);
                }
                if (this.OnSaveStateChanged != null)
                {
                    ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                    ea.DataObject = this.ScriptCollection;
                    ea.Count = this.ScriptCollection.FileList.Count();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnSaveStateChanged.Invoke(this, ea);
                }
                this.SaveFileList();

                this.RefreshPreview();
            }
            catch { }
            this.Cursor = _cursor;
        }

        void FileChoices_OnFileSystemObjectRemoved(object sender, FileSystemListEventArgs e)
        {
            this.btClearFolders.GetBindingExpression(Button.IsEnabledProperty).UpdateTarget();
        }

        /// <summary>
        /// After a file is added to the collection, the selection becomes the script's FileList and
        /// the new save state is reported.
        /// </summary>
        void FileChoices_OnFileSystemObjectAdded(object sender, FileSystemListEventArgs e)
        {
            ScriptCollection.FileList = this._FileSystemList.Selectedfiles;
            FileObject fo = (FileObject)e.DataObject;
            this.RefreshFiles();

            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }

            this.btClearFolders.GetBindingExpression(Button.IsEnabledProperty).UpdateTarget();
        }

        /// <summary>
        /// Reads the drawings (*.dwg) of the folder in the address box into the shared collection.
        /// The folder and the collection reference are stored in settings only when they differ
        /// from those stored, and the lists are then refreshed.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, StripAfterObfuscation = false)]
        void FillFiles()
        {
            string sPath = "";

            sPath = this.acbAddress.Text;
            this._FileSystemList.ReadDirectory(sPath, "*.dwg");
            if (Settings.Default.Folder != this.acbAddress.Text)
            {
                Settings.Default.Folder = this.acbAddress.Text;
                Settings.Default.Save();
            }
            // The reference check is true after Return has created a new collection, which is then
            // stored in settings.
            if (Settings.Default.FileCollection != this._FileSystemList)
            {
                Settings.Default.FileCollection = this._FileSystemList;
                Settings.Default.Save();
            }
            if (this.lvwProcessFiles.ItemsSource == null)
            {
                this.lvwProcessFiles.ItemsSource = this._FileSystemList.FileList;
                this.lvwProcessFiles.DisplayMemberPath = "FullName";
            }
            if (this.lvwSelectFiles.ItemsSource == null)
            {
                this.lvwSelectFiles.ItemsSource = this._FileSystemList.Selectedfiles;
                this.lvwSelectFiles.DisplayMemberPath = "FullName";
            }
            this.RefreshFiles();


            // The add and remove notices keep the script's drawing list and the Clear button in
            // step with the collection.
            // Detached first, so reading the folder again leaves one handler of each.
            this._FileSystemList.OnFileSystemObjectAdded -= new FileSystemListEventHandler(FileChoices_OnFileSystemObjectAdded);
            this._FileSystemList.OnFileSystemObjectRemoved -= new FileSystemListEventHandler(FileChoices_OnFileSystemObjectRemoved);
            this._FileSystemList.OnFileSystemObjectAdded += new FileSystemListEventHandler(FileChoices_OnFileSystemObjectAdded);
            this._FileSystemList.OnFileSystemObjectRemoved += new FileSystemListEventHandler(FileChoices_OnFileSystemObjectRemoved);
        }


        /// <summary>
        /// Builds the folder suggestions. A single letter such as "D" becomes "D:\", the text is
        /// expanded to a full path, and when that folder exists its immediate subfolders are
        /// offered in sorted order. Otherwise the previous suggestions are sorted and kept.
        /// Exceptions are written to the console.
        /// </summary>
        private void acbAddress_Populating(object sender, PopulatingEventArgs e)
        {
            try
            {
                string filter = this.acbAddress.Text;
                List<string> itemsSource = new List<string>();

                // Text that starts with a backslash is left as typed.
                if (!filter.StartsWith(@"\"))
                    if (filter.Length == 1)
                        filter += @":\";
                string subFolderPath = new DirectoryInfo(filter).FullName;

                if (Directory.Exists(subFolderPath))
                {
                    String[] FolderList = Directory.GetDirectories(subFolderPath, "*", SearchOption.TopDirectoryOnly);
                    for (int i = 0; i < FolderList.Length; i++)
                    {
                        String s = FolderList[i];
                        // Keeps only subfolders whose path begins with the expanded folder path,
                        // ignoring case.
                        if (s.StartsWith(subFolderPath, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            itemsSource.Add(s);
                        }
                    }
                }
                else
                {
                    itemsSource = (List<string>)this.acbAddress.ItemsSource;
                }
                itemsSource.Sort();
                this.acbAddress.ItemsSource = itemsSource;
                this.acbAddress.PopulateComplete();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        void acbAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        void acbAddress_TextChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Return rereads the typed folder: the existing collection is emptied with ClearFileList,
        /// or a new one is created, and FillFiles fills it again. The folder is then added to the
        /// saved autocomplete list.
        /// </summary>
        void acbAddress_KeyUp(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            switch (key)
            {
                case Key.Return:
                    if (this._FileSystemList == null)
                        this._FileSystemList = new FileCollection();
                    else
                        this._FileSystemList.ClearFileList();
                    this.FillFiles();

                    // The autocomplete list is created and saved first when none exists.
                    if (AutoComplete.Default.FolderAutoCompete == null)
                    {
                        AutoComplete.Default.FolderAutoCompete = new StringCollection();
                        AutoComplete.Default.Save();
                    }
                    // IndexOf compares exact text, so "C:\Work" and "c:\work" are stored as two
                    // entries.
                    if (AutoComplete.Default.FolderAutoCompete.IndexOf(this.acbAddress.Text) < 0)
                    {
                        AutoComplete.Default.FolderAutoCompete.Add(this.acbAddress.Text);
                        AutoComplete.Default.Save();
                    }
                    break;
            }
        }
        #endregion Filechoices Procedures

        #region File EventHandler Methods

        /// <summary>
        /// Opens the folder dialog at the current address. When a folder is chosen it replaces the
        /// address and is read at once.
        /// </summary>
        void btSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            FSC.FolderSelectDialog ofd = new FSC.FolderSelectDialog();
            ofd.Title = "Select Folder";
            ofd.InitialDirectory = this.acbAddress.Text;
            if (ofd.ShowDialog())
            {
                this.acbAddress.Text = ofd.Directory;
                this.FillFiles();
            }
        }

        /// <summary>
        /// Moves the address box to the highlighted file's Path. With no highlighted item the cast
        /// gives null, and the exception ends the handler in the empty catch.
        /// </summary>
        void lvwSelectFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FileObject fo = null;
            try
            {
                fo = ((FileObject)((ListView)sender).SelectedItem);
                FileInfo fi = new FileInfo(fo.Path);
                if (this.acbAddress.Text != fo.Path)
                    this.acbAddress.Text = fo.Path;
                this.btnAddSelected.IsEnabled = this.lvwSelectFiles.SelectedItems.Count > 0;
            }
            catch { }
        }

        void btnAddSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SelectFile();
            }
            catch (LicenseException)
            {
                throw (new LicenseException());
            }
        }

        /// <summary>
        /// A LicenseException from SelectAllFiles, thrown when the user answers Yes to the prompt,
        /// leaves the Click handler as a new LicenseException.
        /// </summary>
        void btnAddAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SelectAllFiles();
            }
            catch(LicenseException)
            {
                throw (new LicenseException());
            }
        }

        void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            this.UnSelectAllFiles();
        }

        void btnRemoveSelected_Click(object sender, RoutedEventArgs e)
        {
            this.UnSelectFile();
        }

        /// <summary>
        /// Sets the script's SaveOnClose and reports the save state. Unlike the list box's
        /// SaveOnClose handlers, this one does not rebuild the preview.
        /// </summary>
        private void ckxSaveOnClose_Checked(object sender, RoutedEventArgs e)
        {
            ScriptCollection.SaveOnClose = true;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        private void ckxSaveOnClose_Unchecked(object sender, RoutedEventArgs e)
        {
            ScriptCollection.SaveOnClose = false;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        private void tabProcessing_KeyUp(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            switch (key)
            {
                case Key.Escape:
                    this.SelectedOperation = null;
                    break;
            }
        }

        private void lvwSelectFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.SelectFile();
        }

        private void lvwProcessFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.UnSelectFile();
        }

        private void tabScript_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void lvwOperations_Drop(object sender, DragEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void lvwSelectFiles_Drop(object sender, DragEventArgs e)
        {
            try
            {
            }
            catch { }
        }


        void lvwProcessFiles_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // A refused drag keeps AllowDrop false until DragLeave or MouseLeave on the list sets
            // it back to true, or until a .scr drag enters the control.
            if (lvwProcessFiles.AllowDrop == false)
                return;
            // Only the first dropped path is checked, and the extension test is case-sensitive.
            // "A.SCR" is refused while "A.scr" is accepted. A drag without a FileDrop list, such
            // as text, is left alone here and in the other drag handlers.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            FileInfo fi = new FileInfo(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);
            // Both .scr and .lsp keep dropping allowed here, though the Drop handler loads only
            // .scr files.
            if (fi.Extension != ".scr")
                if (fi.Extension != ".lsp")
                    lvwProcessFiles.AllowDrop = false;
        }

        private void lvwProcessFiles_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            // Allows drops on the process list again when a drag leaves it, undoing a refusal made
            // in DragEnter.
            this.lvwProcessFiles.AllowDrop = true;
        }

        private void lvwProcessFiles_DragOver(object sender, System.Windows.DragEventArgs e)
        {
        }

        /// <summary>
        /// Loads a dropped .scr file. When the collection raises OnScriptFileLoading and
        /// OnScriptFileLoaded, the handlers attached in the Loaded handler reset the editor and
        /// then fill the commands.
        /// </summary>
        private void lvwProcessFiles_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            FileInfo fi = new FileInfo(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);
            if(fi.Extension == ".scr")
            {
                this.ScriptCollection.LoadScript(fi.FullName);
            }
        }

        /// <summary>
        /// Sends a file drag to the list that takes it: .scr to the process list and .lsp to the
        /// file list. Other extensions change nothing.
        /// </summary>
        private void UserControl_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            FileInfo fi = new FileInfo(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);
            if (fi.Extension == ".scr")
              lvwProcessFiles.AllowDrop = true;
            else if (fi.Extension == ".lsp")
                lvwSelectFiles.AllowDrop = true;
            return;
        }

        /// <summary>
        /// Leaving the control turns dropping off on both lists until the next DragEnter.
        /// </summary>
        private void UserControl_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            lvwProcessFiles.AllowDrop = false;
            lvwSelectFiles.AllowDrop = false;
        }

        /// <summary>
        /// The file list accepts .lsp and .mnl drops; other extensions leave AllowDrop as it was.
        /// </summary>
        private void lvwSelectFiles_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            FileInfo fi = new FileInfo(((string[])e.Data.GetData(DataFormats.FileDrop))[0]);
            if ((fi.Extension == ".lsp") || (fi.Extension == ".mnl"))
            {
                lvwSelectFiles.AllowDrop = true;
                return;
            }
            if (fi.Extension == ".lsp")
                lvwSelectFiles.AllowDrop = true;
        }

        private void lvwSelectFiles_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            lvwSelectFiles.AllowDrop = false;
        }

        /// <summary>
        /// Also turns dropping back on when the mouse leaves the list outside a drag.
        /// </summary>
        private void lvwProcessFiles_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.lvwProcessFiles.AllowDrop == false)
            {
                this.lvwProcessFiles.AllowDrop = true;
            }
        }

        /// <summary>
        /// Like the SaveOnClose boxes, sets the script's ExitOnFinish and reports the save state
        /// without rebuilding the preview.
        /// </summary>
        private void ckxCloseOnFinish_Checked(object sender, RoutedEventArgs e)
        {
            ScriptCollection.ExitOnFinish = true;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        private void ckxCloseOnFinish_Unchecked(object sender, RoutedEventArgs e)
        {
            ScriptCollection.ExitOnFinish = false;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
        }

        /// <summary>
        /// Saves the collection, commands and file collection only when IsClosing was set, for
        /// example through Close(true). An unload while the control stays in use saves nothing.
        /// </summary>
        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (IsClosing)
            {
                scriptCommandListBox.IsClosing = true;
                Settings.Default.ScriptCollection = this.ScriptCollection;
                Settings.Default.Commands = Operations;
                SavePreviousFiles();
                Settings.Default.Save();
            }
        }



        private void acbAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        /// <summary>
        /// Shows the script when the preview becomes available; otherwise reports readiness as the
        /// tab's current IsEnabled.
        /// </summary>
        private void tabPreview_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.PreviewEnabled)
            {
                this.tbPreview.Text = this.ScriptCollection.Script;
            }
            else
            {
                if (this.OnScriptIsReadyChanged != null)
                {
                    ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                    ea.ScriptIsReady = this.tabPreview.IsEnabled;
                    this.OnScriptIsReadyChanged.Invoke(this, ea);
                }
            }

        }

        /// <summary>
        /// Reports HasScript whenever the processing tab's enabled state changes; exceptions from
        /// the handlers are ignored.
        /// </summary>
        private void tabProcessing_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (this.OnScriptIsReadyChanged != null)
                {
                    ScriptEditorUIEventHandlerArgs ea = new ScriptEditorUIEventHandlerArgs();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnScriptIsReadyChanged.Invoke(this, ea);
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the list box's ExitOnFinish box to the script and rebuilds the preview, so the
        /// script text shows the change.
        /// </summary>
        private void scriptCommandListBox_OnExitOnFinishChecked(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCollection.ExitOnFinish = true;
            this.RefreshPreview();

        }

        private void scriptCommandListBox_OnExitOnFinishUnchecked(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCollection.ExitOnFinish = false;
            this.RefreshPreview();
        }

        private void scriptCommandListBox_OnSaveOnCloseChecked(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCollection.SaveOnClose = true;
            this.RefreshPreview();
        }

        private void scriptCommandListBox_OnSaveOnCloseUnchecked(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCollection.SaveOnClose = false;
            this.RefreshPreview();
        }

        /// <summary>
        /// Does nothing while ScriptCollection.IsLoadingScript is true, so commands added during a
        /// script load raise no events from here. Otherwise the sending collection becomes
        /// Operations.
        /// </summary>
        private void scriptCommandListBox_OnCommandAdded(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            if (ScriptCollection.IsLoadingScript == false)
            {
                ScriptCommands cc = (ScriptCommands)sender;
                this.Operations = cc;
                if (this.OnSaveStateChanged != null)
                {
                    ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                    ea.DataObject = this.ScriptCollection;
                    // The file count falls back to 0 when FileList is null, here and in the edit
                    // handler.
                    ea.Count = this.ScriptCollection.FileList == null ? 0 : this.ScriptCollection.FileList.Count();
                    ea.ScriptIsReady = this.HasScript;
                    this.OnSaveStateChanged.Invoke(this, ea);
                }
                this.RefreshPreview();
            }
        }

        /// <summary>
        /// Edits, moves and removals each report the save state with the script's file count and
        /// HasScript, then rebuild the preview.
        /// </summary>
        private void scriptCommandListBox_OnCommandEdited(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCommands cc = (ScriptCommands)sender;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList == null ? 0 : this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
            this.RefreshPreview();
        }

        private void scriptCommandListBox_OnCommandPositionChanged(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCommands cc = (ScriptCommands)sender;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
            this.RefreshPreview();
        }

        private void scriptCommandListBox_OnCommandRemoved(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCommands cc = (ScriptCommands)sender;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
            this.RefreshPreview();
        }

        private void scriptCommandListBox_OnCommandsRemoved(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCommands cc = (ScriptCommands)sender;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count();
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
            this.RefreshPreview();
        }

        /// <summary>
        /// The sender is the list box's updated suggestion list; it replaces the saved command
        /// autocomplete and is saved at once.
        /// </summary>
        private void scriptCommandListBox_OnCommandAutoCompleteRemoved(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            StringCollection ss = (StringCollection)sender;
            AutoComplete.Default.CommandAutoComplete = ss;
            AutoComplete.Default.Save();
        }

        /// <summary>
        /// Forwards to UserControl_Unloaded, so an unload of the inner list box saves state under
        /// the same IsClosing condition.
        /// </summary>
        private void scriptCommandListBox_OnControlUnloaded(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCommandListBoxRoutedEventHandlerArgs ea = new ScriptCommandListBoxRoutedEventHandlerArgs();
            UserControl_Unloaded(sender, ea);
        }

        private void lvwProcessFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnRemoveSelected.IsEnabled = this.lvwProcessFiles.SelectedItems.Count > 0;
        }

        private void btnAddAll_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void btnRemoveAll_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        /// <summary>
        /// Opens the help location chosen in the constructor, either the web page or the local
        /// file, with no parent window.
        /// </summary>
        private void cmdHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFile);
        }

        private void cmdClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void cmdClear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void cmdHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        /// <summary>
        /// Attaches the ScriptCollection, command and list box handlers, copies the list box's
        /// SaveOnClose into SaveCurrentDrawing, and builds the preview. The SettingChanging handler
        /// is attached only when no commands were saved before.
        /// </summary>
        private void ctlScriptEditorUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.Commands == null)
            {
                Settings.Default.Commands = new ScriptCommands();
                Settings.Default.SettingChanging +=
                    new SettingChangingEventHandler(ScriptEditorUI_SettingChanging);
            }


            Operations = scriptCommandListBox.Commands;

            ScriptCollection.OnScriptObjectAdded +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnScriptObjectAdded);

            ScriptCollection.OnScriptObjectRemoved +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnScriptObjectRemoved);
            ScriptCollection.OnScriptFileLoaded +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnScriptFileLoaded);
            ScriptCollection.OnScriptFileLoading +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnScriptFileLoading);
            ScriptCollection.OnScriptCollectionLoaded +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnScriptCollectionLoaded);
            ScriptCollection.OnLispCommandFound +=
                new ScriptCollectionEventHandler(_ScriptCollection_OnLispCommandFound);

            Operations.OnCommandAdded +=
                new ScriptOperationEventHandler(_Operations_OnOperationAdded);
            Operations.OnCommandEdited +=
                new ScriptOperationEventHandler(_Operations_OnOperationEdited);
            Operations.OnCommandOrderChanged +=
                new ScriptOperationEventHandler(_Operations_OnOperationOrderChanged);
            Operations.OnCommandRemoved +=
                new ScriptOperationEventHandler(_Operations_OnOperationRemoved);
            Operations.OnCommandsLoaded +=
                new ScriptOperationEventHandler(_Operations_OnOperationsLoaded);

            scriptCommandListBox.CommandAutoComplete = AutoComplete.Default.CommandAutoComplete;

            scriptCommandListBox.OnCommandTypeSelectionChanged +=
                new ScriptCommandsListBoxRoutedEventHandler(scriptCommandListBox_OnCommandTypeSelectionChanged);
            scriptCommandListBox.OnSaveOnCloseChecked += scriptCommandListBox_OnSaveOnCloseChecked;
            scriptCommandListBox.OnSaveOnCloseUnchecked += scriptCommandListBox_OnSaveOnCloseUnchecked;
            scriptCommandListBox.OnExitOnFinishChecked += scriptCommandListBox_OnExitOnFinishChecked;
            scriptCommandListBox.OnExitOnFinishUnchecked += scriptCommandListBox_OnExitOnFinishUnchecked;
            scriptCommandListBox.OnCommandAdded += scriptCommandListBox_OnCommandAdded;
            scriptCommandListBox.OnCommandEdited += scriptCommandListBox_OnCommandEdited;
            scriptCommandListBox.OnCommandRemoved += scriptCommandListBox_OnCommandRemoved;
            scriptCommandListBox.OnCommandsCleared += scriptCommandListBox_OnCommandsCleared;
            scriptCommandListBox.OnCommandAutoCompleteRemoved += scriptCommandListBox_OnCommandAutoCompleteRemoved;
            scriptCommandListBox.OnControlUnloaded += scriptCommandListBox_OnControlUnloaded;

            // SaveCurrentDrawing takes its starting value from the list box's SaveOnClose box.
            ScriptCollection.SaveCurrentDrawing = scriptCommandListBox.SaveOnClose;

            this.tabProcessing.IsEnabled = true;
            this.RefreshPreview();
        }

        /// <summary>
        /// Runs before a script loads. It stores Arrow in _cursor, resets the editor, then shows
        /// Wait; _ScriptCollection_OnScriptFileLoaded restores _cursor when the load ends. Wait is
        /// set after ResetScript because the refreshes inside it finish with the arrow cursor.
        /// </summary>
        void _ScriptCollection_OnScriptFileLoading(object sender, ScriptCollectionEventArgs e)
        {
            _cursor = Cursors.Arrow;
            ResetScript();
            this.Cursor = Cursors.Wait;
        }

        void ScriptEditorUI_SettingChanging(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        /// <summary>
        /// Stores the file collection, then saves all settings once more.
        /// </summary>
        public void Save()
        {
            SavePreviousFiles();
            Settings.Default.Save();
        }

        private void lvwSelectFiles_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void lvwSelectFiles_GotFocus(object sender, RoutedEventArgs e)
        {
            // Detached first, so each button keeps one Click handler however often the list
            // gains focus.
            this.btnAddAll.Click -= new RoutedEventHandler(btnAddAll_Click);
            this.btnAddSelected.Click -= new RoutedEventHandler(btnAddSelected_Click);
            this.btnAddAll.Click += new RoutedEventHandler(btnAddAll_Click);
            this.btnAddSelected.Click += new RoutedEventHandler(btnAddSelected_Click);
        }

        private void lvwProcessFiles_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        private void lvwProcessFiles_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch { }
        }

        /// <summary>
        /// Clears the files and the folder, then saves the now empty selection; failures are
        /// ignored.
        /// </summary>
        private void btClearFolders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ResetFileSelection();
                this.SaveFileList();
            }
            catch { }
        }

        /// <summary>
        /// After the list box clears its commands, reports the save state and refreshes the command
        /// list and the preview.
        /// </summary>
        private void scriptCommandListBox_OnCommandsCleared(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e)
        {
            ScriptCommands cc = (ScriptCommands)sender;
            if (this.OnSaveStateChanged != null)
            {
                ScriptEditorUIRoutedEventHandlerArgs ea = new ScriptEditorUIRoutedEventHandlerArgs();
                ea.DataObject = this.ScriptCollection;
                ea.Count = this.ScriptCollection.FileList.Count() ;
                ea.ScriptIsReady = this.HasScript;
                this.OnSaveStateChanged.Invoke(this, ea);
            }
            this.RefreshOperations();
            this.RefreshPreview();
        }

        /// <summary>
        /// Appends names to FileList only when they are not already there; it never removes one
        /// from it. SelectedFileList is rebuilt from the current selection. Entries are keyed by
        /// file name alone, so drawings with the same name in two folders share one entry.
        /// </summary>
        void SaveFileList()
        {
            foreach (FileObject fo in this._FileSystemList.FileList)
            {
                if (Settings.Default.FileList == null)
                {
                    Settings.Default.FileList = new StringCollection();
                    Settings.Default.Save();
                }
                if (Settings.Default.FileList.IndexOf(fo.FileName) < 0)
                {
                    Settings.Default.FileList.Add(fo.FileName);
                }
            }
            // When SelectedFileList is null and nothing is selected, it stays null, because it is
            // created only inside the loop.
            if (Settings.Default.SelectedFileList != null)
                Settings.Default.SelectedFileList.Clear();
            foreach (FileObject fo in this._FileSystemList.Selectedfiles)
            {
                if (Settings.Default.SelectedFileList == null)
                {
                    Settings.Default.SelectedFileList = new StringCollection();
                    Settings.Default.Save();
                }
                if (Settings.Default.SelectedFileList.IndexOf(fo.FileName) < 0)
                {
                    Settings.Default.SelectedFileList.Add(fo.FileName);
                }

            }
            // Stores the collection reference and saves both name lists together with the
            // selection flags.
            Settings.Default.FileCollection = this._FileSystemList;
            Settings.Default.Save();
        }

        /// <summary>
        /// This method notifies anyone interested in the event
        /// that a property has changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // Exceptions thrown by any handler are swallowed, so a failing handler never reaches
            // the caller.
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch { }
        }

        /// <summary>
        /// Sends a HEAD request for the help page with redirects turned off. It returns true when
        /// GetResponse returns and false on a WebException. The request blocks, and each read sends
        /// a new one.
        /// </summary>
        public static bool OnlineHelpAvailable
        {
            get
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(@"http://help.example/manuals/scripteditor/online_help/functions.htm");
                req.AllowAutoRedirect = false;
                req.Method = "HEAD";
                //Get the response  
                Boolean bResult = false;
                try
                {
                    WebResponse response = req.GetResponse();
                    response.Close();
                    bResult = true;
                }
                catch (WebException)
                {
                    bResult = false;
                }
                return bResult;
            }

        }
    }
    #endregion
}
