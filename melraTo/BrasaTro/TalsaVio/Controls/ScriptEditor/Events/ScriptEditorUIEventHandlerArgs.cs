/*
 * Mutable payload for script editor UI events: an untyped data object, a count, an index, a
 * script-ready flag and a command type.
 */
namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events
{
  using Configuration;
  using System;

  public class ScriptEditorUIEventHandlerArgs : EventArgs
  {
    #region Getter/Setter
    public Object DataObject { get; set; }

    public Int32 Count { get; set; }

    public Boolean ScriptIsReady { get; set; }

    public Int32 Index { get; set; }

    public CommandType CommandType { get; set; }
    #endregion
  }
}
