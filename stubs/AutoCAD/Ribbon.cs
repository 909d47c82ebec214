// Stand-in for AutoCAD's ribbon (Autodesk.Windows): tabs, panels, panel sources and buttons hold
// what the plug-in sets; members typed with WPF types keep those types. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard, Large }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(t => t.Id == id);
        }
    }

    public class RibbonTab
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public string UID { get; set; }

        public string SourceId { get; set; }

        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string UID { get; set; }

        public string Title { get; set; }

        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        public RibbonItem FindItem(string id)
        {
            return Items.FirstOrDefault(i => i.Id == id);
        }
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public object ToolTip { get; set; }

        public RibbonItemSize Size { get; set; }

        public bool ShowImage { get; set; }

        public bool ShowText { get; set; }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }

        public Uri HelpSource { get; set; }

        public string HelpTopic { get; set; }

        public bool IsEnabled { get; set; }
    }

    public class RibbonRowPanel : RibbonItem
    {
        public bool IsTopJustified { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public ICommand CommandHandler { get; set; }

        public System.Windows.Controls.Orientation Orientation { get; set; }
    }

    public class RibbonToggleButton : RibbonButton
    {
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public Uri HelpSource { get; set; }

        public string HelpTopic { get; set; }
    }
}
