/*
 * Each test starts fresh. The constructor registers WpfTypes before PlayerFolder is reached, then
 * opens the studio connection under the Player Manager's application Guid. StartPlayer adds a
 * player connection with its four items. ListPlayers waits until the studio's AllPlayers list
 * shows every player complete, then wraps each folder in a PlayerFolder. All work on connections
 * and models goes through the fixture's On, and each asynchronous result is awaited with WaitFor.
 * A TransmissionScheduleMonitor, when a test makes one, is kept in _Monitor so that Dispose shuts
 * it down before the fixture goes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.PlayerView.Common;
using Daltemex.Script.RunRequests;
using Daltemex.Tasks.Common;
using Xunit;

namespace Daltemex.Player.Manager.Tests
{
    /// <summary>
    /// The Player Manager's jobs on the data-server stand-in: a second connection plays the player (the player program
    /// is not in the suite: it registers with the player application's Guid and marks its folder as a player's, and
    /// publishes its name, connection state, assignment and configuration). The module itself holds WPF fields and does
    /// not load on Mono; its players are 067's PlayerFolder, made as the module makes them, and its transmission
    /// schedules are followed by its TransmissionScheduleMonitor.
    /// </summary>
    public sealed class PlayerManagerTests : IDisposable
    {
        /// <summary>
        /// The schedule item the players' configurations name; tests publish it as Night in
        /// ||Data|Schedules.
        /// </summary>
        private const string SchedulePath = "||Data|Schedules|Night";

        private readonly DataServerFixture _Fixture = new DataServerFixture();
        private readonly BackboneConnection _Studio;
        /// <summary>
        /// Set only by tests that create a monitor and null otherwise, which Dispose checks.
        /// </summary>
        private TransmissionScheduleMonitor _Monitor;

        public PlayerManagerTests()
        {
            // Must run before any PlayerFolder use. Register returns at once after its first call,
            // so calling it for every test is harmless.
            WpfTypes.Register();
            _Studio = Start(new Guid("61E8E260-63E4-42ef-84B7-EAA46F9CE710"), "Player Manager");
        }

        public void Dispose()
        {
            // The monitor keeps its schedules in a cache shared by every monitor: emptied for the next test.
            if (_Monitor != null)
            {
                _Fixture.On(() => _Monitor.Shutdown());
            }
            _Fixture.Dispose();
        }

        /// <summary>
        /// An application's connection made as the module makes its own (InitializeBackbone): the local server started
        /// with the application's Guid, its first data server connected once the local server is initialized.
        /// </summary>
        private BackboneConnection Start(Guid application, string name)
        {
            return _Fixture.Connect(application, name, new Version(8, 1));
        }

        /// <summary>A player with its items; its configuration points at the transmission schedule when one is given.</summary>
        private BackboneConnection StartPlayer(string name, string schedulePath)
        {
            var player = Start(PlayerCommon.PlayerApplicationGuid, name);
            _Fixture.On(() =>
            {
                var folder = player.ApplicationRemoteFolder;
                // Marks the folder with the player id type in its system metadata.
                folder.SystemMetadata[IdTypeConstants.MetadataName] = new MetaDataField(IdTypeConstants.MetadataName, (int)IdTypeConstant.Player, BackboneDataType.IntegerDataType);
                // Scheduled transmission is turned on only when a schedule path is given;
                // AnAssignment passes null.
                var config = new ClientConfigData { TransmissionSchedulePath = schedulePath, UseScheduledTransmission = schedulePath != null };
                // Four items in the Data and Settings subfolders; ListPlayers waits for exactly
                // this count per folder.
                Publish(player, folder.FullPath + "|Data", "Name", name);
                Publish(player, folder.FullPath + "|Data", "Connected", "true");
                Publish(player, folder.FullPath + "|Settings", "Current Schedule", string.Empty);
                Publish(player, folder.FullPath + "|Settings", "Config", config.Value);
            });
            return player;
        }

        private static void Publish(BackboneConnection connection, string folderPath, string name, string value)
        {
            connection.AppendPublishItem(connection.EnsureFullPath(folderPath), new BackboneDataItem(name, value, BackboneDataType.StringDataType));
        }

        /// <summary>
        /// The players of the studio's list of all players, as the module makes them (on the dispatcher), once the studio
        /// sees their items.
        /// </summary>
        private ObservableCollection<PlayerFolder> ListPlayers(int count)
        {
            var list = _Fixture.On(() => _Studio.GetDynamicList(IdTypeConstant.AllPlayers));
            // Waits for the folder count and for all four items of each folder, so no PlayerFolder
            // is built from partial data.
            DataServerFixture.WaitFor(() => _Fixture.On(() => list.DataFolders.Count == count
                && list.DataFolders.All(f => f.Children.Sum(c => c.Items.Count) == 4)));
            return _Fixture.On(() => new ObservableCollection<PlayerFolder>(list.DataFolders.Select(f => new PlayerFolder(f, _Studio, 0, true, 10))));
        }

        private string ItemValue(BackboneConnection connection, string path)
        {
            // Yields null when the item's value is not a string.
            return _Fixture.On(() => ((BackboneDataItem)connection[new BackboneDataPointer(path)]).Value as string);
        }

        private static string Schedule(Action<TransmissionSchedule> change)
        {
            // Starts from the default schedule, applies the change and serializes it. With the
            // empty change the result is the default schedule, in which Monday hour 3 is on, as
            // the tests below assert.
            var schedule = TransmissionScheduleFactory.CreateDefaultTransmissionSchedule();
            change(schedule);
            return TransmissionScheduleFactory.GetString(schedule);
        }

        [Fact]
        public void ThePlayers_AreListed_WithTheirNameStateAndConfiguration()
        {
            StartPlayer("Lobby", SchedulePath);

            var players = ListPlayers(1);
            var folder = players[0].Folder;
            // The module keeps the folders whose application type is the player application's (IsFolderAPlayer).
            Assert.Equal(PlayerCommon.PlayerApplicationGuid, _Fixture.On(() => folder.SystemMetadata["ApplicationType"].Value));
            DataServerFixture.WaitFor(() => _Fixture.On(() => players[0].Name == "Lobby" && players[0].Connected == "true"));
            Assert.Equal(SchedulePath, _Fixture.On(() => players[0].Config.TransmissionSchedulePath));
        }

        [Fact]
        public void TheTransmissionScheduleMonitor_GivesThePlayersTheirSchedule_AndFollowsItsChangesAndDeletion()
        {
            // The schedule is published before the player and the monitor exist, so the monitor
            // finds it on its first pass.
            _Fixture.On(() => Publish(_Studio, "||Data|Schedules", "Night", Schedule(s => { })));
            StartPlayer("Lobby", SchedulePath);
            var players = ListPlayers(1);
            // The monitor gets the studio connection and the live players collection, whose later
            // additions it follows.
            _Monitor = _Fixture.On(() => new TransmissionScheduleMonitor(_Studio, players));

            DataServerFixture.WaitFor(() => _Fixture.On(() => players[0].TransmissionSchedule != null));
            Assert.True(_Fixture.On(() => players[0].TransmissionSchedule.GetWeekdayIntervals(DayOfWeek.Monday).GetHourStateVector()[3]));

            // Disabling Monday rewrites the item's value; the monitor passes the new schedule on,
            // turning hour 3 off.
            _Fixture.On(() => ((BackboneDataItem)_Studio[new BackboneDataPointer(SchedulePath)]).Value = Schedule(s => s.GetWeekdayIntervals(DayOfWeek.Monday).Disable()));
            DataServerFixture.WaitFor(() => _Fixture.On(() => !players[0].TransmissionSchedule.GetWeekdayIntervals(DayOfWeek.Monday).GetHourStateVector()[3]));

            // Deleting the item leaves the player with no schedule.
            _Fixture.On(() => _Studio.Delete(_Studio[new BackboneDataPointer(SchedulePath)]));
            DataServerFixture.WaitFor(() => _Fixture.On(() => players[0].TransmissionSchedule == null));
        }

        [Fact]
        public void APlayerAddedLater_GetsTheScheduleAlreadyFollowed_AndAfterShutdownNoChangeIsPassedOn()
        {
            _Fixture.On(() => Publish(_Studio, "||Data|Schedules", "Night", Schedule(s => { })));
            StartPlayer("Lobby", SchedulePath);
            var players = ListPlayers(1);
            _Monitor = _Fixture.On(() => new TransmissionScheduleMonitor(_Studio, players));
            DataServerFixture.WaitFor(() => _Fixture.On(() => players[0].TransmissionSchedule != null));

            StartPlayer("Foyer", SchedulePath);
            var list = _Fixture.On(() => _Studio.GetDynamicList(IdTypeConstant.AllPlayers));
            DataServerFixture.WaitFor(() => _Fixture.On(() => list.DataFolders.Count == 2));
            // The later player is wrapped separately and added to the collection the monitor
            // already holds. It must receive the schedule the monitor is already following.
            var foyer = _Fixture.On(() => new PlayerFolder(list.DataFolders.First(f => f.Name == "Foyer"), _Studio, 0, true, 10));
            _Fixture.On(() => players.Add(foyer));
            DataServerFixture.WaitFor(() => _Fixture.On(() => foyer.TransmissionSchedule != null));

            _Fixture.On(() => _Monitor.Shutdown());
            _Fixture.On(() => ((BackboneDataItem)_Studio[new BackboneDataPointer(SchedulePath)]).Value = Schedule(s => s.GetWeekdayIntervals(DayOfWeek.Monday).Disable()));
            // An absence of change cannot be polled for, so a fixed 500 ms wait gives a change
            // time to arrive before the old value is checked.
            Thread.Sleep(500);
            Assert.True(_Fixture.On(() => players[0].TransmissionSchedule.GetWeekdayIntervals(DayOfWeek.Monday).GetHourStateVector()[3]));
        }

        [Fact]
        public void TheCommands_ReachThePlayer_AndAPurgeFirstCancelsItsPendingScheduledAssignment()
        {
            var player = StartPlayer("Lobby", SchedulePath);
            var received = new List<CommandReceivedEventArgs>();
            // Commands arrive on another thread, so the list is locked both here and where it is
            // read.
            _Fixture.On(() => player.CommandReceived += (s, e) => { lock (received) received.Add(e); });
            var players = ListPlayers(1);
            var lobby = players[0];
            // The configuration must be loaded before it is edited, otherwise the edit would have
            // nothing to modify.
            DataServerFixture.WaitFor(() => _Fixture.On(() => lobby.ConfigDataItem != null));
            _Fixture.On(() =>
            {
                lobby.Config.TransmissionAssignedPath = "||Data|Layouts|Welcome";
                // The edit is pushed to the player's Config item only by this signal; the wait
                // below reads that item on the player's own connection.
                lobby.SignalClientConfigWasModified();
            });
            var configPath = player.ApplicationRemoteFolderLocator + "|Settings|Config";
            DataServerFixture.WaitFor(() => new ClientConfigData(ItemValue(player, configPath)).TransmissionAssignedPath == "||Data|Layouts|Welcome");

            var task = new ScriptTask(TaskActiveState.True, "||Data|Tasks|Clock sync")
            {
                Task = new ScriptEvent { ScriptName = "||Data|Scripts|Clock", RunMode = ScriptRunMode.Client }
            };
            _Fixture.On(() =>
            {
                // Four commands sent in one step; the player is expected to receive them in the
                // same order.
                lobby.Restart();
                lobby.ScreenCommand(false);
                lobby.RunScript(task.AsXmlRunCommand(string.Empty));
                lobby.PurgeCache();
            });

            DataServerFixture.WaitFor(() => { lock (received) return received.Count == 4; });
            // Each command's number is the int value of its PlayerCommands member.
            Assert.Equal(new[] { PlayerFolder.PlayerCommands.PlayerRestart, PlayerFolder.PlayerCommands.ScreenOff, PlayerFolder.PlayerCommands.RunTask, PlayerFolder.PlayerCommands.PurgeCache }.Select(c => (int)c),
                received.Select(r => r.CommandDataType));
            // The RunTask data is the task's XML run command, whose script element carries the
            // script's path.
            Assert.Equal("||Data|Scripts|Clock", (string)XElement.Parse(received[2].Data).Element("script").Attribute("path"));
            var config = new ClientConfigData(ItemValue(player, configPath));
            // After PurgeCache the player's Config has scheduled transmission off and no assigned
            // path, although a path was assigned before.
            Assert.False(config.UseScheduledTransmission);
            Assert.True(string.IsNullOrEmpty(config.TransmissionAssignedPath));
        }

        [Fact]
        public void AnAssignment_ReachesThePlayersCurrentSchedule()
        {
            var player = StartPlayer("Lobby", null);
            var players = ListPlayers(1);
            DataServerFixture.WaitFor(() => _Fixture.On(() => players[0].Name == "Lobby"));

            // Setting CurrentAssignment writes the path to the player's Current Schedule item,
            // which is read back on the player's own connection.
            _Fixture.On(() => players[0].CurrentAssignment = "||Data|Schedules|Weekdays");

            DataServerFixture.WaitFor(() => ItemValue(player, player.ApplicationRemoteFolderLocator + "|Settings|Current Schedule") == "||Data|Schedules|Weekdays");
        }
    }
}
