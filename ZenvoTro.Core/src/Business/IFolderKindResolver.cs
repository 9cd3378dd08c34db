/*
 * Contract classifying an item into a FolderKind value.
 */
namespace ZenvoTro.Core.Business
{
    public interface IFolderKindResolver
    {
        FolderKind GetFolderKind(ItemInfo itemInfo);
    }
}
