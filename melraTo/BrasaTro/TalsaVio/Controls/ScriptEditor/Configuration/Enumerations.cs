/*
 * Declares two enumerations: CommandType names three command groups, and ItemMoveType lists None
 * plus seven kinds of item move.
 */
namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{
    public enum CommandType
    {
        Startup,
        Drawings,
        Close
    }

    public enum ItemMoveType
    {
        None,
        MoveToTop,
        MoveUp,
        MoveDown,
        MoveToBottom,
        MoveToStart,
        MoveToDrawings,
        MoveToClose
    }
}
