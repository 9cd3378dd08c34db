/*
 * Runs a local HTTP server for the communication tests on an HttpListener. A background loop
 * started by the constructor serves one request at a time. Each request is recorded before the
 * callback runs, so the index passed to the callback is its position in Requests, starting at 0.
 * Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SelbeVia.Tests.Communication
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 (free port) that records each request and answers it with
    /// <c>respond(index of the request, response)</c>, which sets the status and headers and returns the JSON body, if any.
    /// </summary>
    public sealed class TestHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<int, HttpListenerResponse, string> _respond;

        public TestHttpServer(Func<int, HttpListenerResponse, string> respond)
        {
            _respond = respond;
            // Port 0 lets the operating system pick a free port. The listener is stopped right
            // away so HttpListener can take that port.
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)portFinder.LocalEndpoint).Port}/";
            portFinder.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Not awaited: the loop runs on its own until the listener is closed.
            _ = ServeAsync();
        }

        public string Url { get; }

        public List<(string Method, string RawUrl, NameValueCollection Headers, string Body)> Requests { get; } = new List<(string, string, NameValueCollection, string)>();

        private async Task ServeAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync throws once Dispose has closed the listener, and that ends
                    // the loop.
                    return;
                }

                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    Requests.Add((context.Request.HttpMethod, context.Request.RawUrl, context.Request.Headers, await reader.ReadToEndAsync()));
                }

                string body = _respond(Requests.Count - 1, context.Response);
                // With a null body the response is empty and keeps the status the callback set, or
                // 200 if it set none.
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json; charset=utf-8";
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }

                // Close sends the response before the loop takes the next request.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
