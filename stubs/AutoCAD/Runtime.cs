// Stand-in for AutoCAD's Runtime namespace: the command attribute and the plug-in entry point that
// the host reads and calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, Session = 0x200000 }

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
            GroupName = groupName;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
            Flags = flags;
        }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, Type contextMenuExtensionType, string helpFileName, string helpTopic)
            : this(groupName, globalName, localizedNameId, flags)
        {
            HelpFileName = helpFileName;
            HelpTopic = helpTopic;
        }

        public string GroupName { get; private set; }

        public string GlobalName { get; private set; }

        public string LocalizedNameId { get; private set; }

        public CommandFlags Flags { get; private set; }

        public string HelpFileName { get; private set; }

        public string HelpTopic { get; private set; }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}
