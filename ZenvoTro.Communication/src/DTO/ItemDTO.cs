namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// An item (file or folder) of the postfiles API.
    /// </summary>
    internal class ItemDTO : IDTO
    {
    }
}
