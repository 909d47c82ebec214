/*
 * Event data carrying two System.Version values. The empty constructor leaves both null, so
 * whoever raises the event must set them through the properties before handlers read them.
 */
using System;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events
{
    public class AutoUpdateEventArgs : EventArgs
    {
        #region ..: Member:.
        /// <summary>
        /// Stays null until the setter runs.
        /// </summary>
        private Version _CurrentVersion;
        private Version _InstalledVersion;
        #endregion

        #region ..: Constructors :..
        public AutoUpdateEventArgs()
        { }
        #endregion

        #region ..: Properties :..
        public Version CurrentVersion
        {
            get{return _CurrentVersion;}
            set{ _CurrentVersion = value;}
        }
        public Version InstalledVersion
        {
            get{return _InstalledVersion;}
            set{_InstalledVersion = value;}
        }
        #endregion
    }
}
