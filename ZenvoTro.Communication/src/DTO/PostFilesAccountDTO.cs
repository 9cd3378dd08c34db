namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The configuration of the postfiles account.
    /// </summary>
    internal class PostFilesAccountDTO : IDTO
    {
    }
}
