namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The error body of a failed upload.
    /// </summary>
    internal class ErrorDTO : IDTO
    {
    }
}
