namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The options of a share by mail.
    /// </summary>
    internal class ShareByMailOptionsDTO : IDTO
    {
    }
}
