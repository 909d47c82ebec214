using System.IO;
using System.Linq;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>The drawings a script is made for.</summary>
    public class DrawingListTests
    {
        [Fact]
        public void ReadDirectoryListsTheFoldersDrawingsAndSelectionMovesThemToTheScript()
        {
            using (TempFolder folder = new TempFolder())
            {
                string b = folder.File("b.dwg");
                string a = folder.File("a.dwg");
                string c = folder.File("c.dwg");
                folder.File("notes.txt");
                FileCollection files = new FileCollection();

                files.ReadDirectory(folder.Path, "*.dwg");
                files.ReadDirectory(folder.Path, "*.dwg");

                Assert.Equal(3, files.Count);
                Assert.Equal(new[] { "a.dwg", "b.dwg", "c.dwg" }, files.FileList.Select(f => f.Name));
                Assert.Empty(files.Selectedfiles);

                files[c].IsSelected = true;
                files[a].IsSelected = true;
                Assert.Equal(new[] { a, c }, files.Selectedfiles.Select(f => f.FileName));
                Assert.Equal(new[] { b }, files.FileList.Select(f => f.FileName));

                files[a].IsSelected = false;
                files.ClearFileList();
                Assert.Equal(new[] { c }, files.Cast<FileObject>().Select(f => f.FileName));
                Assert.False(files.FileIsSelected(c));
                Assert.True(files.FileIsSelected(b));
            }
        }

        [Fact]
        public void AnUnregisteredListTakesTwoDrawingsAndEachDrawingOnce()
        {
            using (TempFolder folder = new TempFolder())
            {
                FileCollection files = new FileCollection();
                int added = 0;
                files.OnFileSystemObjectAdded += (sender, e) => added++;

                files.Add(new FileObject(folder.File("a.dwg")));
                files.Add(new FileObject(Path.Combine(folder.Path, "a.dwg")));
                Assert.Equal(1, files.Count);

                files.Add(new FileObject(folder.File("b.dwg")));
                files.Add(new FileObject(folder.File("c.dwg")));

                Assert.False(files.IsLicenced);
                Assert.Equal(new[] { "a.dwg", "b.dwg" }, files.Cast<FileObject>().Select(f => f.Name));
                Assert.Equal(2, added);
            }
        }

        [Fact]
        public void ADrawingConvertsToItsWrapperAndBack()
        {
            FileObject drawing = new FileObject(Path.Combine("dwg", "a.dwg"));
            ScriptFileObject wrapper = (ScriptFileObject)drawing.ConvertTo(drawing, typeof(ScriptFileObject));

            Assert.Equal(1, wrapper.Count);
            Assert.Same(drawing, new ScriptFileObject().ConvertTo(wrapper, typeof(FileObject)));
        }
    }
}
