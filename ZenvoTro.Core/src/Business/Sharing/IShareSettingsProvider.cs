using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Provides and alterates sharing related settings and states
    /// </summary>
    public interface IShareSettingsProvider
    {
        /// <summary>
        /// Read alongside GetReplaceMode when a shared item already exists.
        /// </summary>
        bool GetReplaceNotify();

        ShareReplaceMode GetReplaceMode();

        Task<ItemInfo> GetSharingFolderAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Creates a default folder, whereas GetSharingFolderAsync only returns the current one.
        /// </summary>
        Task<ItemInfo> CreateDefaultSharingFolderAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Must be called before getting the ready sharing options
        /// </summary>
        /// <returns></returns>
        Task SetSharingFolderAsync(ItemInfo sharingFolder);

        /// <summary>
        /// Exposed as a property, unlike the per-type check in CanDoSharing.
        /// </summary>
        bool IsSharingEnabled { get; }

        /// <summary>
        /// SetSharingFolderAsync must have run before these options are read.
        /// </summary>
        ShareConfigurationOptions GetSharingDefaultOptions();

        ShareMailClientConfigurationOptions GetSharingMailClientDefaultOptions();

        // --- watermark

        bool IsWatermarkEnabled { get; }

        /// <summary>
        /// Separate from sharing options, paired with IsWatermarkEnabled.
        /// </summary>
        WatermarkConfigurationOptions GetWatermarkConfigurationOptions();

        // --- restrictions

        bool CanDoSharing(AllowedSharingTypes sharingTypes);
    }
}
