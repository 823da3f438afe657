using System;
using System.IO;
using VallaLio.Business.Mailing.Domain.MailingContext;
using VallaLio.Business.Mailing.Service.MailingContext;

namespace VallaLio.Business.Mailing.Tests
{
    /// <summary>
    /// A SQLite file of one test; each Run opens a new MailingDataContext on it, as a later caller would.
    /// Also makes the tests' valid contacts and messages.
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

        public static MailContactDto NewContact(string to, string appCode = "Shop")
        {
            return new MailContactDto { To = to, ConsumerId = Guid.NewGuid(), AppCode = appCode };
        }

        public static MailMessageDto NewMessage()
        {
            return new MailMessageDto { Subject = "Hi", Content = "Body" };
        }
    }
}
