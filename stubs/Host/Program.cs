// Stands in for AutoCAD, the host program, which is not rebuilt here: a short example that does
// AutoCAD's part for a plug-in. It loads the plug-in assembly it is given, creates each
// IExtensionApplication class and calls Initialize, raises Idle, then reads lines from standard
// input. A command name that a [CommandMethod] declares runs that method on the one instance of
// its class, created on first use; "NAME value" sets a system variable through the AutoCAD
// stand-in, which raises SystemVariableChanged; prompts during a command read the next lines.
// After each line Idle is raised again. At the end of input Terminate is called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcadHost
{
    internal static class Program
    {
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AcadHost <plug-in assembly>");
                return 2;
            }
            Assembly plugin = Assembly.LoadFrom(args[0]);
            Type[] types;
            try
            {
                types = plugin.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types whose base cannot be loaded here (WPF windows under Mono) are left out.
                types = e.Types.Where(t => t != null).ToArray();
            }

            List<IExtensionApplication> applications = new List<IExtensionApplication>();
            foreach (Type type in types.Where(t => Loads(() => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract)))
            {
                Console.WriteLine("Loading " + type.FullName);
                Report(() =>
                {
                    IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(type);
                    applications.Add(application);
                    application.Initialize();
                });
            }
            foreach (Type type in types)
                foreach (MethodInfo method in Loads(() => type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)) ?? new MethodInfo[0])
                    foreach (CommandMethodAttribute command in Loads(() => method.GetCustomAttributes(typeof(CommandMethodAttribute), false)) ?? new object[0])
                        commands[command.GlobalName] = method;

            Report(Application.RaiseIdle);
            Console.Write(Environment.NewLine + "Command: ");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    Report(() => Run(words));
                Report(Application.RaiseIdle);
                Console.Write(Environment.NewLine + "Command: ");
            }
            Console.WriteLine();
            foreach (IExtensionApplication application in applications)
                Report(application.Terminate);
            return 0;
        }

        private static void Run(string[] words)
        {
            MethodInfo method;
            if (words.Length == 1 && commands.TryGetValue(words[0], out method))
            {
                object instance = null;
                if (!method.IsStatic && !instances.TryGetValue(method.DeclaringType, out instance))
                {
                    instance = Activator.CreateInstance(method.DeclaringType);
                    instances[method.DeclaringType] = instance;
                }
                method.Invoke(instance, null);
            }
            else if (words.Length == 2 && Application.HasSystemVariable(words[0]))
            {
                int number;
                Application.SetSystemVariable(words[0], int.TryParse(words[1], out number) ? (object)number : words[1]);
            }
            else
            {
                Console.Write("Unknown command \"" + string.Join(" ", words).ToUpperInvariant() + "\".");
            }
        }

        /// <summary>The default (false, null) for what cannot be loaded here.</summary>
        private static T Loads<T>(Func<T> read)
        {
            try
            {
                return read();
            }
            catch (System.Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                return default(T);
            }
        }

        /// <summary>Writes what the plug-in threw and goes on, as AutoCAD does.</summary>
        private static void Report(Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Console.Write(Environment.NewLine + "Error: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
