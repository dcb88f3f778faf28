/*
 * Starts two local servers as separate applications, sends a command from one to the other by the
 * target's application identifier, and checks its type, payload and source on arrival; then
 * answers to that source and checks the reply. Handlers are attached and commands sent on the
 * dispatcher thread through the fixture's On, while the test thread blocks on reset events that
 * the handlers set.
 */
using System;
using System.Threading;
using Daltemex.Data;
using Xunit;

namespace Daltemex.Data.Tests
{
    public class CommandTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>An initialized connection of a running local server of the named application.</summary>
        private BackboneConnection Connect(string application)
        {
            return _Fixture.Connect(Guid.NewGuid(), application, new Version(1, 0));
        }

        [Fact]
        public void ACommandSentToAnApplicationReachesItWithItsSourceAndIsAnsweredBack()
        {
            var logServer = Connect("Log Server");
            var requester = Connect("Requester");
            CommandReceivedEventArgs received = null, answer = null;
            var arrived = new ManualResetEvent(false);
            var answered = new ManualResetEvent(false);
            // Both handlers are attached before any command is sent, so neither event can be
            // raised before its listener exists.
            _Fixture.On(() =>
            {
                logServer.CommandReceived += (s, e) => { received = e; arrived.Set(); };
                requester.CommandReceived += (s, e) => { answer = e; answered.Set(); };
            });

            // The target is addressed by the identifier derived from its remote folder, the same
            // form the receiver later sees as CommandSource, which is what lets the answer below
            // be routed back.
            _Fixture.On(() => requester.SendCommand(LocalBackboneServer.GetApplicationIdentifier(logServer.ApplicationRemoteFolder), 7, "status?"));
            Assert.True(arrived.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal(7, received.CommandDataType);
            Assert.Equal("status?", received.Data);
            Assert.Equal(LocalBackboneServer.GetApplicationIdentifier(requester.ApplicationRemoteFolder), received.CommandSource);

            // The source is where the answer goes (as the log server answers its requesters).
            _Fixture.On(() => logServer.SendCommand(received.CommandSource, 34, "test"));
            Assert.True(answered.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal(34, answer.CommandDataType);
            Assert.Equal("test", answer.Data);
        }
    }
}
