using System;
using System.Net;

namespace ZenvoTro.SetupActions
{
    public class SystemProxyHelper
    {
        private readonly ISetupActionsLogger _logger;

        public SystemProxyHelper(ISetupActionsLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns true only for an absolute URI holding both user name and password; sysProxyUri
        /// is still set, cleaned, when it holds no credentials.
        /// </summary>
        public bool TryParse(string sysProxyInfo, out Uri sysProxyUri, out NetworkCredential credentials)
        {
            credentials = null;

            if (Uri.TryCreate(sysProxyInfo, UriKind.Absolute, out sysProxyUri))
            {
                var builder = new UriBuilder(sysProxyUri);

                // Consider explicit default port as equal to no port, to properly compare URI in other processing
                // (e.g. web_proxy can be set to http://host.domain.com:80/, but web_proxy_bypass can be http://host.domain.com/ ,
                // so it would not match the web_proxy!)
                if (sysProxyUri.IsDefaultPort)
                    builder.Port = -1; // Force port to be omitted in constructed URL

                var userName = builder.UserName;
                var password = builder.Password;

                // Cleared so the returned URI carries no credentials.
                builder.UserName = string.Empty;
                builder.Password = string.Empty;

                sysProxyUri = builder.Uri;

                // A user name without a password, or the reverse, counts as no credentials.
                if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                {
                    // User info arrives percent-encoded: "DOMAIN%5Cuser" gives domain "DOMAIN" and
                    // user "user"; parts past the second are ignored.
                    var parts = Uri.UnescapeDataString(userName).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    var domain = default(string);

                    if (parts.Length > 1)
                    {
                        domain = parts[0];
                        userName = parts[1];
                    }
                    else
                    {
                        domain = default;
                        userName = parts[0];
                    }

                    // The password is unescaped too, so "p%40ss" becomes "p@ss".
                    credentials = new NetworkCredential(userName, Uri.UnescapeDataString(password), domain);
                    return true;
                }

                _logger.Log($"The URI provided for system proxy doesn't include credentials");
            }
            else
            {
                _logger.Log($"Invalid URI string provided for system proxy");
            }

            return false;
        }
    }
}
