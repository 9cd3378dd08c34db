namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// A share created by link.
    /// </summary>
    internal class ShareDTO : IDTO
    {
    }
}
