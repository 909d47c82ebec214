namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Utilities
{
    /// <summary>
    /// The AutoCAD script text that ScriptCollection writes and reads back. Every command the
    /// editor writes itself (open, close, save, quit) starts with "._", the English name of a
    /// command that is not redefined, one command per line, with drawing paths in quotes. The user's
    /// own commands are written as they are, so a line holding "._" is the editor's, and the list
    /// readers stop there.
    /// </summary>
    internal static class Constants
    {
        /// <summary>Regex pattern that splits a script into its lines; blank lines fall away.</summary>
        internal const string NL = @"[\r\n]+";

        /// <summary>One command of the user's, written as it is.</summary>
        internal const string COMMENT_CHAR = "{0}";

        /// <summary>Opens a drawing; {0} is its path.</summary>
        internal const string OPEN_COMMAND = "._OPEN \"{0}\"";

        /// <summary>
        /// Single-document mode: saves the drawing that is open, then opens the next one.
        /// </summary>
        internal static readonly string OPEN_SAVE_COMMAND = "._QSAVE" + System.Environment.NewLine + OPEN_COMMAND;

        /// <summary>
        /// Single-document mode: opens the next drawing and answers No when AutoCAD asks whether to
        /// save the changes to the one that is open.
        /// </summary>
        internal const string OPEN_NO_SAVE_COMMAND = "._OPEN _N \"{0}\"";

        /// <summary>Drawing lines start with one of these, after upper-casing.</summary>
        internal const string SF = "._OPEN \"";
        internal const string DF = "._OPEN _N \"";

        /// <summary>Taken out of a drawing line, in this order, to leave the drawing's path.</summary>
        internal const string COMMAND_OPEN = "._OPEN ";
        internal const string DF_TRIM = "_N ";
        /// <summary>The quote around a path.</summary>
        internal const string QUOTE = "\"";
        internal const string EMPTY_SPACE = "";

        /// <summary>
        /// Multi-document mode: closes a drawing before the next one opens; {0} answers AutoCAD's
        /// question whether to save the changes.
        /// </summary>
        internal const string CLOSE_COMMAND = "._CLOSE {0}";
        internal const string CLOSE_AND_SAVE_COMMAND = "_Y";
        internal const string CLOSE_NO_SAVE_COMMAND = "_N";

        /// <summary>
        /// The end of the last drawing: {0} is the command that ends it, and the answer after it
        /// saves the changes or drops them.
        /// </summary>
        internal const string SAVE_COMMAND = "{0} _Y";
        internal const string NO_SAVE_COMMAND = "{0} _N";

        /// <summary>Multi-document mode: the last drawing is closed like the others.</summary>
        internal const string END_COMMAND = "._CLOSE";

        /// <summary>Single-document mode: AutoCAD quits with the last drawing.</summary>
        internal const string END_COMMAND_LIST = "._QUIT";

        /// <summary>Single-document mode: ends the quit line, which is the script's last.</summary>
        internal static readonly string QUIT_COMMAND = System.Environment.NewLine;

        /// <summary>
        /// Multi-document mode with ExitOnFinish: AutoCAD quits, and asks itself about drawings
        /// left unsaved. It is the script's last line.
        /// </summary>
        internal static readonly string END_COMMAND_P = "._QUIT" + System.Environment.NewLine;

        /// <summary>A script holding this quits AutoCAD when it has run (ExitOnFinish).</summary>
        internal static readonly string EXIT_COMMAND = END_COMMAND_P;

        /// <summary>A script holding either of these saves its drawings on close (SaveOnClose).</summary>
        internal const string END_COMMAND_V = "._CLOSE _Y";
        internal const string END_MSCR = "._QUIT _Y";

        /// <summary>
        /// Lower-case parts that mark a line as one of the editor's own commands, which no
        /// drawing command or close command is.
        /// </summary>
        internal const string OPEN_COMMAND_LC = "._open";
        internal const string OPEN_COMMAND_UC = "_.open";
        internal const string OPEN_COMMAND_UN = "._";
        internal const string OPEN_COMMAND_DOT = "._";
    }
}
