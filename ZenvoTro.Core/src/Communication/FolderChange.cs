/*
 * Plain data pair of a tag string and an item id.
 */
namespace ZenvoTro.Core.Communication
{
    public class FolderChange
    {
        public string Tag { get; set; }
        public string ItemId { get; set; }
    }
}
