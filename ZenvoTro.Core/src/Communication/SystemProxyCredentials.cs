/*
 * Credentials for one proxy Uri, with Domain kept separate from UserName.
 */
using System;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Communication
{
    public class SystemProxyCredentials
    {
        public Uri Uri { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Marked Protect, as are the OAuth token settings.
        /// </summary>
        [Protect]
        public string Password { get; set; }

        public string Domain { get; set; }
    }
}
