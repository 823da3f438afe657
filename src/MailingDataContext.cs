using Microsoft.EntityFrameworkCore;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Business.Mailing.Domain.MailingContext
{
    /// <summary>
    /// The mailing database: one table per entity, named as its property. The tables are created
    /// when the context is first opened on a database.
    /// </summary>
    public class MailingDataContext : DataContext
    {
        public MailingDataContext(string connectionString) : base(connectionString)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the mail campaigns.
        /// </summary>
        public DbSet<MailCampaign> MailCampaigns { get; set; }

        /// <summary>
        /// Gets or sets the mail contacts.
        /// </summary>
        public DbSet<MailContact> MailContacts { get; set; }

        /// <summary>
        /// Gets or sets the mail deliveries.
        /// </summary>
        public DbSet<MailDelivery> MailDeliveries { get; set; }

        /// <summary>
        /// Gets or sets the mail delivery logs.
        /// </summary>
        public DbSet<MailDeliveryLog> MailDeliveryLogs { get; set; }

        /// <summary>
        /// Gets or sets the mail messages.
        /// </summary>
        public DbSet<MailMessage> MailMessages { get; set; }

        #endregion
    }
}
