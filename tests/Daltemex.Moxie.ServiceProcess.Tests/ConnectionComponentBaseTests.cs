/*
 * Checks that a ConnectionComponentBase subclass started on its own STA thread connects to a
 * DataServerFixture server and publishes the started status under its installed application's
 * Current Status item. It then checks that Shutdown publishes the stopped status and lets that
 * thread end. TestComponent supplies the application's Guid, name and assembly, and turns the
 * OnConnected and OnLocalServerStopped callbacks into events. The test blocks on those events, so
 * each step is awaited rather than timed.
 */
using System;
using System.Reflection;
using System.Threading;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Moxie.ServiceProcess;
using Xunit;

namespace Daltemex.Moxie.ServiceProcess.Tests
{
    public class TestComponent : ConnectionComponentBase
    {
        /// <summary>
        /// Set from OnConnected on the service thread; the test blocks on it before it reads the
        /// status item.
        /// </summary>
        public readonly ManualResetEvent Connected = new ManualResetEvent(false);
        public readonly ManualResetEvent Stopped = new ManualResetEvent(false);

        public override Guid ApplicationGuid { get { return new Guid("5f1d3c1e-8a5b-4d59-9a86-3a0f3e1b2c44"); } }

        /// <summary>
        /// The status path the test reads contains this name, so the two must change together.
        /// </summary>
        public override string ApplicationName { get { return "Test Service"; } }

        public override Assembly ApplicationAssembly { get { return typeof(TestComponent).Assembly; } }

        protected override void OnConnected()
        {
            Connected.Set();
        }

        protected override void OnLocalServerStopped()
        {
            Stopped.Set();
        }
    }

    public class ConnectionComponentBaseTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void Startup_ConnectsAndPublishesRunningStatus_ShutdownPublishesStopped()
        {
            var component = new TestComponent();
            // The service thread, as MoxieServiceBase runs it: Startup, then the dispatcher loop
            // (a pushed frame: Mono lets only one thread of a process use Dispatcher.Run).
            var serviceThread = new Thread(() =>
            {
                component.Startup();
                // Keeps the service thread inside a dispatcher frame after Startup; the Join below
                // waits for this call to return once Shutdown has run.
                System.Windows.Threading.Dispatcher.PushFrame(new System.Windows.Threading.DispatcherFrame());
            }) { IsBackground = true };
            // The thread is made STA before Start, since the apartment state can only be set
            // before the thread runs.
            serviceThread.SetApartmentState(ApartmentState.STA);
            serviceThread.Start();
            // Each wait is bounded at 20 seconds, so a connection that never comes fails the test
            // instead of hanging it.
            Assert.True(component.Connected.WaitOne(TimeSpan.FromSeconds(20)));

            // A separate connection reads the status as another client would see it.
            var reader = _Fixture.Connect();
            var status = reader["||System|Installed|Test Service|Current Status"];
            Assert.Equal(MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.ServiceStarted), status.Value);

            var changed = new ManualResetEvent(false);
            ((BackboneDataItem)status).ValueChanged += (s, e) => changed.Set();
            component.Shutdown();

            // Waits in order for the stop callback, the end of the service thread, and the status
            // change seen by the other connection, before comparing the value.
            Assert.True(component.Stopped.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.True(serviceThread.Join(TimeSpan.FromSeconds(20)));
            Assert.True(changed.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal(MoxieCommonLocalized.GetStatusStateString(MoxieCommonLocalized.StatusState.ServiceStopped), status.Value);
        }
    }
}
