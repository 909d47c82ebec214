using System.IO;
using System.Linq;
using AutoCadMenu;
using Autodesk.AutoCAD.Customization;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>The plug-in's menu macros in AutoCAD's customization.</summary>
    public class MenuTests
    {
        [Fact]
        public void MacrosAreCreatedOnceAndAllRemoved()
        {
            using (TempFolder folder = new TempFolder())
            {
                MenuGroup group = new CustomizationSection().MenuGroup;
                MenuSetup.MenuIconFolder = folder.Path + Path.DirectorySeparatorChar;

                Assert.False(MenuSetup.HasMenuMacros(group));
                MenuSetup.CreateMacros(group);
                MenuSetup.CreateMacros(group);

                MacroGroup macros = group.FindMacroGroup("TALDAREN_ACAD_21");
                Assert.True(MenuSetup.HasMenuMacros(group));
                Assert.Equal(new[] { "TALDAREN_RUN", "TALDAREN_EDIT", "TALDAREN_HELP", "TALDAREN_ABOUT", "TALDAREN_REG", "TALDAREN_CKUPD" },
                    macros.MenuMacros.Select(m => m.ElementID));
                Assert.Equal("^C^C(CMSLINEMENURUN)", MenuSetup.ScriptEditorRunMacro.Command);
                Assert.Equal(folder.Path + Path.DirectorySeparatorChar + "CMSA_TLSC_32_EDIT.bmp", MenuSetup.ScriptEditorEditMacro.LargeImage);

                MenuSetup.RemoveMacros(group);
                Assert.True(MenuSetup.ContentsChanged);
                Assert.Empty(macros.MenuMacros);
                Assert.False(MenuSetup.HasMenuMacros(group));
            }
        }
    }
}
