using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using System;
using System.Collections.Specialized;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Events {
   /// <summary> Arguments for script collection event. </summary>
   public class ScriptCollectionEventArgs : EventArgs {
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
      /// This has no initializer, so an unset index reads as 0 and cannot be told apart from the
      /// first item.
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
      /// This is typed as object and stays null unless the raiser fills it. Handlers must check it
      /// and cast it.
      /// </summary>
      private object operations = null;
      /// <summary> Gets or sets the operations. </summary>
      /// <value> The operations. </value>
      public object Operations {
         get {
            return operations;
         }
         set {
            operations = value;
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

      private FileObject fileSystemObject;
      /// <summary> Gets or sets the file system object. </summary>
      /// <value> The file system object. </value>
      public FileObject FileSystemObject {
         get {
            return fileSystemObject;
         }
         set {
            fileSystemObject = value;
         }
      }

      /// <summary>
      /// This is null rather than an empty collection until set. A StringCollection also permits
      /// duplicate and null entries.
      /// </summary>
      private StringCollection fileNames = null;
      /// <summary> Gets or sets the filename. </summary>
      /// <value> The filename. </value>
      public StringCollection FileNames {
         get {
            return fileNames;
         }
         set {
            fileNames = value;
         }
      }
   }
}
