using System;
using System.Collections.Generic;
using Daltemex.Data.Tests;
using Xunit;

namespace Daltemex.LicensingCallHome.Tests
{
    public class CallHomeTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private TelvidorBackboneConnection _Connection;

        public void Dispose()
        {
            _Fixture.On(() => _Connection.Dispose());
            _Fixture.Dispose();
        }

        [Fact]
        public void CallHome_DataServerRefusesTheLicence_NoRenewalThroughTheServers()
        {
            var updated = new List<bool>();
            var servers = new List<string>();
            _Connection = _Fixture.On(() =>
            {
                // As the window does: the data server is asked for the licence once it is connected.
                var c = new TelvidorBackboneConnection();
                c.DataServerConnectedEventHandler += connected => c.UpdateLicenseAtDataServer(string.Empty, string.Empty);
                c.UpdatedLicenseResponseEventHandler += u => updated.Add(u);
                c.AliasEventHandler += s => servers.AddRange(s);
                c.Startup();
                return c;
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => updated.Count == 1 && servers.Count == 1));

            Assert.False(updated[0]);
            Assert.Equal("||" + Environment.MachineName + "|Data Server", servers[0]);

            // The fallback after the wait: each server alias in turn. Without a licence from the
            // data server there is nothing to renew, and the registration service is not called.
            string server = string.Empty, alias = string.Empty;
            _Connection.AliasHelper.ParseOutConnection(servers[0], ref server, ref alias);
            Assert.Equal(new[] { Environment.MachineName, "Data Server" }, new[] { server, alias });
            Assert.False(_Fixture.On(() => _Connection.UpdateLicenseAtStudio(server, alias)));
            Assert.Null(_Connection.CustomerInfo);
        }
    }
}
