/*
 * Tests the in-memory performance counters and their snapshots. Counters track a value and a
 * sample count, categories and counters are keyed by unique names, and a manager's snapshot can be
 * filtered by counter name. Snapshots survive an XML round trip through a SerializerService built
 * from the snapshot serializers. NewManager builds a fixed manager that several tests share:
 * category Files with Processed at 5 and an untouched Failed counter, and category Database with
 * Inserts at 1. The comparer tests pin the order in which snapshots sort, and the last test checks
 * that counting stays exact under concurrent updates.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Moxie.PerformanceCounters;
using Daltemex.Moxie.PerformanceCounters.InMemory;
using Daltemex.Moxie.PerformanceCounters.Snapshotting;
using Daltemex.Moxie.PerformanceCounters.Snapshotting.Collections;
using Daltemex.Moxie.PerformanceCounters.Snapshotting.Serialization;
using Daltemex.Moxie.Serialization;
using Xunit;

public class PerformanceCounterTests
{
    // The five serializers as the log server (032) and its monitor (049) register them.
    private static SerializerService NewSerializerService()
    {
        return new SerializerService(new ISerializer[]
        {
            new PerformanceCounterSnapshotXmlSerializer(),
            new PerformanceCounterSnapshotCollectionXmlSerializer(),
            new PerformanceCounterCategorySnapshotXmlSerializer(),
            new PerformanceCounterCategorySnapshotCollectionXmlSerializer(),
            new PerformanceSnapshotXmlSerializer(),
        });
    }

    private static InMemoryPerformanceManager NewManager()
    {
        var manager = new InMemoryPerformanceManager();
        var files = manager.Categories.Add("Files");
        // IncrementBy(5) is a single sample, so Processed has value 5 and one sample, while Failed
        // is never touched and has no samples.
        files.Counters.Add("Processed").IncrementBy(5);
        files.Counters.Add("Failed");
        manager.Categories.Add("Database").Counters.Add("Inserts").Increment();
        return manager;
    }

    [Fact]
    public void CounterCountsValueAndSamples()
    {
        var counter = new InMemoryPerformanceCounter("Requests");
        // There is no sample yet, so FirstSample stays null until the first update.
        Assert.Null(counter.FirstSample);

        // Each call returns the new value, 0+1=1, then 1+10=11, then 11-1=10, and each call counts
        // as one sample, giving 3.
        Assert.Equal(1, counter.Increment());
        Assert.Equal(11, counter.IncrementBy(10));
        Assert.Equal(10, counter.Decrement());

        Assert.Equal(3, counter.Samples);
        Assert.NotNull(counter.FirstSample);
        Assert.True(counter.LastSample >= counter.FirstSample);
    }

    [Fact]
    public void CollectionsRefuseDuplicateAndUnknownNames()
    {
        var manager = NewManager();
        // Names are unique within a collection, so adding a duplicate throws ArgumentException.
        Assert.Throws<ArgumentException>(() => manager.Categories.Add("Files"));
        Assert.Throws<ArgumentException>(() => manager.Categories["Files"].Counters.Add("Failed"));
        // The indexer throws for an unknown name, whereas Find returns null.
        Assert.Throws<ArgumentException>(() => manager.Categories["Nope"]);
        Assert.True(manager.Categories.Remove("Database"));
        Assert.Null(manager.Categories.Find("Database"));
    }

    [Fact]
    public void SnapshotXmlRoundTripThroughSerializerService()
    {
        var snapshot = NewManager().GetSnapshot();
        var service = NewSerializerService();

        string xml; string[] errors;
        Assert.True(service.TrySerializeToXmlString(snapshot, out xml, out errors));
        var root = XElement.Parse(xml);
        Assert.Equal("PerformanceSnapshot", root.Name.LocalName);
        // One child element per category, Files and Database.
        Assert.Equal(2, root.Element("Categories").Elements().Count());

        PerformanceSnapshot read;
        // The failure message joins the errors; errors is guarded against null because the message
        // argument is built even when the call succeeds.
        Assert.True(service.TryDeserializeFromXmlString(xml, out read, out errors), string.Join(" ", errors ?? new string[0]));
        Assert.Equal(5, read.Categories["Files"].Counters["Processed"].Value);
        // Failed was never updated, and its zero sample count must survive the round trip too.
        Assert.Equal(0, read.Categories["Files"].Counters["Failed"].Samples);
        // A comparer result of zero means the read snapshot matches the original in every compared
        // part.
        Assert.Equal(0, new PerformanceSnapshotComparer().Compare(snapshot, read));
    }

    [Fact]
    public void DeserializerRefusesWrongRootOrVersion()
    {
        var service = NewSerializerService();
        XElement element; string[] errors;
        Assert.True(service.TrySerializeToXElement(NewManager().GetSnapshot(), out element, out errors));

        // Changing only the Version attribute is enough for the element to be refused.
        element.Attribute("Version").Value = "2.0.0.0";
        PerformanceSnapshot read;
        Assert.False(service.TryDeserialize(element, out read, out errors));

        // With a wrong root name, the error names the root that was expected.
        element.Name = "Other";
        Assert.False(service.TryDeserialize(element, out read, out errors));
        Assert.Contains(errors, e => e.Contains("'PerformanceSnapshot' was expected"));
    }

    [Fact]
    public void FilteredSnapshotKeepsOnlyRequestedCountersAndTheirCategories()
    {
        var manager = NewManager();

        // Filtering by counter name keeps Failed and its category Files; Database has no matching
        // counter and is left out.
        var filtered = manager.GetSnapshot(new[] { "Failed" });
        var category = Assert.Single(filtered.Categories);
        Assert.Equal("Files", category.Name);
        Assert.Equal("Failed", Assert.Single(category.Counters).Name);

        // An empty filter keeps nothing, while a null filter keeps both categories.
        Assert.Empty(manager.GetSnapshot(new string[0]).Categories);
        Assert.Equal(2, manager.GetSnapshot(null).Categories.Count);
    }

    [Fact]
    public void NullManagerSnapshotSerializesAsEmptySnapshot()
    {
        string xml; string[] errors;
        Assert.True(NewSerializerService().TrySerializeToXmlString(new NullPerformanceManager().GetSnapshot(), out xml, out errors));
        // Categories must be written even when empty, since Elements() is called on it directly.
        Assert.Empty(XElement.Parse(xml).Element("Categories").Elements());
    }

    [Fact]
    public void CounterComparerOrdersByNameThenSamplesThenValue()
    {
        var time = new DateTime(2020, 1, 1);
        var comparer = new PerformanceCounterSnapshotComparer();
        // Names decide first, so "A" sorts before "B" despite larger numbers. The arguments are
        // name, samples, value and the two sample times.
        Assert.True(comparer.Compare(new PerformanceCounterSnapshot("A", 9, 9, time, time), new PerformanceCounterSnapshot("B", 1, 1, time, time)) < 0);
        // With the same name, samples decide: 3 < 5 gives a negative result even though value 9
        // exceeds 1.
        Assert.True(comparer.Compare(new PerformanceCounterSnapshot("A", 3, 9, time, time), new PerformanceCounterSnapshot("A", 5, 1, time, time)) < 0);
        // With the same name and samples, value decides: 2 > 1 gives a positive result.
        Assert.True(comparer.Compare(new PerformanceCounterSnapshot("A", 3, 2, time, time), new PerformanceCounterSnapshot("A", 3, 1, time, time)) > 0);
        // Null sorts before any snapshot.
        Assert.True(comparer.Compare(null, new PerformanceCounterSnapshot("A", 3, 2, time, time)) < 0);
    }

    [Fact]
    public void SnapshotComparerSeesChangedCounterAndTime()
    {
        var time = new DateTime(2020, 1, 1);
        Func<long, DateTime, PerformanceSnapshot> make = (value, taken) =>
        {
            var snapshot = new PerformanceSnapshot(taken);
            var category = new PerformanceCounterCategorySnapshot("Files");
            category.Counters.Add(new PerformanceCounterSnapshot("Processed", 1, value, time, time));
            snapshot.Categories.Add(category);
            return snapshot;
        };

        var comparer = new PerformanceSnapshotComparer();
        Assert.Equal(0, comparer.Compare(make(1, time), make(1, time)));
        Assert.True(comparer.Compare(make(1, time), make(2, time)) < 0);
        // The snapshot time is compared before the counters: the earlier snapshot sorts first
        // although its counter value 2 is larger than 1.
        Assert.True(comparer.Compare(make(2, time), make(1, time.AddSeconds(1))) < 0);

        var empty = new PerformanceSnapshot(time);
        // A collection with no categories sorts before one that has a category.
        Assert.True(new PerformanceCounterCategorySnapshotCollectionComparer().Compare(empty.Categories, make(1, time).Categories) < 0);
    }

    [Fact]
    public void ConcurrentIncrementsAndDecrementsAreAllCounted()
    {
        var counter = new InMemoryPerformanceCounter("Requests");
        // Four threads each run 50000 rounds of +1, +2 and -1, which nets +2 and three samples per
        // round.
        var threads = Enumerable.Range(0, 4).Select(i => new System.Threading.Thread(() =>
        {
            for (int n = 0; n < 50000; n++)
            {
                counter.Increment();
                counter.IncrementBy(2);
                counter.Decrement();
            }
        })).ToArray();
        foreach (var thread in threads) thread.Start();
        foreach (var thread in threads) thread.Join();

        // 4 × 50000 × 2 = 400000; an update lost to a race would leave the value smaller.
        Assert.Equal(4 * 50000 * 2, counter.Value);
        // 4 × 50000 × 3 = 600000 samples.
        Assert.Equal(4 * 50000 * 3, counter.Samples);
    }
}
