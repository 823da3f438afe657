using VallaLio.Business.Mailing.Service.MailingContext;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
    /// <summary>
    /// Static class for adapting mailing context DTOs to domain entities.
    /// </summary>
    public static class MailingContextAdapter
    {
        /// <summary>
        /// Method for adapting MailContactDto to MailContact.
        /// </summary>
        /// <param name="dto">MailContactDto object</param>
        /// <returns></returns>
        public static MailContact MapToNewDomainEntity(this MailContactDto dto)
        {
            if (dto == null) return null;

            // ContactData is stored as an XML string built from the DTO's attribute list; a null
            // or empty list stores null.
            var entity = new MailContact
            {
                ContactData = SetDefinitionFromAttributes(dto.ContactData),
            };

            // Id is forced to 0 so a new contact never carries the DTO's Id, whatever value the
            // caller sent.
            entity.Id = 0;
            entity.To = dto.To;
            entity.ConsumerId = dto.ConsumerId;
            entity.AppCode = dto.AppCode;
            return entity;
        }

        /// <summary>
        /// Adapts a MailContactDto to a MailContact entity.
        /// </summary>
        /// <param name="contactDto"> MailContactDto object</param>
        /// <param name="contact"> MailContact object</param>
        public static void MapToDomainEntity(this MailContactDto contactDto, MailContact contact)
        {
            // Does nothing when either side is null. Id is never copied, so the existing entity
            // keeps its identity.
            if (contact == null || contactDto == null)
                return;

            contact.To = contactDto.To;
            // Replaces the whole XML document, so an empty attribute list clears ContactData to
            // null rather than keeping earlier values.
            contact.ContactData = SetDefinitionFromAttributes(contactDto.ContactData);
            contact.ConsumerId = contactDto.ConsumerId;
            contact.AppCode = contactDto.AppCode;
        }
        
        /// <summary>
        /// Adapts a MailContact entity to a MailContactDto.
        /// </summary>
        /// <param name="contact"> MailContact object</param>
        /// <returns></returns>
        public static MailContactDto MapToDto(this MailContact contact)
        {
            if (contact == null) return null;

            // A contact saved with no attributes comes back with ContactData null, not an empty
            // list.
            var dto = new MailContactDto
            {
                Id = contact.Id,
                To = contact.To,
                ContactData = GetAttributesFromDefinition(contact.ContactData),
            };
            dto.ConsumerId = contact.ConsumerId;
            dto.AppCode = contact.AppCode;
            return dto;
        }

        /// <summary>
        /// Adapts a MailMessageDto to a MailMessage entity.
        /// </summary>
        /// <param name="dto"> MailMessageDto object</param>
        /// <returns></returns>
        public static MailMessage MapToNewDomainEntity(this MailMessageDto dto)
        {
            if (dto == null) return null;
            // Unlike the contact mapper, this keeps the DTO's Id.
            var entity = new MailMessage
            {
                Id = dto.Id,
                Content = dto.Content,
                Subject = dto.Subject
            };

            return entity;
        }

        /// <summary>
        /// Adapts a MailMessageDto to an existing MailMessage entity.
        /// </summary>
        /// <param name="messageDto">MailMessageDto object</param>
        /// <param name="message">MailMessage object</param>
        public static void MapToDomainEntity(this MailMessageDto messageDto, MailMessage message)
        {
            if (message == null || messageDto == null)
                return;

            message.Subject = messageDto.Subject;
            message.Content = messageDto.Content;
        }

        /// <summary>
        /// Adapts a MailMessage entity to a MailMessageDto.
        /// </summary>
        /// <param name="message"> MailMessage object</param>
        /// <returns></returns>
        public static MailMessageDto MapToDto(this MailMessage message)
        {
            if (message == null) return null;
            var dto = new MailMessageDto
            {
                Id = message.Id,
                Subject = message.Subject,
                Content = message.Content,
            };

            return dto;
        }

        /// <summary>
        /// Adapts a MailDeliveryDto to a MailDelivery entity.
        /// </summary>
        /// <param name="dto"> MailDeliveryDto object</param>
        /// <returns></returns>
        public static MailDelivery MapToNewDomainEntity(this MailDeliveryDto dto)
        {
            if (dto == null) return null;

            // Delivered always starts null on a new delivery. Contact and campaign are built as
            // new entities from the nested DTOs, so the contact's Id is reset to 0. ContactId and
            // MailCampaignId are not set here.
            var entity = new MailDelivery
            {
                Id = dto.Id,
                Contact = MapToNewDomainEntity(dto.Contact),
                MailCampaign = MapToNewDomainEntity(dto.MailCampaign),
                Planned = dto.Planned,
                Delivered = null,
            };

            return entity;
        }

        /// <summary>
        /// Adapts a MailDeliveryDto to an existing MailDelivery entity.
        /// </summary>
        /// <param name="deliveryDto">MailDeliveryDto object</param>
        /// <param name="delivery">MailDelivery object</param>
        public static void MapToDomainEntity(this MailDeliveryDto deliveryDto, MailDelivery delivery)
        {
            if (delivery == null || deliveryDto == null)
                return;

            // Only the foreign keys and dates are copied; the Contact and MailCampaign navigation
            // properties are left as they are.
            delivery.ContactId = deliveryDto.ContactId;
            delivery.MailCampaignId = deliveryDto.MailCampaignId;
            delivery.Delivered = deliveryDto.Delivered;
            delivery.Planned = deliveryDto.Planned;
        }

        /// <summary>
        /// Adapts a MailCampaignDto to an existing MailCampaign entity.
        /// </summary>
        /// <param name="campaign">MailCampaign object</param>
        /// <param name="campaignDto">MailCampaignDto object</param>
        public static void MapFromDto(this MailCampaign campaign, MailCampaignDto campaignDto)
        {
            if (campaign == null || campaignDto == null)
                return;

            // The message is updated in place on campaign.Message; this step is skipped when
            // either message is null.
            MapToDomainEntity(campaignDto.Message, campaign.Message);
            campaign.ActivatedDate = campaignDto.ActivatedDate;
            campaign.DeactivatedDate = campaignDto.DeactivatedDate;
            campaign.CreatedDate = campaignDto.CreatedDate;
            campaign.DeactivateNote = campaignDto.DeactivateNote;
            campaign.MessageId = campaign.MessageId;
            campaign.Planned = campaignDto.Planned;
        }

        /// <summary>
        /// Adapts a MailDelivery entity to a MailDeliveryDto.
        /// </summary>
        /// <param name="delivery">MailDelivery object</param>
        /// <returns></returns>
        public static MailDeliveryDto MapToDto(this MailDelivery delivery)
        {
            if (delivery == null) return null;

            // delivery.MailCampaign must be loaded because it is dereferenced directly, while a
            // null Message or Contact maps to null. The nested campaign DTO omits Id, Planned,
            // StartedSending and FinishedSending.
            var dto = new MailDeliveryDto()
            {
                Id = delivery.Id,
                MailCampaign = new MailCampaignDto
                {
                    Message = delivery.MailCampaign.Message.MapToDto(),
                    MessageId = delivery.MailCampaign.MessageId,
                    ActivatedDate = delivery.MailCampaign.ActivatedDate,
                    CreatedDate = delivery.MailCampaign.CreatedDate,
                    DeactivatedDate = delivery.MailCampaign.DeactivatedDate,
                    DeactivateNote = delivery.MailCampaign.DeactivateNote,
                },
                MailCampaignId = delivery.MailCampaignId,
                Contact = delivery.Contact.MapToDto(),
                ContactId = delivery.ContactId,
                Planned = delivery.Planned,
                Delivered = delivery.Delivered,
                Logs = delivery.Logs?.Select(d => d.MapToDto()).ToList()
            };

            return dto;
        }

        /// <summary>
        /// Adapts a MailDeliveryLogDto to a MailDeliveryLog entity.
        /// </summary>
        /// <param name="dto">MailDeliveryLogDto object</param>
        /// <returns></returns>
        public static MailDeliveryLog MapToNewDomainEntity(this MailDeliveryLogDto dto)
        {
            if (dto == null) return null;

            var entity = new MailDeliveryLog
            {
                Id = dto.Id,
                Data = dto.Data,
                LogCode = dto.LogCode,
                LogDate = dto.LogDate,
            };

            return entity;
        }

        /// <summary>
        /// Adapts a MailDeliveryLogDto to an existing MailDeliveryLog entity.
        /// </summary>
        /// <param name="logDto">MailDeliveryLogDto object</param>
        /// <param name="log">MailDeliveryLog object</param>
        public static void MapToDomainEntity(this MailDeliveryLogDto logDto, MailDeliveryLog log)
        {
            if (log == null || logDto == null)
                return;

            log.Data = logDto.Data;
            log.LogCode = logDto.LogCode;
            log.LogDate = logDto.LogDate;
            // This update also overwrites Id, unlike the other update mappers.
            log.Id = logDto.Id;
        }


        /// <summary>
        /// Adapts a MailDeliveryLog entity to a MailDeliveryLogDto.
        /// </summary>
        /// <param name="log">MailDeliveryLog object</param>
        /// <returns></returns>
        public static MailDeliveryLogDto MapToDto(this MailDeliveryLog log)
        {
            if (log == null) return null;
            var dto = new MailDeliveryLogDto
            {
                Id = log.Id,
                LogCode = log.LogCode,
                Data = log.Data,
                LogDate = log.LogDate
            };

            return dto;
        }

        /// <summary>
        /// Adapts a MailCampaignDto to a MailCampaign entity.
        /// </summary>
        /// <param name="dto"> MailCampaignDto object</param>
        /// <returns></returns>
        public static MailCampaign MapToNewDomainEntity(this MailCampaignDto dto)
        {
            if (dto == null) return null;
            // Only Message, ActivatedDate and CreatedDate are copied; the planning, sending and
            // deactivation fields stay unset.
            var entity = new MailCampaign()
            {
                Message = MapToNewDomainEntity(dto.Message),
                ActivatedDate = dto.ActivatedDate,
                CreatedDate = dto.CreatedDate
            };
            return entity;

        }

        /// <summary>
        /// Adapts a MailCampaign entity to a MailCampaignDto.
        /// </summary>
        /// <param name="campaign"> MailCampaign object</param>
        /// <returns></returns>
        public static MailCampaignDto MapToDto(this MailCampaign campaign)
        {
            if (campaign == null) return null;
            // MailDeliveries must be loaded because Select is called on it directly. Each delivery
            // builds its own copy of the campaign, so a campaign with many deliveries yields one
            // nested campaign DTO per delivery.
            var dto = new MailCampaignDto
            {
                Id = campaign.Id,
                Message = campaign.Message.MapToDto(),
                MessageId = campaign.MessageId,
                ActivatedDate = campaign.ActivatedDate,
                CreatedDate = campaign.CreatedDate,
                DeactivateNote = campaign.DeactivateNote,
                DeactivatedDate = campaign.DeactivatedDate,
                MailDeliveries = campaign.MailDeliveries.Select(d => d.MapToDto()).ToList(),
                Planned = campaign.Planned,
                FinishedSending = campaign.FinishedSending,
                StartedSending = campaign.StartedSending,
            };
            return dto;
        }

        /// <summary>
        /// Parses the attributes from the given XML definition string 
        /// and returns them as a list of AttributeValueDto objects.
        /// </summary>
        /// <param name="entityDefinition">The XML definition string containing the attributes.</param>
        /// <returns>A list of AttributeValueDto objects representing the attributes.</returns>
        public static ICollection<AttributeValueDto> GetAttributesFromDefinition(string entityDefinition)
        {
            if (entityDefinition == null) return null;

            // Throws an XmlException if the string is not well-formed XML.
            var xml = XDocument.Parse(entityDefinition);

            // Expects root, then Attr, then Item elements with Code and Value attributes, as
            // written by SetDefinitionFromAttributes. An Item missing either attribute yields a
            // null for that field.
            var attributesNode = xml.Root?.Element("Attr");
            if (attributesNode != null)
                return attributesNode.Elements("Item").Select((XElement item) => new AttributeValueDto
                {
                    Value = (string)item.Attribute("Value"),
                    AttributeCode = (string)item.Attribute("Code")
                }).ToList();

            // A document without an Attr element yields null rather than an empty list.
            return null;
        }

        /// <summary>
        /// Creates an XML definition string from a collection of attribute values.
        /// </summary>
        /// <param name="attributes">The collection of attribute values to include in the definition.</param>
        /// <returns>An XML definition string representing the attributes.</returns>
        public static string SetDefinitionFromAttributes(this ICollection<AttributeValueDto> attributes)
        {
            // A null or empty collection stores no XML at all.
            if (attributes == null || attributes?.Count == 0)
                return null;

            // For one attribute with Code "A" and Value "1", this gives ConsumerData containing
            // Header Ver="1" and Attr with one Item Code="A" Value="1", indented by ToString. A
            // null code or value makes the XAttribute constructor throw.
            return new XDocument(
                new XElement("ConsumerData",
                    new XElement("Header",
                        new XAttribute("Ver", "1")),
                    new XElement("Attr",
                        from x in attributes
                        select new XElement("Item",
                            new XAttribute("Code", x.AttributeCode),
                            new XAttribute("Value", x.Value))
                    )
                )
            ).ToString();
        }
    }
}
