/*
 * Carries an untyped data object, count, index, script-ready flag and command type, and derives
 * from RoutedEventArgs so it can travel with a WPF routed event.
 */
namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events
{
  using Configuration;
  using System.Windows;

  public class ScriptEditorUIRoutedEventHandlerArgs : RoutedEventArgs
  {
    #region Getter/Setter
    public object DataObject { get; set; }

    public int Count { get; set; }

    public bool ScriptIsReady { get; set; }

    public int Index { get; set; }

    public CommandType CommandType { get; set; }
    #endregion
  }
}
