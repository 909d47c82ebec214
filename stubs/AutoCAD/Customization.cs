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

        /// <summary>A section here loads no partial menus, so it lists and finds none.</summary>
        public string[] PartialCuiFiles
        {
            get { return new string[0]; }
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
            return null;
        }

        public bool RemovePartialMenu(string fileName, string menuGroupName)
        {
            return false;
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

        internal List<MacroGroup> MacroGroups { get; } = new List<MacroGroup>();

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
        internal string Name { get; set; }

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
            MenuMacro macro = new MenuMacro(elementId, command, largeImage);
            MenuMacros.Add(macro);
            return macro;
        }
    }

    public class MenuMacroCollection : ItemCollection<MenuMacro>
    {
    }

    public class MenuMacro
    {
        internal MenuMacro(string elementId, string command, string largeImage)
        {
            ElementID = elementId;
            Command = command;
            LargeImage = largeImage;
        }

        public string ElementID { get; private set; }

        public string Command { get; private set; }

        public string LargeImage { get; private set; }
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

        internal string Name { get; private set; }

        internal StringCollection Aliases { get; private set; }

        public string ElementID { get; set; }

        public ItemCollection<PopMenuItemBase> PopMenuItems { get; } = new ItemCollection<PopMenuItemBase>();
    }

    public abstract class PopMenuItemBase
    {
        protected PopMenuItemBase(PopMenu parent, int index)
        {
            parent.PopMenuItems.Place(this, index);
        }

        public string ElementID { get; set; }
    }

    public class PopMenuItem : PopMenuItemBase
    {
        /// <summary>A separator at the end of the menu.</summary>
        public PopMenuItem(PopMenu parent) : base(parent, -1)
        {
        }

        /// <summary>An item that runs the macro; index -1 puts it at the end.</summary>
        public PopMenuItem(MenuMacro macro, string name, PopMenu parent, int index) : base(parent, index)
        {
            Macro = macro;
            Name = name;
        }

        internal MenuMacro Macro { get; private set; }

        internal string Name { get; private set; }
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

        internal string Name { get; private set; }

        internal StringCollection Aliases { get; } = new StringCollection();

        internal ItemCollection<ToolbarButton> ToolbarItems { get; } = new ItemCollection<ToolbarButton>();
    }

    public class ToolbarButton
    {
        /// <summary>A button that runs the macro; index -1 puts it at the end.</summary>
        public ToolbarButton(string macroId, string name, Toolbar parent, int index)
        {
            MacroID = macroId;
            Name = name;
            parent.ToolbarItems.Place(this, index);
        }

        internal string MacroID { get; private set; }

        internal string Name { get; private set; }

        public bool DrawSeparator { get; set; }
    }

    public class Workspace
    {
        public WSRibbonRoot WorkspaceRibbonRoot { get; } = new WSRibbonRoot();
    }

    public class WSRibbonRoot
    {
        internal List<WSRibbonTabSourceReference> TabReferences { get; } = new List<WSRibbonTabSourceReference>();

        public WSRibbonTabSourceReference FindTabReference(string elementId, string alias)
        {
            return TabReferences.FirstOrDefault(r => r.TabSource.ElementID == elementId || r.TabSource.Alias == alias);
        }
    }

    public class WSRibbonTabSourceReference
    {
        internal WSRibbonTabSourceReference(RibbonTabSource tabSource)
        {
            TabSource = tabSource;
        }

        internal RibbonTabSource TabSource { get; private set; }
    }

    public class RibbonRoot
    {
        internal List<RibbonTabSource> RibbonTabSources { get; } = new List<RibbonTabSource>();

        public RibbonTabSource FindTabWithAlias(string alias)
        {
            return RibbonTabSources.FirstOrDefault(t => t.Alias == alias);
        }
    }

    public class RibbonTabSource
    {
        internal string ElementID { get; set; }

        internal string Alias { get; set; }
    }
}
