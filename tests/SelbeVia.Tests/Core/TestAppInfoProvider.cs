/*
 * Gives each instance its own temporary root, with user and common data paths beneath it. Its
 * company name is unique per instance, so per-company folders of different tests never collide.
 * Identity values the tests do not need are null or empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Tests.Core
{
    /// <summary>
    /// Stands in for the application's info provider: its data folders lie in a fresh temporary folder.
    /// </summary>
    public class TestAppInfoProvider : IAppInfoProvider
    {
        /// <summary>
        /// Root is created when the instance is built. The user and common paths below are only
        /// combined, never created.
        /// </summary>
        public string Root { get; } = Directory.CreateTempSubdirectory().FullName;
        public string ProductName => "TestProduct";
        public string DisplayName => "Test Product";
        /// <summary>
        /// The N format gives 32 hex digits without dashes.
        /// </summary>
        public string CompanyName { get; } = "TestCompany" + System.Guid.NewGuid().ToString("N");
        public Version Version => new Version(1, 0);
        public string InformationalVersion => "1.0";
        public string Guid => null;
        public string AppId => null;
        public string ClientId => null;
        public IEnumerable<KeyValuePair<string, string>> AdditionalUserAgentInfo => new KeyValuePair<string, string>[0];
        public string GetAuthorizationHeader() => null;
        public string GetUserAppDataPath() => Path.Combine(Root, "user");
        public string GetCommonAppDataPath() => Path.Combine(Root, "common");
        public string GetExecutablePath() => null;
    }
}
