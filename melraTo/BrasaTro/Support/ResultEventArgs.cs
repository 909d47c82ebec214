/*
 * Event data carrying finished, cancelled and handled states and an error, plus two switches for
 * logging and tracing that all instances share.
 */
using System;

namespace BrasaTro.Support
{
	internal class ResultEventArgs : EventArgs
	{
		/// <summary>
		/// The static flags are read and written through instance properties, so setting them on
		/// one instance changes every instance.
		/// </summary>
		internal static bool LoggingEnabledFlag = true;

		internal static bool TracingEnabledFlag = true;

		/// <summary>
		/// Code in the same assembly sets these fields directly; IsFinished and Error only expose
		/// them for reading.
		/// </summary>
		internal bool FinishedFlag;

		internal bool CancelledFlag;

		internal bool HandledFlag;

		internal global::System.Exception ErrorValue;

		public bool IsFinished
		{
			get
			{
				return FinishedFlag;
			}
		}

		public bool IsCancelled
		{
			get
			{
				return CancelledFlag;
			}
			set
			{
				CancelledFlag = value;
			}
		}

		public bool IsHandled
		{
			get
			{
				return HandledFlag;
			}
			set
			{
				HandledFlag = value;
			}
		}

		public global::System.Exception Error
		{
			get
			{
				return ErrorValue;
			}
		}

		public bool LoggingEnabled
		{
			get
			{
				return LoggingEnabledFlag;
			}
			set
			{
				LoggingEnabledFlag = value;
			}
		}

		public bool TracingEnabled
		{
			get
			{
				return TracingEnabledFlag;
			}
			set
			{
				TracingEnabledFlag = value;
			}
		}
	}
}
