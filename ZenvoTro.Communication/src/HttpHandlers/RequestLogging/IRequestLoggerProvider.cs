/*
 * Hands out logging data per request method and URI; SignalEndOfLog receives that same data once
 * logging ends.
 */
using System;
using System.Net.Http;

namespace ZenvoTro.Communication.HttpHandlers.RequestLogging
{
    public interface IRequestLoggerProvider
    {
        RequestLoggerData GetLoggerDataForRequest(HttpMethod method, Uri requestUri);
        void SignalEndOfLog(RequestLoggerData forLoggerData);
    }
}
