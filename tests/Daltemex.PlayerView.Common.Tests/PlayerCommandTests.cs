using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.RunRequests;
using Daltemex.Tasks.Common;
using Xunit;

namespace Daltemex.PlayerView.Common.Tests
{
    /// <summary>
    /// The commands a player view sends a player (PlayerFolder.RunScript, Restart: the command number of
    /// PlayerFolder.PlayerCommands, addressed to the application of the player's folder), through the data-server
    /// stand-in to the player's own connection. PlayerFolder itself needs WPF to load, so its sending is done here as
    /// it does it.
    /// </summary>
    public sealed class PlayerCommandTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        private BackboneConnection StartPlayer()
        {
            return _Fixture.Connect(Guid.NewGuid(), "Lobby Player", new Version(1, 0));
        }

        [Fact]
        public void TheRunTaskAndRestartCommands_ReachThePlayer_WithTheTasksRunCommand()
        {
            var player = StartPlayer();
            var studio = _Fixture.Connect();
            var received = new List<CommandReceivedEventArgs>();
            _Fixture.On(() => player.CommandReceived += (s, e) => { lock (received) received.Add(e); });
            var task = new ScriptTask(TaskActiveState.True, "||Data|Tasks|Clock sync")
            {
                Task = new ScriptEvent { ScriptName = "||Data|Scripts|Clock", RunMode = ScriptRunMode.PlayerManager }
            };

            _Fixture.On(() =>
            {
                var playerFolder = (BackboneDataFolder)studio[player.ApplicationRemoteFolderLocator];
                var playerApplication = LocalBackboneServer.GetApplicationIdentifier(playerFolder);
                studio.SendCommand(playerApplication, (int)PlayerFolder.PlayerCommands.RunTask, task.AsXmlRunCommand());
                studio.SendCommand(playerApplication, (int)PlayerFolder.PlayerCommands.PlayerRestart, "");
            });

            DataServerFixture.WaitFor(() => { lock (received) return received.Count == 2; });
            Assert.Equal((int)PlayerFolder.PlayerCommands.RunTask, received[0].CommandDataType);
            var script = XElement.Parse(received[0].Data).Element("script");
            Assert.Equal("||Data|Scripts|Clock", (string)script.Attribute("path"));
            Assert.Equal("||Data|Tasks|Clock sync", (string)script.Attribute("taskpath"));
            Assert.Equal((int)PlayerFolder.PlayerCommands.PlayerRestart, received[1].CommandDataType);
        }
    }
}
