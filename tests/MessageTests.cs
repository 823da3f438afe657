/*
 * Checks that a mail message added and then updated through MailingService reads back with the new
 * subject and content from a later context on the same database. It also checks that an empty
 * subject and an update to an unknown id both throw BusinessRulesException.
 */
using VallaLio.Business.Mailing.Domain.MailingContext;
using VallaLio.Business.Mailing.Service.MailingContext;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Xunit;

namespace VallaLio.Business.Mailing.Tests
{
    public class MessageTests
    {
        [Fact]
        public void MessageAddedAndUpdatedIsReadBackAndInvalidOnesAreRefused()
        {
            var database = new TestDatabase();
            int id = 0;
            database.Run(service =>
            {
                id = service.AddMailMessage(TestDatabase.NewMessage()).Id;
                service.UpdateMailMessage(new MailMessageDto { Id = id, Subject = "Hello", Content = "New body" });
                Assert.Throws<BusinessRulesException>(() => service.AddMailMessage(new MailMessageDto { Subject = "", Content = "Body" }));
                // Only one message was added, so id + 1 is expected to name no stored message.
                Assert.Throws<BusinessRulesException>(() => service.UpdateMailMessage(new MailMessageDto { Id = id + 1, Subject = "Hi", Content = "Body" }));
            });

            // A second Run opens a new context on the same SQLite file, so this read must see what
            // the first Run stored.
            database.Run(service =>
            {
                var message = service.GetMailMessage(id);
                Assert.Equal("Hello", message.Subject);
                Assert.Equal("New body", message.Content);
            });
        }
    }
}
