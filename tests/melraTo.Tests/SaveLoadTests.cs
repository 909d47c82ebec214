using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.Serialization;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>Saving and loading command sets, drawing lists and script collections.</summary>
    public class SaveLoadTests
    {
        [Fact]
        public void CommandSetIsLoadedAsSaved()
        {
            using (TempFolder folder = new TempFolder())
            {
                ScriptCommands saved = new ScriptCommands();
                saved.Add("-LAYER S 0", CommandType.Startup, 1);
                saved.Add("ZOOM E", CommandType.Drawings, 1);
                saved.Add("(setq done 1)", CommandType.Drawings, 2);
                saved.Add("QSAVE", CommandType.Close, 1);
                string file = Path.Combine(folder.Path, "commands.xml");
                saved.Save(file);

                ScriptCommands loaded = new ScriptCommands();
                loaded.Add("OLD", CommandType.Drawings, 1);
                bool loadedRaised = false;
                loaded.OnCommandsLoaded += (sender, e) => loadedRaised = e.ScriptIsReady;
                loaded.Load(file);

                Assert.True(loadedRaised);
                Assert.Equal(new[] { "-LAYER S 0" }, loaded.StartupCommands.Select(c => c.Command));
                Assert.Equal(new[] { "ZOOM E", "(setq done 1)" }, loaded.DrawingCommands.Select(c => c.Command));
                Assert.Equal(new[] { "QSAVE" }, loaded.CloseCommands.Select(c => c.Command));

                Assert.ThrowsAny<System.Exception>(() => loaded.Load(Path.Combine(folder.Path, "missing.xml")));
            }
        }

        [Fact]
        public void DrawingListIsLoadedWithItsSelection()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileCollection saved = new FileCollection();
                saved.ReadDirectory(folder.Path, "*.dwg");
                saved.Add(new FileObject(folder.File("a.dwg")));
                saved.Add(new FileObject(folder.File("b.dwg")));
                saved[Path.Combine(folder.Path, "b.dwg")].IsSelected = true;
                string file = Path.Combine(folder.Path, "files.xml");
                saved.Save(file);

                FileCollection loaded = new FileCollection();
                loaded.Load(file);

                Assert.Equal(new[] { "a.dwg" }, loaded.FileList.Select(f => f.Name));
                Assert.Equal(new[] { Path.Combine(folder.Path, "b.dwg") }, loaded.Selectedfiles.Select(f => f.FileName));
            }
        }

        [Fact]
        public void ScriptCollectionIsLoadedWithItsDrawingsAndCommands()
        {
            using (TempFolder folder = new TempFolder())
            {
                ScriptCollection saved = new ScriptCollection();
                saved.FileList = new ObservableCollection<FileObject> { new FileObject(folder.File("a.dwg")) };
                saved.Commands.Add("ZOOM E", CommandType.Drawings, 1);
                string file = Path.Combine(folder.Path, "script.xml");
                saved.Save(file);

                ScriptCollection loaded = new ScriptCollection();
                loaded.FileList = new ObservableCollection<FileObject>();
                ScriptCollectionEventArgs raised = null;
                loaded.OnScriptCollectionLoaded += (sender, e) => raised = e;
                loaded.Load(file);

                Assert.Equal(new[] { "ZOOM E" }, ((ScriptCommands)raised.Operations).DrawingCommands.Select(c => c.Command));
                Assert.Equal(new[] { Path.Combine(folder.Path, "a.dwg") }, loaded.Drawings.Cast<string>());
                Assert.Equal(saved.Script, loaded.Script);
            }
        }

        [Fact]
        public void OpenReadsBothFormsAndRefusesAFileItDidNotWriteAndSaveReportsAFailedWrite()
        {
            using (TempFolder folder = new TempFolder())
            {
                string binary = Path.Combine(folder.Path, "commands.bin");
                ScriptCommands commands = new ScriptCommands();
                commands.Add("ZOOM E", CommandType.Drawings, 1);
                XMLSerializer.Save(commands, binary, true);

                ScriptCommands read = (ScriptCommands)XMLSerializer.Open(binary);
                Assert.Equal(new[] { "ZOOM E" }, read.DrawingCommands.Select(c => c.Command));

                string foreign = folder.File("notes.txt", "not a saved object");
                Assert.ThrowsAny<System.Exception>(() => XMLSerializer.Open(foreign));

                string unwritable = Path.Combine(folder.Path, "missing", "commands.xml");
                Assert.ThrowsAny<System.Exception>(() => XMLSerializer.Save(commands, unwritable, false));
                Assert.ThrowsAny<System.Exception>(() => XMLSerializer.Save(commands, unwritable, true));
                Assert.ThrowsAny<System.Exception>(() => XMLSerializer.Save(typeof(ScriptCommands), commands, unwritable, false));
            }
        }
    }
}
