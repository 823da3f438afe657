using System;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
    /// <summary>
    /// Represents a mail delivery log entity.
    /// </summary>
    public class MailDeliveryLog : EntityAutoInc
    {
        #region Properties

        /// <summary>
        /// Gets or sets the log code associated with this mail delivery log.
        /// </summary>
        public string LogCode { get; set; }

        /// <summary>
        /// Gets or sets the date when this log was recorded.
        /// </summary>
        public DateTimeOffset LogDate { get; set; }

        /// <summary>
        /// Gets or sets additional data associated with this log.
        /// </summary>
        public string Data { get; set; }

        #endregion
    }
}
