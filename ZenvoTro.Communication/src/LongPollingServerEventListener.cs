/*
 * Runs a background loop that long-polls the postfiles service for folder changes since the last
 * known tag. Each non-empty batch raises FoldersChanged and moves the tag forward. An empty batch
 * waits the delay the service reports, and a failure is logged and followed by a five-second
 * sleep. StartAsync launches the loop on the thread pool and returns at once, and StopAsync
 * cancels it and waits for it to finish.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Util;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Communication
{
    public class LongPollingServerEventListener : IServerEventListener
    {
        public event EventHandler<RemoteFoldersChangedEventArgs> FoldersChanged;
        public event EventHandler ConnectionError;
        public event EventHandler RefreshNeeded;

        public LongPollingServerEventListener(IPostfilesCommunicationService postfilesCommunicationService, ISleeper sleeper)
        {
            _postfilesCommunicationService = postfilesCommunicationService;
            _sleeper = sleeper;
        }

        /// <summary>
        /// Always reports itself as enabled.
        /// </summary>
        public bool IsEnabled => true;

        public Task StartAsync(LastEventTags lastEventTags, CancellationToken cancellationToken)
        {
            // A fresh token source is created on each start and kept in a field so StopAsync can
            // cancel the loop. The returned task completes immediately while the loop keeps
            // running.
            var cts = _cancellationSource = new CancellationTokenSource();
            _lastEventTags = lastEventTags;
            _task = Task.Run(() => RunAsync(cts.Token), cts.Token);

            return Task.CompletedTask;
        }

        public async Task StopAsync()
        {
            var cts = _cancellationSource;
            // The field is cleared before Cancel, so a second StopAsync finds null and does
            // nothing more.
            _cancellationSource = null;
            cts?.Cancel();

            var task = _task;
            if (task != null)
            {
                try
                {
                    // Waiting here makes StopAsync return only after the loop has exited, and
                    // cancellation exceptions from it are swallowed.
                    await task;
                }
                catch (OperationCanceledException)
                { }
            }
            _task = null;
        }


        private async Task RunAsync(CancellationToken cancellationToken)
        {
            // The tag is advanced only in this local variable; _lastEventTags itself is never
            // updated.
            string lastFolderModification = _lastEventTags.FolderModification;

            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    // A fresh holder on every iteration lets the service write back how long to
                    // wait before the next poll.
                    var delayBeforeRetry = new Ref<TimeSpan>();
                    bool error = false;
                    try
                    {
                        var changes = await GetFolderChangesAsync(lastFolderModification, delayBeforeRetry, cancellationToken).ConfigureAwait(false);
                        if (changes.Any())
                        {
                            OnFoldersChanged(changes);
                            // The next poll asks for changes after the last entry of this batch.
                            lastFolderModification = changes.Last().Tag;
                        }
                        else
                        {
                            // Runs only when the long poll returned no changes.
                            await Task.Delay(delayBeforeRetry, cancellationToken).ConfigureAwait(false);
                        }
                    }
                    catch (OperationCanceledException)
                    { }
                    catch (Exception ex)
                    {
                        Log.Error().WithException(ex).WithMessage("Error in polling listener").Log();
                        error = true;
                    }

                    // Only exceptions other than cancellation set the flag. If cancellation
                    // surfaces from the sleep as OperationCanceledException, it leaves RunAsync,
                    // and StopAsync tolerates it.
                    if (error)
                    {
                        await _sleeper.SleepAsync(TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            finally
            {
                // Logged on every exit, whether through cancellation or an escaping exception.
                Log.Debug().WithMessage("Polling listener stopped").Log();
            }
        }

        private Task<System.Collections.Generic.IReadOnlyList<FolderChange>> GetFolderChangesAsync(string lastFolderModification, Ref<TimeSpan> delayBeforeRetry, CancellationToken cancellationToken)
        {
            // Requests long-poll mode and passes the delay holder through, so the service can fill
            // it in.
            return _postfilesCommunicationService.GetFolderChangesSinceAsync(lastFolderModification, isLongPoll: true, delayBeforeRetry: delayBeforeRetry, cancellationToken: cancellationToken);
        }

        private void OnFoldersChanged(System.Collections.Generic.IReadOnlyList<FolderChange> changes)
        {
            FoldersChanged?.Invoke(this,new RemoteFoldersChangedEventArgs(changes));
        }


        private static readonly ILogger Log = Logger.ForType<LongPollingServerEventListener>();

        private readonly IPostfilesCommunicationService _postfilesCommunicationService;
        private readonly ISleeper _sleeper;

        private CancellationTokenSource _cancellationSource;
        private LastEventTags _lastEventTags = null;
        private Task _task;
    }
}
