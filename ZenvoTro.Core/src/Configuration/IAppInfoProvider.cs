/*
 * Describes the running application to the rest of the program, as plain values and as methods
 * that compute header text and paths.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Describes the running application: names, version, identifiers and folders.
    /// </summary>
    public interface IAppInfoProvider
    {
        string ProductName { get; }
        string DisplayName { get; }
        string CompanyName { get; }
        Version Version { get; }
        string InformationalVersion { get; }
        string Guid { get; }
        string AppId { get; }
        string ClientId { get; }
        /// <summary>
        /// Key/value pairs to add to the user agent beyond the product name and version.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> AdditionalUserAgentInfo { get; }
        string GetAuthorizationHeader();
        /// <summary>
        /// AppInfoLogger writes its support file into this per-user folder, while the common path
        /// below is shared by all users.
        /// </summary>
        string GetUserAppDataPath();
        string GetCommonAppDataPath();
        string GetExecutablePath();
    }
}
