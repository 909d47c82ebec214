// Stand-in for AutoCAD's ApplicationServices (the host program is not rebuilt here): one drawing,
// system variables in a dictionary, the Idle and SystemVariableChanged events that the host
// example raises, the DocumentActivated event the plug-in subscribes to, and the partial-menu
// calls, which only keep and report what is loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "SDI", 0 },
            { "DWGTITLED", 0 },
            { "DWGPREFIX", Environment.CurrentDirectory + System.IO.Path.DirectorySeparatorChar },
            { "ACADPREFIX", Environment.CurrentDirectory + System.IO.Path.DirectorySeparatorChar },
            { "FILEDIA", 1 },
            { "CMDECHO", 1 },
        };

        public static event EventHandler Idle;

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Version Version { get; } = new Version(24, 1);

        public static bool HasSystemVariable(string name)
        {
            return systemVariables.ContainsKey(name);
        }

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!systemVariables.TryGetValue(name, out value))
                throw new Runtime.Exception("eInvalidInput: no system variable " + name);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (!systemVariables.ContainsKey(name))
                throw new Runtime.Exception("eInvalidInput: no system variable " + name);
            systemVariables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name));
        }

        /// <summary>Raised by the host while it waits for input.</summary>
        public static void RaiseIdle()
        {
            Idle?.Invoke(null, EventArgs.Empty);
        }

        public static void ShowAlertDialog(string message)
        {
            Console.WriteLine(message);
        }

        public static bool? ShowModalWindow(System.Windows.Window window)
        {
            return window.ShowDialog();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
    }

    public static class Application
    {
        private static readonly List<string> partialMenus = new List<string>();

        public static DocumentCollection DocumentManager
        {
            get { return Core.Application.DocumentManager; }
        }

        public static object GetSystemVariable(string name)
        {
            return Core.Application.GetSystemVariable(name);
        }

        public static bool LoadPartialMenu(string fileName)
        {
            if (!System.IO.File.Exists(fileName) || partialMenus.Contains(fileName))
                return false;
            partialMenus.Add(fileName);
            return true;
        }

        public static bool UnloadPartialMenu(string fileName)
        {
            return partialMenus.Remove(fileName);
        }

        public static void ReloadAllMenus()
        {
            Console.WriteLine("Menus reloaded: " + string.Join(", ", partialMenus));
        }
    }

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document> { new Document("Drawing1.dwg") };

        public event DocumentCollectionEventHandler DocumentActivated;

        public Document MdiActiveDocument
        {
            get { return documents.Count == 0 ? null : documents[0]; }
        }

        public IEnumerator GetEnumerator()
        {
            return documents.GetEnumerator();
        }
    }

    public class Document
    {
        public Document(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public Editor Editor { get; } = new Editor();

        public Database Database { get; } = new Database();

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.WriteLine("Sent to the command line: " + command);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The drawing database; the plug-in only holds it.</summary>
    public sealed class Database
    {
    }
}
