/*
 * Tests the life of one delivery over several Run calls. The delivery is added together with a new
 * campaign and message, then read back. Logs are added and then removed through the DTO passed to
 * UpdateMailDelivery. Finally a change made directly on the loaded entity is saved with
 * ApplyChangesMailDelivery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Mailing.Domain.MailingContext;
using VallaLio.Business.Mailing.Service.MailingContext;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Xunit;

namespace VallaLio.Business.Mailing.Tests
{
    public class DeliveryTests
    {
        [Fact]
        public void AddedDeliveryIsFoundAndItsLogsAndChangesAreSaved()
        {
            var database = new TestDatabase();
            var contact = TestDatabase.NewContact("ana@example.com");
            var planned = DateTimeOffset.Now.AddDays(1);
            int id = 0;
            database.Run(service =>
            {
                // A delivery without a MailCampaign is expected to be rejected.
                Assert.Throws<BusinessRulesException>(() => service.AddMailDelivery(new MailDeliveryDto { Contact = contact }));
                id = service.AddMailDelivery(new MailDeliveryDto
                {
                    ContactId = 1,
                    Contact = contact,
                    MailCampaign = new MailCampaignDto { CreatedDate = DateTimeOffset.Now, Message = TestDatabase.NewMessage() }
                }).Id;
            });

            database.Run(service =>
            {
                var delivery = service.GetMailDelivery(id);
                Assert.Equal("ana@example.com", delivery.Contact.To);
                Assert.Equal("Hi", delivery.MailCampaign.Message.Subject);
                var dto = delivery.MapToDto();
                // Both logs are new and reach storage only through UpdateMailDelivery.
                dto.Logs.Add(new MailDeliveryLogDto { LogCode = "Sent", LogDate = DateTimeOffset.Now });
                dto.Logs.Add(new MailDeliveryLogDto { LogCode = "Opened", LogDate = DateTimeOffset.Now });
                service.UpdateMailDelivery(dto);
            });

            database.Run(service =>
            {
                var dto = service.GetMailDelivery(id).MapToDto();
                Assert.Equal(2, dto.Logs.Count);
                var kept = dto.Logs.Single(l => l.LogCode == "Opened");
                kept.Data = "edited";
                // The Sent log is dropped from the list and the Opened log is edited; the next Run
                // expects only the edited log, so logs missing from the DTO are removed.
                dto.Logs = new List<MailDeliveryLogDto> { kept };
                dto.Delivered = DateTimeOffset.Now;
                service.UpdateMailDelivery(dto);
            });

            database.Run(service =>
            {
                var delivery = service.GetMailDelivery(id);
                Assert.Equal("edited", Assert.Single(delivery.Logs).Data);
                Assert.NotNull(delivery.Delivered);
                // Changes the loaded entity itself, with no DTO; ApplyChangesMailDelivery must
                // save it for the last check.
                delivery.Planned = planned;
                service.ApplyChangesMailDelivery();
            });

            database.Run(service => Assert.Equal(planned, service.GetMailDelivery(id).Planned));
        }
    }
}
