using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using System;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events {
   /// <summary> Script operation event arguments. </summary>
   public class ScriptOperationEventArgs : EventArgs {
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
      /// This defaults to 0 when not set, which looks the same as a real first-item index.
      /// </summary>
      private int itemIndex;
      /// <summary> Get and set the item index. </summary>
      /// <value> The index of the item. </value>
      public int ItemIndex {
         get {
            return itemIndex;
         }
         set {
            itemIndex = value;
         }
      }

      /// <summary>
      /// This is false unless the raiser sets it, so a missing assignment reads as "not ready".
      /// </summary>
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

      /// <summary>
      /// Both this and CommandType keep their type's default value until set, so raisers should
      /// assign them explicitly.
      /// </summary>
      private ItemMoveType itemMoveType;
      /// <summary> Gets or sets the type of the item move. </summary>
      /// <value> The type of the item move. </value>
      public ItemMoveType ItemMoveType {
         get {
            return itemMoveType;
         }
         set {
            itemMoveType = value;
         }
      }

      private CommandType commandType;
      /// <summary> Gets or sets the type of the command. </summary>
      /// <value> The type of the command. </value>
      public CommandType CommandType {
         get {
            return commandType;
         }
         set {
            commandType = value;
         }
      }
   }
}
