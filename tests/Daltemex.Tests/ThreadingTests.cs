/*
 * Tests CancelableSleeper. A 30-second sleep ends soon after the token cancels at 100 ms,
 * returning quietly by default and throwing OperationCanceledException when the sleeper is
 * constructed with true.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Daltemex.Common.Threading;
using Xunit;

namespace Daltemex.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void Sleeper_wakes_when_cancelled_and_throws_only_when_asked()
        {
            using (var source = new CancellationTokenSource(TimeSpan.FromMilliseconds(100)))
            {
                var watch = Stopwatch.StartNew();
                new CancelableSleeper().Sleep(TimeSpan.FromSeconds(30), source.Token);
                // Finishing under 10 s shows that cancellation, not the full 30 s, ended the
                // sleep.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));

                // The token is already cancelled by this point, so the throwing sleeper meets a
                // cancelled token immediately.
                Assert.Throws<OperationCanceledException>(() => new CancelableSleeper(true).Sleep(TimeSpan.FromSeconds(30), source.Token));
            }
        }
    }
}
