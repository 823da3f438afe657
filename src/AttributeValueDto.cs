namespace VallaLio.Business.Mailing.Service.MailingContext
{
    /// <summary>
    /// Represents one attribute of a contact or delivery, stored in its XML data.
    /// </summary>
    public class AttributeValueDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the code of the attribute.
        /// </summary>
        public string AttributeCode { get; set; }

        /// <summary>
        /// Gets or sets the value of the attribute.
        /// </summary>
        public string Value { get; set; }

        #endregion
    }
}
