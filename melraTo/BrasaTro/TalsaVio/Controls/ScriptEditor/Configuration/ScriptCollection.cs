/*
 * Holds a batch of drawing files and the script commands applied to them, and converts between
 * that model and a plain-text script. The Script property builds the text: startup commands first,
 * then for each file an open line and the drawing commands, close lines between files, the close
 * commands after the last file, and a save or quit ending chosen by SingleDocumentMode,
 * SaveOnClose and ExitOnFinish. LoadScript goes the other way: it splits a script into lines,
 * finds the drawing lines with ScriptDrawingsList, and derives startup, per-drawing and finishing
 * commands from where they sit relative to the first, second and last drawings, raising loading
 * events around the work. Save and Load pass the object through XMLSerializer, and SaveOnClose
 * lives in application settings rather than in a field.
 */
using System;
using System.Collections.ObjectModel;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.Serialization;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions;
using System.Text.RegularExpressions;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Utilities;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Properties;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{
    [Serializable()]
    public class ScriptCollection : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty command set; LoadScript swaps in a fresh instance and Load or the
        /// Commands setter can assign another, so code holding an older reference does not see
        /// later changes.
        /// </summary>
        private ScriptCommands _scrCommands = new ScriptCommands();

        public event ScriptCollectionEventHandler OnScriptObjectAdded;
        public event ScriptCollectionEventHandler OnScriptObjectRemoved;
        /// <summary>
        /// OnScriptFileLoading is raised at the start of LoadScript, before anything is cleared;
        /// OnScriptFileLoaded follows only when the whole load succeeds.
        /// </summary>
        public event ScriptCollectionEventHandler OnScriptFileLoading;
        public event ScriptCollectionEventHandler OnScriptFileLoaded;
        public event ScriptCollectionEventHandler OnScriptCollectionLoaded;
        public event ScriptCollectionEventHandler OnScriptCollectionCleared;
        public event ScriptCollectionEventHandler OnLispCommandFound;
        public event ScriptCollectionEventHandler OnProgressChanged;
        public event ScriptCollectionEventHandler OnScriptCollectionInitialized;
        public event ScriptCollectionEventHandler OnScriptFilesLoaded;


        /// <summary>
        /// Set by the first ScriptDrawingsList call and not reset in this class, so
        /// OnScriptFilesLoaded is raised at most once per instance, and never if no listener was
        /// attached on that first call.
        /// </summary>
        private bool IsScriptDrawingListComplete=false;

        private bool IsScriptCommandListComplete = false;

        public ScriptCollection()
        {
            OnLispCommandFound += ScriptCollection_OnLispCommandFound;
        }

        private ObservableCollection<FileObject> _fileList;
        public ObservableCollection<FileObject> FileList
        {
            get { return _fileList; }
            set { _fileList = value; }
        }

        private bool _isLoadingScript = false;

        /// <summary>
        /// Set by LoadScript for the span of a load.
        /// </summary>
        public bool IsLoadingScript
        {
            get { return _isLoadingScript; }
            set { _isLoadingScript = value; }
        }

        public ScriptCommands Commands
        {
            get { return _scrCommands; }
            set { _scrCommands = value; }
        }

        private bool _dirty = false;

        /// <summary>
        /// Read by Script only in single-document mode, where it and SaveCurrentDrawing choose the
        /// first file's open line: plain open when not dirty, open-with-save or open-without-save
        /// otherwise.
        /// </summary>
        public bool IsDirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        private bool _saveCurrentDrawing;

        public bool SaveCurrentDrawing
        {
            get { return _saveCurrentDrawing; }
            set { _saveCurrentDrawing = value; }
        }

        private bool _singleDocMode;

        public bool SingleDocumentMode
        {
            get { return _singleDocMode; }
            set { _singleDocMode = value; }
        }

        /// <summary>
        /// Each set writes the value to application settings and saves them at once, so the value
        /// is shared by every instance and kept across runs; LoadScript also sets it from the
        /// script text.
        /// </summary>
        public bool SaveOnClose
        {
            get { return Settings.Default.SaveOnClose; }
            set { Settings.Default.SaveOnClose = value; Settings.Default.Save(); }
        }

        private bool _exitOnFinish;

        public bool ExitOnFinish
        {
            get { return _exitOnFinish; }
            set { _exitOnFinish = value; }
        }

        /// <summary>
        /// The three command lists are read through the current command set, so they follow any
        /// replacement of Commands.
        /// </summary>
        public ObservableCollection<ScriptCommand> StartUpCommands
        {
            get { return _scrCommands.StartupCommands; }
        }

        public ObservableCollection<ScriptCommand> CloseCommands
        {
            get { return _scrCommands.CloseCommands; }
        }

        public ObservableCollection<ScriptCommand> DrawingCommands
        {
            get { return _scrCommands.DrawingCommands; }
        }

        private void ScriptCollection_OnLispCommandFound(object sender, ScriptCollectionEventArgs e)
        {
            ScriptCollectionEventArgs args;
            if (OnLispCommandFound != null)
            {
                args = new ScriptCollectionEventArgs();
                args.DataObject = e.DataObject;
                OnLispCommandFound(sender, args);
            }
        }

        public string Script
        {
            get
            {
                // Set when the last file has been written, which stops a separate close line after
                // it in multi-document mode.
                bool bFinished = false;
                string sData = "";
                string sStart = "";
                string sFinish = "";
                string sOpenDrawing = "";

                // Open-line template, formatted with each file name; in multi-document mode it
                // stays the plain open command for every file.
                string sOpenSaveDrawing = Constants.OPEN_COMMAND + Environment.NewLine;
                // Every command is written through this composite format template with the command
                // text as its single argument.
                string sCommand = Constants.COMMENT_CHAR + Environment.NewLine;

                try
                {
                    // Returns null when there are no drawing commands or no files, so SaveScript
                    // writes nothing. Any exception thrown while building, including a null
                    // FileList, is caught below and also yields null.
                    if (_scrCommands.DrawingCommands == null || FileList.Count == 0)
                    {
                        return null;
                    }

                    // In single-document mode only the first file's open line depends on IsDirty
                    // and SaveCurrentDrawing; the loop below switches the template for the later
                    // files.
                    if (SingleDocumentMode)
                    {
                        if (!IsDirty)
                        {
                            sOpenSaveDrawing = Constants.OPEN_COMMAND + Environment.NewLine;
                        }
                        else if (SaveCurrentDrawing)
                        {
                            sOpenSaveDrawing = Constants.OPEN_SAVE_COMMAND + Environment.NewLine;
                        }
                        else
                        {
                            sOpenSaveDrawing = Constants.OPEN_NO_SAVE_COMMAND + Environment.NewLine;
                        }
                    }

                    // Template for the close line written between files in multi-document mode,
                    // formatted with the close-and-save or close-no-save text.
                    sOpenDrawing = Constants.CLOSE_COMMAND + Environment.NewLine;

                    int i;
                    for (i = 0; i < _scrCommands.StartupCommands.Count; i++)
                    {
                        sStart += string.Format(sCommand, _scrCommands.StartupCommands[i].Command);
                    }

                    for (i = 0; i < FileList.Count(); i++)
                    {
                        var obj = FileList[i];
                        sStart += string.Format(sOpenSaveDrawing, obj.FileName);
                        foreach (var command in _scrCommands.DrawingCommands)
                        {
                            sStart += string.Format(sCommand, command.Command);
                        }

                        // True only on the last pass: with three files, i = 2 gives 3 - 2 = 1, so
                        // the close commands are written once, after the last file's drawing
                        // commands.
                        if ((FileList.Count() - i) == 1)
                        {
                            for (int j = 0; j < _scrCommands.CloseCommands.Count; j++)
                            {
                                sStart += string.Format(sCommand, _scrCommands.CloseCommands[j].Command);
                            }
                            bFinished = true;
                        }
                        // In single-document mode no close line is written; the next open line
                        // carries the save choice instead, taken from SaveOnClose.
                        if (SingleDocumentMode)
                        {
                            if (SaveOnClose)
                            {
                                sOpenSaveDrawing = Constants.OPEN_SAVE_COMMAND + Environment.NewLine;
                            }
                            else
                            {
                                sOpenSaveDrawing = Constants.OPEN_NO_SAVE_COMMAND + Environment.NewLine;
                            }
                        }
                        else if (!bFinished)
                        {
                            if (SaveOnClose)
                            {
                                sStart += string.Format(sOpenDrawing, Constants.CLOSE_AND_SAVE_COMMAND);
                            }
                            else
                            {
                                sStart += string.Format(sOpenDrawing, Constants.CLOSE_NO_SAVE_COMMAND);
                            }
                        }
                    }
                    sOpenDrawing = Constants.COMMENT_CHAR + Environment.NewLine;

                    // The ending is a save or no-save template, later formatted with the finishing
                    // text.
                    if (SaveOnClose)
                    {
                        sOpenDrawing = Constants.SAVE_COMMAND + Environment.NewLine;
                    }
                    else
                    {
                        sOpenDrawing = Constants.NO_SAVE_COMMAND + Environment.NewLine;
                    }
                    if (SingleDocumentMode)
                    {
                        // The template's newline is replaced by the quit text, so the quit command
                        // directly follows the save choice.
                        sOpenDrawing = sOpenDrawing.Replace(Environment.NewLine, Constants.QUIT_COMMAND);
                        sFinish = Constants.END_COMMAND_LIST;
                    }
                    else
                    {
                        // With exit-on-finish the save ending is skipped: the result is the built
                        // text, a newline and END_COMMAND_P.
                        if (ExitOnFinish)
                        {
                            sFinish = Constants.END_COMMAND_P;
                            sData = sStart + Environment.NewLine + sFinish;
                            return sData;
                        }
                        else
                        {
                            sFinish = Constants.END_COMMAND;
                        }
                    }
                    // Example with files A and B, multi-document, SaveOnClose on and ExitOnFinish
                    // off: startup commands, open A, drawing commands, close-and-save line, open
                    // B, drawing commands, close commands, then the save line carrying
                    // END_COMMAND.
                    sStart += string.Format(sOpenDrawing, sFinish);
                    sData = sStart;
                }
                catch { sData = null; }
                return sData;
            }

        }

        public void SaveScript(string sFileName)
        {
            StreamWriter sw;
            // Script is built again for the write. If building fails it returns null, so
            // nothing is written.
            if (Script != null)
            {
                // A StreamWriter created from a path creates the file or overwrites an existing
                // one.
                sw = new StreamWriter(sFileName);
                sw.Write(Script);
                sw.Close();
            }
        }

        public void LoadScript(string sFileName)
        {
            int iLineCount = 0;
            StreamReader sr = null;
            string sDrawings;
            string[] saFileContents;
            StringCollection sStartCommands;
            StringCollection sDrawingCommands;
            StringCollection sEndCommands;
            ScriptCollectionEventArgs eEvt;

            try
            {
                if (OnScriptFileLoading != null)
                {
                    eEvt = new ScriptCollectionEventArgs();
                    OnScriptFileLoading(this, eEvt);
                }

                // FileList must already be set here; with a null list this throws and the load
                // ends in the general catch below.
                FileList.Clear();
                Commands.Clear();

                IsLoadingScript = true;
                //
                //Go through script and generate file list
                //
                iLineCount = 0;
                sr = new StreamReader(sFileName);
                if (FileList != null)
                {
                    FileList.Clear();
                }
                // Replaces the object just cleared through Commands, so after loading Commands
                // returns this new instance.
                _scrCommands = new ScriptCommands();

                sDrawings = sr.ReadToEnd();
                // Both flags come from a case-insensitive search of the whole text; assigning
                // SaveOnClose also saves it to application settings.
                SaveOnClose = sDrawings.ToUpper().Contains(Constants.END_COMMAND_V) || sDrawings.ToUpper().Contains(Constants.END_MSCR);
                ExitOnFinish = sDrawings.ToUpper().Contains(Constants.EXIT_COMMAND);
                // Constants.NL is used as a regular expression pattern for the split.
                saFileContents = Regex.Split(sDrawings, Constants.NL);

                // Called first so OnScriptFilesLoaded can fire with the cleaned names; the three
                // list methods below call ScriptDrawingsList again, and those calls raise nothing
                // because the flag is now set.
                ScriptDrawingsList(saFileContents);
                sDrawingCommands = DrawingCommandsList(saFileContents);
                sStartCommands = StartCommandsList(saFileContents);
                sEndCommands = FinishCommandsList(saFileContents);

                iLineCount = 1;
                // A startup line is added only when looking it up by its text in the command set
                // gives null; a repeated line still advances the counter, so for lines s1, s2, s1,
                // s3 the numbers are 1, 2 and 4.
                foreach (String sLine in sStartCommands)
                {
                    if (_scrCommands[sLine] == null)
                    {
                        _scrCommands.Add(new ScriptCommand(sLine, CommandType.Startup, iLineCount++));
                    }
                    else
                    {
                        iLineCount++;
                    }
                }

                iLineCount = 1;

                // Drawing commands are added without a lookup, so repeated lines are kept,
                // numbered from 1.
                foreach (String sLine in sDrawingCommands)
                {
                    _scrCommands.Add(new ScriptCommand(sLine, CommandType.Drawings, iLineCount++));
                }

                iLineCount = 1;
                // Close commands follow the same rule as startup lines, with numbering restarting
                // at 1.
                foreach (String sLine in sEndCommands)
                {
                    if (_scrCommands[sLine] == null)
                    {
                        _scrCommands.Add(new ScriptCommand(sLine, CommandType.Close, iLineCount++));
                    }
                    else
                    {
                        iLineCount++;
                    }
                }

                sr.Close();

                // Reached only when no step threw; listeners get the new command set with
                // ScriptIsReady set.
                if (OnScriptFileLoaded != null)
                {
                    eEvt = new ScriptCollectionEventArgs();
                    eEvt.DataObject = _scrCommands;
                    eEvt.ScriptIsReady = true;
                    OnScriptFileLoaded(this, eEvt);
                }
            }
            catch (Exceptions.LicenseException)
            {
                // A license failure is passed on as a new LicenseException, while any other
                // failure is only written to the console, so the caller sees no error and
                // OnScriptFileLoaded is not raised.
                throw new Exceptions.LicenseException();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // Loading ends here, also after a failure, and a file left open is released.
                IsLoadingScript = false;
                if (sr != null)
                    sr.Close();
            }
        }

        public StringCollection Drawings
        {
            get
            {
                // Names come from FileList, not from a script; a failure while reading is
                // swallowed and the names gathered so far are returned, none when the list is
                // null.
                StringCollection saDrawingCommands = null;
                saDrawingCommands = new StringCollection();

                try
                {
                    foreach (var fl in FileList)
                    {
                        saDrawingCommands.Add(fl.FileName);
                    }
                }
                catch
                {
                }
                return saDrawingCommands;
            }
        }

        public void Save(string sFileName)
        {
            // The object is handed to XMLSerializer; Load reads such a file back.
            XMLSerializer.Save(this, sFileName);
        }

        public void Load(string sFileName)
        {
            ScriptCollectionEventArgs evtArgs;
            // Only FileList and Commands are taken from the loaded object, by reference; the mode
            // flags here stay as they are, and a null result leaves everything unchanged.
            ScriptCollection loaded = (ScriptCollection)XMLSerializer.Open(sFileName);
            if (loaded == null)
            {
                return;
            }
            evtArgs = new ScriptCollectionEventArgs();

            FileList = loaded.FileList;
            Commands = loaded.Commands;
            if (OnScriptCollectionLoaded != null)
            {
                // Listeners receive this collection as DataObject, its commands as Operations and
                // an index of 0.
                evtArgs.DataObject = this;
                evtArgs.Operations = Commands;
                evtArgs.ItemIndex = 0;
                OnScriptCollectionLoaded(this, evtArgs);
            }
        }

        /// <summary>
        /// Returns a StringCollection Containing a list of scripting commands used by the 'Finish' ScriptCommandType
        /// </summary>
        /// <param name="saFileContents">The FileContents of the kick/start file as a string[]</param>
        /// <returns>StringCollection</returns>
        public StringCollection FinishCommandsList(string[] saFileContents)
        {
            StringCollection saFinishCommands;
            bool bAdd;
            StringCollection saDrawingCommands;
            StringCollection scScriptDrawings;
            string sLastDrawing;
            string sLastCommand;
            int i;

            saFinishCommands = new StringCollection();
            bAdd = false;

            scScriptDrawings = ScriptDrawingsList(saFileContents);
            saDrawingCommands = DrawingCommandsList(saFileContents);

            // Throws when the script has no drawing lines or the first drawing's block has no
            // commands, since Count - 1 is then -1; under LoadScript that failure is caught and
            // only logged.
            sLastDrawing = scScriptDrawings[scScriptDrawings.Count - 1];
            sLastCommand = saDrawingCommands[saDrawingCommands.Count - 1];

            // Array.IndexOf returns the first line equal to the last drawing text, so a repeated
            // drawing line moves the scan start back to its first appearance.
            i = Array.IndexOf(saFileContents, sLastDrawing) + 1;


            // Example: lines S, D1, c1, c2, D2, c1, c2, f1, f2 with drawing lines D1 and D2: the
            // last command is c2, the scan starts at index 5, c1 is skipped, c2 turns adding on,
            // and f1 and f2 are returned. A line containing an open command ends the scan early.
            for (; i < saFileContents.Length; i++)
            {
                if (saFileContents[i] == sLastCommand)
                {
                    bAdd = true; //This will cause the commands to only be added if they are after the drawing opening of the final drawing.
                    continue;
                }
                else if (saFileContents[i].ToLower().Contains(Constants.OPEN_COMMAND_LC)
                    || saFileContents[i].ToLower().Contains(Constants.OPEN_COMMAND_UC)
                    || saFileContents[i].ToLower().Contains(Constants.OPEN_COMMAND_UN))
                {
                    bAdd = false;
                    return saFinishCommands;
                }
                else if (bAdd)
                {
                    saFinishCommands.Add(saFileContents[i]);
                }

            }

            return saFinishCommands;
        }

        /// <summary>
        /// Returns a StringCollection Containing a list of scripting commands used by the 'Start' ScriptCommandType
        /// </summary>
        /// <param name="saFileContents">The FileContents of the kick/start file as a string[]</param>
        /// <returns>StringCollection</returns>
        public StringCollection StartCommandsList(string[] saFileContents)
        {
            StringCollection saStartCommands;
            string sFirstDrawing;
            int i;
            bool bAdd;

            saStartCommands = new StringCollection();

            bAdd = true;
            StringCollection sDrawings = ScriptDrawingsList(saFileContents);

            // Throws when the script has no drawing lines.
            sFirstDrawing = sDrawings[0];

            i = 0;
            while (i < Array.IndexOf(saFileContents, sFirstDrawing))
            {
                if (bAdd)
                {
                    saStartCommands.Add(saFileContents[i]);
                }
                i++;

            }
            return saStartCommands;
        }

        /// <summary>
        ///  Returns a StringCollection Containing a list of scripting commands used by the 'DrawingCommands' ScriptCommandType
        /// </summary>
        /// <param name="saFileContents">The FileContents of the kick/start file as a string[]</param>
        /// <returns>StringCollection</returns>
        public StringCollection DrawingCommandsList(string[] saFileContents)
        {
            StringCollection saDrawings = null;

            bool bAdd;
            string sFirstDrawing;
            int i;
            string sSecondDrawing;

            saDrawings = new StringCollection();
            bAdd = true;

            // Requires at least one drawing line. The commands are read only from the block
            // between the first and second drawings, which assumes every drawing got the same
            // commands; with one drawing the block runs to the end of the file.
            StringCollection scScriptDrawings = ScriptDrawingsList(saFileContents);

            // Lookups use the first line equal to each drawing text, so if the same drawing line
            // is both first and second, the start is one past iEnd, the loop does not run and the
            // list is empty.
            sFirstDrawing = scScriptDrawings[0];
            sSecondDrawing = scScriptDrawings.Count > 1 ? scScriptDrawings[1] : null;
            int iEnd = sSecondDrawing == null ? saFileContents.Length : Array.IndexOf(saFileContents, sSecondDrawing);

            i = Array.IndexOf(saFileContents, sFirstDrawing) + 1;

            for (; i < iEnd; i++)
            {
                // A line containing an open-command text ends the block before iEnd is reached.
                if (saFileContents[i].ToLower().Contains(Constants.OPEN_COMMAND_LC) ||
                    saFileContents[i].ToLower().Contains(Constants.OPEN_COMMAND_DOT))
                {
                    bAdd = false;
                    return saDrawings;
                }
                if (bAdd)
                {
                    saDrawings.Add(saFileContents[i]);
                }
            }
            return saDrawings;
        }

        /// <summary>
        /// Returns a StringCollection Containing a list of the drawings in the script file specified in the inputted FileContents array
        /// </summary>
        /// <param name="saFileContents">The FileContents of the kick/start file as a string[]</param>
        /// <returns>StringCollection</returns>
        public StringCollection ScriptDrawingsList(string[] saFileContents)
        {
            StringCollection scDrawings = null;
            int i;
            ScriptCollectionEventArgs eEvt;

            scDrawings = new StringCollection();

            for (i = 0; i < saFileContents.Length; i++)
            {
                // A line counts as a drawing when its upper-cased text starts with SF or DF.
                if (saFileContents[i].ToUpper().StartsWith(Constants.SF) || saFileContents[i].ToUpper().StartsWith(Constants.DF))
                {
                    scDrawings.Add(saFileContents[i]);
                    continue;
                }
            }
            if (OnScriptFilesLoaded != null && !IsScriptDrawingListComplete)
            {
                eEvt = new ScriptCollectionEventArgs();

                eEvt.FileNames = new StringCollection();

                foreach (string fl in scDrawings)
                {
                    // The names passed to listeners have the open-command text removed, and the
                    // DF_TRIM and quote texts replaced with EMPTY_SPACE.
                    string sd = fl.Replace(Constants.COMMAND_OPEN, "").Replace(Constants.DF_TRIM, Constants.EMPTY_SPACE).Replace(Constants.QUOTE, Constants.EMPTY_SPACE);
                    eEvt.FileNames.Add(sd);
                }

                OnScriptFilesLoaded(this, eEvt);
            }
            IsScriptDrawingListComplete = true;

            return scDrawings;
        }


        /// <summary>
        /// Returns the # of drawings in the sent in kick/start FileContents string array
        /// </summary>
        /// <param name="saFileContents">The FileContents of the kick/start file as a string[]</param>
        /// <returns>Int32</returns>
        public int GetFileCount(string[] saFileContents)
        {
            int icnt;
            int linecount;

            icnt = 0;
            linecount = 0;

            // Uses the same prefix test as ScriptDrawingsList but builds no list and raises no
            // event, so for the same lines it equals that list's Count.
            for (; linecount < saFileContents.Length; linecount++)
            {
                if (saFileContents[linecount].ToUpper().StartsWith(Constants.SF) || saFileContents[linecount].ToUpper().StartsWith(Constants.DF))
                {
                    icnt++;

                }
            }

            return icnt;
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { }
            remove { }
        }
    }
}
