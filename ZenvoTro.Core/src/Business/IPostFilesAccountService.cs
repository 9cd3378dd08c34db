/*
 * Extends the account service contract with the account's root items, extranet flag, configuration
 * and allowed sharing types, plus async calls to refresh that account information and to fetch
 * configuration for chosen sections.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZenvoTro.Core.Business
{
    public interface IPostFilesAccountService : IAccountService
    {
        IReadOnlyList<ItemInfo> RootItems { get; }

        // Indicates whether the client runs in extranet (no access to RootItems & sharing functionality)
        bool IsExtranet { get; }

        ConfigurationInfo Configuration { get; }

        /// <summary>
        /// This is a flags value whose All is ~0, so test single types with a mask or HasFlag
        /// rather than equality.
        /// </summary>
        Sharing.AllowedSharingTypes AllowedSharingTypes { get; }

        Task RefreshPostFilesAccountInfoAsync(CancellationToken cancellationToken);

        Task<ConfigurationInfo> GetConfigurationAsync(ConfigurationSections sections, CancellationToken cancellationToken);
    }
}
