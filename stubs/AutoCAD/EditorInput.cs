// Stand-in for AutoCAD's EditorInput: the command line is standard output, and a keyword prompt
// reads its answer from standard input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        /// <summary>
        /// Accepts a keyword or an unambiguous prefix of one, in any case. An empty line gives the
        /// default, or no keyword where none is set and AllowNone is true; the end of input
        /// cancels.
        /// </summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string prompt = options.Message;
                if (options.AppendKeywordsToMessage && options.Keywords.Count > 0)
                    prompt += " [" + string.Join("/", options.Keywords) + "]";
                if (!string.IsNullOrEmpty(options.Keywords.Default))
                    prompt += " <" + options.Keywords.Default + ">";
                Console.Write(Environment.NewLine + prompt + ": ");

                string answer = Console.ReadLine();
                if (answer == null)
                    return new PromptResult(null);
                answer = answer.Trim();
                if (answer.Length == 0)
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default))
                        return new PromptResult(options.Keywords.Default);
                    if (options.AllowNone)
                        return new PromptResult("");
                    continue;
                }
                List<string> matches = options.Keywords.Where(k => k.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
                string exact = matches.FirstOrDefault(k => string.Equals(k, answer, StringComparison.OrdinalIgnoreCase));
                if (exact != null)
                    return new PromptResult(exact);
                if (matches.Count == 1)
                    return new PromptResult(matches[0]);
                Console.Write(matches.Count == 0 ? "Invalid option keyword." : "Ambiguous response, please clarify...");
            }
        }
    }

    public class PromptKeywordOptions
    {
        public PromptKeywordOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public bool AppendKeywordsToMessage { get; set; }

        public bool AllowNone { get; set; }
    }

    public class KeywordCollection : List<string>
    {
        public string Default { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(string stringResult)
        {
            StringResult = stringResult;
        }

        public string StringResult { get; private set; }
    }
}
