namespace VallaLio.Business.Mailing.Service.MailingContext
{
    /// <summary>
    /// Represents a mail message exchanged with callers.
    /// </summary>
    public class MailMessageDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the mail message.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the Subject information for the mail delivery.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets content information for the mail delivery.
        /// </summary>
        public string Content { get; set; }

        #endregion
    }
}
