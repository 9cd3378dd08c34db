/*
 * Reads product metadata from assembly attributes once, in the constructor, and exposes it as
 * properties. It builds per-user and machine-wide app data paths from the company and product
 * names. It also encodes the client id and secret, which subclasses set through the protected
 * setters. DisplayName and AppId are set only by subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Util.IO;

namespace ZenvoTro.Business
{
    public class AppInfoProviderBase : IAppInfoProvider
    {
        private readonly string _executablePath;
        private string _clientId;
        private string _clientSecret;

        /// <summary>
        /// Uses the entry assembly when no assembly is given. Every attribute read here is
        /// required, and a missing one makes the constructor throw InvalidOperationException.
        /// </summary>
        public AppInfoProviderBase(Assembly infoProviderAssembly = null)
        {
            var assembly = infoProviderAssembly ?? Assembly.GetEntryAssembly();
            ProductName = ReadFromAttribute<AssemblyProductAttribute, string>(assembly, a => a.Product);
            CompanyName = ReadFromAttribute<AssemblyCompanyAttribute, string>(assembly, a => a.Company);
            Version = Version.Parse(ReadFromAttribute<AssemblyFileVersionAttribute, string>(assembly, a => a.Version));
            var rawInformationalVersion = ReadFromAttribute<AssemblyInformationalVersionAttribute, string>(assembly, a => a.InformationalVersion);
            // Replaces semicolons with newlines, so "1.2;abc" becomes "1.2\nabc". "?" is used only
            // when the attribute exists but its value is null.
            InformationalVersion = string.Join("\n", rawInformationalVersion?.Split(';') ?? new[] { "?" });
            Guid = ReadFromAttribute<System.Runtime.InteropServices.GuidAttribute, string>(assembly, a => a.Value);
            _executablePath = assembly.Location;
        }

        public string ProductName { get; protected set; }
        public string DisplayName { get; protected set; }

        public string CompanyName { get; protected set; }

        public Version Version { get; protected set; }

        public string InformationalVersion { get; protected set; }

        public string Guid { get; protected set; }

        public virtual string AppId { get; protected set; }

        public string ClientId
        {
            get => _clientId;
            protected set => _clientId = value;
        }

        public string ClientSecret
        {
            get => _clientSecret;
            protected set => _clientSecret = value;
        }

        public virtual IEnumerable<KeyValuePair<string, string>> AdditionalUserAgentInfo
        {
            get { return Enumerable.Empty<KeyValuePair<string, string>>(); }
        }

        public virtual string GetUserAppDataPath()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Gives LocalApplicationData\CompanyName\ProductName, so each company/product pair
            // gets its own folder per user.
            return PathHelper.Combine(appDataPath, CompanyName, ProductName);
        }

        public virtual string GetCommonAppDataPath()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return PathHelper.Combine(appDataPath, CompanyName, ProductName);
        }

        /// <summary>
        /// Throws instead of returning a default, so a missing attribute is reported with the
        /// attribute and assembly names.
        /// </summary>
        protected static TValue ReadFromAttribute<TAttribute, TValue>(Assembly assembly, Func<TAttribute, TValue> getter) where TAttribute : Attribute
        {
            var attribute = assembly.GetCustomAttribute<TAttribute>();
            if (attribute == null)
            {
                throw new InvalidOperationException($"Attribute '{typeof(TAttribute).FullName}' was not found on assembly '{assembly.FullName}");
            }

            return getter(attribute);
        }

        public string GetExecutablePath()
        {
            return _executablePath;
        }

        public string GetAuthorizationHeader()
        {
            // Joins the id and secret as "abc:xyz" and Base64-encodes the UTF-8 bytes, as HTTP
            // Basic authentication does but without the scheme prefix. Null values interpolate as
            // empty, so two nulls encode ":".
            var content = $"{ClientId}:{ClientSecret}";
            return Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(content));
        }
    }
}
