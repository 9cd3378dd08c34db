namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Type of recipief for the share
    /// </summary>
    public enum ShareRecipientType
    {
        /// <summary>
        /// Contact is 0, so an unset recipient type reads as Contact.
        /// </summary>
        Contact,
        Group,
        Email
    }
}
