/*
 * Creates a mail campaign for two contacts in the SQLite database whose path is the first
 * command-line argument, then prints each pending delivery's id, recipient and subject. One data
 * context serves the service for both the write and the read, and it is disposed when the using
 * block ends.
 */
using System;
using System.Collections.Generic;
using VallaLio.Business.Mailing.Domain.MailingContext;
using VallaLio.Business.Mailing.Service.MailingContext;

namespace VallaLio.Business.Mailing.Example
{
    /// <summary>
    /// A caller's part: creates a campaign on the SQLite file named on the command line and prints its pending deliveries.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var context = new MailingDataContext($"Data Source={args[0]}"))
            {
                var service = new MailingService(context);
                var message = new MailMessageDto { Subject = "Welcome", Content = "Hello from the mailing library" };
                var contacts = new List<MailContactDto>
                {
                    new MailContactDto { To = "ana@example.com", ConsumerId = Guid.NewGuid(), AppCode = "Shop" },
                    new MailContactDto { To = "ben@example.com", ConsumerId = Guid.NewGuid(), AppCode = "Shop" }
                };
                // The campaign is planned for the current time, so its deliveries are already due
                // when the next query runs.
                service.CreateMailCampaign(message, contacts, DateTimeOffset.Now);

                foreach (var delivery in service.GetPendingMailDeliveries())
                {
                    var dto = delivery.MapToDto();
                    Console.WriteLine($"{dto.Id} {dto.Contact.To} {dto.MailCampaign.Message.Subject}");
                }
            }
        }
    }
}
