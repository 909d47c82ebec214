using System;
using System.IO;
using Xunit;

// The tests share Console, the settings and the plug-in's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace melraTo.Tests
{
    /// <summary>A temporary folder, removed when the test ends.</summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melraTo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string File(string name, string text = "")
        {
            string file = System.IO.Path.Combine(Path, name);
            System.IO.File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    /// <summary>Captures what is written to the console, as the AutoCAD stand-in writes its command line there.</summary>
    internal sealed class ConsoleCapture : IDisposable
    {
        private readonly TextWriter original = Console.Out;
        private readonly StringWriter writer = new StringWriter();

        public ConsoleCapture()
        {
            Console.SetOut(writer);
        }

        public string Text
        {
            get { return writer.ToString(); }
        }

        public void Dispose()
        {
            Console.SetOut(original);
        }
    }
}
