/*
 * Pairs a found item with its search snippet.
 */
namespace ZenvoTro.Core.Business
{
    public class SearchItemResult
    {
        public ItemInfo Item { get; set; }
        public SearchSnippet SearchSnippet { get; set; }
    }
}
