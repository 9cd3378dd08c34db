/*
 * Finds, creates and stores the per-user sharing folder, and exposes the account's share and
 * watermark configuration. The saved folder id and path live in SharingSettings keyed by
 * AccountService.UserId. GetSharingFolderAsync checks the saved id against its remote path and
 * otherwise falls back to a folder with the default name under the "myFiles" root;
 * CreateDefaultSharingFolderAsync creates that folder when the lookup finds nothing. Each of these
 * paths fills RelativePath on the item it returns, so SetSharingFolderAsync can store the id and
 * the path together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Business.Sharing;
using ZenvoTro.Util.Collections;
using ZenvoTro.Util.IO;
using NString;
using Unity;
using ZenvoTro.Localization;

namespace ZenvoTro.Business.Sharing
{
    public class ShareSettingsProvider : IShareSettingsProvider
    {
        #region Properties
        [Dependency]
        public IRemoteItemService RemoteItemService { get; set; }
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }
        [Dependency]
        public IPostFilesAccountService AccountService { get; set; }
        [Dependency]
        public IAppInfoProvider AppInfoProvider { get; set; }
        [Dependency]
        public ITimeService TimeService { get; set; }
        #endregion Properties

        #region Implementation of IShareSettingsProvider

        /// <summary>
        /// True only when the stored mode is ShareReplaceMode.None; every other mode returns false.
        /// </summary>
        public bool GetReplaceNotify()
        {
            return GetSharingSettings().Mode == ShareReplaceMode.None;
        }

        public ShareReplaceMode GetReplaceMode()
        {
            return GetSharingSettings().Mode;
        }

        public async Task<ItemInfo> GetSharingFolderAsync(CancellationToken cancellationToken)
        {
            // Contact users get null instead of a folder, and settings are never read. If
            // AsgardUserInfo is null, the comparison is false and the lookup goes on.
            if (AccountService.AsgardUserInfo?.UserType == UserType.Contact)
            {
                return null;
            }

            var remoteFolderId = GetSharingSettings().RemoteFolderId;

            ItemInfo savedSharingItem = null;

            // An empty saved id skips the remote check and goes straight to the default-name
            // lookup.
            if (!remoteFolderId.IsNullOrEmpty())
            {
                // An ItemNotFoundException from the path lookup is swallowed below, so the
                // default-name lookup runs instead.
                try
                {
                    var pathItems = await RemoteItemService.GetItemPathAsync(remoteFolderId, cancellationToken);
                    // The saved folder is rejected if any item on its path has the ".bin" folder
                    // content type.
                    if (!pathItems.Any(i => i.ContentType == "application/vnd.raltezo.folder.bin"))
                    {
                        // RelativePath is set on every path item before the last one is picked, so
                        // the chosen item carries its full combined path.
                        SetRelativePath(pathItems);
                        var last = pathItems.LastOrDefault();
                        // Only a plain folder or an image folder is accepted; any other last item
                        // leaves the result null.
                        if (last != null && last.ContentType.In("application/vnd.raltezo.folder", "application/vnd.raltezo.folder.image") )
                        {
                            savedSharingItem = last;
                        }
                    }
                }
                catch (ItemNotFoundException)
                {
                }
            }

            // The fallback can also return null when no folder with the default name exists.
            return savedSharingItem ?? await FindExistingDefaultSharingFolderAsync(cancellationToken);
        }

        private async Task<ItemInfo> FindExistingDefaultSharingFolderAsync(CancellationToken cancellationToken)
        {
            // First throws if RootItems has no "myFiles" item.
            var root = AccountService.RootItems.First(i => i.ContentType == "application/vnd.raltezo.folder.myFiles");

            var children = await RemoteItemService.GetChildrenAsync(root.Id, cancellationToken);

            // The name must match the one CreateDefaultSharingFolderAsync builds, because the ==
            // comparison below is exact and case-sensitive.
            var folderName = StringTemplate.Format(Strings.SharingDefaultFolderNameFormat, new { AppInfoProvider.ProductName });
            var sharingFolder = children.FirstOrDefault(i => i.Name == folderName);
            if (sharingFolder != null)
            {
                // A default folder sits right under the root, so its logical path is just root
                // then folder.
                SetRelativePath(new[] { root, sharingFolder });
            }

            return sharingFolder;
        }

        public async Task<ItemInfo> CreateDefaultSharingFolderAsync(CancellationToken cancellationToken)
        {
            // Unlike GetSharingFolderAsync, which returns null for contacts, creating a folder for
            // a contact throws.
            if (AccountService.AsgardUserInfo?.UserType == UserType.Contact)
            {
                throw new InvalidOperationException("Contacts can't have a sharing folder");
            }

            var sharingFolderName = StringTemplate.Format(Strings.SharingDefaultFolderNameFormat, new { AppInfoProvider.ProductName });
            var root = AccountService.RootItems.First(i => i.ContentType == "application/vnd.raltezo.folder.myFiles");

            var sharingFolder = await RemoteItemService.CreateItemAsync(
                root.Id,
                sharingFolderName,
                true,
                TimeService.UtcNow,
                cancellationToken);

            // Sets RelativePath, which SetSharingFolderAsync then stores as RemoteFolderPath.
            SetRelativePath(new[] { root, sharingFolder });

            return sharingFolder;
        }

        /// <summary>
        /// Stores sharingFolder.RelativePath as given. It is filled only when the item came from
        /// one of the methods above; otherwise it is stored unset.
        /// </summary>
        public async Task SetSharingFolderAsync(ItemInfo sharingFolder)
        {
            var sharingSettings = GetSharingSettings();
            sharingSettings.RemoteFolderId = sharingFolder.Id;
            sharingSettings.RemoteFolderPath = sharingFolder.RelativePath;
            await SettingsProvider.SaveAsync();
        }

        public ShareConfigurationOptions GetSharingDefaultOptions()
        {
            // Returns the account's options only when sharing is enabled and options exist;
            // otherwise it returns a new default instance, never null. The two getters below
            // follow the same rule.
            var options = AccountService?.Configuration?.Share;
            if (options?.Enabled == true && options.Options != null)
            {
                return options.Options;
            }

            return new ShareConfigurationOptions();
        }

        public ShareMailClientConfigurationOptions GetSharingMailClientDefaultOptions()
        {
            var options = AccountService?.Configuration?.ShareMailClient;
            if (options?.Enabled == true && options.Options != null)
            {
                return options.Options;
            }

            return new ShareMailClientConfigurationOptions();
        }

        public WatermarkConfigurationOptions GetWatermarkConfigurationOptions()
        {
            var options = AccountService?.Configuration?.HasWatermark;
            if (options?.Enabled == true && options.Options != null)
            {
                return options.Options;
            }

            return new WatermarkConfigurationOptions();
        }

        /// <summary>
        /// Unlike IsWatermarkEnabled, this does not null-check AccountService itself.
        /// </summary>
        public bool IsSharingEnabled
        {
            get
            {
                var config = AccountService.Configuration;
                return config?.Share?.Enabled == true;
            }
        }

        public bool IsWatermarkEnabled
        {
            get
            {
                return AccountService?.Configuration?.HasWatermark?.Enabled == true;
            }
        }

        private SharingSettings GetSharingSettings()
        {
            return SettingsProvider.GetSettings<SharingSettings>(AccountService.UserId);
        }

        /// <summary>
        /// Each item gets the running combination of all names up to and including its own. For
        /// names "A" then "B", the first gets Combine("", "A") and the second gets Combine of that
        /// result with "B". Items are changed in place.
        /// </summary>
        private static void SetRelativePath(IEnumerable<ItemInfo> logicalPath)
        {
            var relativePath = "";
            foreach (var item in logicalPath)
            {
                item.RelativePath = relativePath = PathHelper.Combine(relativePath, item.Name);
            }
        }

        /// <summary>
        /// HasFlag is true only when every bit in sharingTypes is allowed, so passing no flags
        /// always returns true.
        /// </summary>
        public bool CanDoSharing(AllowedSharingTypes sharingTypes)
        {
            return AccountService.AllowedSharingTypes.HasFlag(sharingTypes);
        }

        #endregion
    }
}
