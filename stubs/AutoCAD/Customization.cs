// Stand-in for AutoCAD's customization (CUI) classes: each part holds in memory what it is given,
// and the Find and Remove calls work on what it holds. Nothing is read from or written to a CUI
// file; Save only marks the section as unmodified.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public enum MacroType { Any, Toolbar, Menu }

    public class DuplicateContainerException : Exception
    {
        public DuplicateContainerException(string message) : base(message)
        {
        }
    }

    /// <summary>A list that holds each item once, so adding an item again changes nothing.</summary>
    public class ItemCollection<T> : List<T>
    {
        public new void Add(T item)
        {
            if (!Contains(item))
                base.Add(item);
        }

        internal void Place(T item, int index)
        {
            if (index < 0 || index > Count)
                Add(item);
            else
                Insert(index, item);
        }
    }

    public class CustomizationSection
    {
        private readonly List<CustomizationSection> partials = new List<CustomizationSection>();

        public CustomizationSection()
        {
            MenuGroup = new MenuGroup(this);
        }

        public CustomizationSection(string fileName) : this()
        {
            CUIFileName = fileName;
        }

        public CustomizationSection(string fileName, bool loadPartials) : this(fileName)
        {
        }

        public string CUIFileName { get; set; }

        public MenuGroup MenuGroup { get; private set; }

        public List<Workspace> Workspaces { get; } = new List<Workspace>();

        public bool IsModified { get; internal set; }

        public string[] PartialCuiFiles
        {
            get { return partials.Select(p => p.CUIFileName).ToArray(); }
        }

        public bool Save()
        {
            IsModified = false;
            return true;
        }

        public PopMenu getPopMenu(string alias)
        {
            return MenuGroup.PopMenus.FindPopWithAlias(alias);
        }

        public CustomizationSection getPartialCUI(string menuGroupName)
        {
            return partials.FirstOrDefault(p => p.MenuGroup.Name == menuGroupName);
        }

        public bool RemovePartialMenu(string fileName, string menuGroupName)
        {
            IsModified = true;
            return partials.RemoveAll(p => p.CUIFileName == fileName && p.MenuGroup.Name == menuGroupName) > 0;
        }

        public ICollection MergeOrAddTabToWorkspace(Workspace workspace, RibbonTabSource tabSource)
        {
            List<WSRibbonTabSourceReference> merged = new List<WSRibbonTabSourceReference>();
            if (workspace.WorkspaceRibbonRoot.FindTabReference(tabSource.ElementID, tabSource.Alias) == null)
            {
                WSRibbonTabSourceReference reference = new WSRibbonTabSourceReference(tabSource);
                workspace.WorkspaceRibbonRoot.TabReferences.Add(reference);
                merged.Add(reference);
                IsModified = true;
            }
            return merged;
        }

        /// <summary>Workspaces here show no toolbars, so there is nothing to take out of them.</summary>
        public void RemoveWSToolbarFromAllWorkspaces(Toolbar toolbar, CustomizationSection section)
        {
        }
    }

    public class MenuGroup
    {
        internal MenuGroup(CustomizationSection section)
        {
            Section = section;
        }

        internal CustomizationSection Section { get; private set; }

        public string Name { get; set; }

        public List<MacroGroup> MacroGroups { get; } = new List<MacroGroup>();

        public PopMenuCollection PopMenus { get; } = new PopMenuCollection();

        public ToolbarCollection Toolbars { get; } = new ToolbarCollection();

        public RibbonRoot RibbonRoot { get; } = new RibbonRoot();

        public MacroGroup FindMacroGroup(string name)
        {
            return MacroGroups.FirstOrDefault(g => g.Name == name);
        }
    }

    public class MenuMacroGroup
    {
        public string Name { get; protected set; }

        public MenuMacroCollection MenuMacros { get; } = new MenuMacroCollection();
    }

    public class MacroGroup : MenuMacroGroup
    {
        public MacroGroup(string name, MenuGroup parent)
        {
            Name = name;
            parent.MacroGroups.Add(this);
            parent.Section.IsModified = true;
        }

        public MenuMacro CreateMenuMacro(string name, string label, string elementId, string command, MacroType type, string smallImage, string largeImage, string helpString)
        {
            if (MenuMacros.Any(m => m.ElementID == elementId))
                throw new DuplicateContainerException("The macro group " + Name + " already holds " + elementId);
            MenuMacro macro = new MenuMacro(name, label, elementId, command, type, smallImage, largeImage, helpString);
            MenuMacros.Add(macro);
            return macro;
        }
    }

    public class MenuMacroCollection : ItemCollection<MenuMacro>
    {
    }

    public class MenuMacro
    {
        public MenuMacro(string name, string label, string elementId, string command, MacroType type, string smallImage, string largeImage, string helpString)
        {
            Name = name;
            Label = label;
            ElementID = elementId;
            Command = command;
            Type = type;
            SmallImage = smallImage;
            LargeImage = largeImage;
            HelpString = helpString;
        }

        public string Name { get; private set; }

        public string Label { get; private set; }

        public string ElementID { get; set; }

        public string Command { get; private set; }

        public MacroType Type { get; private set; }

        public string SmallImage { get; private set; }

        public string LargeImage { get; private set; }

        public string HelpString { get; private set; }
    }

    public class PopMenuCollection : ItemCollection<PopMenu>
    {
        public PopMenu FindPopWithAlias(string alias)
        {
            return this.FirstOrDefault(p => p.Aliases.Contains(alias));
        }

        public PopMenu FindPopWithName(string name)
        {
            return this.FirstOrDefault(p => p.Name == name);
        }
    }

    public class PopMenu
    {
        public PopMenu(string name, StringCollection aliases, string elementId, MenuGroup parent)
        {
            Name = name;
            Aliases = aliases;
            ElementID = elementId;
            parent.PopMenus.Add(this);
        }

        public string Name { get; private set; }

        public StringCollection Aliases { get; private set; }

        public string ElementID { get; set; }

        public ItemCollection<PopMenuItemBase> PopMenuItems { get; } = new ItemCollection<PopMenuItemBase>();
    }

    public abstract class PopMenuItemBase
    {
        protected PopMenuItemBase(PopMenu parent, int index)
        {
            Parent = parent;
            parent.PopMenuItems.Place(this, index);
        }

        public PopMenu Parent { get; private set; }

        public string ElementID { get; set; }
    }

    public class PopMenuItem : PopMenuItemBase
    {
        /// <summary>A separator at the end of the menu.</summary>
        public PopMenuItem(PopMenu parent) : base(parent, -1)
        {
            IsSeparator = true;
        }

        public PopMenuItem(MenuMacro macro, string name, PopMenu parent, int index) : base(parent, index)
        {
            MacroID = macro == null ? null : macro.ElementID;
            Name = name;
        }

        public string MacroID { get; private set; }

        public string Name { get; private set; }

        public bool IsSeparator { get; private set; }
    }

    public class PopMenuRef : PopMenuItemBase
    {
        private readonly PopMenu referenced;

        public PopMenuRef(PopMenu referenced, PopMenu parent, int index) : base(parent, index)
        {
            this.referenced = referenced;
        }

        /// <summary>The element ID of the menu this item opens.</summary>
        public string MenuReference
        {
            get { return referenced.ElementID; }
        }
    }

    public class ToolbarCollection : ItemCollection<Toolbar>
    {
        public Toolbar FindToolbarWithAlias(string alias)
        {
            return this.FirstOrDefault(t => t.Aliases.Contains(alias));
        }

        public Toolbar FindToolbarWithName(string name)
        {
            return this.FirstOrDefault(t => t.Name == name);
        }
    }

    public class Toolbar
    {
        /// <summary>The name it is created with is also its first alias.</summary>
        public Toolbar(string name, MenuGroup parent)
        {
            Name = name;
            Aliases.Add(name);
            parent.Toolbars.Add(this);
        }

        public string Name { get; private set; }

        public StringCollection Aliases { get; } = new StringCollection();

        public ItemCollection<ToolbarButton> ToolbarItems { get; } = new ItemCollection<ToolbarButton>();
    }

    public class ToolbarButton
    {
        public ToolbarButton(string macroId, string name, Toolbar parent, int index)
        {
            MacroID = macroId;
            Name = name;
            parent.ToolbarItems.Place(this, index);
        }

        public string MacroID { get; private set; }

        public string Name { get; private set; }

        public bool DrawSeparator { get; set; }
    }

    public class Workspace
    {
        public Workspace(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public WSRibbonRoot WorkspaceRibbonRoot { get; } = new WSRibbonRoot();
    }

    public class WSRibbonRoot
    {
        public List<WSRibbonTabSourceReference> TabReferences { get; } = new List<WSRibbonTabSourceReference>();

        public WSRibbonTabSourceReference FindTabReference(string elementId, string alias)
        {
            return TabReferences.FirstOrDefault(r => r.TabSource.ElementID == elementId || r.TabSource.Alias == alias);
        }
    }

    public class WSRibbonTabSourceReference
    {
        public WSRibbonTabSourceReference(RibbonTabSource tabSource)
        {
            TabSource = tabSource;
        }

        public RibbonTabSource TabSource { get; private set; }
    }

    public class RibbonRoot
    {
        public List<RibbonTabSource> RibbonTabSources { get; } = new List<RibbonTabSource>();

        public RibbonTabSource FindTabWithAlias(string alias)
        {
            return RibbonTabSources.FirstOrDefault(t => t.Alias == alias);
        }
    }

    public class RibbonTabSource
    {
        public RibbonTabSource(string elementId, string alias)
        {
            ElementID = elementId;
            Alias = alias;
        }

        public string ElementID { get; private set; }

        public string Alias { get; private set; }
    }
}
