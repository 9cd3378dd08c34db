/*
 * Builds the HTTP message handlers for proxy authentication, retry, cookies, authentication and
 * timeouts; the retry handler receives a connectivity service and the cookie handler a cookie
 * store.
 */
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Communication.HttpHandlers
{
    public interface IHttpHandlerFactory
    {
        ProxyAuthenticationHandler CreateProxyAuthenticationHandler(bool onlyForSystemOrAutoProxy);
        RetryHandler CreateRetryHandler(IServerConnectivityDetectionService communicationService);
        CookieHandler CreateCookieHandler(ICookieStore cookieStore);
        AuthenticationHandler CreateAuthenticationHandler();
        TimeoutHandler CreateTimeoutHandler();
    }
}
