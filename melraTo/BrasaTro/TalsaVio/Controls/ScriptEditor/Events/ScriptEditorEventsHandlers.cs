/*
 * Declares ten event-handler delegate types for the script editor. Each one returns void and takes
 * a sender object plus an argument class specific to that event.
 */
using System;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events
{
    #region Routed Events
        public delegate void ScriptCommandListBoxEventHandler(object sender, ScriptCommandListBoxEventHandlerArgs e);
        public delegate void ScriptOperationEventHandler(object sender, ScriptOperationEventArgs e);
        public delegate void ScriptCollectionEventHandler(object sender, ScriptCollectionEventArgs e);
        /// <summary>
        /// The Routed variants differ from their plain counterparts only in the argument class they
        /// take, so a subscriber must use the delegate whose args type matches the one that is
        /// raised.
        /// </summary>
        public delegate void ScriptCommandsListBoxRoutedEventHandler(object sender, ScriptCommandListBoxRoutedEventHandlerArgs e);
        public delegate void ScriptCommandsUCEventHandler(object sender, ScriptCommandsUCEventHandlerArgs e);
        public delegate void ScriptCommandsUCRoutedEventHandler(object sender, ScriptCommandsUCRoutedEventHandlerArgs e);
        public delegate void ScriptEditorUIEventHandler(Object sender, ScriptEditorUIEventHandlerArgs e);
        public delegate void ScriptEditorUIRoutedEventHandler(Object sender, ScriptEditorUIRoutedEventHandlerArgs e);
        public delegate void FileSystemListEventHandler(object sender, FileSystemListEventArgs e);
        public delegate void AutoUpdateEventHandler(object sender, AutoUpdateEventArgs e);
    #endregion
}
