using System;

namespace VallaLio.Business.Mailing.Service.MailingContext
{
    /// <summary>
    /// Represents a mail delivery log exchanged with callers.
    /// </summary>
    public class MailDeliveryLogDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the log; 0 for a new log.
        /// </summary>
        public int Id { get; set; }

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
