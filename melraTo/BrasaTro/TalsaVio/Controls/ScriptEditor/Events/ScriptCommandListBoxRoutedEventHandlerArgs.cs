/*
 * Carries the same four values as the plain event-args class, but derives from RoutedEventArgs so
 * WPF can route it through the element tree. The parameterless base constructor leaves RoutedEvent
 * unset, so the raiser must assign it before raising.
 */
using System.Windows;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events
{
	public class ScriptCommandListBoxRoutedEventHandlerArgs: RoutedEventArgs
	{
		#region ..: Member:.
		/// <summary>
		/// Typed as object, so handlers must cast it. It stays null when the raiser sets nothing.
		/// </summary>
		private object _DataObject = null;
		private int _Count;
		private bool _ScriptIsReady = false;
        private CommandType _CommandType;
		#endregion

		#region ..: Constructors :..
		public ScriptCommandListBoxRoutedEventHandlerArgs()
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
