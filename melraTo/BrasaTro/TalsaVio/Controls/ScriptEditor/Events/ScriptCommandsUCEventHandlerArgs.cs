using System;


namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events {
   /// <summary> Arguments for script commands UC event handler event. </summary>
   public class ScriptCommandsUCEventHandlerArgs : EventArgs {
      /// <summary>
      /// Every setter stores its value as given, with no checks; until set, DataObject is null,
      /// Count is 0 and ScriptIsReady is false.
      /// </summary>
      private object dataObject = null;
      /// <summary> Gets or sets the data object. </summary>
      /// <value> The data object. </value>
      public object DataObject {
         get {
            return dataObject;
         }
         set {
            dataObject = value;
         }
      }

      /// <summary>
      /// Count accepts any int, including zero and negative values.
      /// </summary>
      private int count = default;
      /// <summary> Get and set the number. </summary>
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
