using System;
using System.IO;
using VallaLio.Business.Mailing.Domain.MailingContext;

namespace VallaLio.Business.Mailing.Tests
{
    /// <summary>
    /// A SQLite file of one test; each Run opens a new MailingDataContext on it, as a later caller would.
    /// </summary>
    public class TestDatabase
    {
        private readonly string connectionString = $"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")}";

        public void Run(Action<MailingService> job)
        {
            using (var context = new MailingDataContext(connectionString))
            {
                job(new MailingService(context));
            }
        }
    }
}
