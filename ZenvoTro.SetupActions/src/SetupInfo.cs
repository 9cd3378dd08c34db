/*
 * Holds the setup arguments parsed from the command line. Text arguments arrive Base64 encoded in
 * the properties ending in 64, and each has a companion property that decodes it as UTF-8 on every
 * read. Integers, booleans and the enum arrive plain. IssFilesGenerationService reflects over the
 * attributed properties of this type or a derived one to produce its script declarations, so
 * adding an argument here changes the generated files.
 */
using System;
using System.Text;
using CommandLine.Attributes;
using ZenvoTro.Core.Business;

namespace ZenvoTro.SetupActions
{
    public class SetupInfo
    {
        /// <summary>
        /// Argument name that both generated files skip.
        /// </summary>
        public const string ActionArgumentName = "Action";
        public const string ActionArgumentDescription = "Action to perform";

        #region Default Base64 encoded parameters (to make them easy to set from inno setup command line)

        /// <summary>
        /// This property carries an OptionalArgumentAttribute, so the generators include it; its
        /// decoded companion below has none and is ignored by them.
        /// </summary>
        [OptionalArgument("", "ServerHostName", "Server host name", false)]
        public string ServerHostName64 { get; set; }

        /// <summary>
        /// Decoded on each access; throws if the raw value is null or not valid Base64.
        /// </summary>
        public string ServerHostName => DecodeBase64String(ServerHostName64);

        [OptionalArgument("", "Workspace", "Workspace", false)]
        public string Workspace64 { get; set; }

        public string Workspace => DecodeBase64String(Workspace64);

        [OptionalArgument("", "ProxyName", "Name of the proxy profile", false)]
        public string ProxyName64 { get; set; }

        public string ProxyName => DecodeBase64String(ProxyName64);

        [OptionalArgument("", "ProxyHostName", "Host name of the proxy", false)]
        public string ProxyHostName64 { get; set; }

        public string ProxyHostName => DecodeBase64String(ProxyHostName64);

        [OptionalArgument(0, "ProxyPort", "Port of the proxy", false)]
        public int ProxyPort { get; set; }

        /// <summary>
        /// The enum type has no entry in the generator's type map, so this attribute supplies its
        /// script type, default and assignment.
        /// </summary>
        [Iss("WideString", "''", "setupInfo.ProxyAuthType")]
        [OptionalArgument(AuthenticationType.None, "ProxyAuthType", "Proxy authentication type", false)]
        public AuthenticationType ProxyAuthType { get; set; }

        [OptionalArgument("", "ProxyUserName", "Proxy user name", false)]
        public string ProxyUserName64 { get; set; }

        public string ProxyUserName => DecodeBase64String(ProxyUserName64);

        [OptionalArgument("", "ProxyPassword", "Proxy password", false)]
        public string ProxyPassword64 { get; set; }

        public string ProxyPassword => DecodeBase64String(ProxyPassword64);

        [OptionalArgument("", "ProxyDomain", "Proxy domain", false)]
        public string ProxyDomain64 { get; set; }

        public string ProxyDomain => DecodeBase64String(ProxyDomain64);

        [OptionalArgument("", "ProxyScript", "URL of the proxy script (in case of a .pac configuration script", false)]
        public string ProxyScript64 { get; set; }

        public string ProxyScript => DecodeBase64String(ProxyScript64);

        [OptionalArgument("", "SysProxyInfo", "URL and credentials of the system proxy", false)]
        public string SysProxyInfo64 { get; set; }

        public string SysProxyInfo => DecodeBase64String(SysProxyInfo64);

        [OptionalArgument("", "ApplicationName", "Name of the product", false)]
        public string ProductName64 { get; set; }

        public string ProductName => DecodeBase64String(ProductName64);

        [OptionalArgument("", "CompanyName", "Name of the company", false)]
        public string CompanyName64 { get; set; }

        public string CompanyName => DecodeBase64String(CompanyName64);

        /// <summary>
        /// Chooses between the machine-wide and the per-user settings folder in SettingsPathInfos.
        /// </summary>
        [OptionalArgument(false, "AllUsers", "Installation mode (if all users, true. if current user, false)", false)]
        public bool AllUsers { get; set; }

        [OptionalArgument(false, "IsVerySilent", "Very Silent mode activation", false)]
        public bool IsVerySilent { get; set; }

        /// <summary>
        /// Written into the Update section by NeverUpdateService.
        /// </summary>
        [OptionalArgument(false, "NeverUpdate", "Set to true to disable auto-updates", false)]
        public bool NeverUpdate { get; set; }

        [OptionalArgument("", "DisableExpect100Continue", "Set to true to disable Expect: 100-Continue headers (required to support some faulty proxies)", false)]
        public string DisableExpect100Continue64 { get; set; }

        #endregion

        #region Decoded parameters

        /// <summary>
        /// Decoded text that bool.TryParse accepts, such as "true" or "False" in any case, yields
        /// that value. Any other decoded text yields null, while an invalid Base64 value still
        /// throws.
        /// </summary>
        public bool? DisableExpect100Continue
        {
            get
            {
                if (!bool.TryParse(DecodeBase64String(DisableExpect100Continue64), out var boolValue))
                {
                    return null;
                }

                return boolValue;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Protected so derived setup-info types can decode their own Base64 arguments the same
        /// way.
        /// </summary>
        protected string DecodeBase64String(string base64EncodedString)
        {
            var bytes = Convert.FromBase64String(base64EncodedString);
            return Encoding.UTF8.GetString(bytes);
        }

        #endregion
    }
}
