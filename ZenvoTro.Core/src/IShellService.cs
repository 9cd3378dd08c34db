/*
 * Shell integration: folder icon and tooltip customization and its removal, Favorites shortcuts,
 * and launch-on-startup settings, where the all-users flag is read-only.
 */
using System.Threading.Tasks;

namespace ZenvoTro.Core
{
    public interface IShellService
    {
        Task CustomizeFolderAsync(string path, string iconFilePath, int iconIndex, string infoTip);
        Task UncustomizeFolderAsync(string path);
        void CreateShortcutInFavorites(string target, string iconFilePath, int iconIndex);
        Task DeleteShortcutInFavoritesAsync(string target);
        bool AllUsersLaunchOnStartUp { get; }
        bool LaunchOnStartUp { get; set; }
    }
}
