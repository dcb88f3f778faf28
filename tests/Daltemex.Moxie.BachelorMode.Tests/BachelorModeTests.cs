/*
 * Tests for two bachelor-mode key-value services. One service is backed by the local backbone: a
 * value written through one instance is read and removed through fresh instances built over new
 * LocalBackboneServer objects. The other is held in memory: typed values must round-trip, text
 * that does not parse as the requested type must give false rather than throw, and null or blank
 * keys must be refused. The DataServerFixture field is created with each test's class instance and
 * disposed by Dispose when the test ends.
 */
using System;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Moxie.BachelorMode;
using Xunit;

namespace Daltemex.Moxie.BachelorMode.Tests
{
    public class BachelorModeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// fixture, which Dispose releases.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void LocalBackboneService_StoresReadsAndRemoves_KeptInLocalCache()
        {
            var service = new LocalBackboneBachelorModeService(new LocalBackboneServer());
            service.SetValue("LastLayout", "Lobby");
            // The second write to the same key must overwrite the first, so only "Hall" may be
            // read back.
            service.SetValue("LastLayout", "Hall");

            string value;
            // A new service over a new server object still sees the value, so what is stored
            // outlives the instance that wrote it.
            var again = new LocalBackboneBachelorModeService(new LocalBackboneServer());
            Assert.True(again.TryGetValue("LastLayout", out value));
            Assert.Equal("Hall", value);

            // Remove returns true for a key that exists, and a third, fresh instance must then
            // report that the key is gone.
            Assert.True(again.Remove("LastLayout"));
            Assert.False(new LocalBackboneBachelorModeService(new LocalBackboneServer()).ContainsKey("LastLayout"));
        }

        [Fact]
        public void TypedValues_RoundTrip_BadTextGivesFalse()
        {
            IBachelorModeService service = new InMemoryBachelorModeService();
            // The millisecond part makes the round trip fail if the stored form drops sub-second
            // precision.
            var when = new DateTime(2024, 5, 6, 7, 8, 9, 123);
            service.SetValue("When", when);
            DateTime read;
            Assert.True(service.TryGetValue("When", out read));
            Assert.Equal(when, read);

            service.SetValue("Count", "not a number");
            int count;
            // "Count" holds text, so reading it as an int must return false instead of throwing a
            // format error.
            Assert.False(service.TryGetValue("Count", out count));
        }

        [Fact]
        public void DateTime_RoundTrips_UnderACultureWithAnotherCalendar()
        {
            IBachelorModeService service = new InMemoryBachelorModeService();
            var when = new DateTime(2024, 5, 6, 7, 8, 9, 123);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The th-TH culture's default calendar is the Thai Buddhist one, whose year numbers
            // differ from the Gregorian ones. Only the write runs under it and the read runs under
            // the old culture, so equality shows the stored form does not depend on the writer's
            // calendar.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
            try
            {
                service.SetValue("When", when);
            }
            finally
            {
                // The culture is restored in finally so a failing write cannot leave later code on
                // this thread under th-TH.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            DateTime read;
            Assert.True(service.TryGetValue("When", out read));
            Assert.Equal(when, read);
        }

        [Fact]
        public void BlankKey_Rejected()
        {
            IBachelorModeService service = new InMemoryBachelorModeService();
            // Assert.Throws matches the exact type. A null key must throw ArgumentNullException,
            // and a whitespace key must throw plain ArgumentException, not its null subclass.
            Assert.Throws<ArgumentNullException>(() => service.SetValue(null, "x"));
            Assert.Throws<ArgumentException>(() => service.SetValue("  ", "x"));
        }
    }
}
