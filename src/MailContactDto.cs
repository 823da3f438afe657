using System;
using System.Collections.Generic;

namespace VallaLio.Business.Mailing.Service.MailingContext
{
    /// <summary>
    /// Represents a mail contact exchanged with callers.
    /// </summary>
    public class MailContactDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the mail contact.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the recipient email address of the mail contact.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// Gets or sets the attributes of the contact, stored as XML in MailContact.ContactData.
        /// </summary>
        public ICollection<AttributeValueDto> ContactData { get; set; }

        /// <summary>
        /// Gets or sets the consumer identifier for the mail contact.
        /// </summary>
        public Guid ConsumerId { get; set; }

        /// <summary>
        /// Gets or sets the application code associated with the mail contact.
        /// </summary>
        public string AppCode { get; set; }

        /// <summary>
        /// Gets or sets the attributes of this contact's delivery in a campaign, stored as XML in MailDelivery.DeliveryData.
        /// </summary>
        public ICollection<AttributeValueDto> DeliveryData { get; set; }

        #endregion
    }
}
