/*
 * Adds a set of AutoCAD menu macros to the "TALDAREN_ACAD_21" macro group of a menu group, and
 * writes their icon bitmaps to disk before doing so. CreateMacros looks the group up and creates
 * it when it is missing. If HasMenuMacros then finds none of the known element IDs, it calls
 * AddToDefaultBitmapList and creates each macro. The created macros are kept in static properties
 * so that RemoveMacros can take the same objects out of the group later. All state is static and
 * shared, so MenuIconFolder must be set before CreateMacros runs.
 */
namespace AutoCadMenu
{
    internal static class MenuSetup
    {
        internal static event CommandEventHandler Changed;

        /// <summary>
        /// Full paths of the icon bitmaps, created on first use by AddToDefaultBitmapList. Each
        /// call appends all fourteen paths again, so repeated calls leave duplicate entries.
        /// </summary>
        internal static System.Collections.Specialized.StringCollection BitmapFiles { get; set; }
        /// <summary>
        /// The "TALDAREN_ACAD_21" group last fetched or created by CreateMacros or RemoveMacros;
        /// every CreateMenuMacro and Remove call goes through it.
        /// </summary>
        internal static Autodesk.AutoCAD.Customization.MacroGroup MacroList { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuGroup PlantMenuGroup { get; set; }

        // Macros for new menus
        internal static Autodesk.AutoCAD.Customization.MenuMacro ScriptEditorRunMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro ScriptEditorEditMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro HelpMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro AboutMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro ManageMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro ManageProjectsMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro RegistrationMacro { get; set; }
        internal static Autodesk.AutoCAD.Customization.MenuMacro CheckForUpdatesMacro { get; set; }

        /// <summary>
        /// Set to true by RemoveMacros only when all eight Remove calls return without throwing;
        /// nothing in this class resets it.
        /// </summary>
        internal static bool ContentsChanged { get; set; }
        /// <summary>
        /// Prefix for every bitmap path, joined by plain concatenation. With "Icons\" the help icon
        /// becomes "Icons\CMSA_16_HELP.bmp", but without the trailing separator it would become
        /// "IconsCMSA_16_HELP.bmp".
        /// </summary>
        internal static string MenuIconFolder { get; set; }

        /// <summary>
        /// Returns true as soon as the group holds at least one macro whose ElementID is one of the
        /// six listed IDs. The loop still runs to the end, but the result cannot change back to
        /// false. A missing group gives false.
        /// </summary>
        internal static bool HasMenuMacros(Autodesk.AutoCAD.Customization.MenuGroup menuGroup)
        {
            bool blnResult = false;

            var macroGroup = menuGroup.FindMacroGroup("TALDAREN_ACAD_21");

            if (macroGroup == null)
            {
                return false;
            }

            foreach (Autodesk.AutoCAD.Customization.MenuMacro macro in macroGroup.MenuMacros)
            {
                if (macro.ElementID == "TALDAREN_RUN" ||
                    macro.ElementID == "TALDAREN_EDIT" ||
                    macro.ElementID == "TALDAREN_HELP" ||
                    macro.ElementID == "TALDAREN_ABOUT" ||
                    macro.ElementID == "TALDAREN_CKUPD" ||
                    macro.ElementID == "TALDAREN_REG")
                {
                    blnResult = true;
                }
            }

            return blnResult;
        }

        internal static void DoNothing()
        {
        }

        /// <summary>
        /// Fetches the group again and removes the eight stored macro objects, which CreateMacros
        /// assigns when it runs.
        /// </summary>
        internal static void RemoveMacros(Autodesk.AutoCAD.Customization.MenuGroup menuGroup)
        {
            MacroList = menuGroup.FindMacroGroup("TALDAREN_ACAD_21");

            // Any exception is swallowed, including the one raised when the group is not found and
            // MacroList is null. Removal stops at the first failing call, so the macros after it
            // stay in the group and ContentsChanged is not set.
            try
            {
                MacroList.MenuMacros.Remove(ScriptEditorRunMacro);
                MacroList.MenuMacros.Remove(ScriptEditorEditMacro);
                MacroList.MenuMacros.Remove(AboutMacro);
                MacroList.MenuMacros.Remove(HelpMacro);
                MacroList.MenuMacros.Remove(ManageMacro);
                MacroList.MenuMacros.Remove(ManageProjectsMacro);
                MacroList.MenuMacros.Remove(RegistrationMacro);
                MacroList.MenuMacros.Remove(CheckForUpdatesMacro);

                ContentsChanged = true;
            }
            catch { }
        }

        internal static void CreateMacros(Autodesk.AutoCAD.Customization.MenuGroup menuGroup)
        {
            MacroList = menuGroup.FindMacroGroup("TALDAREN_ACAD_21");

            // All creation happens only when the group was not found. An existing group, even an
            // empty one, is left as it is.
            if (MacroList == null)
            {
                // macro group could be missing if some test has temporarily removed the TALDAREN menu contents
                try
                {
                    // The new group is attached to menuGroup. If construction throws, the error is
                    // ignored and MacroList stays null.
                    MacroList = new Autodesk.AutoCAD.Customization.MacroGroup("TALDAREN_ACAD_21", menuGroup);
                }
                catch { }

                // Skips all creation and all bitmap writing when any of the six known IDs is
                // already present in the group.
                if (!HasMenuMacros(menuGroup))
                {
                    // When the Customizer is open the menu bitmaps are left open unless we do this
                    AddToDefaultBitmapList(MenuIconFolder);

                    // Each macro is created in its own try block. A DuplicateContainerException
                    // for one ID skips only that macro, and its property keeps its earlier value.
                    // In AutoCAD macro syntax, "^C^C" cancels any active command twice before the
                    // parenthesised AutoLISP call runs.
                    try
                    {
                        ScriptEditorRunMacro = MacroList.CreateMenuMacro("TALDAREN_RUN", "TALDAREN_SCRIPT_EDITOR", "TALDAREN_RUN", "^C^C(CMSLINEMENURUN)", Autodesk.AutoCAD.Customization.MacroType.Any, MenuIconFolder + "CMSA_TLSC_16_RUN.bmp", MenuIconFolder + "CMSA_TLSC_32_RUN.bmp", "Run the current AutoCAD script file.");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException) {; }

                    try
                    {
                        ScriptEditorEditMacro = MacroList.CreateMenuMacro("TALDAREN_EDIT", "Edit Script ...", "TALDAREN_EDIT", "^C^C(CMSLINEMENUEDIT)", Autodesk.AutoCAD.Customization.MacroType.Any, MenuIconFolder + "CMSA_TLSC_16_EDIT.bmp", MenuIconFolder + "CMSA_TLSC_32_EDIT.bmp", "Edit the current AutoCAD script file.");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException) {; }

                    try
                    {
                        HelpMacro = MacroList.CreateMenuMacro("TALDAREN_HELP", "Help", "TALDAREN_HELP", "^C^C(CMSHELP)", Autodesk.AutoCAD.Customization.MacroType.Any, MenuIconFolder + "CMSA_16_HELP.bmp", MenuIconFolder + "CMSA_32_HELP.bmp", "Start the AsBuilt help file from the current directory.");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException) {; }

                    try
                    {
                        AboutMacro = MacroList.CreateMenuMacro("TALDAREN_ABOUT", "About ...", "TALDAREN_ABOUT", "^C^C(CMSABOUT)", Autodesk.AutoCAD.Customization.MacroType.Any, MenuIconFolder + "CMSA_16_ABOUT.bmp", MenuIconFolder + "CMSA_32_ABOUT.bmp", "Start the AsBuilt help file from the current directory.");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException) {; }

                    try
                    {
                        // This macro string is the bare command name with no leading "^C^C", so it
                        // does not cancel an active command first.
                        RegistrationMacro = MacroList.CreateMenuMacro("TALDAREN_REG", "Registration ...", "TALDAREN_REG", "TALDAREN_REG", Autodesk.AutoCAD.Customization.MacroType.Any, MenuIconFolder + "CMSA_16_REG.bmp", MenuIconFolder + "CMSA_32_REG.bmp", "Show the AsBuilt registration dialog.");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException) {; }

                    try
                    {
                        CheckForUpdatesMacro = MacroList.CreateMenuMacro("TALDAREN_CKUPD", "Check for Updates ...", "TALDAREN_CKUPD", "^C^C(CMSCHECKFORUPDATES)", Autodesk.AutoCAD.Customization.MacroType.Any, MenuIconFolder + "CMSA_16_CKUPD.bmp", MenuIconFolder + "CMSA_32_CKUPD.bmp", "Show the check for AsBuilt updates dialog.");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException) {; }
                }
            }
        }

        /// <summary>
        /// Works in two separate try blocks: the first records the fourteen file paths and the
        /// second writes the embedded resources to those paths. A failure while recording therefore
        /// does not stop the files from being written.
        /// </summary>
        static void AddToDefaultBitmapList(string path)
        {
            try
            {
                // Creates the collection only when it is null, so earlier entries are kept across
                // calls.
                if (BitmapFiles == null)
                {
                    BitmapFiles = new System.Collections.Specialized.StringCollection();
                }

                // Add the current bitmaps before we overwrite them
                BitmapFiles.Add(path + "CMSA_TLSC_32_EDIT.bmp");
                BitmapFiles.Add(path + "CMSA_TLSC_16_EDIT.bmp");
                BitmapFiles.Add(path + "CMSA_TLSC_32_RUN.bmp");
                BitmapFiles.Add(path + "CMSA_TLSC_16_RUN.bmp");
                BitmapFiles.Add(path + "CMSA_16_ABOUT.bmp");
                BitmapFiles.Add(path + "CMSA_32_ABOUT.bmp");
                BitmapFiles.Add(path + "CMSA_16_CKUPD.bmp");
                BitmapFiles.Add(path + "CMSA_32_CKUPD.bmp");
                BitmapFiles.Add(path + "CMSA_16_HELP.bmp");
                BitmapFiles.Add(path + "CMSA_32_HELP.bmp");
                BitmapFiles.Add(path + "CMSA_16_REG.bmp");
                BitmapFiles.Add(path + "CMSA_32_REG.bmp");
                BitmapFiles.Add(path + "ScriptEdit.bmp");
                BitmapFiles.Add(path + "ScriptEditLarge.bmp");
            }
            catch { }

            // Each embedded image is saved under the same file name that CreateMenuMacro receives,
            // so the macro icons resolve to these files. An exception stops the remaining saves in
            // this block without being reported.
            try
            {
                // Write the images to disk to be sure they are there for the new menu macros
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_TLSC_32_EDIT, path + "CMSA_TLSC_32_EDIT.bmp");
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_TLSC_16_EDIT, path + "CMSA_TLSC_16_EDIT.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_TLSC_32_RUN, path + "CMSA_TLSC_32_RUN.bmp");
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_TLSC_16_RUN, path + "CMSA_TLSC_16_RUN.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_16_ABOUT, path + "CMSA_16_ABOUT.bmp");
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_32_ABOUT, path + "CMSA_32_ABOUT.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_16_CKUPD, path + "CMSA_16_CKUPD.bmp");
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_32_CKUPD, path + "CMSA_32_CKUPD.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_16_HELP, path + "CMSA_16_HELP.bmp");
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_32_HELP, path + "CMSA_32_HELP.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_16_REG, path + "CMSA_16_REG.bmp");
                BitmapHelper.SaveBitmapToFile(ScriptResources.CMSA_32_REG, path + "CMSA_32_REG.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.ScriptEdit, path + "ScriptEdit.bmp");

                BitmapHelper.SaveBitmapToFile(ScriptResources.ScriptEditLarge, path + "ScriptEditLarge.bmp");
            }
            catch { }
        }
    }
}
