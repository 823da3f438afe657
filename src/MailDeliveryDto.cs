using System;
using System.Collections.Generic;

namespace VallaLio.Business.Mailing.Service.MailingContext
{
    /// <summary>
    /// Represents a mail delivery exchanged with callers.
    /// </summary>
    public class MailDeliveryDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the mail delivery.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the associated mail campaign.
        /// </summary>
        public int MailCampaignId { get; set; }

        /// <summary>
        /// Gets or sets the mail campaign associated with this delivery.
        /// </summary>
        public MailCampaignDto MailCampaign { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the associated mail contact.
        /// </summary>
        public int ContactId { get; set; }

        /// <summary>
        /// Gets or sets the mail contact associated with this delivery.
        /// </summary>
        public MailContactDto Contact { get; set; }

        /// <summary>
        /// Gets or sets the planned date for the mail delivery.
        /// </summary>
        public DateTimeOffset? Planned { get; set; }

        /// <summary>
        /// Gets or sets the date when the mail was delivered.
        /// </summary>
        public DateTimeOffset? Delivered { get; set; }

        /// <summary>
        /// Gets or sets the logs of this delivery.
        /// </summary>
        public ICollection<MailDeliveryLogDto> Logs { get; set; }

        #endregion
    }
}
