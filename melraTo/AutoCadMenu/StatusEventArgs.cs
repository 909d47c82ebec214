/*
 * Carries the outcome of an operation to event handlers: result, cancel and retry flags and an
 * error, plus two switches for showing dialogs and logging errors. HasResult and Error are
 * read-only, so only code in the same assembly can set them, through the internal fields.
 */
using System;

namespace AutoCadMenu
{
    internal class StatusEventArgs: System.EventArgs
    {
        internal bool ResultFlag;
        internal bool CancelFlag;
        internal bool RetryFlag;
        internal System.Exception ErrorValue;
        /// <summary>
        /// These two are static, so the ShowDialogs and LogErrors properties read and write one
        /// value shared by every instance; setting it on one event argument changes it for all.
        /// </summary>
        internal static bool ShowDialogsFlag = true;
        internal static bool LogErrorsFlag = true;

        public StatusEventArgs()
        {
        }
        public bool HasResult
        {
            get
            {
                return ResultFlag;
            }
        }
        public bool IsCancelled
        {
            get
            {
                return CancelFlag;
            }
            set
            {
                CancelFlag = value;
            }
        }
        public bool IsRetryable
        {
            get
            {
                return RetryFlag;
            }
            set
            {
                RetryFlag = value;
            }
        }
        public System.Exception Error
        {
            get
            {
                return ErrorValue;
            }
        }
        public bool ShowDialogs
        {
            get
            {
                return ShowDialogsFlag;
            }
            set
            {
                ShowDialogsFlag = value;
            }
        }
        public bool LogErrors
        {
            get
            {
                return LogErrorsFlag;
            }
            set
            {
                LogErrorsFlag = value;
            }
        }
    }
}
