namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The tag of the last event of a kind.
    /// </summary>
    internal class LastEventTagDTO : IDTO
    {
    }
}
