/*
 * Checks that Initialize provides the counters with DirtyRecordsCount at zero, and that
 * decrementing stops at zero: 2 goes to 1, and two more calls end at 0, not -1.
 */
using Daltemex.BackboneShared;
using Xunit;

/// <summary>The data server's counters, in Mono's own performance counter store.</summary>
public class PerformanceCountersTests
{
    [Fact]
    public void DirtyRecordsCountIsDecrementedButNeverBelowZero()
    {
        PerformanceCounters.Initialize();
        try
        {
            Assert.NotNull(PerformanceCounters.MessageBufferCount);
            Assert.Equal(0, PerformanceCounters.DirtyRecordsCount.RawValue);

            PerformanceCounters.DirtyRecordsCount.IncrementBy(2);
            PerformanceCounters.DecrementDirtyRecordsCounter();
            Assert.Equal(1, PerformanceCounters.DirtyRecordsCount.RawValue);

            PerformanceCounters.DecrementDirtyRecordsCounter();
            PerformanceCounters.DecrementDirtyRecordsCounter();
            Assert.Equal(0, PerformanceCounters.DirtyRecordsCount.RawValue);
        }
        finally
        {
            // Runs in finally so the counters are released even when an assertion fails.
            PerformanceCounters.Dispose();
        }
    }
}
