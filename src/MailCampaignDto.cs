using System;
using System.Collections.Generic;

namespace VallaLio.Business.Mailing.Service.MailingContext
{
    /// <summary>
    /// Represents a mail campaign exchanged with callers.
    /// </summary>
    public class MailCampaignDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the mail campaign.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the identifier for the associated mail message.
        /// </summary>
        public int MessageId { get; set; }

        /// <summary>
        /// Gets or sets the mail message associated with this campaign.
        /// </summary>
        public MailMessageDto Message { get; set; }

        /// <summary>
        /// Gets or sets the creation date of the mail campaign.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the planned date for the mail campaign.
        /// </summary>
        public DateTimeOffset? Planned { get; set; }

        /// <summary>
        /// Gets or sets the date when the sending of the mail campaign started.
        /// </summary>
        public DateTimeOffset? StartedSending { get; set; }

        /// <summary>
        /// Gets or sets the date when the sending of the mail campaign finished.
        /// </summary>
        public DateTimeOffset? FinishedSending { get; set; }

        /// <summary>
        /// Gets or sets the date when the mail campaign was activated.
        /// </summary>
        public DateTimeOffset? ActivatedDate { get; set; }

        /// <summary>
        /// Gets or sets the date when the mail campaign was deactivated.
        /// </summary>
        public DateTimeOffset? DeactivatedDate { get; set; }

        /// <summary>
        /// Gets or sets the note indicating the reason for deactivation.
        /// </summary>
        public string DeactivateNote { get; set; }

        /// <summary>
        /// Gets or sets the mail deliveries of this campaign.
        /// </summary>
        public ICollection<MailDeliveryDto> MailDeliveries { get; set; }

        #endregion
    }
}
