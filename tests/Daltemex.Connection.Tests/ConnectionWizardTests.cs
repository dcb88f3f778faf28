using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using Daltemex.Backbone.Common;
using Daltemex.BackboneHelper;
using Daltemex.Data;
using DataServerStandIn;
using Xunit;

// Mono lets one thread at a time run Dispatcher.Run, so the tests of an assembly run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Daltemex.Connection.Tests
{
    /// <summary>
    /// The wizard as 023 and the Studio create it, driven as its window drives it (Connect on the
    /// window's dispatcher thread, Finish), against the data-server stand-in on 127.0.0.1.
    /// </summary>
    public sealed class ConnectionWizardTests : IDisposable
    {
        /// <summary>
        /// How long ConnectTo waits for ConnectCompleted.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "wizardtest-" + Guid.NewGuid().ToString("N"));
        private readonly StandInServer _Server;
        private readonly Thread _Thread;
        private Dispatcher _Dispatcher;

        public ConnectionWizardTests()
        {
            _Server = new StandInServer(new FileStore(Path.Combine(_Folder, "server")), IPAddress.Loopback, 0);
            _Server.Start();
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_NAME", null);
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", null);
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_CONNECTION_FILE", Path.Combine(_Folder, "DataServerConnection.xml"));
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", Path.Combine(_Folder, "cache"));
            // Keeps the constructor from returning before _Dispatcher is assigned on the new
            // thread.
            var ready = new ManualResetEvent(false);
            _Thread = new Thread(() =>
            {
                _Dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true };
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.Start();
            ready.WaitOne();
        }

        public void Dispose()
        {
            // The shutdown is posted to the loop, so it runs on the dispatcher's own thread.
            _Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => Dispatcher.CurrentDispatcher.InvokeShutdown()));
            _Thread.Join(5000);
            _Server.Stop();
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_CONNECTION_FILE", null);
            try { Directory.Delete(_Folder, true); } catch (IOException) { }
        }

        /// <summary>Connects on the dispatcher thread, as the window's Connect button does, and waits for the answer.</summary>
        private ConnectionWizard ConnectTo(int port)
        {
            var wizard = ConnectionWizardFactory.GetConnectionWizardObject(Guid.Empty.ToString(), false, false);
            var completed = new ManualResetEvent(false);
            // Subscribed before Connect is posted, so a fast completion cannot be missed.
            wizard.ConnectCompleted += (s, e) => completed.Set();
            _Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => wizard.Connect("127.0.0.1", port)));
            Assert.True(completed.WaitOne(Wait), "The wizard's connection did not complete.");
            return wizard;
        }

        [Fact]
        public void WizardConnectsToTheDataServer_FinishMakesItThisMachinesDataServer()
        {
            // Before any connect, no connection is set up in the fresh folder.
            Assert.False(ConnectionWizardFactory.GetConnectionWizardObject(Guid.Empty.ToString(), false, false).IsConnectionSetup());
            // Clears the static flag so the later assert shows that Finish set it.
            TelvidorLoginSettings.Changed = false;

            var wizard = ConnectTo(_Server.Port);

            Assert.True(wizard.IsConnected);
            Assert.True(wizard.Finish());
            Assert.True(wizard.IsConnectionSetup());
            Assert.True(TelvidorLoginSettings.Changed);
            Assert.True(TelvidorLoginSettings.DataServerValuesChanged);
            Assert.Equal(_Server.Port.ToString(), TelvidorLoginSettings.LoginPort);
            string connectionString = null, playerId = null;
            wizard.GetLastConnectOptions(ref connectionString, ref playerId);
            // The last connect is recorded as host:port, with an empty player id.
            Assert.Equal("127.0.0.1:" + _Server.Port, connectionString);
            Assert.Equal(string.Empty, playerId);
            wizard.DisposeConnection();
            Assert.Null(wizard.Connection);

            // Every program's local server now finds the saved data server.
            var identifier = new LocalBackboneServer().DataServers[0];
            Assert.Equal("127.0.0.1", identifier.Name);
            Assert.Equal(_Server.Port, identifier.Port);
            Assert.Equal("127.0.0.1", ConnectionWizardFactory.GetConnectionWizardObject(Guid.Empty.ToString(), false, false).CurrentDataServerMachine);
        }

        [Fact]
        public void WizardToNoDataServer_CompletesUnconnected_AndFinishSavesNothing()
        {
            // Nothing from the test listens on port 1, so the connect completes without a
            // connection.
            var wizard = ConnectTo(1);

            Assert.False(wizard.IsConnected);
            Assert.False(wizard.Finish());
            Assert.False(wizard.IsConnectionSetup());
            // A failed Finish writes no connection file.
            Assert.False(File.Exists(DataServerConnectionSettings.FilePath));
            // A blank host is refused at once with ArgumentException.
            Assert.Throws<ArgumentException>(() => wizard.Connect(" ", _Server.Port));
            wizard.DisposeConnection();
        }
    }
}
