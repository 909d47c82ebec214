using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>The AutoCAD script the editor writes, and reading it back.</summary>
    public class ScriptTests
    {
        private static readonly string NL = Environment.NewLine;

        private static ScriptCollection Script(bool singleDocument, bool saveOnClose, bool exitOnFinish, params string[] drawings)
        {
            ScriptCollection script = new ScriptCollection();
            script.SingleDocumentMode = singleDocument;
            script.SaveOnClose = saveOnClose;
            script.ExitOnFinish = exitOnFinish;
            script.FileList = new ObservableCollection<FileObject>(drawings.Select(d => new FileObject(d)));
            script.Commands.Add("ZOOM E", CommandType.Drawings, 1);
            script.Commands.Add("(setq done 1)", CommandType.Drawings, 2);
            return script;
        }

        private static string Lines(params string[] lines)
        {
            return string.Join(NL, lines) + NL;
        }

        private const string Startup = "(setvar \"cmdecho\" 0)\n(command \"_.undo\" \"_be\")";
        private const string Close = "(setvar \"cmdecho\" 1)\n(command \"_.undo\" \"_e\")";

        private static string Block(string opener)
        {
            return Lines(opener, "ZOOM E", "(setq done 1)");
        }

        private static string Fix(string text)
        {
            return text.Replace("\n", NL);
        }

        [Fact]
        public void MultiDocumentScriptClosesEachDrawingAndSavesOnClose()
        {
            string script = Script(false, true, false, "/dwg/a.dwg", "/dwg/b.dwg").Script;

            Assert.Equal(Fix(Startup + "\n") + Block("._OPEN \"/dwg/a.dwg\"") + Lines("._CLOSE _Y")
                + Block("._OPEN \"/dwg/b.dwg\"") + Fix(Close + "\n") + Lines("._CLOSE _Y"), script);
        }

        [Fact]
        public void MultiDocumentScriptWithExitOnFinishQuitsAfterTheLastDrawing()
        {
            string script = Script(false, false, true, "/dwg/a.dwg", "/dwg/b.dwg", "/dwg/c.dwg").Script;

            Assert.Equal(Fix(Startup + "\n") + Block("._OPEN \"/dwg/a.dwg\"") + Lines("._CLOSE _N")
                + Block("._OPEN \"/dwg/b.dwg\"") + Lines("._CLOSE _N")
                + Block("._OPEN \"/dwg/c.dwg\"") + Fix(Close + "\n") + NL + Lines("._QUIT"), script);
        }

        [Fact]
        public void SingleDocumentScriptSavesBeforeOpeningTheNextDrawingAndQuits()
        {
            string script = Script(true, true, false, "/dwg/a.dwg", "/dwg/b.dwg").Script;

            Assert.Equal(Fix(Startup + "\n") + Block("._OPEN \"/dwg/a.dwg\"")
                + Lines("._QSAVE") + Block("._OPEN \"/dwg/b.dwg\"") + Fix(Close + "\n") + Lines("._QUIT _Y"), script);
        }

        [Fact]
        public void SingleDocumentScriptWithoutSaveDropsChangesAndTreatsADirtyDrawingAsAsked()
        {
            ScriptCollection collection = Script(true, false, false, "/dwg/a.dwg", "/dwg/b.dwg", "/dwg/c.dwg");
            collection.IsDirty = true;
            collection.SaveCurrentDrawing = true;

            Assert.Equal(Fix(Startup + "\n") + Lines("._QSAVE") + Block("._OPEN \"/dwg/a.dwg\"")
                + Block("._OPEN _N \"/dwg/b.dwg\"") + Block("._OPEN _N \"/dwg/c.dwg\"")
                + Fix(Close + "\n") + Lines("._QUIT _N"), collection.Script);

            collection.SaveCurrentDrawing = false;
            Assert.StartsWith(Fix(Startup + "\n") + Block("._OPEN _N \"/dwg/a.dwg\""), collection.Script);
        }

        [Fact]
        public void ScriptWithoutDrawingsIsNotWritten()
        {
            using (TempFolder folder = new TempFolder())
            {
                ScriptCollection collection = Script(false, false, false);
                string file = Path.Combine(folder.Path, "empty.scr");

                collection.SaveScript(file);

                Assert.Null(collection.Script);
                Assert.False(File.Exists(file));

                collection.FileList = null;
                collection.SaveScript(file);
                Assert.False(File.Exists(file));
            }
        }

        [Theory]
        [InlineData(false, true, false, 2)]
        [InlineData(false, false, true, 3)]
        [InlineData(true, false, false, 3)]
        [InlineData(true, true, false, 2)]
        public void LoadScriptReadsBackWhatSaveScriptWrote(bool singleDocument, bool saveOnClose, bool exitOnFinish, int drawings)
        {
            using (TempFolder folder = new TempFolder())
            {
                string[] paths = Enumerable.Range(1, drawings).Select(i => Path.Combine(folder.Path, "plan " + i + ".dwg")).ToArray();
                ScriptCollection written = Script(singleDocument, saveOnClose, exitOnFinish, paths);
                written.Commands.Add("-LAYER S 0", CommandType.Close, 3);
                string file = Path.Combine(folder.Path, "run.scr");
                written.SaveScript(file);

                ScriptCollection read = new ScriptCollection();
                read.FileList = new ObservableCollection<FileObject>();
                StringCollection loadedDrawings = null;
                read.OnScriptFilesLoaded += (sender, e) => loadedDrawings = e.FileNames;
                read.SaveOnClose = !saveOnClose;
                read.LoadScript(file);

                Assert.Equal(paths, loadedDrawings.Cast<string>());
                Assert.Equal(Texts(written.StartUpCommands), Texts(read.StartUpCommands));
                Assert.Equal(new[] { "ZOOM E", "(setq done 1)" }, Texts(read.DrawingCommands));
                Assert.Equal(Texts(written.CloseCommands), Texts(read.CloseCommands));
                Assert.Equal(saveOnClose, read.SaveOnClose);
                Assert.Equal(exitOnFinish, read.ExitOnFinish);
            }
        }

        [Fact]
        public void LoadScriptReadsAOneDrawingScriptAndEndsAFailedLoad()
        {
            using (TempFolder folder = new TempFolder())
            {
                string drawing = Path.Combine(folder.Path, "plan.dwg");
                string file = Path.Combine(folder.Path, "one.scr");
                Script(false, true, false, drawing).SaveScript(file);

                ScriptCollection read = new ScriptCollection();
                read.FileList = new ObservableCollection<FileObject>();
                read.LoadScript(file);
                Assert.Equal(new[] { "ZOOM E", "(setq done 1)" }, Texts(read.DrawingCommands).Take(2));
                Assert.False(read.IsLoadingScript);

                read.LoadScript(Path.Combine(folder.Path, "missing.scr"));
                Assert.False(read.IsLoadingScript);
            }
        }

        private static string[] Texts(ObservableCollection<ScriptCommand> commands)
        {
            return commands.Select(c => c.Command).ToArray();
        }
    }
}
