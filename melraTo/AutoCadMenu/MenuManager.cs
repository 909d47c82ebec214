/*
 * Manages a partial AutoCAD customization (CUI) file for the add-in. It locates the main CUI and
 * the partial file from the first support folder, fills the partial file with macros, a pull-down
 * menu holding a sub-menu, and two toolbars, saves it, and can later strip those elements again.
 * All state lives in static fields: _customizationSection is the partial file being edited,
 * _mainCustomizationSection is the main file, and InitializeMenu fills both and sets
 * ActiveDocument. The removal and query members dereference these fields, so InitializeMenu has to
 * run first; InstallMenu calls it itself, and the try/catch properties report false instead of
 * failing. MenuSetup supplies the macros and raises Changed, which Save answers by writing the
 * partial file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Specialized;
using System.IO;

namespace AutoCadMenu
{
    internal class MenuManager
    {
        #region Constants

        #region MenuIdentifications
        /// <summary>
        /// The menu elements are looked up by these names and aliases, and CreatePopMenu,
        /// InstallMenu and the removal methods must agree on them so that a later run finds what an
        /// earlier run created.
        /// </summary>
        internal static string MenuToolBarName = "brasaTro";
        internal static string MenuToolBarAlias = "brasaTroToolBarAlias";
        internal static string MenuSecondToolBarAlias = StringTable2.GetString(5405);

        internal static string MenuPopMenuName = "brasaTrotPop";
        internal static string MenuPopMenuAlias = "brasaTrotPopAlias";

        internal static string MenuSubPopMenuName = "JaneR";
        internal static string MenuSubPopMenuAlias = "brasaTroSubAlias";

        /// <summary>
        /// This suffix is concatenated directly onto the support folder path with no separator
        /// inserted, so it has to carry any separator the path needs.
        /// </summary>
        internal static string MainCuiFileSuffix = StringTable2.GetString(5102);
        #endregion

        #endregion

        #region Properties

        #region documentAndDatabase

        /// <summary>
        /// Set by InitializeMenu; every method that writes to ActiveDocument.Editor depends on it
        /// being set first.
        /// </summary>
        private static Document _actDoc = null;
        internal static Document ActiveDocument
        {
            get { return _actDoc; }
            set { _actDoc = value; }
        }
        #endregion

        #region caringMenu
        #region sys_Var
        /// <summary>
        /// MenuFileDirectory and MenuFile are set together by InitializeMenu or CuiFileExists, and
        /// every path to the partial file is built as MenuFileDirectory + "\" + MenuFile.
        /// </summary>
        private static string _menuFileDirectory;
        internal static string MenuFileDirectory
        {
            get { return _menuFileDirectory; }
            set { _menuFileDirectory = value; }
        }

        private static string _menuFile;
        internal static string MenuFile
        {
            get { return _menuFile; }
            set { _menuFile = value; }
        }

        private static BrasaTro.TalsaVio.AutoCAD.Addins.UI.Theme _autoCadTheme;
        internal static BrasaTro.TalsaVio.AutoCAD.Addins.UI.Theme AutoCADTheme
        {
            get { return _autoCadTheme; }
            set { _autoCadTheme = value; }
        }

        private static bool _menuIsEmpty;
        internal static bool MenuIsEmpty
        {
            get { return _menuIsEmpty; }
            set { _menuIsEmpty = value; }
        }
        #endregion
        #region subRoutine


        #region CustomizationElementComponents

        #region CustomizationElements
        /// <summary>
        /// These stay null until InitializeMenu (or, for the main section, CuiFileExists) assigns
        /// them.
        /// </summary>
        private static Autodesk.AutoCAD.Customization.CustomizationSection _customizationSection;
        private static Autodesk.AutoCAD.Customization.CustomizationSection _tempCustomizationSection;
        private static Autodesk.AutoCAD.Customization.CustomizationSection _mainCustomizationSection;
        private static string _mainCuiFile;
        private static Autodesk.AutoCAD.Customization.Workspace _menuWS;
        private static Autodesk.AutoCAD.Customization.Toolbar _menuToolBar;
        private static Autodesk.AutoCAD.Customization.Toolbar _secondToolBar;
        private static Autodesk.AutoCAD.Customization.PopMenu _popMenu;
        #endregion
        #region CustomizationCollections

        // Macro collection from the current customization section Menu Group
        internal static Autodesk.AutoCAD.Customization.MenuMacroCollection MacroCollection
        {
            get
            {
                Autodesk.AutoCAD.Customization.MenuMacroCollection macroCollection;
                // Any exception during the lookup, such as an unassigned section or a missing
                // macro group, makes the property return null instead of throwing.
                try
                {
                    MenuMacroGroup macroGroup = _tempCustomizationSection.MenuGroup.FindMacroGroup(MenuSubPopMenuName);
                    macroCollection = macroGroup.MenuMacros;
                }
                catch
                {
                    macroCollection = null;
                }
                return macroCollection;
            }
        }

        /// <summary>
        /// Linear scan that returns the first macro whose ElementID equals eID, or null when no
        /// macro matches.
        /// </summary>
        internal static MenuMacro FindMacroById(string eID)
        {
            for (int i = 0; i < MacroCollection.Count; i++)
            {
                MenuMacro testMenuMacro = MacroCollection[i];
                if (testMenuMacro.ElementID == eID)
                    return testMenuMacro;
            }
            return null;
        }
        #endregion

        #endregion

        #region ReadXML
        /// <summary>
        /// Runs in a fixed order: it takes the active document, builds the main CUI path from the
        /// first ACADPREFIX entry and loads it, then opens or creates the partial file. It must run
        /// before the other members that use _customizationSection.
        /// </summary>
        internal static void InitializeMenu()
        {
            // Get drawing database from AutoCAD
            ActiveDocument = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = ActiveDocument.Database;
            // ACADPREFIX lists the support folders separated by semicolons; the first one is used.
            string supportFolder = Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
            // Plain concatenation, so the separator between folder and file name must come from
            // either the folder or the suffix.
            _mainCuiFile = supportFolder + MainCuiFileSuffix;
            _mainCustomizationSection = new Autodesk.AutoCAD.Customization.CustomizationSection(_mainCuiFile, false);
            // Create a customization file pointing to an already-loaded DWG CUI
            MenuFileDirectory = System.IO.Path.GetDirectoryName(supportFolder);
            MenuFile = "TaldarenSolrolia.cui";
            // An existing partial file is loaded from disk. Otherwise an empty section gets the
            // file name and group name in memory, and nothing is on disk until a later Save, such
            // as the one in InstallMenu.
            if (File.Exists(MenuFileDirectory + @"\" + MenuFile))
            {
                _customizationSection = new Autodesk.AutoCAD.Customization.CustomizationSection(MenuFileDirectory + @"\" + MenuFile);
            }
            else
            {
                _customizationSection = new Autodesk.AutoCAD.Customization.CustomizationSection();
                _customizationSection.CUIFileName = MenuFileDirectory + @"\" + MenuFile;
                _customizationSection.MenuGroup.Name = "TaldarenSolrolia";
            }
        }

        /// <summary>
        /// Loads the main section and sets the path fields when they are still unset, but leaves
        /// _customizationSection alone. The answer depends only on whether the partial file is
        /// present on disk.
        /// </summary>
        internal static bool CuiFileExists
        {
            get
            {
                if (_mainCustomizationSection == null)
                {
                    string supportFolder = Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
                    _mainCuiFile = supportFolder + MainCuiFileSuffix;
                    _mainCustomizationSection = new Autodesk.AutoCAD.Customization.CustomizationSection(_mainCuiFile, false);
                    MenuFileDirectory = System.IO.Path.GetDirectoryName(supportFolder);
                    MenuFile = "TaldarenSolrolia.cui";
                }
                return File.Exists(MenuFileDirectory + @"\" + MenuFile);
            }
        }
        #endregion

        #region write to / unload from brasaTro Menu
        /// <summary>
        /// Detaches the partial file from the main CUI by its full path and group name. It has no
        /// try/catch, so InitializeMenu must have run or the call throws to the caller.
        /// </summary>
        internal static void RemovePartialMenu()
        {
            _mainCustomizationSection.RemovePartialMenu
                (MenuFileDirectory + @"\" + MenuFile, _customizationSection.MenuGroup.Name);
        }

        /// <summary>
        /// Builds or completes the partial menu in memory, saves it and unloads it. Returns true
        /// when every step ran; an exception at any step returns false, and the steps after it are
        /// skipped, including the Save.
        /// </summary>
        internal static bool InstallMenu()
        {
            try
            {
                InitializeMenu();
                ActiveDocument.Editor.WriteMessage("m1" + System.Environment.NewLine);
                ActiveDocument.Editor.WriteMessage(StringTable2.GetString(5247) + System.Environment.NewLine);

                // Macros are created only when the group has none, so installing again does not
                // duplicate them.
                if (!MenuSetup.HasMenuMacros(_customizationSection.MenuGroup))
                {
                    ActiveDocument.Editor.WriteMessage("m2" + System.Environment.NewLine);
                    MenuSetup.MenuIconFolder = MenuFileDirectory + @"\pictureVectorImages";
                    MenuSetup.CreateMacros(_customizationSection.MenuGroup);
                }
                MenuSetup.DoNothing();
                // Detached first, so repeated calls leave one handler that saves the section
                // whenever MenuSetup raises Changed.
                MenuSetup.Changed -= new CommandEventHandler(Save);
                MenuSetup.Changed += new CommandEventHandler(Save);

                if (_customizationSection.MenuGroup.PopMenus.FindPopWithAlias(MenuPopMenuAlias) == null)
                {
                    CreatePopMenu();
                }
                // A toolbar the file already holds is fetched; a missing one is created.
                _menuToolBar = _customizationSection.MenuGroup.Toolbars.FindToolbarWithAlias(MenuToolBarAlias);
                if (_menuToolBar == null)
                {
                    ActiveDocument.Editor.WriteMessage("m3" + System.Environment.NewLine);
                    _menuToolBar = new Autodesk.AutoCAD.Customization.Toolbar(MenuToolBarAlias, _customizationSection.MenuGroup);
                }
                _secondToolBar = _customizationSection.MenuGroup.Toolbars.FindToolbarWithAlias(MenuSecondToolBarAlias);
                if (_secondToolBar == null)
                {
                    ActiveDocument.Editor.WriteMessage(StringTable2.GetString(5456) + System.Environment.NewLine);
                    _secondToolBar = new Autodesk.AutoCAD.Customization.Toolbar(MenuSecondToolBarAlias, _customizationSection.MenuGroup);
                }
                ToolbarManager.InitializeToolbars(_menuToolBar, _secondToolBar);
                _customizationSection.Save();
                // The partial file is unloaded by the file name just saved, after the Save so the
                // toolbar and menu changes are already on disk.
                Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(_customizationSection.CUIFileName);
                ActiveDocument.Editor.WriteMessage("m4" + System.Environment.NewLine);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ensures the pull-down menu exists, then attaches the sub-menu under it when no reference
        /// to the sub-menu is present yet. Returns false on any exception, which can leave a partly
        /// built menu in the group.
        /// </summary>
        internal static bool CreatePopMenu()
        {
            System.Collections.Specialized.StringCollection subItemCol;
            Autodesk.AutoCAD.Customization.PopMenu popMenu = null;
            Autodesk.AutoCAD.Customization.PopMenu subPopMenu = null;
            try
            {
                ActiveDocument.Editor.WriteMessage("m pop 0" + System.Environment.NewLine);
                // A new pop menu, which its constructor adds to the menu group, is built only when
                // no pop menu with the alias exists; otherwise the existing one is fetched.
                if (!PopMenuLoaded)
                {
                    StringCollection popCol = new System.Collections.Specialized.StringCollection();
                    popCol.Add(MenuPopMenuAlias);
                    popMenu = new Autodesk.AutoCAD.Customization.PopMenu(MenuPopMenuName, popCol, MenuPopMenuAlias, _customizationSection.MenuGroup);
                }
                else
                {
                    popMenu = _customizationSection.getPopMenu(MenuPopMenuAlias);
                }
                // The sub-menu, its items and the reference are built only together, so a menu
                // that already holds the reference is not given a second one.
                if (!PopMenuReferenceExists)
                {
                    subItemCol = new System.Collections.Specialized.StringCollection();
                    subPopMenu = new Autodesk.AutoCAD.Customization.PopMenu(MenuSubPopMenuName, subItemCol, MenuSubPopMenuAlias, _customizationSection.MenuGroup);
                    // The sub-menu and the reference both carry MenuSubPopMenuAlias as ElementID;
                    // RemovePopMenuItems finds the reference by this value.
                    subPopMenu.ElementID = MenuSubPopMenuAlias;
                    new Autodesk.AutoCAD.Customization.PopMenuItem(MenuSetup.ScriptEditorEditMacro, "Script-Editor", subPopMenu, -1);
                    new Autodesk.AutoCAD.Customization.PopMenuItem(MenuSetup.ScriptEditorRunMacro, "Script-Editor starten", subPopMenu, -1);
                    // The one-argument items carry no macro or label and divide the sub-menu's
                    // eight entries into three groups of two, two and two.
                    new Autodesk.AutoCAD.Customization.PopMenuItem(subPopMenu);
                    new Autodesk.AutoCAD.Customization.PopMenuItem(MenuSetup.CheckForUpdatesMacro, "Auf Aktualisierungen Prüfen", subPopMenu, -1);
                    new Autodesk.AutoCAD.Customization.PopMenuItem(MenuSetup.RegistrationMacro, "BrasaTro registrieren", subPopMenu, -1);
                    new Autodesk.AutoCAD.Customization.PopMenuItem(subPopMenu);
                    new Autodesk.AutoCAD.Customization.PopMenuItem(MenuSetup.HelpMacro, "Hilfe", subPopMenu, -1);
                    new Autodesk.AutoCAD.Customization.PopMenuItem(MenuSetup.AboutMacro, "Über BrasaTro", subPopMenu, -1);

                    // The constructor inserts the reference into popMenu.
                    Autodesk.AutoCAD.Customization.PopMenuRef popMenuRef = new Autodesk.AutoCAD.Customization.PopMenuRef(subPopMenu, popMenu, -1);
                    popMenuRef.ElementID = MenuSubPopMenuAlias;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the macros in the partial group without first checking whether any exist, unlike
        /// InstallMenu; any exception returns false.
        /// </summary>
        internal static bool AddMenuGroupToHost()
        {
            try
            {
                ActiveDocument.Editor.WriteMessage("m pop 0" + System.Environment.NewLine);
                MenuSetup.CreateMacros(_customizationSection.MenuGroup);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the partial file exists on disk, the group has macros, the sub-menu
        /// reference exists and the aliased toolbar exists. Checks stop at the first failure, and
        /// the properties they use yield false when _customizationSection is still null.
        /// </summary>
        internal static bool MenuReady
        {
            get
            {
                if (CuiFileExists)
                {
                    if (MenuGroupLoaded && PopMenuReferenceExists)
                    {
                        return ToolbarLoaded;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Removes the aliased toolbar from the partial group and returns whether the group's
        /// toolbar list is now empty. For example, after InstallMenu the group holds both toolbars,
        /// so removing this one leaves one and returns false.
        /// </summary>
        internal static bool RemoveToolbar()
        {
            try
            {
                ActiveDocument.Editor.WriteMessage("M unload 0" + System.Environment.NewLine);
                // InstallMenu creates the toolbar under its alias, so it is looked up by that.
                _menuToolBar = _customizationSection.MenuGroup.Toolbars.FindToolbarWithAlias(MenuToolBarAlias);
                // Failures while detaching the toolbar from the workspaces are ignored, so the
                // toolbar is still removed from the group below.
                try
                {
                    WSRibbonRoot nullRibbon = new WSRibbonRoot();
                    Autodesk.AutoCAD.Customization.WSRibbonRoot currentRibbonrRoot = _menuWS.WorkspaceRibbonRoot;
                    _customizationSection.RemoveWSToolbarFromAllWorkspaces(_menuToolBar, _customizationSection);
                }
                catch { }
                if (_menuToolBar != null)
                {
                    _customizationSection.MenuGroup.Toolbars.Remove(_menuToolBar);
                }
                return _customizationSection.MenuGroup.Toolbars.Count == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the sub-menu reference and the sub-menu, then removes the main pull-down menu
        /// only if no items remain in it. Returns true only when the main menu was emptied and
        /// removed; it returns false when the main menu is missing or on any exception.
        /// </summary>
        internal static bool RemovePopMenuItems()
        {
            bool testResult = false;
            try
            {
                Autodesk.AutoCAD.Customization.PopMenu subPopMenu = null;
                Autodesk.AutoCAD.Customization.PopMenuItemBase popMenuItem = null;
                int j;
                testResult = false;
                ActiveDocument.Editor.WriteMessage("m unload pop 0" + System.Environment.NewLine);
                _popMenu = _customizationSection.MenuGroup.PopMenus.FindPopWithAlias(MenuPopMenuAlias);
                subPopMenu = _customizationSection.MenuGroup.PopMenus.FindPopWithName(MenuSubPopMenuName);
                if (_popMenu != null)
                {
                    popMenuItem = null;
                    // The loop leaves j at the matching index, or at Count when no item matched.
                    for (j = 0; j < _popMenu.PopMenuItems.Count; j++)
                    {
                        popMenuItem = _popMenu.PopMenuItems[j];
                        if (popMenuItem.ElementID == MenuSubPopMenuAlias)
                        {
                            break;
                        }
                    }
                    // Without this reset, popMenuItem would still hold the last item scanned, and
                    // that unrelated item would be removed.
                    if (j == _popMenu.PopMenuItems.Count)
                    {
                        popMenuItem = null;
                    }
                    if (popMenuItem != null)
                    {
                        _popMenu.PopMenuItems.Remove(popMenuItem);
                    }
                    // The sub-menu found by name is removed whether or not a reference to it was
                    // found above.
                    _customizationSection.MenuGroup.PopMenus.Remove(subPopMenu);
                    // For example, a main menu whose only item was the reference now has a Count
                    // of 0, so it is removed and the method returns true; any other remaining item
                    // keeps it in place and gives false.
                    testResult = _popMenu.PopMenuItems.Count == 0;
                    if (testResult) {
                        _customizationSection.MenuGroup.PopMenus.Remove(_popMenu);
                    }

                }
                return testResult;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks the toolbar up by MenuToolBarName, not by the alias used elsewhere. Without a
        /// try/catch it throws if _customizationSection is null.
        /// </summary>
        internal static bool HasToolbarNamed
        {
            get
            {
                return _customizationSection.MenuGroup.Toolbars.FindToolbarWithName(MenuToolBarName) != null;
            }
        }

        /// <summary>
        /// Delegates to MenuSetup.HasMenuMacros; an uninitialized section or any other exception
        /// yields false.
        /// </summary>
        internal static bool MenuGroupLoaded
        {
            get
            {
                bool testResult = false;
                try
                {
                    testResult = MenuSetup.HasMenuMacros(_customizationSection.MenuGroup);
                }
                catch
                {
                    testResult = false;
                }
                return testResult;
            }
        }

        internal static bool ToolbarLoaded
        {
            get
            {
                bool testResult = false;
                try
                {
                    testResult = _customizationSection.MenuGroup.Toolbars.FindToolbarWithAlias(MenuToolBarAlias) != null;
                }
                catch
                {
                    testResult = false;
                }
                return testResult;
            }
        }

        /// <summary>
        /// Initializes on demand when the partial section is missing, then asks the main section
        /// whether it holds a partial CUI under the partial group's name.
        /// </summary>
        internal static bool PartialCuiLoaded
        {
            get
            {
                bool testResult = false;
                try
                {

                    // When InitializeMenu loads an existing file, the group name comes from that
                    // file instead of being set in code.
                    if (_customizationSection == null) {
                        InitializeMenu();
                    }
                    testResult = _mainCustomizationSection.getPartialCUI(_customizationSection.MenuGroup.Name) != null;
                }
                catch
                {
                    testResult = false;
                }
                return testResult;
            }
        }

        /// <summary>
        /// Removes the macros from the partial group through MenuSetup; false only when an
        /// exception occurs.
        /// </summary>
        internal static bool UnregisterMenuGroup()
        {
            try
            {
                ActiveDocument.Editor.WriteMessage(StringTable2.GetString(5766) + System.Environment.NewLine);
                MenuSetup.RemoveMacros(_customizationSection.MenuGroup);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static void NoOp()
        {
        }

        #endregion

        #region PopMenus


        internal static bool PopMenuLoaded
        {
            get
            {
                bool testResult = false;
                try
                {
                    testResult = _customizationSection.MenuGroup.PopMenus.FindPopWithAlias(MenuPopMenuAlias) != null;
                }
                catch
                {
                    testResult = false;
                }
                return testResult;
            }
        }

        /// <summary>
        /// Scans the main pull-down menu's items for a reference whose MenuReference equals
        /// MenuSubPopMenuAlias. False when the main menu is missing, when no such reference exists,
        /// or on any exception.
        /// </summary>
        internal static bool PopMenuReferenceExists
        {
            get
            {
                bool testResult = false;
                try
                {
                    if (PopMenuLoaded)
                    {
                        Autodesk.AutoCAD.Customization.PopMenu popMenu = _customizationSection.MenuGroup.PopMenus.FindPopWithAlias(MenuPopMenuAlias);
                        for (int i = 0; i < popMenu.PopMenuItems.Count; i++)
                        {
                            // Items that are not references become null through the cast and are
                            // skipped.
                            Autodesk.AutoCAD.Customization.PopMenuRef popMenuRef = popMenu.PopMenuItems[i] as Autodesk.AutoCAD.Customization.PopMenuRef;
                            if (popMenuRef != null && popMenuRef.MenuReference == MenuSubPopMenuAlias)
                            {
                                return true;
                            }
                        }
                    }
                    testResult = false;
                }
                catch
                {
                    testResult = false;
                }
                return testResult;
            }
        }

        /// <summary>
        /// Looks the pull-down menu up by name rather than alias and throws if
        /// _customizationSection is null.
        /// </summary>
        internal static bool HasPopMenuNamed
        {
            get
            {
                return _customizationSection.MenuGroup.PopMenus.FindPopWithName(MenuPopMenuName) != null;
            }
        }


        #endregion


        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Handler for MenuSetup.Changed, attached in InstallMenu. It writes the partial section to
        /// its file and ignores the sender and event data.
        /// </summary>
        private static void Save(object sender, MenuFolderEventArgs e)
        {
            _customizationSection.Save();
        }
    }
}
