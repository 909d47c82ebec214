/*
 * Lets WPF elements carry a help topic string as an attached property and opens a compiled HTML
 * Help file for it. The static constructor binds the Help command for every FrameworkElement, so
 * invoking Help on an element with a topic passes that topic to ShowHelpTopic, which rewrites it
 * into a topic name inside the file that ShowHelpTableOfContents also opens.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace BrasaTro.TalsaVio.AutoCAD.Addins.Help
{
    public class HelpProvider
    {
        public static readonly DependencyProperty
           HelpTopicProperty = DependencyProperty.RegisterAttached("HelpTopic", typeof(string),
            typeof(HelpProvider));

        /// <summary>
        /// Runs once, before the first use of any static member such as SetHelpTopic, so the class
        /// binding exists only after the class is first touched.
        /// </summary>
        static HelpProvider()
        {
            // This checks to see if any control with the Help topic 
            // command also has the HelpTopic attached property set
            // If it does, then this method is called
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help,
                    new ExecutedRoutedEventHandler((sender, e) =>
                    {
                        ShowHelpTopic(
                        GetHelpTopic(sender as FrameworkElement));
                    }),
                        new CanExecuteRoutedEventHandler((sender, e) =>
                        {
                            // Only elements with a non-null topic enable Help; otherwise
                            // CanExecute keeps its false default.
                            if (GetHelpTopic(sender as FrameworkElement) != null)
                                e.CanExecute = true;
                        })
                    )
                  );
        }

        public static string GetHelpTopic(DependencyObject obj)
        {
            return (string)obj.GetValue(HelpTopicProperty);
        }

        public static void SetHelpTopic(DependencyObject obj, string value)
        {
            obj.SetValue(HelpTopicProperty, value);
        }


        public static void ShowHelpTableOfContents()
        {
            System.Windows.Forms.Help.ShowHelp(null, melraTo_MyPlugin.AssemblyLocation + @"\Help\AcFloaterHelp.chm",
                System.Windows.Forms.HelpNavigator.TableOfContents);
        }

        public static void ShowHelpTopic(string helpTopic)
        {         
            helpTopic = helpTopic.ToLower();
            // Drops one trailing underscore only when it is also the first underscore, e.g.
            // "menu_" becomes "menu" but "a_b_" is kept; the length check keeps an empty topic
            // from reaching Substring(0, -1).
            if (helpTopic.Length > 0 && helpTopic.IndexOf("_") == helpTopic.Length - 1)
                helpTopic = helpTopic.Substring(0, helpTopic.Length - 1);

            // Each keyword becomes "_Window", and "events" is appended when the topic before
            // replacement lacks it; e.g. "toolbarmenu_" ends as "toolbar_Windowevents".
            helpTopic = helpTopic.Replace("window", "_Window").
                Replace("tab", "_Window").
                Replace("browser", "_Window").
                Replace("menu", "_Window").
                Replace("file", "_Window").
                Replace("edit", "_Window").
                Replace("control", "_Window").
                Replace("debugger", "_Window").
                Replace("advancedfind", "_Window").
                Replace("search", "_Window") +
                (helpTopic.IndexOf("events") == -1 ? "events" : "");

            System.Windows.Forms.Help.ShowHelp(null, melraTo_MyPlugin.AssemblyLocation + @"\Help\AcFloaterHelp.chm",
                System.Windows.Forms.HelpNavigator.Topic, helpTopic);
        }
    }
}
