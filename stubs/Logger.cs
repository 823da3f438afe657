// Stand-in for the maker's framework, which can't be had: a logger writing to standard error.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace VallaLio.Seed.Logging
{
    /// <summary>
    /// Writes processes begun and ended, and info lines, to standard error.
    /// </summary>
    public class Logger
    {
        public LogProcess BeginProcess(string name, Dictionary<string, string> parameters = null)
        {
            var values = parameters == null ? "" : string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"));
            Console.Error.WriteLine($"Begin {name} {values}");
            return new LogProcess { Name = name, Watch = Stopwatch.StartNew() };
        }

        public void EndProcess(LogProcess process)
        {
            Console.Error.WriteLine($"End {process.Name} {process.Watch.ElapsedMilliseconds} ms");
        }

        public void Info(string text)
        {
            Console.Error.WriteLine(text);
        }
    }
}
