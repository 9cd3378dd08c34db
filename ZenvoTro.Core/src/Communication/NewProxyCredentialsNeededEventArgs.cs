/*
 * Event data carrying a proxy URI fixed at construction, with a settable user name, password,
 * domain and Handled flag for handlers to fill in.
 */
using System;

namespace ZenvoTro.Core.Communication
{
    public class NewProxyCredentialsNeededEventArgs : EventArgs
    {
        public NewProxyCredentialsNeededEventArgs(Uri proxyUri)
        {
            ProxyUri = proxyUri;
        }

        public Uri ProxyUri { get; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }

        public bool Handled { get; set; }
    }
}
