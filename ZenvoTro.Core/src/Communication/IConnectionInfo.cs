/*
 * Per-request connection context: base URI, authorization, user agent, device id, cookie header
 * per URI and web proxy.
 */
using System;
using System.Net;

namespace ZenvoTro.Core.Communication
{
    public interface IConnectionInfo
    {
        Uri BaseUri { get; }

        string Authorization { get; }

        string UserAgent { get; }

        string DeviceId { get; }

        string GetCookieHeader(Uri uri);

        IWebProxy Proxy { get; }
    }
}
