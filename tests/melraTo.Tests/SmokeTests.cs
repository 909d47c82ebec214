using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
using Xunit;

namespace melraTo.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Loads()
        {
            ScriptCommands commands = new ScriptCommands();
            Assert.Equal(2, commands.StartupCommands.Count);
        }
    }
}
