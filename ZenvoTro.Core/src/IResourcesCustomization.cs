/*
 * Initializes default and remote resource customizations and sets up automatic updating.
 */
using System.Threading.Tasks;

namespace ZenvoTro.Core
{
    public interface IResourcesCustomization
    {	
        Task InitializeDefaultResourcesAsync();
        Task InitializeRemoteCustomizationAsync();
        void SetupAutoUpdate();
    }
}
