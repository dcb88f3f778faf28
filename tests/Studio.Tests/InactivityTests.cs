/*
 * Drives UserInactivityDetector with a zero timeout and one always-active test source plus a null
 * entry, checking that Check raises InactivityTimeout only after Enable and only once, after which
 * the detector reports itself disabled.
 */
using Daltemex.Studio.UserInactivity;
using Xunit;

namespace Daltemex.Studio.Tests
{
    /// <summary>The user-inactivity rule: once enabled, no activity for the timeout cuts the user off, once.</summary>
    public class InactivityTests
    {
        private sealed class TestActivitySource : UserActivitySourceBase
        {
            public TestActivitySource()
                : base("test source")
            {
                // A new source starts active; Disable is the only call here that makes it
                // inactive.
                IsActive = true;
            }

            public override void Disable()
            {
                IsActive = false;
            }
        }

        [Fact]
        public void EnabledDetector_TimesOutOnceThenIsDisabled()
        {
            var detector = new UserInactivityDetector(new UserActivitySourceBase[] { new TestActivitySource(), null });
            var timeouts = 0;
            detector.InactivityTimeout += (s, e) => timeouts++;
            // With a timeout of 0 the first check after Enable already counts as inactivity.
            detector.UpdateTimeout(0);

            detector.Check();
            Assert.Equal(0, timeouts);

            detector.Enable();
            detector.Check();
            // The second check raises nothing more, because the first timeout disabled the
            // detector.
            detector.Check();

            Assert.Equal(1, timeouts);
            Assert.False(detector.IsEnabled);
        }
    }
}
