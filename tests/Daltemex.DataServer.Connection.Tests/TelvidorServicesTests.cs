using System.Collections.Generic;
using Daltemex.DataServer.Connection;
using Xunit;

namespace Daltemex.DataServer.Connection.Tests
{
    /// <summary>
    /// The services 023 restarts after a changed connection. There is no service control manager
    /// here, so no product service is installed: the list is empty and no restart dialog follows,
    /// and a restart of named services reports each one's failure and still completes.
    /// </summary>
    public class TelvidorServicesTests
    {
        [Fact]
        public void ServiceList_WithNoProductServiceInstalled_IsEmptyAndAsksForNoRestart()
        {
            var services = new TelvidorServices();
            List<string> rest = null;

            Assert.False(services.CheckIfAnyOmniServicesToRestart(ref rest));
            Assert.NotNull(rest);
            Assert.Empty(rest);
        }

        [Fact]
        public void Restart_OfServicesThatCannotBeReached_ReportsEachStopAndStartAndCompletes()
        {
            var services = new TelvidorServices();
            var completed = false;
            services.RestartCompleted += (s, e) => completed = true;
            var stopped = new List<string> { "left over" };
            var errors = new List<string>();

            services.RestartServices(new List<string> { "Daltemex Moxie Sync", "Daltemex Moxie Script Engine" }, ref stopped, ref errors);

            Assert.True(completed);
            Assert.Empty(stopped);
            Assert.Equal(4, errors.Count);
            Assert.StartsWith("Daltemex Moxie Sync : ", errors[0]);
            Assert.StartsWith("Daltemex Moxie Script Engine : ", errors[1]);
            Assert.StartsWith("Daltemex Moxie Sync : ", errors[2]);
        }
    }
}
