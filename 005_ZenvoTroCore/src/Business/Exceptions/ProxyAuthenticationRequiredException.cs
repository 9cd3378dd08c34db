using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ProxyAuthenticationRequiredException : Exception
    {
        public Uri ProxyUri { get; }
    }
}
