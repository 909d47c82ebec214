/*
 * Event data for an ordinary .NET event that carries an untyped data object, a count, a ready flag
 * and a command type. Each value starts at its default and is filled in through setters after
 * construction.
 */
using System;
using System.Windows;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events
{
	public class ScriptCommandListBoxEventHandlerArgs: EventArgs
	{
		#region ..: Member:.
		/// <summary>
		/// Typed as object, so handlers must cast it. It stays null when the raiser sets nothing.
		/// </summary>
		private object _DataObject = null;
		private int _Count;
		private bool _ScriptIsReady = false;
        /// <summary>
        /// Holds the default value of CommandType until it is assigned.
        /// </summary>
        private CommandType _CommandType;

		#endregion

		#region ..: Constructors :..
		public ScriptCommandListBoxEventHandlerArgs()
		{}
		#endregion

		#region ..: Properties :..
		public object DataObject
		{
			get{return _DataObject;}
			set{_DataObject = value;}
		}
		public int Count
		{
			get{return _Count;}
			set{_Count = value;}
		}
		public bool ScriptIsReady
		{
			get{return _ScriptIsReady;}
			set{_ScriptIsReady = value;}
		}
        public CommandType CommandType
        {
            get { return _CommandType; }
            set { _CommandType = value; }
        }
		#endregion
	}
}
