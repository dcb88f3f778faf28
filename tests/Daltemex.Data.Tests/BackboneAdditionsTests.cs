/*
 * Tests additions to the backbone data layer against a data server run by DataServerFixture. They
 * cover parsing locator paths and dynamic lists of typed folders. They also cover pointers that do
 * or do not wait for a missing target, and the administrator's startup, licence and proxy paths.
 * xUnit creates a new class instance for each test, so each test gets its own fixture and ends it
 * in Dispose. Calls on connections and administrators go through the fixture's On. Results that
 * the server delivers later are awaited with DataServerFixture.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Daltemex.Backbone.Common;
using Daltemex.BackboneHelper;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;
using Xunit;

namespace Daltemex.Data.Tests
{
    public class BackboneAdditionsTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void LocatorTokenizer_SplitsNamesAndRange_AndRebuildsPrefixes()
        {
            // The range is kept as written, so its cells hold rows 4 and 2 in that order (C4, then
            // A2). Subset(0, 2) takes the first two names and gives back their path prefix.
            var tokens = LocatorTokenizer.Parse("||Data|Deployments|Sheet!C4:A2");

            Assert.Equal(new[] { "Data", "Deployments", "Sheet", "C4:A2" }, tokens.Select(t => t.Name));
            Assert.Equal(LocatorTokenType.Range, tokens[3].Type);
            Assert.Equal(new[] { 4, 2 }, tokens[3].InnerTokens.Cast<CellLocatorToken>().Select(c => c.Location.Row));
            Assert.Equal("||Data|Deployments", tokens.Subset(0, 2).ToString());
            Assert.Equal("||Data|Deployments|Sheet!C4:A2", tokens.ToString());
        }

        [Fact]
        public void LocatorTokenizer_RefusesEmptyNamesAndBadCells()
        {
            // Only null throws ArgumentException. An empty name between two bars, a cell with a
            // column but no row, and an empty name before "!" each throw FormatException. A path
            // without the leading "||" is not a locator.
            Assert.Throws<ArgumentException>(() => LocatorTokenizer.Parse(null));
            Assert.Throws<FormatException>(() => LocatorTokenizer.Parse("||Data||Sheet"));
            Assert.Throws<FormatException>(() => LocatorTokenizer.Parse("||Data|Sheet!B"));
            Assert.Throws<FormatException>(() => LocatorTokenizer.Parse("||!B3"));
            Assert.False(LocatorTokenizer.IsLocator("Data|Sheet"));
        }

        [Fact]
        public void DynamicList_FollowsFoldersMarkedAndDeletedByAnotherClient()
        {
            var writer = _Fixture.Connect();
            var reader = _Fixture.Connect();
            // The reader's list starts empty and must follow changes made through the other
            // connection. Each later check therefore waits until the server's update has arrived.
            var players = _Fixture.On(() => reader.GetDynamicList(IdTypeConstant.AllPlayers));
            Assert.Empty(players.DataFolders);

            var folder = _Fixture.On(() =>
            {
                var f = writer.EnsureFullPath("||System|Installed|Lobby Player");
                // Marking the folder with the Player id type is what brings it into the AllPlayers
                // list, and deleting it removes it again.
                f.SystemMetadata.Add(IdTypeConstants.MetadataName, new MetaDataField(IdTypeConstants.MetadataName, (int)IdTypeConstant.Player, BackboneDataType.IntegerDataType));
                return f;
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => players.DataFolders.Count == 1));
            Assert.Equal("||System|Installed|Lobby Player", _Fixture.On(() => players.DataFolders[0].FullPath));

            _Fixture.On(() => writer.Delete(folder));
            DataServerFixture.WaitFor(() => _Fixture.On(() => players.DataFolders.Count == 0));
        }

        [Fact]
        public void ResolvePointer_NotWaiting_StaysInvalidWhenTargetAppears()
        {
            var connection = _Fixture.Connect();
            var resolved = new List<BackboneDataPointer>();
            // The two calls differ only in the last argument. The pointer made with true waits for
            // the path and raises PointerResolved once the path appears. The one made with false
            // is expected not to fire and to stay invalid.
            var notWaiting = _Fixture.On(() => connection.ResolvePointer("||Data|Later", false, false));
            var waiting = _Fixture.On(() => connection.ResolvePointer("||Data|Later", false, true));
            _Fixture.On(() =>
            {
                notWaiting.PointerResolved += (s, e) => resolved.Add(notWaiting);
                waiting.PointerResolved += (s, e) => resolved.Add(waiting);
                connection.EnsureFullPath("||Data|Later");
            });

            DataServerFixture.WaitFor(() => _Fixture.On(() => resolved.Count == 1));
            Assert.Same(waiting, resolved[0]);
            Assert.False(notWaiting.IsValid);
        }

        [Fact]
        public void Administrator_ConnectsWithStepEvents_ServerFlags_AndLicenceRefused()
        {
            var steps = new List<ConnectStatusNotification>();
            var connected = new List<bool>();
            var licenceUpdated = new List<bool>();
            int reportedPort = 0;
            var administrator = _Fixture.On(() =>
            {
                var a = new TelvidorBackboneAdministrator();
                a.DataServerConnectionInitEventHandler += s => steps.Add(s);
                a.OnDataServerConnectEventHandler += c => connected.Add(c);
                a.ConnectExtendedEventHandler += (info, port) => reportedPort = port;
                a.OnUpdatedLicenseEventHandler += u => licenceUpdated.Add(u);
                // The name "Login" passed here reappears later as the folder
                // ||System|Installed|Login in another client's application list.
                a.StartupBackbone(false, true, Assembly.GetExecutingAssembly(), "CE011657-3479-427e-B53D-D8D841452395", "Login", "6", string.Empty, string.Empty, Environment.UserName);
                return a;
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => connected.Count == 1));

            // The connect steps arrive in the order Connecting, Validating, Success. The port
            // reported by ConnectExtendedEventHandler is the fixture server's.
            Assert.Equal(new[] { ConnectStatusNotification.Connecting, ConnectStatusNotification.Validating, ConnectStatusNotification.Success }, _Fixture.On(() => steps.ToArray()));
            Assert.True(connected[0]);
            Assert.Equal(_Fixture.Server.Port, reportedPort);
            Assert.Equal(true, _Fixture.On(() => administrator.LocalServer.IsDataServerSqlConnected));
            // The fixture's server has SQL connected but no licence, so LicInfo stays null and the
            // licence update below reports false exactly once.
            Assert.Equal(false, _Fixture.On(() => administrator.LocalServer.IsLicensed));
            Assert.Null(administrator.LicInfo);

            // The folder of the application joins the applications list of another client.
            var other = _Fixture.Connect();
            Assert.Contains("||System|Installed|Login", _Fixture.On(() => other.GetDynamicList(IdTypeConstant.AllApplications).DataFolders.Select(f => f.FullPath).ToList()));

            _Fixture.On(() => administrator.UpdateLicenseAtDataServer("127.0.0.1", "daltemex.ds"));
            Assert.Equal(new[] { false }, licenceUpdated);

            // Disconnecting the administrator's connection clears the SQL flag, and the test waits
            // for that before disposing.
            _Fixture.On(() => administrator.Connection.Disconnect());
            DataServerFixture.WaitFor(() => _Fixture.On(() => administrator.LocalServer.IsDataServerSqlConnected == false));
            _Fixture.On(() => administrator.Dispose());
        }

        [Fact]
        public void ProxyAgentSetup_NoServer_CouldNotTcp()
        {
            // DALTEMEX_DATASERVER_PORT points the setup at port 1. ProxyAgentSetup is expected to
            // stop at the TCP step there.
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", "1");
            var status = _Fixture.On(() =>
            {
                var a = new TelvidorBackboneAdministrator();
                a.ProxyStartup(Assembly.GetExecutingAssembly());
                var result = a.ProxyAgentSetup();
                a.Dispose();
                return result;
            });
            Assert.Equal(ConnectAttemptStatus.STATUS_COULD_NOT_TCP, status);
        }
    }
}
