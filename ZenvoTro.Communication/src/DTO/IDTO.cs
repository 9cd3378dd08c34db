namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// A JSON body exchanged with a server.
    /// </summary>
    public interface IDTO
    {
    }
}
