/*
 * Defines a proxy that sends every destination through one fixed URI and bypasses none, tagged
 * with an auto flag and an optional profile GUID, plus extensions that classify any IWebProxy. A
 * proxy counts as system or automatic when it is null, the platform default proxy, or a Proxy
 * flagged as automatic.
 */
using System;
using System.Net;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication
{
    public class Proxy : IWebProxy
    {
        private readonly Uri _uri;

        public Guid? ProfileGuid { get; }

        public bool IsAuto { get; }

        public Proxy(Uri uri, bool isAuto, Guid? profileGuid)
        {
            _uri = uri;
            IsAuto = isAuto;
            ProfileGuid = profileGuid;
        }

        public Uri GetProxy(Uri destination)
        {
            return _uri;
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }

        public ICredentials Credentials { get; set; }

        public static IWebProxy SystemProxy => WebRequest.DefaultWebProxy;
    }

    internal static class ProxyExtensions
    {
        public static bool IsSystemOrAutoProxy(this IWebProxy proxy)
        {
            return proxy == null || proxy == Proxy.SystemProxy || (proxy as Proxy)?.IsAuto == true;
        }

        /// <summary>
        /// Returns null for any proxy that is not a Proxy, including the system default proxy.
        /// </summary>
        public static Guid? GetProfileGuid(this IWebProxy proxy)
        {
            return (proxy as Proxy)?.ProfileGuid;
        }
    }
}
