using System;
using System.Collections.Generic;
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
            var database = new TestDatabase();
            var consumerId = Guid.NewGuid();
            int id = 0;
            database.Run(service =>
            {
                id = service.AddContact(new MailContactDto { To = "old@example.com", ConsumerId = consumerId, AppCode = "Shop" }).Id;
                var updated = service.UpdateContact(new MailContactDto
                {
                    To = "new@example.com", ConsumerId = consumerId, AppCode = "Shop",
                    ContactData = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Name", Value = "Ana" } }
                });
                Assert.Equal(id, updated.Id);
                Assert.Throws<BusinessRulesException>(() =>
                    service.AddContact(new MailContactDto { To = "", ConsumerId = consumerId, AppCode = "Shop" }));
            });

            database.Run(service =>
            {
                var contact = service.GetContact(id).MapToDto();
                Assert.Equal("new@example.com", contact.To);
                var attribute = Assert.Single(contact.ContactData);
                Assert.Equal("Name", attribute.AttributeCode);
                Assert.Equal("Ana", attribute.Value);
            });
        }
    }
}
