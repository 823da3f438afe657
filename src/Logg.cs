using System.Collections.Generic;
using VallaLio.Seed.Logging;

namespace VallaLio.Business.Mailing.Common
{
    /// <summary>
    /// Logs the library's processes through LoggerFactory.MainLogger; does nothing where that is null.
    /// </summary>
    public static class Logg
    {
        public static LogProcess BeginProcess(string name, Dictionary<string, string> parameters = null)
        {
            return LoggerFactory.MainLogger?.BeginProcess(name, parameters);
        }

        public static void EndProcess(LogProcess process)
        {
            LoggerFactory.MainLogger?.EndProcess(process);
        }

        public static void Info(string text)
        {
            LoggerFactory.MainLogger?.Info(text);
        }
    }
}
