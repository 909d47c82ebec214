using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using Xunit;

namespace melraTo.Tests
{
    /// <summary>The startup, drawing and close commands of a script.</summary>
    public class CommandListTests
    {
        private static string[] Texts(IEnumerable<ScriptCommand> commands)
        {
            return commands.Select(c => c.Command).ToArray();
        }

        private static ScriptCommands Commands()
        {
            ScriptCommands commands = new ScriptCommands();
            commands.Add("S1", CommandType.Startup, 1);
            commands.Add("S2", CommandType.Startup, 2);
            for (int i = 1; i <= 4; i++)
                commands.Add("D" + i, CommandType.Drawings, i);
            commands.Add("C1", CommandType.Close, 1);
            commands.Add("C2", CommandType.Close, 2);
            return commands;
        }

        [Fact]
        public void AddRemoveAndClearASectionBringsTheDefaultsBack()
        {
            ScriptCommands commands = new ScriptCommands();
            commands.Add("ZOOM E", CommandType.Drawings, 1);
            commands.Add("-PURGE A * N", CommandType.Drawings, 2);

            Assert.Equal(new[] { "(setvar \"cmdecho\" 0)", "(command \"_.undo\" \"_be\")" }, Texts(commands.StartupCommands));
            Assert.Equal(new[] { "(setvar \"cmdecho\" 1)", "(command \"_.undo\" \"_e\")" }, Texts(commands.CloseCommands));

            commands.Remove(commands["ZOOM E"]);
            Assert.Equal(new[] { "-PURGE A * N" }, Texts(commands.DrawingCommands));

            commands.Add("-LAYER S 0", CommandType.Startup, 3);
            commands.ClearCommands(CommandType.Startup);
            Assert.Equal(2, commands.StartupCommands.Count);
            Assert.DoesNotContain("-LAYER S 0", Texts(commands.StartupCommands));

            commands.ClearCommands(CommandType.Drawings);
            Assert.Empty(commands.DrawingCommands);
            Assert.False(commands.HasItems);
        }

        [Fact]
        public void MovesInsideASectionReorderIt()
        {
            ScriptCommands commands = Commands();
            commands.MoveToTop(commands["D3"], 0);
            Assert.Equal(new[] { "D3", "D1", "D2", "D4" }, Texts(commands.DrawingCommands));
            commands.MoveUp(commands["D4"], 0);
            Assert.Equal(new[] { "D3", "D1", "D4", "D2" }, Texts(commands.DrawingCommands));
            commands.MoveDown(commands["D3"], 0);
            Assert.Equal(new[] { "D1", "D3", "D4", "D2" }, Texts(commands.DrawingCommands));
            commands.MoveToBottom(commands["D1"], 0);
            Assert.Equal(new[] { "D3", "D4", "D2", "D1" }, Texts(commands.DrawingCommands));
        }

        [Fact]
        public void MovesAcrossASectionEndGoToTheNextSection()
        {
            ScriptCommands commands = Commands();
            List<ItemMoveType> moves = new List<ItemMoveType>();
            commands.OnCommandOrderChanged += (sender, e) => moves.Add(e.ItemMoveType);

            commands.MoveUp(commands["D1"], 0);
            Assert.Equal(new[] { "S1", "S2", "D1" }, Texts(commands.StartupCommands));
            Assert.Equal(new[] { "D2", "D3", "D4" }, Texts(commands.DrawingCommands));

            commands.MoveToBottom(commands["D4"], 0);
            Assert.Equal(new[] { "D4", "C1", "C2" }, Texts(commands.CloseCommands));

            commands.MoveToTop(commands["D4"], 0);
            Assert.Equal(new[] { "D2", "D3", "D4" }, Texts(commands.DrawingCommands));
            Assert.Equal(new[] { "C1", "C2" }, Texts(commands.CloseCommands));

            commands.MoveDown(commands["D1"], 0);
            Assert.Equal(new[] { "D1", "D2", "D3", "D4" }, Texts(commands.DrawingCommands));
            Assert.Equal(new[] { "S1", "S2" }, Texts(commands.StartupCommands));

            Assert.Equal(new List<ItemMoveType> { ItemMoveType.MoveToStart, ItemMoveType.MoveToClose, ItemMoveType.MoveToDrawings, ItemMoveType.MoveToDrawings }, moves);

            commands.MoveUp(commands["S1"], 0);
            commands.MoveDown(commands["C2"], 0);
            Assert.Equal(new[] { "S1", "S2" }, Texts(commands.StartupCommands));
            Assert.Equal(new[] { "C1", "C2" }, Texts(commands.CloseCommands));
            Assert.Equal(4, moves.Count);

            commands.MoveUp(commands["C1"], 0);
            commands.MoveUp(commands["C2"], 0);
            Assert.Equal(new[] { "D1", "D2", "D3", "D4", "C1", "C2" }, Texts(commands.DrawingCommands));
        }

        [Fact]
        public void LispFileBecomesACommandThatLoadsItAndRunsItsCommandFunction()
        {
            using (TempFolder folder = new TempFolder())
            {
                string tools = folder.File("tools.lsp", "(defun helper (x) x)\n(defun C:Purge2 () (command \"_.purge\"))\n");
                ScriptCommand command = new ScriptCommand(tools);
                Assert.Equal(new[] { "(helper)", "(c:purge2)" }, command.LispCommands.Cast<string>());
                Assert.Equal("(c:purge2)", command.LispCommand);
                Assert.Equal("(load \"" + tools.Replace("\\", "/") + "\")\n(c:purge2)\n", command.Command);
                Assert.Equal(tools, command.Value);

                string single = folder.File("single.lsp", "(defun stamp () (princ))");
                Assert.Equal("(stamp)", new ScriptCommand(single).LispCommand);

                string two = folder.File("two.lsp", "(defun c:one () 1)\n(defun c:two () 2)\n");
                Assert.Equal("", new ScriptCommand(two).LispCommand);

                Assert.Equal("ZOOM E", new ScriptCommand(Path.Combine(folder.Path, "missing.lsp")) { Command = "ZOOM E" }.Command);
            }
        }
    }
}
