/*
 * Tests campaign creation, the addition of deliveries, campaign updates, the pending-work queries,
 * and the sending and deactivation dates. Each test writes inside one TestDatabase Run call and
 * checks in a later one, so the assertions read back what the earlier call stored. Ids are kept in
 * outer locals so they carry from one Run to the next.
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
    public class CampaignTests
    {
        [Fact]
        public void CampaignIsCreatedFromNewOrStoredMessageWithOneDeliveryPerValidContact()
        {
            var database = new TestDatabase();
            var now = DateTimeOffset.Now;
            int fromNew = 0, fromExisting = 0, fromId = 0, messageId = 0;
            database.Run(service =>
            {
                var ana = TestDatabase.NewContact("ana@example.com");
                ana.DeliveryData = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = "Coupon", Value = "X1" } };
                // The second contact has an empty address and is expected to be skipped: the later
                // check on fromNew finds one delivery only, Ana's.
                var campaign = service.CreateMailCampaign(TestDatabase.NewMessage(), new List<MailContactDto> { ana, TestDatabase.NewContact("") }, now);
                fromNew = campaign.Id;
                messageId = campaign.MessageId;
                // Passes the stored message's Id together with a new subject; the later check
                // expects this campaign to show "Hello".
                fromExisting = service.CreateMailCampaign(new MailMessageDto { Id = messageId, Subject = "Hello", Content = "Body" },
                    new List<MailContactDto> { TestDatabase.NewContact("ben@example.com") }, now).Id;
                // The int overload builds the campaign on the stored message, which the later
                // MessageId check confirms.
                fromId = service.CreateMailCampaign(messageId, new List<MailContactDto> { TestDatabase.NewContact("cy@example.com") }, now).Id;

                var contacts = new List<MailContactDto> { TestDatabase.NewContact("dan@example.com") };
                // messageId + 1 is expected to name no stored message, so creation throws instead
                // of making an empty campaign.
                Assert.Throws<BusinessRulesException>(() => service.CreateMailCampaign(messageId + 1, contacts, now));
                // The cast selects the MailMessageDto overload for the null argument; a missing
                // message is expected to be a business rule error.
                Assert.Throws<BusinessRulesException>(() => service.CreateMailCampaign((MailMessageDto)null, contacts, now));
                // An empty contact list is rejected even when the message id is valid.
                Assert.Throws<BusinessRulesException>(() => service.CreateMailCampaign(messageId, new List<MailContactDto>(), now));
            });

            database.Run(service =>
            {
                // Assert.Single checks that there is exactly one delivery and returns it for the
                // following checks.
                var delivery = Assert.Single(service.GetCampaign(fromNew).MailDeliveries);
                Assert.Equal("ana@example.com", delivery.Contact.To);
                // DeliveryData holds the per-delivery attributes in stored form; turning it back
                // gives only the Coupon attribute set at creation.
                Assert.Equal("X1", Assert.Single(MailingContextAdapter.GetAttributesFromDefinition(delivery.DeliveryData)).Value);
                Assert.Equal("Hello", service.GetCampaign(fromExisting).Message.Subject);
                var byId = service.GetCampaign(fromId);
                Assert.Equal(messageId, byId.MessageId);
                Assert.Equal("cy@example.com", Assert.Single(byId.MailDeliveries).Contact.To);
            });
        }

        [Fact]
        public void DeliveriesAreAddedToAStoredCampaign()
        {
            var database = new TestDatabase();
            int id = 0;
            database.Run(service => id = service.CreateMailCampaign(TestDatabase.NewMessage(),
                new List<MailContactDto> { TestDatabase.NewContact("ana@example.com") }, DateTimeOffset.Now).Id);

            database.Run(service =>
            {
                // Adds a second contact to the campaign stored by the first Run, not to a new one.
                service.AddDeliveriesToMailCampaign(id, new List<MailContactDto> { TestDatabase.NewContact("ben@example.com") });
                // No campaign exists with the id after the created one, so the addition is
                // expected to throw.
                Assert.Throws<BusinessRulesException>(() =>
                    service.AddDeliveriesToMailCampaign(id + 1, new List<MailContactDto> { TestDatabase.NewContact("cy@example.com") }));
            });

            // Sorting the addresses makes the check independent of load order; both contacts must
            // end up on the one campaign.
            database.Run(service => Assert.Equal(new[] { "ana@example.com", "ben@example.com" },
                service.GetCampaign(id).MailDeliveries.Select(d => d.Contact.To).OrderBy(t => t)));
        }

        [Fact]
        public void CampaignIsUpdatedAndAPendingOneIsFound()
        {
            var database = new TestDatabase();
            var planned = DateTimeOffset.Now.AddDays(2);
            int created = 0, pending = 0;
            database.Run(service =>
            {
                created = service.CreateMailCampaign(TestDatabase.NewMessage(),
                    new List<MailContactDto> { TestDatabase.NewContact("ana@example.com") }, DateTimeOffset.Now).Id;
                // The campaign is given inside the delivery DTO, with no Planned date, and is
                // created along with the delivery; its Id is read from the returned delivery.
                pending = service.AddMailDelivery(new MailDeliveryDto
                {
                    ContactId = 1,
                    Contact = TestDatabase.NewContact("ben@example.com"),
                    MailCampaign = new MailCampaignDto { CreatedDate = DateTimeOffset.Now, Message = TestDatabase.NewMessage() }
                }).MailCampaign.Id;
            });

            database.Run(service =>
            {
                var campaign = service.GetCampaign(created);
                campaign.Planned = planned;
                service.UpdateCampaign(campaign);
                // The campaign made through the delivery is expected to count as pending even
                // though Planned was never set.
                Assert.Equal(pending, service.GetPendingCampaign(pending).Id);
            });

            // Compares the exact DateTimeOffset set before UpdateCampaign, so the stored Planned
            // must round-trip unchanged.
            database.Run(service => Assert.Equal(planned, service.GetCampaign(created).Planned));
        }

        [Fact]
        public void DueWorkLeavesOutFutureDeliveredDeactivatedFinishedAndFailed()
        {
            var database = new TestDatabase();
            var past = DateTimeOffset.Now.AddHours(-1);
            var ids = new Dictionary<string, int>();
            database.Run(service =>
            {
                // Six campaigns with one contact each, all planned an hour ago except "future",
                // which is planned a day ahead; each name is also the address prefix, so results
                // map back to their case.
                foreach (var name in new[] { "due", "future", "delivered", "deactivated", "finished", "failed" })
                {
                    ids[name] = service.CreateMailCampaign(TestDatabase.NewMessage(),
                        new List<MailContactDto> { TestDatabase.NewContact(name + "@example.com") },
                        name == "future" ? DateTimeOffset.Now.AddDays(1) : past).Id;
                }
                // Changes the loaded entity directly; it is saved only by the
                // ApplyChangesMailDelivery call below.
                service.GetCampaign(ids["delivered"]).MailDeliveries.Single().Delivered = DateTimeOffset.Now;
                service.GetCampaign(ids["failed"]).MailDeliveries.Single().Logs.Add(new MailDeliveryLog { LogCode = "Failed", LogDate = DateTimeOffset.Now });
                service.ApplyChangesMailDelivery();
                service.DeactivateCampaign(ids["deactivated"]);
                service.CampaignSendingFinished(ids["finished"]);
            });

            database.Run(service =>
            {
                // Pending deliveries leave out the future, delivered and deactivated cases but
                // keep the failed and finished ones.
                Assert.Equal(new[] { "due@example.com", "failed@example.com", "finished@example.com" },
                    service.GetPendingMailDeliveries().Select(d => d.Contact.To).OrderBy(t => t));
                // Pending campaigns are stricter: of the six, only "due" is expected, so a Failed
                // log or finished sending also removes a campaign from this list.
                Assert.Equal(ids["due"], Assert.Single(service.GetPendingCampaigns()).Id);
            });
        }

        [Fact]
        public void SendingSetsItsDatesAndASecondDeactivationKeepsTheFirstDate()
        {
            var database = new TestDatabase();
            int id = 0;
            DateTimeOffset? deactivated = null;
            database.Run(service => id = service.CreateMailCampaign(TestDatabase.NewMessage(),
                new List<MailContactDto> { TestDatabase.NewContact("ana@example.com") }, DateTimeOffset.Now).Id);

            database.Run(service =>
            {
                // Start, finish and deactivation run in that order; the first DeactivatedDate is
                // kept for the comparison in the next Run.
                service.CampaignSendingStarted(id);
                service.CampaignSendingFinished(id);
                deactivated = service.DeactivateCampaign(id).DeactivatedDate;
            });

            database.Run(service =>
            {
                // A second deactivation is expected to keep the first date and to return the note
                // that was set by code.
                var campaign = service.DeactivateCampaign(id);
                Assert.NotNull(campaign.StartedSending);
                Assert.NotNull(campaign.FinishedSending);
                Assert.NotNull(deactivated);
                Assert.Equal(deactivated, campaign.DeactivatedDate);
                Assert.Equal("Campaign Deactivated by code", campaign.DeactivateNote);
            });
        }
    }
}
