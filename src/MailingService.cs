/*
 * Stores and reads mail contacts, messages, campaigns, deliveries and delivery logs through one
 * shared IDataContext. Each public operation stages its work through views taken from that context
 * and then calls ApplyChanges, so the private helpers only stage changes and never commit.
 * Contacts are matched on ConsumerId plus AppCode, and NewContact and ModifyContact fall back to
 * each other, so both adding and updating act as an upsert. A campaign is built from a message,
 * which is created, updated or loaded, plus one delivery for each contact that passes validation.
 * The pending queries select rows whose planned time is unset or past, that are not delivered and
 * that are not deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Business.Mailing.Common;
using VallaLio.Business.Mailing.Service.MailingContext;
using VallaLio.Seed.Logging;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
	public class MailingService
	{
        /// <summary>
        /// Every view below comes from this context, so one ApplyChanges commits what was staged
        /// through any of them.
        /// </summary>
        private readonly IDataContext context;

        public MailingService(IDataContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Each access calls GetView again instead of keeping a view in a field.
        /// </summary>
        private IDataView<MailContact, int> MailContactView 
        { get { return context.GetView<MailContact,int>();} }

        private IDataView<MailCampaign, int> MailCampaignView 
        { get { return context.GetView<MailCampaign,int>();} }

        private IDataView<MailDelivery, int> MailDeliveryView 
        { get { return context.GetView<MailDelivery,int>();} }

        private IDataView<MailDeliveryLog, int> MailDeliveryLogView 
        { get { return context.GetView<MailDeliveryLog,int>();} }

        private IDataView<MailMessage, int> MailMessageView 
        { get { return context.GetView<MailMessage,int>();} }

        //Public Methods

        public MailContact AddContact(MailContactDto contactInfo)
        {
            // If a contact with the same ConsumerId and AppCode already exists, NewContact updates
            // that one instead of inserting a second.
            var contact = NewContact(contactInfo);
            context.ApplyChanges();
            return contact;
        }

        public MailContact GetContact(int id)
        {
            return MailContactView.Get(id);
        }

        public MailContact UpdateContact(MailContactDto contactInfo)
        {
            // When no contact matches on ConsumerId and AppCode, ModifyContact inserts a new one,
            // so this call can also create.
            var contact = ModifyContact(contactInfo);

            context.ApplyChanges();
            return contact;
        } 

        public ICollection<MailContact> AddContactList(ICollection<MailContactDto> contacts)
        {
            // The ?. lets this log parameter be built when contacts is null, leaving its value
            // null.
            Dictionary<string, string> addContactParams = new Dictionary<string, string>
            {
                { "TotalContacts", contacts?.Count.ToString() }
            };

            var logp = Logg.BeginProcess("AddContactList", addContactParams);

            List<MailContact> result = new List<MailContact>();
            int i = 0;
            foreach (var contact in contacts)
            {
                result.Add(NewContact(contact));
                i++;
                // Progress is logged once per 100 contacts, so a list of 250 logs at 100 and 200.
                if (i % 100 == 0)
                {
                    Logg.Info($"AddContactList | {i} Contacts Processed");
                }
            }
            // Nothing is committed until the whole loop has run, so a BusinessRulesException from
            // any contact means this call never reaches ApplyChanges.
            context.ApplyChanges();
            Logg.EndProcess(logp);
            return result;
        }

        public ICollection<MailContact> UpdateContactList(ICollection<MailContactDto> contacts)
        {
            Dictionary<string, string> updateContactsParams = new Dictionary<string, string>
            {
                { "TotalContacts", contacts?.Count.ToString() }
            };

            var lp = Logg.BeginProcess("UpdateContactList", updateContactsParams);

            List<MailContact> result = new List<MailContact>();
            foreach (var contact in contacts)
            {
                // Each DTO goes through the same upsert as UpdateContact, but all of them are
                // committed together after the loop.
                result.Add(ModifyContact(contact));
            }
            context.ApplyChanges();
            Logg.EndProcess(lp);
            return result;
        }

        public IEnumerable<MailContact> GetContactList(string query)
        {
            var lp = Logg.BeginProcess("GetContactList");
            // The query string is passed straight to ExecuteQuery, and the cast throws
            // InvalidCastException when the context does not implement ISql.
            return ((ISql)context).ExecuteQuery<MailContact>(query);
        }

        public MailMessage AddMailMessage(MailMessageDto messageInfo)
        {
            var message = NewMessage(messageInfo);
            context.ApplyChanges();
            return message;
        }

        public MailMessage UpdateMailMessage(MailMessageDto messageInfo)
        {
            var message = ModifyMessage(messageInfo);
            context.ApplyChanges();
            return message;
        }

        public MailDelivery AddMailDelivery(MailDeliveryDto deliveryInfo)
        {
            var delivery = NewDelivery(deliveryInfo);
            context.ApplyChanges();
            return delivery;
        }

        public MailDelivery UpdateMailDelivery(MailDeliveryDto deliveryInfo)
        {
            var delivery = ModifyDelivery(deliveryInfo);
            context.ApplyChanges();
            return delivery;
        }

        /// <summary>
        /// Stages nothing itself and only commits what is already pending on the shared context.
        /// </summary>
        public void ApplyChangesMailDelivery()
        {
            context.ApplyChanges();
        }

        public MailMessage GetMailMessage(int id)
        {
            return MailMessageView.Get(id);
        }

        public MailCampaign GetCampaign(int id)
        {
            return MailCampaignView.Get(id);
        }

        public MailCampaign GetPendingCampaign(int id)
        {
            // Only a campaign that was never activated or deactivated matches. First throws when
            // nothing matches, and campaigns built by NewCampaign have ActivatedDate set, so they
            // never match here.
            return MailCampaignView
                .Query(c=>c.Id == id && c.ActivatedDate == null && c.DeactivatedDate == null)
                .First();
        }

        public MailDelivery GetMailDelivery(int id)
        {
            return MailDeliveryView.Get(id);
        }

        public ICollection<MailDelivery> GetPendingMailDeliveries()
        {
            var logp = Logg.BeginProcess("GetPendingMailDeliveries");
            // A delivery is pending when its Planned time is unset or already reached, it has no
            // Delivered time, and its campaign has not been deactivated.
            var entities = MailDeliveryView.Query(d => (d.Planned == null || d.Planned <= DateTimeOffset.Now) 
            && d.Delivered == null && d.MailCampaign.DeactivatedDate == null)?.ToList();
            Logg.EndProcess(logp);
            return entities;
        }

        public MailCampaign UpdateCampaign(MailCampaign campaign)
        {
            MailCampaignView.Modify(campaign);
            context.ApplyChanges();
            return campaign;
        }

        public MailCampaign CreateMailCampaign(MailMessageDto message, ICollection<MailContactDto> contacts, DateTimeOffset planned)
        {
            Dictionary<string, string> createCampaignParams = new Dictionary<string, string>
            {
                { "TotalContacts", contacts?.Count.ToString() },
                { "Planned", planned.ToString() }
            };
            // This begin goes through LoggerFactory.MainLogger with ?., so lp is null when there
            // is no main logger.
            var lp = LoggerFactory.MainLogger?.BeginProcess("CreateMailCampaign", createCampaignParams);
            List<MailContactDto> invalidContacts = new List<MailContactDto>();
            if (message == null)
            {
                throw new BusinessRulesException("Message can't be null");
            }

            MailMessage newMessage;
            // A new message is created when the store is empty or no stored message has the DTO's
            // Id. Otherwise the stored message is updated, so a DTO with the Id of an existing
            // message changes that message's subject and content.
            if (MailMessageView.Count() == 0 || !MailMessageView.Exists(m => m.Id == message.Id))
            {
                newMessage = NewMessage(message);
            }
            else
            {
                newMessage = ModifyMessage(message);
            }

            // Contacts that fail validation are gathered into invalidContacts and left out of the
            // campaign instead of stopping it.
            MailCampaign newCampaign = NewCampaign(contacts, planned, invalidContacts, newMessage);

            context.ApplyChanges();

            Logg.EndProcess(lp);
            return newCampaign;
        }

        public MailCampaign AddDeliveriesToMailCampaign(int campaignId, ICollection<MailContactDto> contacts)
        {
            Dictionary<string, string> addDeliveriesParams = new Dictionary<string, string>
            {
                { "CampaignId", campaignId.ToString() },
                { "TotalContacts", contacts?.Count.ToString() }
            };
            var lp = Logg.BeginProcess("AddDeliveriesToMailCampaign", addDeliveriesParams);

            // The campaign must exist before any contact or delivery is staged.
            MailCampaign mailCampaign = MailCampaignView.Get(campaignId);
            if (mailCampaign == null)
            {
                throw new BusinessRulesException("Campaign does not exists");
            }

            int i = 0;

            foreach (var contactInfo in contacts)
            {
                // AddContact calls ApplyChanges itself, so each contact is committed on its own
                // inside the loop, and contact.Id is read after that commit.
                var contact = AddContact(contactInfo);
                // Each new delivery takes the campaign's Planned time. It is linked both by
                // navigation property and by id.
                MailDelivery delivery = new MailDelivery
                {
                    MailCampaign = mailCampaign,
                    MailCampaignId = mailCampaign.Id,
                    Contact = contact,
                    ContactId = contact.Id,
                    Planned = mailCampaign.Planned,
                    DeliveryData = MailingContextAdapter.SetDefinitionFromAttributes(contactInfo.DeliveryData)
                };
                MailDeliveryView.Add(delivery);
                // The delivery goes into the delivery view and into the campaign's own collection,
                // and the campaign is marked modified after the loop.
                mailCampaign.MailDeliveries.Add(delivery);
                i++;
                if (i % 100 == 0)
                {
                    Logg.Info($"AddDeliveriesToMailCampaign | {i} Contacts Processed");
                }
            }

            MailCampaignView.Modify(mailCampaign);

            context.ApplyChanges();

            Logg.EndProcess(lp);

            return mailCampaign;
        }

        public ICollection<MailCampaign> GetPendingCampaigns()
        {
            var logp = Logg.BeginProcess("GetPendingCampaigns");
            // A campaign is pending when its planned time has come and it has neither finished
            // sending nor been deactivated, and at least one delivery is still due. A due delivery
            // is undelivered, its planned time has passed and it has no log coded "Failed". For
            // example, a campaign whose only undelivered delivery has a "Failed" log is excluded.
            List<MailCampaign> result = MailCampaignView.Query(d => (d.Planned == null || d.Planned <= DateTimeOffset.Now) 
                && d.FinishedSending == null && d.DeactivatedDate == null 
                && d.MailDeliveries.Any(md => (md.Planned == null || md.Planned <= DateTimeOffset.Now) 
                && md.Delivered == null
                && !md.Logs.Any(l=>l.LogCode.Equals("Failed")) && md.MailCampaign.DeactivatedDate == null)).ToList();
            Logg.EndProcess(logp);
            return result;
        }

        public void CampaignSendingStarted(int campaignId)
        {
            var campaign = MailCampaignView.Get(campaignId);
            // ActivatedDate and StartedSending are set from two separate reads of the clock, so
            // they can differ slightly.
            campaign.ActivatedDate = DateTimeOffset.Now;
            campaign.StartedSending = DateTimeOffset.Now;
            MailCampaignView.Modify(campaign);
            context.ApplyChanges();
        }

        public void CampaignSendingFinished(int campaignId)
        {
            var campaign = MailCampaignView.Get(campaignId);
            campaign.FinishedSending = DateTimeOffset.Now;
            MailCampaignView.Modify(campaign);
            context.ApplyChanges();
        }

        public MailCampaign DeactivateCampaign(int campaignId)
        {
            Dictionary<string, string> prms = new Dictionary<string, string>
            {
                { "CampaignId", campaignId.ToString() }
            };
            var lp = Logg.BeginProcess("CampaignSendingStarted", prms);
            var campaign = MailCampaignView.Get(campaignId);

            // A campaign that is already deactivated is returned as is, so repeated calls keep the
            // first DeactivatedDate and note.
            if (campaign.DeactivatedDate.HasValue)
                return campaign;

            campaign.DeactivatedDate = DateTimeOffset.Now;
            campaign.DeactivateNote = "Campaign Deactivated by code";
            context.ApplyChanges();

            Logg.EndProcess(lp);
            
            return campaign;
        }

        public MailCampaign CreateMailCampaign(int messageId, ICollection<MailContactDto> contacts, DateTimeOffset planned)
        {
            Dictionary<string, string> createCampaignParams = new Dictionary<string, string>
            {
                { "MessageId", messageId.ToString() },
                { "TotalContacts", contacts?.Count.ToString() },
                { "Planned", planned.ToString() }
            };

            var lp = Logg.BeginProcess("CreateMailCampaign", createCampaignParams);

            List<MailContactDto> invalidContacts = new List<MailContactDto>();
            // Unlike the DTO overload, this one never creates or updates the message and requires
            // that it already exists.
            MailMessage newMessage = MailMessageView.Get(messageId);
            if (newMessage == null)
            {
                throw new BusinessRulesException("Message does not exists");
            }

            MailCampaign newCampaign = NewCampaign(contacts, planned, invalidContacts, newMessage);

            context.ApplyChanges();

            Logg.EndProcess(lp);

            return newCampaign;
        }

        public ICollection<MailContact> GetContactListForApp(string appCode)
        {
            // AppCode is compared with the invariant culture, which is case-sensitive, so "App"
            // and "app" are different codes.
            return MailContactView.Query(c=>c.AppCode.Equals(appCode, StringComparison.InvariantCulture)).ToList();
        }

        //Private Methods
        private MailCampaign NewCampaign(ICollection<MailContactDto> contacts, DateTimeOffset planned, List<MailContactDto> invalidContacts, MailMessage newMessage)
        {
            // TotalInvalidContacts is the count at the time of the call, before this method adds
            // any contact to the list.
            Dictionary<string, string> newCampaignParams = new Dictionary<string, string>
            {
                { "TotalContacts", contacts != null ? contacts.Count.ToString() : "0" },
                { "Planned", planned.ToString() },
                { "TotalInvalidContacts", invalidContacts != null ? invalidContacts.Count.ToString() : "0" }
            };
            var lp = Logg.BeginProcess("NewCampaign", newCampaignParams);

            // A null or empty contact collection is rejected before anything is staged.
            if (contacts == null || contacts.Count == 0)
                throw new BusinessRulesException("Contacts can't be null");

            List<MailContact> newCampaignContacts = new List<MailContact>();
            int i = 0;
            List<MailDelivery> deliveries = new List<MailDelivery>();

            foreach (var contact in contacts)
            {
                try
                {
                    // A contact that fails ValidateContact throws before anything is added to the
                    // contact view. The catch below turns that into an entry in invalidContacts.
                    // Other exception types still propagate.
                    var newContact = NewContact(contact);
                    newCampaignContacts.Add(newContact);
                    MailDelivery delivery = new MailDelivery
                    {
                        Contact = newContact,
                        ContactId = newContact.Id,
                        Planned = planned,
                        DeliveryData = contact.DeliveryData != null ? MailingContextAdapter.SetDefinitionFromAttributes(contact.DeliveryData) : null
                    };
                    deliveries.Add(delivery);
                }
                catch (BusinessRulesException)
                {
                    invalidContacts.Add(contact);
                }
                i++;
                if (i % 100 == 0)
                {
                    Logg.Info($"NewCampaign | {i} Contacts Processed");
                }
            }

            // A campaign built here is marked activated at creation, and both timestamps come from
            // separate clock reads.
            MailCampaign newCampaign = new MailCampaign
            {
                Message = newMessage,
                MessageId = newMessage.Id,
                ActivatedDate = DateTimeOffset.Now,
                CreatedDate = DateTimeOffset.Now,
                MailDeliveries = deliveries,
                Planned = planned
            };
            // Each delivery is pointed back to its campaign only after the campaign object exists.
            // The deliveries are not added to the delivery view here and are reachable only
            // through MailDeliveries.
            foreach (var delivery in deliveries)
            {
                delivery.MailCampaign = newCampaign;
                delivery.MailCampaignId = newCampaign.Id;
            }

            MailCampaignView.Add(newCampaign);

            Logg.EndProcess(lp);
            return newCampaign;
        }

        private MailMessage NewMessage(MailMessageDto messageInfo)
        {
            var lp = Logg.BeginProcess("NewMessage");
            // Validation runs before mapping, so null input or an empty subject or content never
            // reaches the adapter.
            ValidateMessage(messageInfo);
            var message = MailingContextAdapter.MapToNewDomainEntity(messageInfo);

            MailMessageView.Add(message);
            Logg.EndProcess(lp);
            return message;
        }

        private void ValidateMessage(MailMessageDto messageInfo)
        {
            if (messageInfo == null)
                throw new BusinessRulesException("Message can't be null");

            if (string.IsNullOrEmpty(messageInfo.Content))
                throw new BusinessRulesException("Message content can't be empty");

            if (string.IsNullOrEmpty(messageInfo.Subject))
                throw new BusinessRulesException("Message subject can't be empty");
        }

        private MailMessage ModifyMessage(MailMessageDto messageInfo)
        {
            ValidateMessage(messageInfo);
            // The message is looked up by the DTO's Id after validation and must already exist.
            // The mapped values are committed by the caller's ApplyChanges.
            var message = MailMessageView.Get(messageInfo.Id);
            if (message == null)
                throw new BusinessRulesException("The message does not exists");

            MailingContextAdapter.MapToDomainEntity(messageInfo, message);
            return message;
        }

        private MailDelivery NewDelivery(MailDeliveryDto deliveryInfo)
        {
            ValidateDelivery(deliveryInfo);
            var delivery = MailingContextAdapter.MapToNewDomainEntity(deliveryInfo);

            MailDeliveryView.Add(delivery);
            return delivery;
        }

        private void ValidateDelivery(MailDeliveryDto deliveryInfo)
        {
            // A ContactId of 0 counts as no contact. The nested Contact DTO must also pass contact
            // validation.
            if (deliveryInfo.ContactId == 0)
                throw new BusinessRulesException("Contact can't be null");

            ValidateContact(deliveryInfo.Contact);
        }

        private MailContact NewContact(MailContactDto contactInfo)
        {
            ValidateContact(contactInfo);
            // A new contact is inserted only when none matches on ConsumerId and AppCode.
            // Otherwise ModifyContact is used, which in turn calls back here only when none
            // matches, so at most one hop between the two occurs.
            if (!MailContactView.Exists(c => c.ConsumerId.Equals(contactInfo.ConsumerId) && c.AppCode.Equals(contactInfo.AppCode)))
            {
                var contact = MailingContextAdapter.MapToNewDomainEntity(contactInfo);
                MailContactView.Add(contact);
                return contact;
            }
            else
                return ModifyContact(contactInfo);
        }

        private MailContact ModifyContact (MailContactDto contactInfo)
        {
            ValidateContact(contactInfo);
            if (MailContactView.Exists(c => c.ConsumerId.Equals(contactInfo.ConsumerId) && c.AppCode.Equals(contactInfo.AppCode)))
            {
                // The matching contact is loaded after the Exists check, mapped from the DTO and
                // marked modified.
                var contact = MailContactView.GetFirst(c => c.ConsumerId.Equals(contactInfo.ConsumerId) && c.AppCode.Equals(contactInfo.AppCode));
                MailingContextAdapter.MapToDomainEntity(contactInfo, contact);
                MailContactView.Modify(contact);
                return contact;
            }
            else
                return NewContact(contactInfo);
        }

        private void ValidateContact(MailContactDto contactInfo)
        {
            if (contactInfo == null)
                throw new BusinessRulesException("Contact can't be null");

            if (string.IsNullOrEmpty(contactInfo.To))
                throw new BusinessRulesException("Contact email must have a value");

            // An empty Guid is treated as a missing consumer id.
            if (contactInfo.ConsumerId == default(Guid))
                throw new BusinessRulesException("Contact Id must have a value");

            if (string.IsNullOrEmpty(contactInfo.AppCode))
                throw new BusinessRulesException("Contact AppCode must have a value");
        }

        private MailDelivery ModifyDelivery(MailDeliveryDto deliveryInfo)
        {
            ValidateDelivery(deliveryInfo);
            var delivery = MailDeliveryView.Get(deliveryInfo.Id);
            if (delivery == null)
                throw new BusinessRulesException("Mail Delivery does not exists");

            MailingContextAdapter.MapToDomainEntity(deliveryInfo, delivery);

            // The nested contact DTO is upserted and replaces the delivery's Contact.
            delivery.Contact = ModifyContact(deliveryInfo.Contact);

            UpdateDeliveryLogs(delivery, deliveryInfo);


            return delivery;
        }

        private void UpdateDeliveryLogs(MailDelivery delivery, MailDeliveryDto deliveryInfo)
        {
            // All three lists are built before any change to delivery.Logs. Entity logs whose Id
            // is missing from the DTO are deleted, DTO logs with Id 0 are new, and DTO logs whose
            // Id matches an entity log are updated. For example, entity logs {1,2} and DTO logs
            // {2,0} delete 1, add one new log and update 2.
            List<MailDeliveryLog> deletedLogs = delivery.Logs.Where(p => !deliveryInfo.Logs.Any(p2 => p2.Id == p.Id)).ToList();
            List<MailDeliveryLogDto> newLogs = deliveryInfo.Logs.Where(t => t.Id == 0).ToList();
            List<MailDeliveryLogDto> modifiedLogs = deliveryInfo.Logs.Where(p => delivery.Logs.Any(p2 => p2.Id == p.Id)).ToList();

            foreach (var newlog in newLogs)
            {
                // Because deletedLogs was computed beforehand, logs added here can never be picked
                // up by the removal loop.
                delivery.Logs.Add(MailingContextAdapter.MapToNewDomainEntity(newlog));
            }

            foreach (var deletedLog in deletedLogs)
            {
                delivery.Logs.Remove(deletedLog);
            }

            foreach (var modifiedLog in modifiedLogs)
            {
                // Each modified log is loaded again from the log view and updated through it, not
                // edited through delivery.Logs.
                var log = MailDeliveryLogView.Get(modifiedLog.Id);
                MailingContextAdapter.MapToDomainEntity(modifiedLog, log);
                MailDeliveryLogView.Modify(log);
            }
        }
    }
}
