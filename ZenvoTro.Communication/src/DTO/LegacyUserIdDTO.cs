namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The postfiles identifier of the current user.
    /// </summary>
    internal class LegacyUserIdDTO : IDTO
    {
    }
}
