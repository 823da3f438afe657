/*
 * Tests how contacts are stored and matched. A contact added once and then updated with the same
 * ConsumerId and AppCode must stay one row with the new address and attributes. Lists of contacts
 * are added and then updated. Queries are checked both with the caller's raw SQL and through the
 * per-app lookup. Each test writes in one Run call and reads back in a later one.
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
                // The update carries no Id; the returned Id equals the added one, so the contact
                // is expected to be found by ConsumerId and AppCode.
                var updated = service.UpdateContact(new MailContactDto
                {
                    To = "new@example.com", ConsumerId = consumerId, AppCode = "Shop",
                    ContactData = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Name", Value = "Ana" } }
                });
                Assert.Equal(id, updated.Id);
                // An empty address is refused by AddContact, even for a consumer that already has
                // a contact.
                Assert.Throws<BusinessRulesException>(() =>
                    service.AddContact(new MailContactDto { To = "", ConsumerId = consumerId, AppCode = "Shop" }));
            });

            database.Run(service =>
            {
                var contact = service.GetContact(id).MapToDto();
                Assert.Equal("new@example.com", contact.To);
                // The attributes written through UpdateContact come back from storage as one Name
                // attribute.
                var attribute = Assert.Single(contact.ContactData);
                Assert.Equal("Name", attribute.AttributeCode);
                Assert.Equal("Ana", attribute.Value);
            });
        }

        [Fact]
        public void ContactListAddedThenUpdatedKeepsOneRowPerConsumerAndApp()
        {
            var database = new TestDatabase();
            var ana = TestDatabase.NewContact("ana@example.com");
            var ben = TestDatabase.NewContact("ben@example.com");
            database.Run(service => service.AddContactList(new List<MailContactDto> { ana, ben }));

            // The same consumer and app pairs are sent again with new addresses; the final check
            // expects two rows, not four.
            ana.To = "ana@new.example.com";
            ben.To = "ben@new.example.com";
            database.Run(service => service.UpdateContactList(new List<MailContactDto> { ana, ben }));

            database.Run(service => Assert.Equal(new[] { "ana@new.example.com", "ben@new.example.com" },
                service.GetContactListForApp("Shop").Select(c => c.To).OrderBy(t => t)));
        }

        [Fact]
        public void ContactQueriesRunTheCallersSqlAndFilterByApp()
        {
            var database = new TestDatabase();
            var withData = TestDatabase.NewContact("ana@example.com");
            withData.ContactData = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Name", Value = "Ana" } };
            database.Run(service => service.AddContactList(new List<MailContactDto>
            {
                withData, TestDatabase.NewContact("ben@example.com"), TestDatabase.NewContact("cy@example.com", "Blog")
            }));

            database.Run(service =>
            {
                // The SQL runs as given. Ana is excluded because her ContactData is stored; cy is
                // included even though its app is Blog.
                Assert.Equal(new[] { "ben@example.com", "cy@example.com" },
                    service.GetContactList("SELECT * FROM MailContacts WHERE ContactData IS NULL").Select(c => c.To).OrderBy(t => t));
                // The per-app lookup drops cy, whose app code is Blog.
                Assert.Equal(new[] { "ana@example.com", "ben@example.com" },
                    service.GetContactListForApp("Shop").Select(c => c.To).OrderBy(t => t));
            });
        }
    }
}
