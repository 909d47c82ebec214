namespace BrasaTro.TalsaVio.Generics
{
    /// <summary>
    /// Texts of the script editor command.
    /// </summary>
    internal static class StringLiterals
    {
        internal const string _C_CRLF = "\r\n";

        /// <summary>
        /// Part of the name of the editor's own temporary files and drawing; ClearTempFiles
        /// deletes the old ones.
        /// </summary>
        internal const string _CMSSCRIPTEDITORTEMP = "_sbi_TALDARENScriptAC";

        internal const string _4SpacesFirst_1SpaceAfter = "    - ";

        internal const string MessageCantGenerateScript = "The script can't be run, because this drawing of the script:";

        internal const string MessageCantGenerateScripts = "The script can't be run, because these drawings of the script:";
    }
}
