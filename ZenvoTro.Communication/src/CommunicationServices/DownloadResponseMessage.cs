/*
 * Pairs a download status with the HTTP response it came from; disposing the pair disposes that
 * response, and a null response is allowed.
 */
using System;
using System.Net.Http;

namespace ZenvoTro.Communication.CommunicationServices
{
    public class DownloadResponseMessage : IDisposable
    {
        public DownloadResponseStatus Status { get; }

        public HttpResponseMessage HttpResponseMessage { get; }

        public DownloadResponseMessage(DownloadResponseStatus status, HttpResponseMessage httpResponseMessage)
        {
            Status = status;
            HttpResponseMessage = httpResponseMessage;
        }

        public void Dispose()
        {
            HttpResponseMessage?.Dispose();
        }
    }
}
