/*
 * Checks that Timer raises Elapsed after its Delay once started.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Timer = ZenvoTro.Business.Timer;

namespace SelbeVia.Tests.Business
{
    public class TimerTests
    {
        [Fact]
        public async Task RaisesElapsedAfterItsDelay()
        {
            // Asynchronous continuations keep the test off the thread raising Elapsed, and
            // TrySetResult lets a repeated Elapsed pass without throwing.
            var elapsed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var timer = new Timer { Delay = TimeSpan.FromMilliseconds(20) };
            timer.Elapsed += (sender, e) => elapsed.TrySetResult(true);

            timer.Start();

            // WaitAsync throws TimeoutException after 10 seconds, so a timer that never fires
            // fails instead of hanging.
            Assert.True(await elapsed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            timer.Stop();
        }
    }
}
