using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
    /// <summary>
    /// A message holds the text a campaign sends; MailingService rejects it when Content or Subject
    /// is empty.
    /// </summary>
    public class MailMessage : EntityAutoInc
    {
        /// <summary>
        /// Gets or sets content information for the mail delivery, can be plain test or xml information to be rendered by a custom templating mechanism.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the Subject information for the mail delivery
        /// </summary>
        public string Subject { get; set; }
    }
}
