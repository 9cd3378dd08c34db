namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The options of a share by link.
    /// </summary>
    internal class ShareByLinkOptionsDTO : IDTO
    {
    }
}
