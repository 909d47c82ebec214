// Stand-in for AutoCAD's Runtime namespace: the command attribute and the plug-in entry point that
// the host reads and calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public enum CommandFlags { Modal = 0 }

    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GlobalName = globalName;
        }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, Type contextMenuExtensionType, string helpFileName, string helpTopic)
            : this(groupName, globalName, localizedNameId, flags)
        {
        }

        /// <summary>The name the command is typed by.</summary>
        public string GlobalName { get; private set; }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}
