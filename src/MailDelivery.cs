using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
    /// <summary>
    /// Represents a mail delivery entity.
    /// </summary>
    public class MailDelivery : EntityAutoInc
    {
        /// <summary>
        /// Initializes a new instance of the MailDelivery class.
        /// </summary>
        public MailDelivery()
        {
            // Logs starts as an empty set so log entries can be added to a new delivery without a
            // null check; MapToDto still handles a null Logs.
            Logs = new HashSet<MailDeliveryLog>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the associated mail campaign.
        /// </summary>
        public int MailCampaignId { get; set; }

        /// <summary>
        /// Gets or sets the mail campaign associated with this delivery.
        /// </summary>
        public virtual MailCampaign MailCampaign { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the associated mail contact.
        /// </summary>
        public int ContactId { get; set; }

        /// <summary>
        /// Gets or sets the mail contact associated with this delivery.
        /// </summary>
        public virtual MailContact Contact { get; set; }

        /// <summary>
        /// Gets or sets the planned date for the mail delivery.
        /// </summary>
        public DateTimeOffset? Planned { get; set; }

        /// <summary>
        /// Gets or sets the date when the mail was delivered.
        /// </summary>
        public DateTimeOffset? Delivered { get; set; }

        /// <summary>
        /// Gets or sets the collection of mail delivery logs associated with this delivery.
        /// </summary>
        public virtual ICollection<MailDeliveryLog> Logs { get; set; }

        /// <summary>
        /// DeliveryData is not copied by any mapper in MailingContextAdapter, so it is neither set
        /// from nor returned in a MailDeliveryDto.
        /// </summary>
        public string DeliveryData { get; set; }
        #endregion
    }
}
