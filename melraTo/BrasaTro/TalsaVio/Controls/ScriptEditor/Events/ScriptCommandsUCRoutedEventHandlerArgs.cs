using System.Windows;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events {
   /// <summary> Routed event hander arguments for the ScriptCommandsUC. </summary>
   public class ScriptCommandsUCRoutedEventHandlerArgs : RoutedEventArgs {
      /// <summary>
      /// The parameterless base constructor leaves RoutedEvent unset, so it must be assigned before
      /// the args are raised or RaiseEvent throws.
      /// </summary>
      private object dataObject = null;
      /// <summary> Gets or sets the data object. </summary>
      /// <value> The data. </value>
      public object DataObject {
         get {
            return dataObject;
         }
         set {
            dataObject = value;
         }
      }

      /// <summary>
      /// Count stays 0 until set, and no range is enforced.
      /// </summary>
      private int count = default;
      /// <summary> Gets or sets the number. </summary>
      /// <value> The count. </value>
      public int Count {
         get {
            return count;
         }
         set {
            count = value;
         }
      }

      private bool scriptIsReady = false;
      /// <summary> Gets or sets a value indicating whether the script is ready. </summary>
      /// <value> true if script is ready, false if not. </value>
      public bool ScriptIsReady {
         get {
            return scriptIsReady;
         }
         set {
            scriptIsReady = value;
         }
      }
   }
}
