/*
 * StartAsync starts a background loop on the thread pool and returns at once. Each pass of the
 * loop opens a ClientWebSocket with the connection's proxy, user agent and device id, plus
 * authorization and cookie headers when they are present. It reads messages until the server
 * closes the socket and raises FoldersChanged for each non-empty batch. It keeps the last change's
 * tag so that the next connection resumes from it. Errors are logged and raise ConnectionError,
 * and the loop waits five seconds after every connection ends. StopAsync cancels the loop and
 * waits for it to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Receives the folder changes the server pushes on a WebSocket (the events route of the postfiles API),
    /// each message being a JSON array of <see cref="FolderChange"/>. It reconnects from the last tag once the socket is closed or fails.
    /// </summary>
    public class WebSocketServerEventListener : IServerEventListener
    {
        private static readonly ILogger Log = Logger.ForType<WebSocketServerEventListener>();

        private readonly IConnectionInfo _connectionInfo;
        private readonly IApiContextResolver _apiContextResolver;
        private readonly IReadOnlyServerSettingsProvider _serverSettingsProvider;
        private readonly ISleeper _sleeper;
        private CancellationTokenSource _cancellationSource;
        private Task _task;

        public WebSocketServerEventListener(IConnectionInfo connectionInfo, IApiContextResolver apiContextResolver, IReadOnlyServerSettingsProvider serverSettingsProvider, ISleeper sleeper)
        {
            _connectionInfo = connectionInfo;
            _apiContextResolver = apiContextResolver;
            _serverSettingsProvider = serverSettingsProvider;
            _sleeper = sleeper;
        }

        public event EventHandler<RemoteFoldersChangedEventArgs> FoldersChanged;
        public event EventHandler ConnectionError;
        public event EventHandler RefreshNeeded;

        /// <summary>
        /// The settings are read on every access, so a change to DisableWebsocket shows on the next
        /// read.
        /// </summary>
        public bool IsEnabled => !_serverSettingsProvider.GetSettings().DisableWebsocket;

        /// <summary>
        /// Only StopAsync ends the loop, because the cancellationToken argument is not linked to
        /// the internal token source.
        /// </summary>
        public Task StartAsync(LastEventTags lastEventTags, CancellationToken cancellationToken)
        {
            // The local copy keeps this start's token for the loop after StopAsync sets the field
            // to null.
            var cts = _cancellationSource = new CancellationTokenSource();
            // The folder modification tag from the caller seeds the first connection's "since"
            // parameter.
            _task = Task.Run(() => RunAsync(lastEventTags.FolderModification, cts.Token), cts.Token);
            return Task.CompletedTask;
        }

        public async Task StopAsync()
        {
            var cts = _cancellationSource;
            // The field is cleared before cancelling, so a later StopAsync call finds nothing left
            // to cancel.
            _cancellationSource = null;
            cts?.Cancel();
            try
            {
                // Falls back to a completed task when the listener was never started.
                await (_task ?? Task.CompletedTask);
            }
            catch (OperationCanceledException)
            {
            }

            _task = null;
        }

        private async Task RunAsync(string lastTag, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    using (var socket = new ClientWebSocket())
                    {
                        socket.Options.Proxy = _connectionInfo.Proxy;
                        socket.Options.SetRequestHeader("User-Agent", _connectionInfo.UserAgent);
                        socket.Options.SetRequestHeader(RestHeaders.DeviceId, _connectionInfo.DeviceId);
                        Uri uri = GetEventsUri(lastTag);
                        SetHeaderIfAny(socket, "Authorization", _connectionInfo.Authorization);
                        SetHeaderIfAny(socket, "Cookie", _connectionInfo.GetCookieHeader(uri));
                        await socket.ConnectAsync(uri, cancellationToken);

                        string message;
                        // A null result means the server sent a Close frame; the inner loop then
                        // ends and the socket is disposed.
                        while ((message = await ReceiveAsync(socket, cancellationToken)) != null)
                        {
                            var changes = JsonConvert.DeserializeObject<List<FolderChange>>(message);
                            // The tag advances only on a non-empty batch. For example, a batch
                            // whose changes carry the tags a, b and c sets lastTag to c, so the
                            // next connection asks for events since c. An empty array or a JSON
                            // null leaves the tag unchanged.
                            if (changes?.Count > 0)
                            {
                                lastTag = changes.Last().Tag;
                                FoldersChanged?.Invoke(this, new RemoteFoldersChangedEventArgs(changes));
                            }
                        }
                    }
                }
                catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                {
                    Log.Error().WithException(ex).WithMessage("Error in WebSocket listener").Log();
                    ConnectionError?.Invoke(this, EventArgs.Empty);
                }

                // The wait follows both a normal close and an error. The token is passed so that
                // cancellation can reach the wait.
                await _sleeper.SleepAsync(TimeSpan.FromSeconds(5), cancellationToken);
            }
        }

        private Uri GetEventsUri(string lastTag)
        {
            // The events route is resolved against BaseUri with the postfiles context in front of
            // it. For example, a context of "/x/" gives the path /x/v1/events/folders.
            var builder = new UriBuilder(new Uri(_connectionInfo.BaseUri, _apiContextResolver.ResolveApiContext("postfiles") + "v1/events/folders"));
            // https becomes wss, and any other scheme, http included, becomes ws.
            builder.Scheme = builder.Scheme == "https" ? "wss" : "ws";
            // A null tag sends an empty "since" value; any other tag is percent-escaped.
            builder.Query = "since=" + Uri.EscapeDataString(lastTag ?? "");
            return builder.Uri;
        }

        private static void SetHeaderIfAny(ClientWebSocket socket, string name, string value)
        {
            // Null or empty values are skipped, so no header with an empty value is sent.
            if (!string.IsNullOrEmpty(value))
            {
                socket.Options.SetRequestHeader(name, value);
            }
        }

        /// <summary>
        /// Reads one text message; <c>null</c> once the server closed the socket.
        /// </summary>
        private static async Task<string> ReceiveAsync(ClientWebSocket socket, CancellationToken cancellationToken)
        {
            // One message may span several reads. For example, a 20000-byte message comes in as
            // 8192, 8192 and 3616 bytes, all collected until EndOfMessage.
            var buffer = new byte[8192];
            using (var message = new MemoryStream())
            {
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
                    // A Close frame returns null even in the middle of a message, and the bytes
                    // already read are dropped.
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return null;
                    }

                    message.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);

                // Every message type other than Close is decoded as UTF-8 text.
                return Encoding.UTF8.GetString(message.ToArray());
            }
        }
    }
}
