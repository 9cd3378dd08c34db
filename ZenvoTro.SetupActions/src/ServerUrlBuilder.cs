using System;

namespace ZenvoTro.SetupActions
{
    public static class ServerUrlBuilder
    {
        public static string BuildServerUrl(string hostName)
        {
            var uriBuilder = new UriBuilder { Scheme = "https", Host = hostName };
            return uriBuilder.Uri.AbsoluteUri;
        }
    }
}
