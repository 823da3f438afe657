/*
 * Tests the mapping between entities and DTOs. A loaded campaign must map with its message, its
 * deliveries, each delivery's own campaign and the delivery logs. MapFromDto must update the
 * loaded message in place and keep MessageId. Attribute lists must round-trip through their stored
 * definition, and a null or empty list gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Mailing.Domain.MailingContext;
using VallaLio.Business.Mailing.Service.MailingContext;
using Xunit;

namespace VallaLio.Business.Mailing.Tests
{
    public class MappingTests
    {
        [Fact]
        public void LoadedCampaignMapsToDtoAndMapFromDtoUpdatesItsMessageInPlace()
        {
            var database = new TestDatabase();
            int id = 0;
            database.Run(service =>
            {
                var campaign = service.CreateMailCampaign(TestDatabase.NewMessage(),
                    new List<MailContactDto> { TestDatabase.NewContact("ana@example.com") }, DateTimeOffset.Now);
                // The log is added to the entity graph returned by CreateMailCampaign and saved
                // through ApplyChangesMailDelivery.
                campaign.MailDeliveries.Single().Logs.Add(new MailDeliveryLog { LogCode = "Sent", LogDate = DateTimeOffset.Now });
                service.ApplyChangesMailDelivery();
                id = campaign.Id;
            });

            database.Run(service =>
            {
                var campaign = service.GetCampaign(id);
                var dto = campaign.MapToDto();
                Assert.Equal("Hi", dto.Message.Subject);
                var delivery = Assert.Single(dto.MailDeliveries);
                Assert.Equal("ana@example.com", delivery.Contact.To);
                // The nested campaign of the delivery is also mapped, message included.
                Assert.Equal("Hi", delivery.MailCampaign.Message.Subject);
                Assert.Equal("Sent", Assert.Single(delivery.Logs).LogCode);

                var message = campaign.Message;
                // The new message DTO has no Id, yet the same message object must be kept and
                // updated, with MessageId unchanged.
                campaign.MapFromDto(new MailCampaignDto { CreatedDate = dto.CreatedDate, Message = new MailMessageDto { Subject = "Hello", Content = "New" } });
                Assert.Same(message, campaign.Message);
                Assert.Equal(dto.MessageId, campaign.MessageId);
                service.UpdateCampaign(campaign);
            });

            database.Run(service => Assert.Equal("Hello", service.GetCampaign(id).Message.Subject));
        }

        [Fact]
        public void AttributesRoundTripThroughTheirDefinitionAndNoneGivesNull()
        {
            var attributes = new List<AttributeValueDto>
            {
                new AttributeValueDto { AttributeCode = "A", Value = "1" },
                new AttributeValueDto { AttributeCode = "B", Value = "2" }
            };
            // The round trip keeps both the order and the values of the attributes.
            var back = MailingContextAdapter.GetAttributesFromDefinition(attributes.SetDefinitionFromAttributes());
            Assert.Equal(new[] { "A=1", "B=2" }, back.Select(a => a.AttributeCode + "=" + a.Value));
            // A null list, an empty list and a null definition each give null.
            Assert.Null(MailingContextAdapter.SetDefinitionFromAttributes(null));
            Assert.Null(new List<AttributeValueDto>().SetDefinitionFromAttributes());
            Assert.Null(MailingContextAdapter.GetAttributesFromDefinition(null));
        }
    }
}
