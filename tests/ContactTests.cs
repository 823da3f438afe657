using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Mailing.Domain.MailingContext;
using VallaLio.Business.Mailing.Service.MailingContext;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Xunit;

namespace VallaLio.Business.Mailing.Tests
{
    public class ContactTests
    {
        [Fact]
        public void UpdateContactOfSameConsumerAndAppKeepsOneContactWithNewAddress()
        {
            var connection = TestDatabase.NewConnectionString();
            var consumerId = Guid.NewGuid();
            using (var context = new MailingDataContext(connection))
            {
                var service = new MailingService(context);
                service.AddContact(new MailContactDto { To = "old@example.com", ConsumerId = consumerId, AppCode = "Shop" });
                service.UpdateContact(new MailContactDto
                {
                    To = "new@example.com", ConsumerId = consumerId, AppCode = "Shop",
                    ContactData = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Name", Value = "Ana" } }
                });
                Assert.Throws<BusinessRulesException>(() =>
                    service.AddContact(new MailContactDto { To = "", ConsumerId = consumerId, AppCode = "Shop" }));
            }

            using (var context = new MailingDataContext(connection))
            {
                var id = Assert.Single(context.MailContacts.ToList()).Id;
                var contact = new MailingService(context).GetContact(id).MapToDto();
                Assert.Equal("new@example.com", contact.To);
                var attribute = Assert.Single(contact.ContactData);
                Assert.Equal("Name", attribute.AttributeCode);
                Assert.Equal("Ana", attribute.Value);
            }
        }
    }
}
