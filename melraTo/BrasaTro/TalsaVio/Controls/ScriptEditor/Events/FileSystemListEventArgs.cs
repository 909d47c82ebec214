using System;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events {
   /// <summary> File system list event arguments. </summary>
   public class FileSystemListEventArgs : EventArgs {
      /// <summary>
      /// This stays null until set. It is typed as object, so handlers must cast it.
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
   }
}
