/*
 * Reports that a proxy demands authentication, embedding the proxy URI in the message and exposing
 * it.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ProxyAuthenticationRequiredException : Exception
    {
        public ProxyAuthenticationRequiredException(Uri proxyUri, Exception inner = null) : base($"The proxy {proxyUri} requires authentication", inner)
        {
            ProxyUri = proxyUri;
        }

        public Uri ProxyUri { get; }
    }
}
