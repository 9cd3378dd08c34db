namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// An item found by a search.
    /// </summary>
    internal class SearchItemResultDTO : IDTO
    {
    }
}
