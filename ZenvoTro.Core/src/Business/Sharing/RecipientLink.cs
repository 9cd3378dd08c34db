namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Relationship entity between a share recipient with a generated link.
    /// </summary> 
    public class RecipientLink
    {
        /// <summary>
        /// Share link.
        /// </summary> 
        public string Link { get; set; }

        /// <summary>
        /// Share recipient
        /// </summary> 
        public SimpleShareRecipient Recipient { get; set; }

    }
}
