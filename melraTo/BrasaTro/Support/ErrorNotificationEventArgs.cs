/*
 * Event data that pairs an exception with a flag saying whether it was handled; the constructor
 * sets both values.
 */
namespace BrasaTro.Support {

    using System;

    internal class ErrorNotificationEventArgs : EventArgs {
        internal bool handled;
        internal Exception error;
        public ErrorNotificationEventArgs(bool _handled, Exception _error) {
            handled = _handled;
            error = _error;
        }
        /// <summary>
        /// These properties are read-only, but code in the same assembly can still write the
        /// internal fields.
        /// </summary>
        public bool Handled { get { return handled; } }
        public Exception Error { get { return error; } }
    }
}
