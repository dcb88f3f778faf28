/*
 * Checks player id records shared through the data server, where several connections subscribe to
 * the player id collection and compare what each sees. ConnectFollowing subscribes a new
 * connection and waits until its collection holds an expected count, so later steps start from a
 * known state; NewPlayerIdModel wraps a connection's collection in the dialog's model. Writes go
 * through the model's Save, UpdatePlayerIDs or DeletePlayerIDs, and are checked on another
 * connection once they arrive. The clipboard test runs on its own STA thread, and the last test
 * stops the server to make a write fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Xunit;

namespace Daltemex.SystemManager.Tests
{
    /// <summary>
    /// The player ids the System Manager keeps on the data server (its Insert New Player ID dialog's model and provider,
    /// the property dialog's edits, paste and delete), as another Studio following the same data server sees them.
    /// </summary>
    public sealed class PlayerIdTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>A connection following the data server's player ids, as the module's DataServer_Initialized starts it.</summary>
        private BackboneConnection ConnectFollowing(int expected)
        {
            var connection = _Fixture.Connect();
            _Fixture.On(() => connection.SubscribeToPlayerIDs());
            // The expected count must match what the server already holds, or this waits until
            // WaitFor gives up.
            DataServerFixture.WaitFor(() => _Fixture.On(() => connection.PlayerIDCollection.Count) == expected);
            return connection;
        }

        private PlayerIdViewModel NewPlayerIdModel(BackboneConnection connection)
        {
            // The model works from the connection's live collection, so it can tell which ids are
            // already taken.
            return _Fixture.On(() => new PlayerIdViewModel(new PlayerIDProviderData(connection, connection.PlayerIDCollection)));
        }

        [Fact]
        public void InsertedPlayerIds_AreKeptUnused_AndReachAnotherStudio()
        {
            var studio = ConnectFollowing(0);
            var other = ConnectFollowing(0);
            var model = NewPlayerIdModel(studio);

            _Fixture.On(() =>
            {
                // Arguments are prefix, digit count, first number and count: 3 digits from 7 give
                // 007, 008 and 009.
                Assert.Equal(new[] { "Lobby-007", "Lobby-008", "Lobby-009" }, model.GeneratePlayerIDs("Lobby", 3, 7, 3));
                // Added ids are only pending until Save writes them.
                Assert.True(model.AddPlayerID("Front Desk"));
                model.Save();
            });

            // Save empties the pending list once it has written the ids.
            Assert.Empty(model.PlayerIDs);
            DataServerFixture.WaitFor(() => _Fixture.On(() => other.PlayerIDCollection.Count) == 4);
            var ids = _Fixture.On(() => other.PlayerIDCollection.Select(r => r.PlayerID).OrderBy(i => i).ToList());
            Assert.Equal(new[] { "Front Desk", "Lobby-007", "Lobby-008", "Lobby-009" }, ids);
            // Inserted ids arrive unused.
            Assert.All(_Fixture.On(() => other.PlayerIDCollection.ToList()), r => Assert.False(r.IsUsed));
            // A connection subscribing afterwards also gets all four, so they are held by the
            // server, not only passed between live connections.
            Assert.Equal(4, ConnectFollowing(4).PlayerIDCollection.Count);
        }

        [Fact]
        public void ANewPlayerId_IsRefused_WhenTakenOrMalformed_AndASeriesSkipsTakenIds()
        {
            var studio = ConnectFollowing(0);
            // Puts one id on the server before the model is made, so the model sees it as taken.
            _Fixture.On(() => studio.UpdatePlayerIDs(new[] { new PlayerIDRecord("Lobby-02", string.Empty, null, false, Guid.NewGuid()) }));
            var model = NewPlayerIdModel(studio);

            _Fixture.On(() =>
            {
                // An id already on the server is refused only on an exact match: the lower-case
                // form passes once, then clashes with the pending copy.
                Assert.False(model.AddPlayerID("Lobby-02"));
                Assert.True(model.AddPlayerID("lobby-02"));
                Assert.False(model.AddPlayerID("lobby-02"));
                // A leading space makes an id malformed.
                Assert.False(model.AddPlayerID(" Lobby-05"));
                Assert.False(model.AddPlayerID(string.Empty));
                Assert.False(model.AddPlayerID(new string('x', PlayerIdViewModel.MaximumPlayerIdLength + 1)));
                // MaximumPlayerIdLength is inclusive: one character more is refused.
                Assert.True(model.AddPlayerID(new string('x', PlayerIdViewModel.MaximumPlayerIdLength)));
                // A series passes over the ids taken and stops where the numbers outgrow their digits.
                Assert.Equal(new[] { "Lobby-01", "Lobby-03" }, model.GeneratePlayerIDs("Lobby", 2, 1, 3));
                // One digit from 9: 9 fits, 10 would need two digits, so the series ends at one
                // id.
                Assert.Equal(new[] { "Hall-9" }, model.GeneratePlayerIDs("Hall", 1, 9, 5));
            });
        }

        [Fact]
        public void EditedSettings_ReachAnotherStudio_ButThePlayerIdAndItsUseStayTheDataServers()
        {
            var studio = ConnectFollowing(0);
            var key = Guid.NewGuid();
            _Fixture.On(() => studio.UpdatePlayerIDs(new[] { new PlayerIDRecord("Lobby-01", string.Empty, null, false, key) }));
            var other = ConnectFollowing(1);
            var changed = new List<string>();
            // Collects the names of properties raised on the other connection's record as the edit
            // arrives.
            _Fixture.On(() => other.PlayerIDCollection[0].PropertyChanged += (s, e) => changed.Add(e.PropertyName));

            _Fixture.On(() =>
            {
                // The property dialog edits a copy of the record (DialogManager.GetPlayerIdClone) and writes the copy.
                var copy = PlayerIDRecord.FromXml(studio.PlayerIDCollection[0].ToXml());
                copy.PlayerName = "Lobby screen";
                copy.WindowState = 2;
                copy.Top = -10;
                copy.ScriptTaskExecutionEnabled = true;
                copy.Metadata.Add("Region", new MetaDataField("Region", "West"));
                // Use flag and id are changed in the written XML; the server keeps its own values
                // for both.
                var forged = copy.ToXml();
                forged.SetAttributeValue("IsUsed", true);
                forged.SetAttributeValue("PlayerID", "Lobby-99");
                studio.UpdatePlayerIDs(new[] { PlayerIDRecord.FromXml(forged) });
            });

            // Waits on the name alone, then checks the other edited settings arrived with it.
            DataServerFixture.WaitFor(() => _Fixture.On(() => other.PlayerIDCollection[0].PlayerName) == "Lobby screen");
            var record = _Fixture.On(() => other.PlayerIDCollection.Single());
            Assert.Equal(key, record.AlternateSysID);
            Assert.Equal("Lobby-01", record.PlayerID);
            Assert.False(record.IsUsed);
            Assert.Equal(2, record.WindowState);
            Assert.Equal(-10, record.Top);
            Assert.True(record.ScriptTaskExecutionEnabled);
            Assert.Equal("West", record.Metadata["Region"].Value);
            Assert.Contains("PlayerName", changed);
            // The writing connection's record stays unused too.
            Assert.False(_Fixture.On(() => studio.PlayerIDCollection.Single().IsUsed));
            string text;
            // Lookup by setting name: AlternativeSysId gives the record's key, a lower-case
            // windowstate still finds WindowState, and an unset setting returns false.
            Assert.True(record.TryGetValue("AlternativeSysId", out text));
            Assert.Equal(key.ToString(), text);
            Assert.True(record.TryGetValue("windowstate", out text));
            Assert.Equal("2", text);
            Assert.False(record.TryGetValue("Computer", out text));
        }

        [Fact]
        public void DeletedPlayerIds_LeaveAnotherStudio()
        {
            var studio = ConnectFollowing(0);
            _Fixture.On(() => studio.UpdatePlayerIDs(new[] { "A", "B", "C" }.Select(id => new PlayerIDRecord(id, string.Empty, null, false, Guid.NewGuid())).ToList()));
            var other = ConnectFollowing(3);

            // Deletes every record except B on one connection.
            _Fixture.On(() => studio.DeletePlayerIDs(studio.PlayerIDCollection.Where(r => r.PlayerID != "B").ToList()));

            DataServerFixture.WaitFor(() => _Fixture.On(() => other.PlayerIDCollection.Count) == 1);
            Assert.Equal("B", _Fixture.On(() => other.PlayerIDCollection.Single().PlayerID));
            // Both connections end up holding only B.
            Assert.Equal("B", _Fixture.On(() => studio.PlayerIDCollection.Single().PlayerID));
        }

        [Fact]
        public void PastedSettings_AreThoseOfTheCopiedRecord_ButNotItsId()
        {
            var source = new PlayerIDRecord("Lobby-01", "||Data|Layouts|Welcome", null, true, Guid.NewGuid()) { Width = 1920, MouseCursor = 2, LogServer = "Main" };
            var target = new PlayerIDRecord("Lobby-02", string.Empty, null, false, Guid.NewGuid());
            bool inClipboard = false;
            bool loaded = false;
            // Clipboard access needs an STA thread, so all clipboard calls run on a dedicated one.
            var thread = new Thread(() =>
            {
                source.ToClipboard();
                inClipboard = PlayerIDRecord.PlayerIdRecordInClipboard();
                loaded = target.LoadFromClipboard();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Joined with a timeout so a blocked clipboard fails the test instead of hanging it.
            Assert.True(thread.Join(TimeSpan.FromSeconds(20)));

            Assert.True(inClipboard);
            Assert.True(loaded);
            // The target keeps its own id and stays unused, while assignment, size, cursor and log
            // server come from the copied record.
            Assert.Equal("Lobby-02", target.PlayerID);
            Assert.False(target.IsUsed);
            Assert.Equal("||Data|Layouts|Welcome", target.Assignment);
            Assert.Equal(1920, target.Width);
            Assert.Equal(2, target.MouseCursor);
            Assert.Equal("Main", target.LogServer);
        }

        [Fact]
        public void AFailedWrite_IsToldAsAFailedTransaction()
        {
            var studio = ConnectFollowing(0);
            var failed = new ManualResetEvent(false);
            _Fixture.On(() => studio.PlayerIDDataReceivedFailed += (s, e) => failed.Set());
            // The server is stopped before the write, so UpdatePlayerIDs cannot reach it.
            _Fixture.Server.Stop();

            _Fixture.On(() => studio.UpdatePlayerIDs(new[] { new PlayerIDRecord("Lobby-01", string.Empty, null, false, Guid.NewGuid()) }));

            // The failure comes through the PlayerIDDataReceivedFailed event rather than an
            // exception from the call.
            Assert.True(failed.WaitOne(TimeSpan.FromSeconds(20)));
        }
    }
}
