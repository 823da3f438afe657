using System;
using System.IO;

namespace VallaLio.Business.Mailing.Tests
{
    /// <summary>
    /// Gives each test its own SQLite file.
    /// </summary>
    public static class TestDatabase
    {
        public static string NewConnectionString()
        {
            return $"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")}";
        }
    }
}
