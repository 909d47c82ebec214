/*
 * Edits three ordered lists of script commands (startup, drawing and close) held in the persisted
 * Settings.Default.Commands object and shown in three ListViews inside expanders that open one at
 * a time. Text typed or picked in the autocomplete box goes through ProcessCommandLine, which
 * chooses between AddOperation and EditOperation. A .lsp file that defines a "(defun c:" function
 * first shows a function list, and hiding that list completes the add or edit. Shared fields track
 * the list that has focus, the command being edited, a pending new command and a SkipEvent flag
 * that mutes focus and selection handlers during changes made in code. After each change,
 * RefreshOperations rebinds the lists and the control raises its own events for the host.
 */
namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Controls {
    using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
    using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
    using BrasaTro.Support;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    
    public partial class ScriptCommandListBox : UserControl {
        
        /// <summary>
        /// Raised by the matching checkbox handler with the checkbox as sender and empty arguments;
        /// none of the four checkbox events writes the SaveOnClose or ExitOnFinish setting itself.
        /// </summary>
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnSaveOnCloseChecked;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnExitOnFinishChecked;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnSaveOnCloseUnchecked;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnExitOnFinishUnchecked;
        
        /// <summary>
        /// Raised by AddOperation with Commands as sender, and also forwarded from
        /// Commands.OnCommandAdded through DrawingCommands_OnOperationAdded with that event's own
        /// sender and data.
        /// </summary>
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandAdded;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandEdited;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandRemoved;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandsCleared;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandPositionChanged;
        
        /// <summary>
        /// Raised after Delete removes a suggestion from the open drop-down; the sender is the
        /// autocomplete string collection, not this control.
        /// </summary>
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandAutoCompleteRemoved;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnControlUnloaded;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandsListBoxRoutedEventHandler OnCommandTypeSelectionChanged;
        
        /// <summary>
        /// True after a double-click or Return on a list row. ProcessCommandLine takes the edit
        /// path only when this is set and _scActiveCommand is not null, and it clears the flag
        /// after each add or edit.
        /// </summary>
        private bool bEditCommand;
        
        private bool _bLicenseIsValid;
        
        internal System.Windows.Controls.ListView _lvwActiveCommands;
        
        /// <summary>
        /// Index of the last row chosen in a command list, stored by the selection handler.
        /// ProcessCommandLine derives insert positions from it, and the Delete key path restores it
        /// as the selection after removing rows.
        /// </summary>
        internal int _iActiveItemIndex;
        
        /// <summary>
        /// The command being edited or acted on; set from the selection, from double-click, Return
        /// or Edit, and cleared after each processed entry or Escape.
        /// </summary>
        internal BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scActiveCommand;
        
        /// <summary>
        /// Section that new commands go into; kept in step with _lvwActiveCommands by the focus
        /// handlers and by GetLispCommands.
        /// </summary>
        internal BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.CommandType _ActiveCommandType;
        
        /// <summary>
        /// Holds the context menu item count as last seen when the menu opened.
        /// </summary>
        internal int iContextMenuItemCount;
        
        internal int iLispMenuItemsCount;
        
        /// <summary>
        /// Context menu items filled in on Loaded from positions 3, 4 and 5 of the drawing list's
        /// menu. Each expander handler hides the item for its own section so a command cannot be
        /// moved to the section it is already in.
        /// </summary>
        internal System.Windows.Controls.MenuItem _mniMoveToStartup;
        
        internal System.Windows.Controls.MenuItem _mniMoveToDrawings;
        
        internal System.Windows.Controls.MenuItem _mniMoveToFinish;
        
        internal string sHelpFile;
        
        /// <summary>
        /// Backing field for IsClosing, which decides whether unloading saves the settings.
        /// </summary>
        private bool _bIsClosing;
        
        private BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommands _Commands;
        
        private string _sHeader;
        
        /// <summary>
        /// Function names offered by the pending .lsp file, used as the ItemsSource of the function
        /// list.
        /// </summary>
        private System.Collections.Specialized.StringCollection _LispCommands;
        
        /// <summary>
        /// Command being built from a .lsp file while its function is still to be picked; it
        /// survives between GetLispCommands and the later add, and is cleared once that add is done
        /// or Escape cancels it.
        /// </summary>
        private BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scNewCommand;
        
        /// <summary>
        /// Set only while Escape hides the function list, so the visibility handler ignores that
        /// hide and nothing is added.
        /// </summary>
        private bool LispCommandCancelled;
        
        /// <summary>
        /// While true, the focus and selection handlers return at once. Code that removes rows or
        /// rebinds lists sets it so the stored index and active list are not overwritten midway.
        /// </summary>
        internal bool SkipEvent;
        
        /// <summary>
        /// "Function" submenu rebuilt each time the context menu opens for a .lsp command; while it
        /// still has items the opening handler returns early, so the closing handler must clear it.
        /// </summary>
        internal System.Windows.Controls.MenuItem mniLispCommands = new System.Windows.Controls.MenuItem();
        
        internal System.Windows.Controls.Separator _separator = new System.Windows.Controls.Separator();
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandListBoxEventHandler OnLispCommandsFound;
        
        public event BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandListBoxEventHandler OnCommandsRefreshed;
        
        /// <summary>
        /// Loads the shared command set from settings, creating and saving an empty one on first
        /// use, then tags the lists and starts on the drawing section.
        /// </summary>
        public ScriptCommandListBox() {
            if ((BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Commands == null)) {
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Commands = new BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommands();
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Save();
            }
            this.Commands = BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Commands;
            // Any exception from building the XAML is swallowed, so the named elements used next
            // must exist or the constructor throws at the first one that is null.
            try {
                this.InitializeComponent();
            }
            catch (System.Exception) {
            }
            // Each list carries its section in Tag; the selection handler and GetLispCommands cast
            // Tag back to CommandType, so every list must keep one.
            this.lvwDrawingCommands.Tag = CommandType.Drawings;
            this.lvwStartCommands.Tag = CommandType.Startup;
            this.lvwCloseCommands.Tag = CommandType.Close;
            // The command set's events are forwarded as this control's events; these subscriptions
            // stay on the object assigned here even if the Commands property is later replaced.
            this.Commands.OnCommandAdded += new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptOperationEventHandler(this.DrawingCommands_OnOperationAdded);
            this.Commands.OnCommandsCleared += new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptOperationEventHandler(this.Commands_OnOperationCleared);
            this.Commands.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.Commands_PropertyChanged);
            this.Commands.OnCommandOrderChanged += new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptOperationEventHandler(this.Commands_OnCommandOrderChanged);
            this.sHelpFile = "ScriptEditor.chm";
            this.expDrawings.IsExpanded = true;
            this._ActiveCommandType = CommandType.Drawings;
            this._lvwActiveCommands = this.lvwDrawingCommands;
        }
        
        /// <summary>
        /// Writes each row's position in the active list into the matching command's ExecuteOrder,
        /// looked up through the Commands indexer by its Command text. Orders start at 0: rows X,
        /// Y, Z get 0, 1 and 2.
        /// </summary>
        private void UpdateExecuteOrder() {
            int iItem = 0;
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scCommand = null;
            for (iItem = 0; (iItem < this._lvwActiveCommands.Items.Count); iItem = (iItem + 1)) {
                _scCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.Items[iItem]));
                this.Commands[_scCommand.Command].ExecuteOrder = iItem;
            }
        }
        
        /// <summary>
        /// Reacts to a command being moved between sections by opening the target expander and
        /// making its list active. Other move types leave the active list as it is.
        /// </summary>
        private void Commands_OnCommandOrderChanged(object sender, ScriptOperationEventArgs e) {
            ItemMoveType _moveType = default(ItemMoveType);
            try {
                _moveType = e.ItemMoveType;
                switch (_moveType) {
                    case ItemMoveType.MoveToStart:
                        this.expStart.IsExpanded = true;
                        this._lvwActiveCommands = this.lvwStartCommands;
                        break;
                    case ItemMoveType.MoveToDrawings:
                        this.expDrawings.IsExpanded = true;
                        this._lvwActiveCommands = this.lvwDrawingCommands;
                        break;
                    case ItemMoveType.MoveToClose:
                        this.expFinish.IsExpanded = true;
                        this._lvwActiveCommands = this.lvwCloseCommands;
                        break;
                    default:
                        break;
                }
                // Scrolling is queued at Loaded priority so it runs after the list has been
                // rebuilt and laid out; it does nothing when no row is selected.
                System.Windows.Threading.DispatcherOperation _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, ((Action)(() => {
                    if ((this._lvwActiveCommands.SelectedIndex >= 0)) {
                        this._lvwActiveCommands.ScrollIntoView(this._lvwActiveCommands.Items[this._lvwActiveCommands.SelectedIndex]);
                    }
                })));
            }
            catch (System.Exception ex) {
                // Any failure here is shown to the user in a message box instead of being
                // swallowed like in most other handlers.
                System.Windows.MessageBox.Show(ex.Message);
            }
            
        }
        
        private void Commands_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        }
        
        /// <summary>
        /// Copies DataObject and ScriptIsReady from the command set's arguments into a routed-style
        /// argument object; nothing is built when no one has subscribed.
        /// </summary>
        private void Commands_OnOperationCleared(object sender, ScriptOperationEventArgs e) {
            if ((this.OnCommandsCleared != null)) {
                ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                _scriptArgs.DataObject = e.DataObject;
                _scriptArgs.ScriptIsReady = e.ScriptIsReady;
                this.OnCommandsCleared(sender, _scriptArgs);
            }
        }
        
        private void DrawingCommands_OnOperationAdded(object sender, ScriptOperationEventArgs e) {
            if ((this.OnCommandAdded != null)) {
                ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                _scriptArgs.DataObject = e.DataObject;
                _scriptArgs.ScriptIsReady = e.ScriptIsReady;
                this.OnCommandAdded(sender, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Shows the function names carried in DataObject as a StringCollection in a modal window
        /// sized to the width of the autocomplete box and placed at its height.
        /// </summary>
        private void _Operations_OnLispCommandsFound(object sender, ScriptOperationEventArgs e) {
            lvLispCommands _commandView = new lvLispCommands();
            _commandView.DataSource = ((System.Collections.Specialized.StringCollection)(e.DataObject));
            _commandView.Top = this.acbOperation.ActualHeight;
            _commandView.Width = this.acbOperation.ActualWidth;
            _commandView.ShowDialog();
        }
        
        /// <summary>
        /// The selected command is remembered because ChangeCommandIndex ends with
        /// RefreshOperations, which rebinds the lists; reselecting afterwards keeps the moved row
        /// highlighted. With no selection the exception is swallowed and nothing happens.
        /// </summary>
        private void btnMoveTop_Click(object sender, System.Windows.RoutedEventArgs e) {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scTempCommand = null;
            try {
                _scTempCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                this.ChangeCommandIndex(ItemMoveType.MoveToTop);
                this._lvwActiveCommands.SelectedItem = _scTempCommand;
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Same pattern as Move Top: remember the selection, move by one place up, reselect.
        /// </summary>
        private void btnMoveUp_Click(object sender, System.Windows.RoutedEventArgs e) {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scTempCommand = null;
            try {
                _scTempCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                this.ChangeCommandIndex(ItemMoveType.MoveUp);
                this._lvwActiveCommands.SelectedItem = _scTempCommand;
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Same pattern as Move Top: remember the selection, move by one place down, reselect.
        /// </summary>
        private void btnMoveDown_Click(object sender, System.Windows.RoutedEventArgs e) {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scTempCommand = null;
            try {
                _scTempCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                this.ChangeCommandIndex(ItemMoveType.MoveDown);
                this._lvwActiveCommands.SelectedItem = _scTempCommand;
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Same pattern as Move Top: remember the selection, move to the end, reselect.
        /// </summary>
        private void btnMovebottom_Click(object sender, System.Windows.RoutedEventArgs e) {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scTempCommand = null;
            try {
                _scTempCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                this.ChangeCommandIndex(ItemMoveType.MoveToBottom);
                this._lvwActiveCommands.SelectedItem = _scTempCommand;
            }
            catch {
            }
            
        }
        
        private void btnMoveTop_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
        }
        
        private void btnMoveBottom_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
        }
        
        /// <summary>
        /// Switches the active section to startup. The old list's selection is cleared first so
        /// only one list shows a selected row, and the header text follows the section. The event
        /// carries empty arguments; listeners read the new state from the control.
        /// </summary>
        private void lvwStartCommands_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if (this.SkipEvent) {
                return;
            }
            this._lvwActiveCommands.SelectedItem = null;
            this._lvwActiveCommands = this.lvwStartCommands;
            this._ActiveCommandType = ScriptEditor.Configuration.CommandType.Startup;
            this.Header = "Start Up Commands";
            if ((this.OnCommandTypeSelectionChanged != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnCommandTypeSelectionChanged(sender, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Same switch as the startup handler, for the drawing section.
        /// </summary>
        private void lvwDrawingCommands_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if (this.SkipEvent) {
                return;
            }
            this._lvwActiveCommands.SelectedItem = null;
            this._lvwActiveCommands = this.lvwDrawingCommands;
            this._ActiveCommandType = ScriptEditor.Configuration.CommandType.Drawings;
            this.Header = "Drawing Commands";
            if ((this.OnCommandTypeSelectionChanged != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnCommandTypeSelectionChanged(sender, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Same switch as the startup handler, for the close section; every branch sets Close.
        /// </summary>
        private void lvwFinishCommands_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if (this.SkipEvent) {
                return;
            }
            this._lvwActiveCommands.SelectedItem = null;
            this._lvwActiveCommands = this.lvwCloseCommands;
            this._ActiveCommandType = ScriptEditor.Configuration.CommandType.Close;
            if ((this._lvwActiveCommands.ItemsSource == null)) {
                this._ActiveCommandType = ScriptEditor.Configuration.CommandType.Close;
            }
            else {
                this._ActiveCommandType = ScriptEditor.Configuration.CommandType.Close;
            }
            this.Header = "Close Drawing Commands";
            if ((this.OnCommandTypeSelectionChanged != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnCommandTypeSelectionChanged(sender, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Keeps the move buttons and the stored command and index in step with the selection. Tag
        /// is read before the SkipEvent check, so every list routed here must carry a CommandType
        /// Tag.
        /// </summary>
        private void _lvwActiveCommands_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            System.Windows.Controls.ListView _ListView = null;
            CommandType _CommandType = CommandType.Drawings;
            _ListView = ((System.Windows.Controls.ListView)(sender));
            _CommandType = ((CommandType)(_ListView.Tag));
            if (this.SkipEvent) {
                return;
            }
            // A null selection, for example after a switch of section, disables the top and bottom
            // buttons and leaves _iActiveItemIndex at its old value.
            if ((this._lvwActiveCommands.SelectedItem == null)) {
                // The ListBox has lost focus;
                this.btnMoveTop.IsEnabled = false;
                this.btnMoveBottom.IsEnabled = false;
                return;
            }
            if ((_ListView.ItemsSource != null)) {
                this._scActiveCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(_ListView.SelectedItem));
                this._iActiveItemIndex = _ListView.SelectedIndex;
            }
            // Startup rows cannot go above the first row and close rows cannot go below the last.
            // In a close list of 3, selecting index 2 gives 2 < 2, false, so Move Bottom is
            // disabled. Drawing rows may always move both ways.
            switch (_CommandType) {
                case ScriptEditor.Configuration.CommandType.Startup:
                    this.btnMoveTop.IsEnabled = (_ListView.SelectedIndex != 0);
                    this.btnMoveBottom.IsEnabled = true;
                    break;
                case ScriptEditor.Configuration.CommandType.Drawings:
                    this.btnMoveBottom.IsEnabled = true;
                    this.btnMoveTop.IsEnabled = true;
                    break;
                case ScriptEditor.Configuration.CommandType.Close:
                    this.btnMoveTop.IsEnabled = true;
                    this.btnMoveBottom.IsEnabled = (_ListView.SelectedIndex < (_ListView.Items.Count - 1));
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Entering an empty box clears the list selection, so the next entry is taken as new
        /// rather than placed relative to a selected row.
        /// </summary>
        private void acbOperation_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.acbOperation.Text == "")) {
                this._lvwActiveCommands.SelectedItem = null;
            }
        }
        
        /// <summary>
        /// Fills the drop-down in one of two modes. Text containing ".lsp" is treated as a path.
        /// Other text shows every stored command suggestion, sorted. Any exception is written to
        /// the console and the drop-down is left unchanged.
        /// </summary>
        private void acbOperation_Populating(object sender, System.Windows.Controls.PopulatingEventArgs e) {
            string _Filter = null;
            System.Collections.Generic.List<string> _dirList = default(System.Collections.Generic.List<string>);
            string _Path = null;
            string[] _directories = null;
            int iLst = 0;
            string _LspPath = null;
            string[] _LspFiles = default(string[]);
            int index = 0;
            string f = null;
            System.Collections.Generic.List<string> _cmdList = default(System.Collections.Generic.List<string>);
            System.Collections.Specialized.StringCollection _autoComplete = null;
            try {
                _Filter = this.acbOperation.Text;
                if (_Filter.Contains(".lsp")) {
                    _dirList = new System.Collections.Generic.List<string>();
                    // A one-letter filter that does not start with a backslash is turned into a
                    // drive root, so "C" becomes "C:\".
                    if (!(_Filter.StartsWith(@"\"))) {
                        if ((_Filter.Length == 1)) {
                            _Filter = (_Filter + @":\");
                        }
                    }
                    _Path = new System.IO.DirectoryInfo(_Filter).FullName;
                    // For an existing folder each immediate subfolder adds its .lsp files, or the
                    // subfolder itself when it has none. Subfolder A with x.lsp and y.lsp plus an
                    // empty B gives A\x.lsp, A\y.lsp, B before sorting.
                    if (System.IO.Directory.Exists(_Path)) {
                        _directories = System.IO.Directory.GetDirectories(_Path, "*", System.IO.SearchOption.TopDirectoryOnly);
                        for (iLst = 0; (iLst < _directories.Length); iLst = (iLst + 1)) {
                            _LspPath = _directories[iLst];
                            if (_LspPath.StartsWith(_Path, StringComparison.CurrentCultureIgnoreCase)) {
                                _LspFiles = System.IO.Directory.GetFiles(_LspPath, "*.lsp", System.IO.SearchOption.TopDirectoryOnly);
                                if ((_LspFiles.Length == 0)) {
                                    _dirList.Add(_LspPath);
                                }
                                else {
                                    for (index = 0; (index < _LspFiles.Length); index = (index + 1)) {
                                        f = _LspFiles[index];
                                        _dirList.Add(f);
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // When the path is not an existing folder, the current suggestions are
                        // re-sorted and shown again; a null ItemsSource there ends in the catch
                        // below.
                        _dirList = ((System.Collections.Generic.List<string>)(this.acbOperation.ItemsSource));
                    }
                    _dirList.Sort();
                    this.acbOperation.ItemsSource = _dirList;
                    this.acbOperation.PopulateComplete();
                }
                else {
                    // The suggestion store can be null on first use; an empty one is created
                    // through the property, which writes it to AutoComplete.Default.
                    if ((this.CommandAutoComplete == null)) {
                        this.CommandAutoComplete = new System.Collections.Specialized.StringCollection();
                    }
                    _autoComplete = this.CommandAutoComplete;
                    _cmdList = new System.Collections.Generic.List<string>();
                    foreach (string item in _autoComplete) {
                        _cmdList.Add(item);
                    }
                    _cmdList.Sort();
                    this.acbOperation.ItemsSource = _cmdList;
                    this.acbOperation.PopulateComplete();
                }
            }
            catch (System.Exception e1) {
                System.Console.WriteLine(e1.Message);
            }
            
        }
        
        /// <summary>
        /// Return adds or edits the typed text. The modifier keys choose where a new command goes,
        /// by way of the ItemResult values: Ctrl+Shift Skipped, Shift Warning, Ctrl Error, none Ok.
        /// </summary>
        private void acbOperation_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            Key Key = default(Key);
            int iSelectedIndex = 0;
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            Key = e.Key;
            switch (Key) {
                case System.Windows.Input.Key.Return:
                    // Ctrl+Shift is tested before Shift alone, or the Shift branch would take that
                    // key press as well.
                    if (((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)) {
                        if (((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)) {
                            this.ProcessCommandLine(ItemResult.Skipped);
                            return;
                        }
                    }
                    if (((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)) {
                        // Process Shift+Return;
                        this.ProcessCommandLine(ItemResult.Warning);
                        return;
                    }
                    if (((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)) {
                        this.ProcessCommandLine(ItemResult.Error);
                        return;
                    }
                    // Process Return;
                    this.ProcessCommandLine(ItemResult.Ok);
                    break;
                // Escape empties the box and forgets the active command, so the next Return adds
                // instead of editing.
                case System.Windows.Input.Key.Escape:
                    // Clear the text;
                    this.acbOperation.Text = "";
                    this._scActiveCommand = null;
                    break;
                // With the drop-down open, Delete removes the highlighted suggestion from the
                // stored list. SkipEvent is held true for the whole step so the selection change
                // this causes is ignored.
                case System.Windows.Input.Key.Delete:
                    if (this.acbOperation.IsDropDownOpen) {
                        this.SkipEvent = true;
                        iSelectedIndex = this.CommandAutoComplete.IndexOf(((string)(this.acbOperation.SelectedItem)));
                        this.CommandAutoComplete.Remove(((string)(this.acbOperation.SelectedItem)));
                        try {
                            // The index is read before the decrement, so the entry now at the
                            // removed spot is selected. Removing index 1 from a, b, c selects c;
                            // removing the last entry throws here and the selection becomes null.
                            this.acbOperation.SelectedItem = this.CommandAutoComplete[iSelectedIndex--];
                        }
                        catch {
                            this.acbOperation.SelectedItem = null;
                        }
                        
                        if ((this.OnCommandAutoCompleteRemoved != null)) {
                            _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                            _scriptArgs.ScriptIsReady = true;
                            _scriptArgs.Count = this._lvwActiveCommands.Items.Count;
                            this.OnCommandAutoCompleteRemoved(this.CommandAutoComplete, _scriptArgs);
                        }
                        this.SkipEvent = false;
                    }
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// The Add button is enabled only while the box holds text.
        /// </summary>
        private void acbOperation_TextChanged(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.btnAddOperation.IsEnabled = (this.acbOperation.Text != "");
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Same position rules as Return in the box. Ctrl+Shift needs both bits and is checked
        /// first; after that, any Shift bit gives Warning and any Control bit gives Error.
        /// Otherwise the command goes to the end.
        /// </summary>
        private void btnAddOperation_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (((((int)(System.Windows.Input.Keyboard.Modifiers)) 
                        & ((int)(System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift)))  
                        == ((int)(System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift)))) {
                this.ProcessCommandLine(ItemResult.Skipped);
                return;
            }
            if (((((int)(System.Windows.Input.Keyboard.Modifiers)) 
                        & ((int)(System.Windows.Input.ModifierKeys.Shift)))  
                        > 0)) {
                this.ProcessCommandLine(ItemResult.Warning);
                return;
            }
            if (((((int)(System.Windows.Input.Keyboard.Modifiers)) 
                        & ((int)(System.Windows.Input.ModifierKeys.Control)))  
                        > 0)) {
                this.ProcessCommandLine(ItemResult.Error);
                return;
            }
            this.ProcessCommandLine(ItemResult.Ok);
        }
        
        /// <summary>
        /// Uses the Windows Forms file dialog limited to existing .lsp files. The chosen path is
        /// only placed in the box; it is added by a later Return or Add click.
        /// </summary>
        private void btnSelectFile_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Forms.OpenFileDialog openFileDialog = default(System.Windows.Forms.OpenFileDialog);
            openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = "Select Lisp file";
            openFileDialog.AddExtension = true;
            openFileDialog.AutoUpgradeEnabled = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.DefaultExt = ".lsp";
            openFileDialog.Filter = "Lisp Files (*.lsp)|*.lsp";
            if ((openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)) {
                this.acbOperation.Text = openFileDialog.FileName;
            }
        }
        
        /// <summary>
        /// The checkbox handlers only raise events, with the checkbox as sender; storing the values
        /// is left to the SaveOnClose and ExitOnFinish properties.
        /// </summary>
        private void chkSaveOnClose_Checked(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if ((this.OnSaveOnCloseChecked != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnSaveOnCloseChecked(this.chkSaveOnClose, _scriptArgs);
            }
        }
        
        private void chkSaveOnClose_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if ((this.OnSaveOnCloseUnchecked != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnSaveOnCloseUnchecked(this.chkSaveOnClose, _scriptArgs);
            }
        }
        
        private void chkExitOnFinish_Checked(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if ((this.OnExitOnFinishChecked != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnExitOnFinishChecked(this.chkExitOnFinish, _scriptArgs);
            }
        }
        
        private void chkExitOnFinish_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if ((this.OnExitOnFinishUnchecked != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                this.OnExitOnFinishUnchecked(this.chkExitOnFinish, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Keeps only one section open. The move buttons are disabled until a row is picked, and
        /// the focus handler is called directly so the active list switches even if Focus does not
        /// fire GotFocus. The startup section hides its own move-to-startup item.
        /// </summary>
        private void expStart_Expanded(object sender, System.Windows.RoutedEventArgs e) {
            this.expDrawings.IsExpanded = false;
            this.expFinish.IsExpanded = false;
            this.btnMoveTop.IsEnabled = false;
            this.btnMoveBottom.IsEnabled = false;
            this.lvwStartCommands.Focus();
            this.lvwStartCommands_GotFocus(sender, e);
            this._mniMoveToStartup.Visibility = System.Windows.Visibility.Collapsed;
            this._mniMoveToDrawings.Visibility = System.Windows.Visibility.Visible;
            this._mniMoveToFinish.Visibility = System.Windows.Visibility.Visible;
        }
        
        /// <summary>
        /// Same as the startup expander, for the drawing section. The try absorbs the null
        /// reference raised if this runs before Loaded has filled the menu-item fields.
        /// </summary>
        private void expDrawings_Expanded(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.expStart.IsExpanded = false;
                this.expFinish.IsExpanded = false;
                this.btnMoveTop.IsEnabled = false;
                this.btnMoveBottom.IsEnabled = false;
                this.lvwDrawingCommands.Focus();
                this.lvwDrawingCommands_GotFocus(sender, e);
                this._mniMoveToStartup.Visibility = System.Windows.Visibility.Visible;
                this._mniMoveToDrawings.Visibility = System.Windows.Visibility.Collapsed;
                this._mniMoveToFinish.Visibility = System.Windows.Visibility.Visible;
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Same as the startup expander, for the close section; no try, so the menu-item fields
        /// must already be set.
        /// </summary>
        private void expFinish_Expanded(object sender, System.Windows.RoutedEventArgs e) {
            this.expStart.IsExpanded = false;
            this.expDrawings.IsExpanded = false;
            this.btnMoveTop.IsEnabled = false;
            this.btnMoveBottom.IsEnabled = false;
            this.lvwCloseCommands.Focus();
            this.lvwFinishCommands_GotFocus(sender, e);
            this._mniMoveToStartup.Visibility = System.Windows.Visibility.Visible;
            this._mniMoveToDrawings.Visibility = System.Windows.Visibility.Visible;
            this._mniMoveToFinish.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        /// <summary>
        /// Wires the ItemsChanged and context-menu handlers to the drawing list, which is the
        /// active one at this point. The menu must hold MenuItems at positions 3, 4 and 5, or the
        /// cast throws and the rest of setup is skipped silently.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.expDrawings.IsExpanded = true;
                this._lvwActiveCommands = this.lvwDrawingCommands;
                this._lvwActiveCommands.ItemContainerGenerator.ItemsChanged += new System.Windows.Controls.Primitives.ItemsChangedEventHandler(this.ItemContainerGenerator_ItemsChanged);
                this._lvwActiveCommands.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.ctxManageCommands_ContextMenuOpening);
                this._lvwActiveCommands.ContextMenuClosing += new System.Windows.Controls.ContextMenuEventHandler(this.ctxManageCommands_ContextMenuClosing);
                if ((this._mniMoveToStartup == null)) {
                    this._mniMoveToStartup = ((System.Windows.Controls.MenuItem)(this._lvwActiveCommands.ContextMenu.Items[3]));
                }
                if ((this._mniMoveToDrawings == null)) {
                    this._mniMoveToDrawings = ((System.Windows.Controls.MenuItem)(this._lvwActiveCommands.ContextMenu.Items[4]));
                }
                if ((this._mniMoveToFinish == null)) {
                    this._mniMoveToFinish = ((System.Windows.Controls.MenuItem)(this._lvwActiveCommands.ContextMenu.Items[5]));
                }
                this._mniMoveToStartup.Visibility = System.Windows.Visibility.Visible;
                this._mniMoveToDrawings.Visibility = System.Windows.Visibility.Collapsed;
                this._mniMoveToFinish.Visibility = System.Windows.Visibility.Visible;
                this.Header = "Drawing Commands";
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Whenever rows change, the last row of the active list is selected and scrolled into view
        /// after layout. With no rows, the deferred scroll to Items[0] throws and is swallowed.
        /// </summary>
        private void ItemContainerGenerator_ItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs e) {
            try {
                if ((this._lvwActiveCommands.Items.Count > 0)) {
                    this._lvwActiveCommands.SelectedIndex = (this._lvwActiveCommands.Items.Count - 1);
                    System.Windows.Threading.DispatcherOperation _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, ((Action)(() => {
                        try {
                            this._lvwActiveCommands.ScrollIntoView(this._lvwActiveCommands.Items[this._lvwActiveCommands.SelectedIndex]);
                        }
                        catch {
                        }
                        
                    })));
                }
                else {
                    System.Windows.Threading.DispatcherOperation _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, ((Action)(() => {
                        try {
                            this._lvwActiveCommands.ScrollIntoView(this._lvwActiveCommands.Items[0]);
                        }
                        catch {
                        }
                        
                    })));
                }
            }
            catch {
            }
            
        }

        /// <summary>
        /// The edit flag is set before the checks, so even a right-button double-click or one on an
        /// empty list leaves the next Return in edit mode. Otherwise the selected command's Value
        /// is loaded into the box for editing.
        /// </summary>
        private void _lvwActiveCommands_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.bEditCommand = true;
            if (((e.ChangedButton != MouseButton.Left)
                        || (this._lvwActiveCommands.HasItems == false))) {
                return;
            }
            if ((this._lvwActiveCommands.SelectedItem == null)) {
                return;
            }
            System.Windows.Controls.ListView _listView = ((System.Windows.Controls.ListView)(sender));
            this._scActiveCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
            this.acbOperation.Text = this._scActiveCommand.Value;
            this.acbOperation.Focus();
        }

        /// <summary>
        /// Return starts an edit of the selected row and Escape cancels one. Delete removes the
        /// selected rows and then selects the same index again, which lands on the row that
        /// followed. SkipEvent stops the selection handler from changing _iActiveItemIndex while
        /// rows vanish.
        /// </summary>
        private void _lvwActiveCommands_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            Key Key = default(Key);
            try {
                Key = e.Key;
                switch (Key) {
                    case System.Windows.Input.Key.Return:
                        this.bEditCommand = true;
                        this._scActiveCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                        this.acbOperation.Text = this._scActiveCommand.Value;
                        this.acbOperation.Focus();
                        break;
                    case System.Windows.Input.Key.Escape:
                        this._scActiveCommand = null;
                        this.acbOperation.Text = "";
                        break;
                    case System.Windows.Input.Key.Delete:
                        this.SkipEvent = true;
                        this._scActiveCommand = null;
                        this.RemoveOperation();
                        this._lvwActiveCommands.SelectedIndex = this._iActiveItemIndex;
                        this.SkipEvent = false;
                        break;
                    default:
                        break;
                }
            }
            catch {
            }
            
        }

        /// <summary>
        /// Settings are saved and OnControlUnloaded raised only when the host has set IsClosing, so
        /// unloads from moving between containers change nothing. The routed fields of the original
        /// event are copied into the arguments.
        /// </summary>
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandListBoxRoutedEventHandlerArgs _Args = null;
            if (this.IsClosing) {
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Save();
                if ((this.OnControlUnloaded != null)) {
                    _Args = new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandListBoxRoutedEventHandlerArgs();
                    _Args.RoutedEvent = e.RoutedEvent;
                    _Args.Handled = e.Handled;
                    _Args.Source = e.Source;
                    this.OnControlUnloaded(this, _Args);
                }
            }
        }
        
        private void lvwLispCommands_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
        }
        
        /// <summary>
        /// Stores the chosen function on the pending .lsp command and hides the list. Hiding fires
        /// lvwLispCommands_IsVisibleChanged, which completes the add or edit. Nothing happens
        /// without a pending command.
        /// </summary>
        private void lvwLispCommands_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Controls.ListView _lstView = null;
            System.Collections.Specialized.StringCollection _lstCommands = null;
            if ((this._scNewCommand == null)) {
                return;
            }
            _lstView = ((System.Windows.Controls.ListView)(sender));
            // The section comes from the pending command, which GetLispCommands took from the
            // active list's Tag, so the add goes where the file was typed.
            this._ActiveCommandType = this._scNewCommand.CommandType;
            _lstCommands = ((System.Collections.Specialized.StringCollection)(_lstView.ItemsSource));
            this._scNewCommand.LispCommand = _lstCommands[_lstView.SelectedIndex];
            _lstView.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        /// <summary>
        /// Builds the context menu for the right-clicked list. Without a selection every item,
        /// separators included, is disabled. With one, all are enabled, and a .lsp command with
        /// more than one function gains a separator and a Function submenu, one item per function.
        /// </summary>
        private void ctxManageCommands_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e) {
            System.Windows.Controls.ListView _ListView = null;
            int iItem = 0;
            int I = 0;
            System.Windows.Controls.MenuItem _lispCommand = null;
            try {
                _ListView = ((System.Windows.Controls.ListView)(sender));
                // A submenu still holding items means the menu was already built for this opening,
                // so it is not added twice.
                if (this.mniLispCommands.HasItems) {
                    return;
                }
                if ((_ListView.SelectedItem == null)) {
                    for (iItem = 0; (iItem < this._lvwActiveCommands.ContextMenu.Items.Count); iItem = (iItem + 1)) {
                        // The item is tried as a MenuItem and, if that cast fails, as a Separator;
                        // any other item type throws out of the catch to the outer handler.
                        try {
                            ((System.Windows.Controls.MenuItem)(this._lvwActiveCommands.ContextMenu.Items[iItem])).IsEnabled = false;
                        }
                        catch {
                            ((System.Windows.Controls.Separator)(this._lvwActiveCommands.ContextMenu.Items[iItem])).IsEnabled = false;
                        }
                        
                    }
                    return;
                }
                for (I = 0; (I < this._lvwActiveCommands.ContextMenu.Items.Count); I = (I + 1)) {
                    try {
                        ((System.Windows.Controls.MenuItem)(this._lvwActiveCommands.ContextMenu.Items[I])).IsEnabled = true;
                    }
                    catch {
                        ((System.Windows.Controls.Separator)(this._lvwActiveCommands.ContextMenu.Items[I])).IsEnabled = true;
                    }
                    
                }
                this._scActiveCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                if ((this.iContextMenuItemCount != this._lvwActiveCommands.ContextMenu.Items.Count)) {
                    this.iContextMenuItemCount = this._lvwActiveCommands.ContextMenu.Items.Count;
                }
                if (this._scActiveCommand.Command.Contains(".lsp")) {
                    if ((this._scActiveCommand.LispCommands.Count > 1)) {
                        this._separator = new System.Windows.Controls.Separator();
                        this._separator.Name = "LispCommands";
                        this._lvwActiveCommands.ContextMenu.Items.Add(new System.Windows.Controls.Separator());
                        foreach (string _LispCommand in this._scActiveCommand.LispCommands) {
                            _lispCommand = new System.Windows.Controls.MenuItem();
                            // Menu item names are built from the function text by dropping "C:"
                            // and backslashes and turning ".lsp" into "_"; the text itself is
                            // shown as the header.
                            _lispCommand.Name = ("mni" + _LispCommand.Replace("C:", "").Replace(@"\", "").Replace(".lsp", "_"));
                            _lispCommand.Header = _LispCommand;
                            _lispCommand.Click += new System.Windows.RoutedEventHandler(this._NewItem_Click);
                            this.mniLispCommands.Items.Add(_lispCommand);
                        }
                        this.mniLispCommands.Header = "Function";
                        this._lvwActiveCommands.ContextMenu.Items.Add(this.mniLispCommands);
                    }
                }
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Undoes what opening added: clears the submenu so the next opening rebuilds it, then
        /// removes every separator named "LispCommands" or with no name, and finally the submenu
        /// itself.
        /// </summary>
        private void ctxManageCommands_ContextMenuClosing(object sender, System.Windows.Controls.ContextMenuEventArgs e) {
            int I = 0;
            System.Windows.Controls.Separator _separator = null;
            try {
                this.mniLispCommands.Items.Clear();
                this._lvwActiveCommands.ContextMenu.Items.Remove(this._separator);
                // Each item is cast to Separator; MenuItems fail the cast and are passed over by
                // the empty catch.
                for (I = 0; (I < (this._lvwActiveCommands.ContextMenu.Items.Count - 1)); I = (I + 1)) {
                    try {
                        _separator = ((System.Windows.Controls.Separator)(this._lvwActiveCommands.ContextMenu.Items[I]));
                        if (((_separator.Name != "LispCommands")
                                    && (_separator.Name != ""))) {
                            continue;
                        }
                        this._lvwActiveCommands.ContextMenu.Items.Remove(_separator);
                    }
                    catch {
                    }
                    
                }
                this._lvwActiveCommands.ContextMenu.Items.Remove(this.mniLispCommands);
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Applies a function picked from the Function submenu to the selected command and rebinds
        /// the lists. It then takes the menu apart as the closing handler does. SkipEvent stays
        /// true throughout so the rebinding does not move the active list or index.
        /// </summary>
        private void _NewItem_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Controls.MenuItem _mni = null;
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scCommand = null;
            int I = 0;
            System.Windows.Controls.Separator _separator = null;
            this.SkipEvent = true;
            _mni = ((System.Windows.Controls.MenuItem)(sender));
            _scCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
            _scCommand.LispCommand = _mni.Header.ToString();
            this._lvwActiveCommands.SelectedItem = _scCommand;
            this.RefreshOperations();
            this.mniLispCommands.Items.Clear();
            this._lvwActiveCommands.ContextMenu.Items.Remove(this._separator);
            for (I = 0; (I < (this._lvwActiveCommands.ContextMenu.Items.Count - 1)); I = (I + 1)) {
                try {
                    _separator = ((System.Windows.Controls.Separator)(this._lvwActiveCommands.ContextMenu.Items[I]));
                    if (((_separator.Name != "LispCommands")
                                && (_separator.Name != ""))) {
                        continue;
                    }
                    this._lvwActiveCommands.ContextMenu.Items.Remove(_separator);
                }
                catch {
                }
                
            }
            this._lvwActiveCommands.ContextMenu.Items.Remove(this.mniLispCommands);
            this._scActiveCommand = null;
            this.SkipEvent = false;
        }
        
        /// <summary>
        /// Loads the selected command into the box like a double-click, but leaves bEditCommand as
        /// it is. A following Return edits only if the flag was already set and otherwise adds the
        /// text as a new command.
        /// </summary>
        private void mniEdit_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                if (this._lvwActiveCommands.HasItems) {
                    if ((this._lvwActiveCommands.SelectedItem != null)) {
                        this._scActiveCommand = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                        this.acbOperation.Text = this._scActiveCommand.Value;
                        this.acbOperation.Focus();
                    }
                }
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Removes the selected rows with selection handling muted; unlike the Delete key it does
        /// not restore the selection afterwards.
        /// </summary>
        private void mniDelete_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.SkipEvent = true;
                this._scActiveCommand = null;
                this.RemoveOperation();
                this.SkipEvent = false;
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Context menu moves between sections; each item is hidden while its own section is open.
        /// </summary>
        private void mniMoveToStartup_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.ChangeCommandIndex(ItemMoveType.MoveToStart);
        }
        
        private void mniMoveToDrawings_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.ChangeCommandIndex(ItemMoveType.MoveToDrawings);
        }
        
        private void mniMoveToFinish_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.ChangeCommandIndex(ItemMoveType.MoveToClose);
        }
        
        /// <summary>
        /// Opens the help file through Windows Forms with no parent control; the file name is
        /// relative, so it is resolved against the current directory.
        /// </summary>
        private void cmdHelp_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            System.Windows.Forms.Help.ShowHelp(null, this.sHelpFile);
        }
        
        private void cmdClose_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
        }
        
        private void cmdHelp_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
        }
        
        /// <summary>
        /// Builds the pending command from the file path and tags it with the active list's
        /// section. If no function is chosen yet and the command offers a list, the list is stored
        /// and shown. With bDispatch the show runs at Input priority and a nested frame is pushed;
        /// ShowLispCommands(object) ends that frame by clearing Continue. Both callers here pass
        /// false.
        /// </summary>
        private void GetLispCommands(string sCommand, bool bDispatch) {
            System.Windows.Threading.DispatcherFrame frame = default(System.Windows.Threading.DispatcherFrame);
            this._scNewCommand = new BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand(sCommand);
            this._scNewCommand.CommandType = ((CommandType)(this._lvwActiveCommands.Tag));
            if ((this._scNewCommand.LispCommand == "")) {
                if ((this._scNewCommand.LispCommands != null)) {
                    this._LispCommands = this._scNewCommand.LispCommands;
                    if (bDispatch) {
                        frame = new System.Windows.Threading.DispatcherFrame(true);
                        object operation = System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input, new System.Windows.Threading.DispatcherOperationCallback(this.ShowLispCommands), frame);
                        System.Windows.Threading.Dispatcher.PushFrame(frame);
                    }
                    else {
                        object o = this.ShowLispCommands();
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads the whole file and lowercases it before searching, so "(DEFUN C:Foo" also counts.
        /// Only files that define a command-style function start the function picker. A missing
        /// file throws to the caller.
        /// </summary>
        private bool ContainsDefun(string sCommand) {
            System.IO.StreamReader _reader = null;
            _reader = new System.IO.StreamReader(sCommand);
            bool _bResult = _reader.ReadToEnd().ToLower().Contains("(defun c:");
            _reader.Close();
            return _bResult;
        }
        
        /// <summary>
        /// Clears only the active section, then rebinds the lists; failures are swallowed.
        /// </summary>
        private void btnClearOperations_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.Commands.ClearCommands(this._ActiveCommandType);
                this.RefreshOperations();
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Turns the box text into an add or an edit. Text matching the ".lsp" pattern, where the
        /// dot matches any character, must name an existing file, or the call returns and the text
        /// stays for correction.
        /// </summary>
        private void ProcessCommandLine(ItemResult _CommandLocation) {
            bool _bKeepNewCommand = false;
            if (System.Text.RegularExpressions.Regex.Match(this.acbOperation.Text, ".lsp", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success) {
                if ((this.IsValidPath(this.acbOperation.Text) == false)) {
                    return;
                }
            }
            
            // New command. A .lsp file with a command function needs two passes: the first shows
            // the function list and returns with the text kept, and a later Return or list pick
            // with a function chosen keeps the pending object instead of building a fresh one.
            if (((this._scActiveCommand == null) 
                        || (this.bEditCommand == false))) {
                // New command;
                // First we want to determine if the lsp has (defun;
                if (this.acbOperation.Text.ToLower().EndsWith(".lsp")) {
                    if (this.ContainsDefun(this.acbOperation.Text)) {
                        if (((this._scNewCommand == null) 
                                    || (this._scNewCommand.LispCommand == ""))) {
                            this.GetLispCommands(this.acbOperation.Text, false);
                            return;
                        }
                        _bKeepNewCommand = true;
                    }
                }
                if ((_bKeepNewCommand == false)) {
                    this._scNewCommand = new BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand(this.acbOperation.Text);
                }
                // With no stored row index every position code falls back to appending.
                if ((this._iActiveItemIndex < 0)) {
                    _CommandLocation = ItemResult.Ok;
                }
                // Position codes turn into ExecuteOrder values. With row 2 selected in a list of
                // 5: Error gives 4, Warning 3, Skipped 0, and anything else 6, which is Count + 1
                // and makes AddOperation append.
                switch (_CommandLocation) {
                    default:
                        this.AddOperation(this._ActiveCommandType, (this._lvwActiveCommands.Items.Count + 1));
                        break;
                    case ItemResult.Error:
                        this.AddOperation(this._ActiveCommandType, (this._iActiveItemIndex + 2));
                        break;
                    case ItemResult.Warning:
                        this.AddOperation(this._ActiveCommandType, (this._iActiveItemIndex + 1));
                        break;
                    case ItemResult.Skipped:
                        this.AddOperation(this._ActiveCommandType, 0);
                        break;
                }
                this.bEditCommand = false;
            }
            else {
                // Edit command;
                if (this.acbOperation.Text.ToLower().EndsWith(".lsp")) {
                    if (this.ContainsDefun(this.acbOperation.Text)) {
                        if (((this._scNewCommand == null) 
                                    || (this._scNewCommand.LispCommand == ""))) {
                            this.GetLispCommands(this.acbOperation.Text, false);
                            return;
                        }
                    }
                }
                this.EditOperation();
                this.bEditCommand = false;
            }
            // Reached only after an add or edit; the early returns above keep the text and active
            // command.
            this.acbOperation.Text = "";
            this._scActiveCommand = null;
        }
        
        /// <summary>
        /// True while the active list's vertical scroll bar takes space. The first ScrollViewer
        /// found in the list's visual tree is used; if none exists, the property throws.
        /// </summary>
        public bool IsScrollBarVisible {
            get {
                return(((System.Windows.Controls.ScrollViewer)(this.GetDescendantByType(this._lvwActiveCommands, typeof(System.Windows.Controls.ScrollViewer)))).ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Collapsed);
            }
        }
        
        /// <summary>
        /// Mirrors the Move Up button: needs a selected row, and in the startup section the first
        /// row cannot move up.
        /// </summary>
        internal bool AllowMoveUp {
            get {
                if ((this._lvwActiveCommands.HasItems && (this._lvwActiveCommands.SelectedItem != null))) {
                    if ((this._ActiveCommandType == CommandType.Startup)) {
                        return (this._lvwActiveCommands.SelectedIndex != 0);
                    }
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Mirrors the Move Down button: needs a selected row, and in the close section the last
        /// row cannot move down.
        /// </summary>
        internal bool AllowMoveDown {
            get {
                if (this._lvwActiveCommands.HasItems) {
                    if ((this._lvwActiveCommands.SelectedItem != null)) {
                        if ((this._ActiveCommandType == CommandType.Close)) {
                            return (this._lvwActiveCommands.SelectedIndex != (this._lvwActiveCommands.Items.Count - 1));
                        }
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Set by the host before the control is unloaded for good; only then does the Unloaded
        /// handler save the settings.
        /// </summary>
        public bool IsClosing {
            get {
                return this._bIsClosing;
            }
            set {
                this._bIsClosing = value;
            }
        }
        
        /// <summary>
        /// Writes through to settings without saving; the value is written to disk by a later
        /// Settings Save, such as the one on a closing unload.
        /// </summary>
        public bool IncludeLispCommands {
            get {
                return BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.IncludeLispCommands;
            }
            set {
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.IncludeLispCommands = value;
            }
        }
        
        /// <summary>
        /// Unlike the other two flags, this setter saves the settings at once.
        /// </summary>
        public bool SaveOnClose {
            get {
                return BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.SaveOnClose;
            }
            set {
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.SaveOnClose = value;
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Save();
            }
        }
        
        public bool ExitOnFinish {
            get {
                return BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.ExitOnFinish;
            }
            set {
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.ExitOnFinish = value;
            }
        }
        
        /// <summary>
        /// Stored in the separate AutoComplete settings object, which may still be null on first
        /// use; the populate handler and AddOperation create it when needed.
        /// </summary>
        public System.Collections.Specialized.StringCollection CommandAutoComplete {
            get {
                return AutoComplete.Default.CommandAutoComplete;
            }
            set {
                AutoComplete.Default.CommandAutoComplete = value;
            }
        }
        
        /// <summary>
        /// Plain field access. Replacing the object here does not move the event subscriptions made
        /// in the constructor.
        /// </summary>
        public BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommands Commands {
            get {
                return this._Commands;
            }
            set {
                this._Commands = value;
            }
        }
        
        /// <summary>
        /// Each section getter returns null instead of throwing when Commands is not set.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand> StartupCommands {
            get {
                System.Collections.ObjectModel.ObservableCollection<BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand> _Commands = null;
                try {
                    _Commands = this.Commands.StartupCommands;
                }
                catch {
                    _Commands = null;
                }
                
                return _Commands;
            }
        }
        
        public System.Collections.ObjectModel.ObservableCollection<BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand> DrawingCommands {
            get {
                System.Collections.ObjectModel.ObservableCollection<BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand> _Commands = null;
                try {
                    _Commands = this.Commands.DrawingCommands;
                }
                catch {
                    _Commands = null;
                }
                
                return _Commands;
            }
        }
        
        public System.Collections.ObjectModel.ObservableCollection<BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand> FinishCommands {
            get {
                System.Collections.ObjectModel.ObservableCollection<BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand> _Commands = null;
                try {
                    _Commands = this.Commands.CloseCommands;
                }
                catch {
                    _Commands = null;
                }
                
                return _Commands;
            }
        }
        
        /// <summary>
        /// Text of the active section, set by the focus handlers and Loaded; assigning it raises no
        /// change notification.
        /// </summary>
        public string Header {
            get {
                return this._sHeader;
            }
            set {
                this._sHeader = value;
            }
        }
        
        /// <summary>
        /// True only for an existing file; folders give false, and a malformed path that makes the
        /// file check throw also gives false.
        /// </summary>
        private bool IsValidPath(string sPath) {
            bool result = default(bool);
            try {
                if (System.IO.File.Exists(sPath)) {
                    string f = System.IO.Path.GetFullPath(sPath);
                    result = true;
                }
                else {
                    result = false;
                }
            }
            catch {
                result = false;
            }
            
            return result;
        }
        
        /// <summary>
        /// Scrolls the given list to its last row through its inner ScrollViewer; throws if the
        /// list has none.
        /// </summary>
        public void ScrollToEnd(System.Windows.Controls.ListView _ListView) {
            ((System.Windows.Controls.ScrollViewer)(this.GetDescendantByType(_ListView, typeof(System.Windows.Controls.ScrollViewer)))).ScrollToEnd();
        }
        
        /// <summary>
        /// Depth-first search of the visual tree for the first element whose runtime type is
        /// exactly the given type, so subclasses do not match. ApplyTemplate is called on each
        /// element first so templated children exist even before first layout. Returns null for a
        /// null start or no match.
        /// </summary>
        public System.Windows.Media.Visual GetDescendantByType(System.Windows.Media.Visual element, System.Type type) {
            System.Windows.Media.Visual vReturn = default(System.Windows.Media.Visual);
            int iCtr = 0;
            System.Windows.Media.Visual foundElement = default(System.Windows.Media.Visual);
            if ((element == null)) {
                return null;
            }
            if ((element.GetType() == type)) {
                return element;
            }
            vReturn = null;
            if ((element is System.Windows.FrameworkElement)) {
                ((System.Windows.FrameworkElement)(element)).ApplyTemplate();
            }
            for (iCtr = 0; (iCtr < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element)); iCtr++) {
                foundElement = (System.Windows.Media.VisualTreeHelper.GetChild(element, iCtr) as System.Windows.Media.Visual);
                vReturn = this.GetDescendantByType(foundElement, type);
                if ((vReturn != null)) {
                    break;
                }
            }
            return vReturn;
        }
        
        private void ctlScriptCommandListBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        }
        
        private void _lvwActiveCommands_LostFocus(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        /// <summary>
        /// Moves the selected command within its section through the command set, passing its
        /// current row index, then rebinds the lists. With no selection the index is -1 and the
        /// command is null; any exception is swallowed.
        /// </summary>
        internal void ChangeCommandIndex(ItemMoveType _ItemMoveType) {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _command = null;
            int itm = 0;
            try {
                _command = ((BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand)(this._lvwActiveCommands.SelectedItem));
                itm = this._lvwActiveCommands.Items.IndexOf(this._lvwActiveCommands.SelectedItem);
                switch (_ItemMoveType) {
                    case ItemMoveType.MoveToTop:
                        this.Commands.MoveToTop(_command, itm);
                        break;
                    case ItemMoveType.MoveUp:
                        this.Commands.MoveUp(_command, itm);
                        break;
                    case ItemMoveType.MoveDown:
                        this.Commands.MoveDown(_command, itm);
                        break;
                    case ItemMoveType.MoveToBottom:
                        this.Commands.MoveToBottom(_command, itm);
                        break;
                }
                this.RefreshOperations();
            }
            catch {
            }
            
        }
        
        public bool LicenseIsValid {
            get {
                return this._bLicenseIsValid;
            }
            set {
                this._bLicenseIsValid = value;
            }
        }
        
        /// <summary>
        /// Reports rows in the drawing section only, whatever section is active.
        /// </summary>
        public bool HasItems {
            get {
                bool _bReturnValue = default(bool);
                try {
                    _bReturnValue = this.lvwDrawingCommands.HasItems;
                }
                catch {
                    _bReturnValue = false;
                }
                
                return _bReturnValue;
            }
        }
        
        /// <summary>
        /// Adds the pending or a new command with the box text as its Command, so any text stored
        /// on the pending object earlier is replaced. Empty text returns after the pending object
        /// has been changed but before anything is added. An order of Count + 1 appends; any other
        /// value goes through the positioned Add.
        /// </summary>
        internal void AddOperation(CommandType _CommandType, int iExecuteOrder) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            if ((this._scNewCommand == null)) {
                this._scNewCommand = new BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand(this.acbOperation.Text);
            }
            else {
                this._scNewCommand.Command = this.acbOperation.Text;
            }
            this._scNewCommand.CommandType = _CommandType;
            this._scNewCommand.ExecuteOrder = iExecuteOrder;
            if ((this._scNewCommand.Command == "")) {
                return;
            }
            if ((iExecuteOrder == (this._lvwActiveCommands.Items.Count + 1))) {
                this.Commands.Add(this._scNewCommand);
            }
            else {
                this.Commands.Add(this._scNewCommand, iExecuteOrder);
            }
            // Each new text is kept once as a suggestion; the case-sensitive IndexOf means "zoom"
            // and "ZOOM" are stored separately. The suggestions are saved only when one is added.
            if ((AutoComplete.Default.CommandAutoComplete == null)) {
                AutoComplete.Default.CommandAutoComplete = new System.Collections.Specialized.StringCollection();
            }
            if ((AutoComplete.Default.CommandAutoComplete.IndexOf(this.acbOperation.Text) < 0)) {
                AutoComplete.Default.CommandAutoComplete.Add(this.acbOperation.Text);
                AutoComplete.Default.Save();
            }
            this.RefreshOperations();
            if ((this.OnCommandAdded != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                // Counts are read from the active list after the rebind, so a first add gives
                // ScriptIsReady true with Count 1.
                _scriptArgs.ScriptIsReady = (this._lvwActiveCommands.Items.Count > 0);
                _scriptArgs.Count = this._lvwActiveCommands.Items.Count;
                _scriptArgs.CommandType = _CommandType;
                this.OnCommandAdded(this.Commands, _scriptArgs);
            }
            this.Commands.OnLispCommandsFound -= null;
            // The box and pending command are cleared only when the function list is not showing,
            // so a pick still under way keeps its state.
            if ((this.lvwLispCommands.IsVisible == false)) {
                this.acbOperation.Text = "";
                this._scNewCommand = null;
            }
        }
        
        /// <summary>
        /// Changes the active command's text to the box text and swaps the old text out of the
        /// suggestions for the new one. Editing "ZOOM E" to "ZOOM A" drops the first and stores the
        /// second. Removal alone is not saved, and a command with empty text is left unchanged.
        /// </summary>
        internal void EditOperation() {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            AutoComplete.Default.CommandAutoComplete.Remove(this._scActiveCommand.Command);
            if ((AutoComplete.Default.CommandAutoComplete.IndexOf(this.acbOperation.Text) < 0)) {
                AutoComplete.Default.CommandAutoComplete.Add(this.acbOperation.Text);
                AutoComplete.Default.Save();
            }
            if ((this._scActiveCommand.Command == "")) {
                return;
            }
            this._scActiveCommand.Command = this.acbOperation.Text;
            this.RefreshOperations();
            if ((this.OnCommandEdited != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                _scriptArgs.ScriptIsReady = (this._lvwActiveCommands.Items.Count > 0);
                _scriptArgs.Count = this._lvwActiveCommands.Items.Count;
                _scriptArgs.CommandType = this._scActiveCommand.CommandType;
                this.OnCommandEdited(this.Commands, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Sets only the function of the active command, keeping its file path; _scActiveCommand
        /// must be set before the call.
        /// </summary>
        internal void EditOperation(string sLispCommand) {
            ScriptCommandListBoxRoutedEventHandlerArgs _scriptArgs = null;
            this._scActiveCommand.LispCommand = sLispCommand;
            this.RefreshOperations();
            if ((this.OnCommandEdited != null)) {
                _scriptArgs = new ScriptCommandListBoxRoutedEventHandlerArgs();
                _scriptArgs.ScriptIsReady = (this._lvwActiveCommands.Items.Count > 0);
                _scriptArgs.Count = this._lvwActiveCommands.Items.Count;
                _scriptArgs.CommandType = this._scActiveCommand.CommandType;
                this.OnCommandEdited(this.Commands, _scriptArgs);
            }
        }
        
        /// <summary>
        /// Writes the command set back into the settings object and binds each list to its
        /// section's collection. Errors, such as a null Commands, are swallowed so callers
        /// continue.
        /// </summary>
        internal void RefreshOperations() {
            try {
                BrasaTro.TalsaVio.Controls.ScriptEditor.Properties.Settings.Default.Commands = this.Commands;
                this.lvwStartCommands.ItemsSource = this.Commands.StartupCommands;
                this.lvwDrawingCommands.ItemsSource = this.Commands.DrawingCommands;
                this.lvwCloseCommands.ItemsSource = this.Commands.CloseCommands;
            }
            catch {
            }
            
        }
        
        /// <summary>
        /// Removes every selected row of the active list from the command set. The event reports
        /// the total count of all sections, unlike the add and edit events, which count only the
        /// active list.
        /// </summary>
        private void RemoveOperation() {
            ScriptCommandListBoxRoutedEventHandlerArgs _Args = default(ScriptCommandListBoxRoutedEventHandlerArgs);
            foreach (BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.ScriptCommand _scCommand in this._lvwActiveCommands.SelectedItems) {
                this.Commands.Remove(_scCommand);
            }
            this.RefreshOperations();
            if ((this.OnCommandRemoved != null)) {
                _Args = new ScriptCommandListBoxRoutedEventHandlerArgs();
                _Args.ScriptIsReady = (this.Commands.Count > 0);
                _Args.Count = this.Commands.Count;
                this.OnCommandRemoved(this.Commands, _Args);
            }
        }
        
        /// <summary>
        /// Empties every section, then reports the active list's count, which is 0 after the
        /// rebind.
        /// </summary>
        private void RemoveOperations() {
            BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandListBoxRoutedEventHandlerArgs _Args = null;
            this.Commands.Clear();
            this.RefreshOperations();
            if ((this.OnCommandRemoved != null)) {
                _Args = new BrasaTro.TalsaVio.Controls.ScriptEditor.Events.ScriptCommandListBoxRoutedEventHandlerArgs();
                _Args.ScriptIsReady = (this._lvwActiveCommands.Items.Count > 0);
                _Args.Count = this._lvwActiveCommands.Items.Count;
                this.OnCommandRemoved(this.Commands, _Args);
            }
        }
        
        /// <summary>
        /// Frame-aware variant called through the dispatcher. It binds the function list only when
        /// it has no source yet and attaches its handlers when showing it. It always clears the
        /// frame's Continue so the frame pushed by GetLispCommands ends.
        /// </summary>
        internal System.Object ShowLispCommands(System.Object dispatchFrame) {
            if ((this.lvwLispCommands.ItemsSource == null)) {
                this.lvwLispCommands.ItemsSource = this._LispCommands;
            }
            if ((this.lvwLispCommands.Visibility != System.Windows.Visibility.Visible)) {
                this.lvwLispCommands.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lvwLispCommands_MouseDoubleClick);
                this.lvwLispCommands.KeyUp += new System.Windows.Input.KeyEventHandler(this.lvwLispCommands_KeyUp);
                ((System.Windows.Threading.DispatcherFrame)(dispatchFrame)).Continue = false;
                this.lvwLispCommands.Visibility = System.Windows.Visibility.Visible;
            }
            else {
                ((System.Windows.Threading.DispatcherFrame)(dispatchFrame)).Continue = false;
            }
            return null;
        }
        
        /// <summary>
        /// Ties the function list to the add or edit flow: hiding it completes the pending entry
        /// and showing it prepares keyboard selection.
        /// </summary>
        private void lvwLispCommands_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            // If an Escape key is pressed, don't do anything;
            if (this.LispCommandCancelled) {
                return;
            }
            // now if lvlispCommands is being hidden;
            // so we want to set the active command to some command;
            // either select, add;
            if ((this.lvwLispCommands.IsVisible == false)) {
                // Hiding with no command being edited (as ProcessCommandLine decides) means a new
                // command, so the pending _scNewCommand is appended with the function the
                // double-click set. Otherwise the chosen function goes onto the command being
                // edited, and SelectedValue must not be null.
                if (((this._scActiveCommand == null) 
                            || (this.bEditCommand == false))) {
                    this.AddOperation(this._ActiveCommandType, (this._lvwActiveCommands.Items.Count + 1));
                }
                else {
                    this._scActiveCommand.LispCommand = this.lvwLispCommands.SelectedValue.ToString();
                    this.RefreshOperations();
                }
                // Both paths finish the pending command, so the box, _scNewCommand and the edit
                // flag are cleared for the next entry.
                this.acbOperation.Text = "";
                this._scNewCommand = null;
                this.bEditCommand = false;
            }
            else {
                // On showing, focus moves into the function list and its first entry is selected,
                // so Return picks it without using the mouse.
                this.lvwCloseCommands.Focusable = true;
                this.lvwLispCommands.Focus();
                this.lvwLispCommands.SelectedIndex = 0;
            }
        }
        
        /// <summary>
        /// Shows the function list below the entry box. ItemsSource follows _LispCommands, so a
        /// second lisp file shows its own functions. The handlers are attached on each change from
        /// hidden to shown, after any earlier ones are detached.
        /// </summary>
        internal System.Object ShowLispCommands() {
            // Rebinding only when the source differs avoids resetting the selection when the same
            // list is shown again.
            if ((this.lvwLispCommands.ItemsSource != this._LispCommands)) {
                this.lvwLispCommands.ItemsSource = this._LispCommands;
            }
            // Each handler is removed before being added, so repeated shows never attach it twice
            // and one pick fires one add.
            if ((this.lvwLispCommands.Visibility != System.Windows.Visibility.Visible)) {
                this.lvwLispCommands.MouseDoubleClick -= new System.Windows.Input.MouseButtonEventHandler(this.lvwLispCommands_MouseDoubleClick);
                this.lvwLispCommands.IsVisibleChanged -= new System.Windows.DependencyPropertyChangedEventHandler(this.lvwLispCommands_IsVisibleChanged);
                this.lvwLispCommands.KeyUp -= new System.Windows.Input.KeyEventHandler(this.lvwLispCommands_KeyUp);
                this.lvwLispCommands.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.lvwLispCommands_MouseDoubleClick);
                this.lvwLispCommands.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.lvwLispCommands_IsVisibleChanged);
                this.lvwLispCommands.KeyUp += new System.Windows.Input.KeyEventHandler(this.lvwLispCommands_KeyUp);
                this.lvwLispCommands.Visibility = System.Windows.Visibility.Visible;
            }
            return null;
        }
        
        /// <summary>
        /// Keyboard control of the function list. Return picks like a double-click (e is not read,
        /// so null is passed). Escape sets the cancel flag around the hide and then drops the
        /// pending command and text. Down and Up move focus into the rows.
        /// </summary>
        private void lvwLispCommands_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            Key Key = default(Key);
            int _iIndex = 0;
            int lst = 0;
            Key = e.Key;
            switch (Key) {
                case System.Windows.Input.Key.Return:
                    this.lvwLispCommands_MouseDoubleClick(sender, null);
                    break;
                case System.Windows.Input.Key.Escape:
                    this.LispCommandCancelled = true;
                    this.lvwLispCommands.Visibility = System.Windows.Visibility.Collapsed;
                    this.LispCommandCancelled = false;
                    this.acbOperation.Text = "";
                    this._scNewCommand = null;
                    break;
                // Down focuses the selected row, or the first row if none is selected.
                case System.Windows.Input.Key.Down:
                    this.lvwLispCommands.Focus();
                    if ((this.lvwLispCommands.Items.Count > 0)) {
                        _iIndex = this.lvwLispCommands.SelectedIndex;
                        if ((_iIndex < 0)) {
                            _iIndex = 0;
                        }
                        (this.lvwLispCommands.ItemContainerGenerator.ContainerFromIndex(_iIndex) as System.Windows.Controls.ListBoxItem).Focus();
                    }
                    break;
                // Up focuses the selected row, or the last row if none is selected, so with 4
                // functions and no selection it goes to index 3.
                case System.Windows.Input.Key.Up:
                    if ((this.lvwLispCommands.Items.Count > 0)) {
                        lst = this.lvwLispCommands.SelectedIndex;
                        if ((lst < 0)) {
                            lst = (this.lvwLispCommands.Items.Count - 1);
                        }
                        (this.lvwLispCommands.ItemContainerGenerator.ContainerFromIndex(lst) as System.Windows.Controls.ListBoxItem).Focus();
                    }
                    break;
                default:
                    break;
            }
        }
        
        private delegate void DispatcherFrameHandler(System.Windows.Threading.DispatcherFrame frame);
    }
}
