/*
 * Logs each HTTP exchange that passes through the handler chain. For a request it gets a
 * RequestLoggerData from the provider, writes the request's header block and body to the request
 * stream, and hands the request to the inner handler; it then does the same for the response on
 * the response stream. When WriteHeadersToStreams is false, the header text is stored on
 * RequestHeaders and ResponseHeaders instead of being written to the streams. The finally block
 * signals the end of the log even when sending or copying throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Communication.HttpHandlers.RequestLogging;

namespace ZenvoTro.Communication.HttpHandlers
{
    /// <summary>
    /// Writes each raw exchange (headers and bodies) to the streams an <see cref="IRequestLoggerProvider"/> gives.
    /// </summary>
    public class RequestLoggingHandler : DelegatingHandler
    {
        private readonly IRequestLoggerProvider _requestLoggerProvider;

        public RequestLoggingHandler(IRequestLoggerProvider requestLoggerProvider)
        {
            _requestLoggerProvider = requestLoggerProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            RequestLoggerData data = _requestLoggerProvider.GetLoggerDataForRequest(request.Method, request.RequestUri);
            try
            {
                string requestHeaders = FormatHeaders($"{request.Method} {request.RequestUri}", request.Headers, request.Content?.Headers);
                await WriteHeadersAsync(data, data.RequestLogStream, requestHeaders, h => data.RequestHeaders = h);
                // The request body is copied before the request is sent, so the log shows what was
                // sent even if the send then fails.
                await CopyBodyAsync(request.Content, data.RequestLogStream);

                HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
                string responseHeaders = FormatHeaders($"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}", response.Headers, response.Content?.Headers);
                await WriteHeadersAsync(data, data.ResponseLogStream, responseHeaders, h => data.ResponseHeaders = h);
                await CopyBodyAsync(response.Content, data.ResponseLogStream);
                return response;
            }
            finally
            {
                _requestLoggerProvider.SignalEndOfLog(data);
            }
        }

        /// <summary>
        /// Builds a block in HTTP message form: the first line, then one "Name: a, b" line per
        /// header with its values joined by commas, each line ending in CRLF, and a blank line to
        /// close the block.
        /// </summary>
        private static string FormatHeaders(string firstLine, HttpHeaders headers, HttpHeaders contentHeaders)
        {
            var text = new StringBuilder(firstLine).Append("\r\n");
            // Content headers are null when there is no content, and then only the message headers
            // are listed.
            foreach (var header in contentHeaders == null ? headers : headers.Concat(contentHeaders))
            {
                text.Append(header.Key).Append(": ").Append(string.Join(", ", header.Value)).Append("\r\n");
            }

            return text.Append("\r\n").ToString();
        }

        private static async Task WriteHeadersAsync(RequestLoggerData data, Stream stream, string headers, Action<string> keepHeaders)
        {
            if (!data.WriteHeadersToStreams)
            {
                // The header text goes to the callback, which stores it on the data object, so it
                // is not lost when the streams hold only bodies.
                keepHeaders(headers);
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(headers);
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        private static async Task CopyBodyAsync(HttpContent content, Stream stream)
        {
            if (content == null)
            {
                // A message without content writes no body bytes, so only its header block is
                // logged.
                return;
            }

            // Buffering keeps the body readable by the next handler or the caller.
            await content.LoadIntoBufferAsync();
            await content.CopyToAsync(stream);
        }
    }
}
