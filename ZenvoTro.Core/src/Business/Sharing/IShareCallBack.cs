/*
 * Asks the UI which ShareReplaceMode to use when a local entry meets an existing remote item.
 */
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business.Sharing
{
    public interface IShareCallBack
    {
        Task<ShareReplaceMode> PromptForReplaceModeAsync(ItemInfo existingItem, ILocalFileSystemEntry newItem, bool isSingleItem);
    }
}
