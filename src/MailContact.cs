using VallaLio.Seed.NLayer.Domain;
using System;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
    /// <summary>
    /// Represents a mail contact entity.
    /// </summary>
    public class MailContact : EntityAutoInc
    {
        #region Properties

        /// <summary>
        /// Gets or sets the recipient email address of the mail contact.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// Gets or sets the mail contact data.
        /// </summary>
        public string ContactData { get; set; }

        /// <summary>
        /// Gets or sets the consumer identifier for the mail contact.
        /// </summary>
        public Guid ConsumerId { get; set; }

        /// <summary>
        /// Gets or sets the application code associated with the mail contact.
        /// </summary>
        public string AppCode { get; set; }

        #endregion
    }
}
