/*
 * Wraps one script step that is either a literal operation string or a Lisp file on disk. The
 * constructors decide which one it is. A path to an existing file is read, lowercased and scanned
 * for defun forms, which fills LispCommands and may pick LispCommand. Any other string is stored
 * as the operation. Command and Value are worked out each time they are read: they give the load
 * text or the file path while the file exists, and the stored operation otherwise. Setting Command
 * stores the operation and raises OnScriptObjectValueChanged.
 */
using System;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{
    [Serializable]
    public class ScriptCommand : INotifyPropertyChanged
    {
        //Properties
        #region Custom Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event ScriptOperationEventHandler OnScriptObjectValueChanged;
        public event ScriptOperationEventHandler OnLispCommandsFound;
        #endregion

        #region Public Properties
        public int ExecuteOrder
        {
            get
            {
                return iExecuteOrder;
            }
            set
            {
                iExecuteOrder = value;
            }
        }
        
        public StringCollection LispCommands
        {
            get
            {
                return _lispCommands;
            }
            set
            {
                _lispCommands = value;
            }
        }

        public string LispFile
        {
            get
            {
                return _lispFile;
            }
            set
            {
                _lispFile = value;
            }
        }

        public string LispCommand
        {
            get
            {
                // Null is turned into an empty string, so callers and GetCommands can compare
                // against "" without a null check.
                if (sLspCommand == null || sLspCommand == "") return "";
                return sLspCommand;
            }
            set
            {
                sLspCommand = value;
            }
        }

        public CommandType CommandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                _commandType = value;
            }
        }
        
        public string Command
        {
            get
            {
                try
                {
                    // If LispFile is null or empty, the FileInfo constructor throws and the empty
                    // catch makes the getter return sOperation. A path that no longer exists also
                    // falls through to sOperation.
                    FileInfo fi = new FileInfo(LispFile);
                    if (LispFile != null)
                    {
                        if (fi.Exists)
                        {
                            // Backslashes are turned into forward slashes across the whole load
                            // form. For example, LispFile C:\a\b.lsp with sLspCommand "(c:go)"
                            // gives (load "C:/a/b.lsp"), a newline, (c:go) and a newline.
                            return string.Format("(load \"{0}\")", LispFile).Replace(@"\", @"/") + "\n" + sLspCommand + "\n";
                        }
                    }
                }
                catch { }
                return sOperation;
            }
            set
            {
                // Only OnScriptObjectValueChanged is raised here, with empty arguments;
                // PropertyChanged is not raised.
                sOperation = value;
                if (OnScriptObjectValueChanged != null)
                {
                    ScriptOperationEventArgs e = new ScriptOperationEventArgs();
                    OnScriptObjectValueChanged(this, e);
                }
            }
        }
        public string Value
        {
            get
            {
                // File.Exists returns false for null, so an object built from plain text returns
                // its operation.
                if (File.Exists(LispFile))
                    return LispFile;
                return sOperation;
            }
        }
        #endregion

        #region Constructors
        public ScriptCommand() : base()
        {
            LispCommands = new StringCollection();
        }
        public ScriptCommand(string sCommand)
        {
            // A string naming an existing file is treated as Lisp source. The text is lowercased
            // before scanning, so the collected command names are lowercase.
            if (File.Exists(sCommand))
            {
                LispFile = sCommand;
                StreamReader sr = new StreamReader(LispFile);
                string txt = sr.ReadToEnd().ToLower();
                this.GetCommands(txt);
                // GetCommands catches its own exceptions, so the reader is closed even when the
                // scan fails.
                sr.Close();
            }
            else
            {
                sOperation = sCommand;
            }
        }

        public ScriptCommand(string sCommand, CommandType _commandType, int iExecuteOrder)
        {
            if (File.Exists(sCommand))
            {
                LispFile = sCommand;
                StreamReader sr = new StreamReader(LispFile);
                string txt = sr.ReadToEnd().ToLower();
                this.GetCommands(txt);
                sr.Close();
            }
            else
            {
                sOperation = sCommand;
            }
            // Type and order are assigned after parsing, whichever branch ran.
            this.CommandType = _commandType;
            this.ExecuteOrder = iExecuteOrder;
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// The collection is set up here so every constructor has a non-null collection, not only
        /// the parameterless one.
        /// </summary>
        private StringCollection _lispCommands = new StringCollection();
        private const string strLoadCommand = "(load \"{0}\")";
        private const string strExecuteCommand = "({0})";
        private int iExecuteOrder;
        private string sLspCommand = "";
        string _lispFile;
        private string sOperation;
        private CommandType _commandType;
        #endregion

        //Methods
        #region Private Methods
        private int CountOfPattern(string txt)
        {
            int count = 0;
            int index =0;

            while (index < txt.Length)
            {
                if (txt.IndexOf("c:",index) > 0)
                {
                    count++;
                }
                index++;
            }
            return count;
        }
       
        private void GetCommands(string txt)
        {
            StringCollection sc = new StringCollection();
            string sVerb = "";
            int index = 0;
            MatchCollection mc;
            try
            {
                while (index < txt.Length)
                {
                    // Each pass finds the next "(defun " at or after index. The index++ below
                    // moves past it, so the same form is not found twice.
                    index = txt.IndexOf("(defun ", index);
                    if (index < 0) break;
                    if (index >= 0)
                    {
                        mc = Regex.Matches(txt.Substring(index), @"(defun \S+)\s");
                        // The name is the second non-empty piece left after splitting the matched
                        // text on spaces, "(defun" and "(", and it is wrapped in parentheses. If
                        // there are fewer than two pieces, the indexer throws and the catch below
                        // ends the whole scan.
                        sVerb = string.Format("({0})", mc[0].Value.Split(new string[] { " ", "(defun", "(" }, StringSplitOptions.RemoveEmptyEntries)[1]);
                        sc.Add(string.Format("(load \"{0}\")", sOperation).Replace(@"\", @"/") + "\n" + sVerb + "\n");
                        // LispCommand switches back and forth on verbs containing c:. The first
                        // such verb is chosen, a second one clears it, a third one chooses again,
                        // and so on.
                        if (LispCommand == "")
                        {
                            if (sVerb.Contains("c:"))
                            {
                                LispCommand = sVerb;
                            }
                        }
                        else
                        {
                            if (sVerb.Contains("c:"))
                            {
                                LispCommand = "";
                            }
                        }
                        // Duplicates are skipped, so a name defined twice appears only once.
                        if (LispCommands.IndexOf(sVerb) < 0)
                        {
                            LispCommands.Add(sVerb);
                        }
                        index++;
                    }
                }
                // A file with exactly one distinct defun gets that verb as LispCommand even
                // without a c: prefix, which overrides the switching above.
                if (LispCommands.Count == 1) LispCommand = LispCommands[0];
            }
            catch (Exception e)
            {
                // An exception only writes its message to the console. Commands already collected
                // stay, and the single-command step is skipped.
                Console.WriteLine(e.Message);                
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// None of this class's setters call it.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
