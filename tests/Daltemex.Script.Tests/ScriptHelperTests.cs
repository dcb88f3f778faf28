/*
 * Covers three kinds of helper without a server. Locators are used as hash keys. Run blocks on an
 * observable sequence and rethrows its error. DataList is a keyed table.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Daltemex.Script.Collections;
using Daltemex.Script.Common;
using Daltemex.Script.Common.Synchronous;
using Xunit;

namespace Daltemex.Script.Tests
{
    /// <summary>The shared helpers: locators as keys, blocking runs of a sequence, and the small table type.</summary>
    public class ScriptHelperTests
    {
        [Fact]
        public void EqualLocators_AreOneKey()
        {
            // A second Locator built from the same path must find the first one's entry, so equal
            // paths must give equal hashes and compare as equal.
            var watched = new Dictionary<Locator, string> { { new Locator("||Data|Sheet!A1"), "first" } };
            Assert.True(watched.ContainsKey(new Locator("||Data|Sheet!A1")));

            var set = new HashSet<Locator> { new Locator("||Data|Sheet!A1"), new Locator("||Data|Sheet!A1") };
            Assert.Single(set);
        }

        [Fact]
        public void Run_RethrowsTheErrorThatEndsTheSequence()
        {
            // Yields 1, 2 and 3, then ends with a TimeoutException.
            var failing = Observable.Range(1, 3).Concat(Observable.Throw<int>(new TimeoutException("no answer")));
            var seen = new List<int>();

            // Run passes every item to the action before it rethrows the original exception type,
            // not a wrapper.
            Assert.Throws<TimeoutException>(() => failing.Run(seen.Add));
            Assert.Equal(new[] { 1, 2, 3 }, seen);
            // The overload without an action still rethrows the error.
            Assert.Throws<TimeoutException>(() => failing.Run());
        }

        [Fact]
        public void DataList_FindsAndRemovesRowsByAnEqualKey_AndReadsEmptyCells()
        {
            var list = new DataList("Id", "Name");
            list.Add(1, "one");
            list.Add(2, "two");
            list.Add(3, null);

            Assert.True(list.Contains("Id", 2));
            Assert.Equal("two", list.GetValue("Id", 2, "Name"));
            // Removing by key Id 1 shifts the remaining rows up, leaving [2, "two"] and [3, null].
            list.Remove("Id", 1);
            Assert.Equal(2, list.Count);
            Assert.Equal("two", list[0, "Name"]);

            // This overload reads by row index. After the removal, index 1 is the Id 3 row, whose
            // Name is null, so it returns null and does not throw.
            Assert.Null(list.GetValue<string>(1, "Name"));
            Assert.Null(list.GetValue<string>("Id", 3, "Name"));
        }
    }
}
