namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The link of a share sent to one recipient.
    /// </summary>
    internal class RecipientLinkDTO : IDTO
    {
    }
}
