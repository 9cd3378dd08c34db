/*
 * Event data wrapping a NetworkCredential passed at construction and exposed read-only as
 * NewCredentials.
 */
using System;
using System.Net;

namespace ZenvoTro.Core.Communication
{
    public class ProxyCredentialsUpdatedEventArgs : EventArgs
    {
        public NetworkCredential NewCredentials { get; }

        public ProxyCredentialsUpdatedEventArgs(NetworkCredential newCredentials)
        {
            NewCredentials = newCredentials;
        }
    }
}
