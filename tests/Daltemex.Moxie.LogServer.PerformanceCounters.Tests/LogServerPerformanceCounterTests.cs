/*
 * Exercises the static LogServerPerformanceCounter. Increments add up per counter.
 * GetPerformanceCounterDataAsString exports a snapshot of the changed counters once, then an empty
 * string until something changes, unless the first argument forces a full export.
 * DictionaryToString writes pairs as key|value joined by commas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Xunit;

// The counters are static: every step runs in one test so that nothing else moves them in between.
public class LogServerPerformanceCounterTests
{
    /// <summary>
    /// Picks the element whose Name child matches and that has a Value child; Single fails if the
    /// counter is missing or listed twice.
    /// </summary>
    private static string CounterValue(XElement snapshot, string name) =>
        snapshot.Descendants().Where(e => (string)e.Element("Name") == name && e.Element("Value") != null).Select(e => (string)e.Element("Value")).Single();

    [Fact]
    public void IncrementedCountersAreExportedOnceAsAModifiedSnapshot()
    {
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.Hashes, 2);
        // 2 then 3 must give Hashes a value of 5.
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.Hashes, 3);
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.TimeToBulkCopyInTicks, 7);
        LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.StatusFileAlreadyExist, 1); // no case: ignored

        var modified = XElement.Parse(LogServerPerformanceCounter.GetPerformanceCounterDataAsString(false, true));
        var text = modified.ToString();
        Assert.Contains("Hashes", text);
        Assert.Equal("5", CounterValue(modified, "Hashes"));
        Assert.Equal("7", CounterValue(modified, "TimeToBulkCopyInTicks"));
        Assert.Contains("TimeToBulkCopyInTicks", text);
        // The name followed by "<" matches it as element text before a closing tag, so the ignored
        // counter must not be listed in the snapshot.
        Assert.DoesNotContain("StatusFileAlreadyExist<", text);
        // ContainerReceived was never incremented, so the modified snapshot leaves it out, while
        // the forced export below includes it.
        Assert.DoesNotContain("ContainerReceived", text);

        // Nothing changed since: no snapshot unless forced; the forced one lists every category.
        Assert.Equal(string.Empty, LogServerPerformanceCounter.GetPerformanceCounterDataAsString(false, true));
        var all = LogServerPerformanceCounter.GetPerformanceCounterDataAsString(true, true);
        foreach (var category in new[] { "Logs", "Containers", "Database", "LogProcessing", "Status", "StatusRequest" })
            Assert.Contains(category, all);
        Assert.Contains("ContainerReceived", all);
    }

    [Fact]
    public void DictionaryIsWrittenAsKeyBarValuePairs()
    {
        Assert.Equal("1|a,2|b", LogServerPerformanceCounter.DictionaryToString(new Dictionary<int, string> { { 1, "a" }, { 2, "b" } }));
        // Null gives an empty string rather than an exception.
        Assert.Equal(string.Empty, LogServerPerformanceCounter.DictionaryToString(null));
    }
}
