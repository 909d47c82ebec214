/*
 * Carries two untyped payloads, a data object and a script control, to handlers of the
 * AcWindowEventHandler delegate; both start null and are read and written through plain properties
 * with no checks.
 */
using System;
using LicenseValidation;

namespace BrasaTro.TalsaVio.AutoCAD.Addins.Events
{
    public delegate void AcWindowEventHandler(object sender, AcWindowEventArgs e);

    public class AcWindowEventArgs : EventArgs
    {
        #region

        private object _dataObject;
        private object _scriptControl;

        #endregion

        public AcWindowEventArgs()
        {
        }

        public object DataObject
        {
            get { return _dataObject; }
            set { _dataObject = value; }
        }

        public object ScriptControl
        {
            get { return _scriptControl; }
            set { _scriptControl = value; }
        }
    }
}
