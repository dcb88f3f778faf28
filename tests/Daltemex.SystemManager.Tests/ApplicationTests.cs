/*
 * Checks what the System Manager does to a listed application through two connections: one
 * connects as a player application and the other as the Studio that lists and commands it.
 * StartPlayer connects with the player application's guid, name and version and publishes a
 * Settings folder with an empty Deployments item under its remote folder. ListPlayer waits until
 * the Studio has resolved that item's path, builds a MoxieFolderItem on the player's folder and
 * returns only once the item raised its Deployments property. Commands, deployments, removal and
 * metadata changes are then observed on the other connection; DeploymentItem's settings are
 * static, so each test sets them just before use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.IdType.IdTypeConstants;
using Xunit;

namespace Daltemex.SystemManager.Tests
{
    /// <summary>
    /// What the System Manager does to the applications it lists (MoxieFolderItem, one per application folder): the
    /// remote commands and the deployment a player is sent, the application removed, and the custom metadata columns
    /// following the applications' metadata; a second connection plays the player.
    /// </summary>
    public sealed class ApplicationTests : IDisposable
    {
        /// <summary>
        /// Also the folder name under ||System|Installed| that the Studio looks the player up by.
        /// </summary>
        private const string PlayerName = "Lobby Player";

        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        private BackboneConnection StartPlayer()
        {
            var player = _Fixture.Connect(new Guid(KnownMoxieFullTrustApps.PlayerApplicationGuid), PlayerName, new Version(6, 0));
            _Fixture.On(() =>
            {
                // The Deployments item starts empty; the deployment test polls until the Studio's
                // deployment fills it.
                var settings = player.AppendPublishFolder(player.ApplicationRemoteFolder, "Settings");
                player.AppendPublishItem(settings, new BackboneDataItem("Deployments", string.Empty, BackboneDataType.StringDataType));
            });
            return player;
        }

        /// <summary>The System Manager's item of the player, once it found the player's items.</summary>
        private MoxieFolderItem ListPlayer(BackboneConnection studio)
        {
            var path = "||System|Installed|" + PlayerName;
            // A path stays stranded until the connection has resolved it, so this waits for the
            // player's Deployments item to reach the Studio.
            DataServerFixture.WaitFor(() => _Fixture.On(() => studio.PathIsInStrandedPaths(path + "|Settings|Deployments")) == false);
            // Set once the item reports its Deployments property, i.e. it has read the player's
            // settings.
            var found = new ManualResetEvent(false);
            var item = _Fixture.On(() =>
            {
                var folder = (BackboneDataFolder)studio[path];
                var app = new MoxieFolderItem(folder, studio, KnownMoxieFullTrustApps.GetApplicationTypeFromGuid(KnownMoxieFullTrustApps.PlayerApplicationGuid), 0, 10);
                app.PropertyChanged += (s, e) => { if (e.PropertyName == "Deployments") found.Set(); };
                return app;
            });
            // A 20-second bound turns a missing notification into a failed assertion rather than a
            // hang.
            Assert.True(found.WaitOne(TimeSpan.FromSeconds(20)));
            return item;
        }

        [Fact]
        public void AConnectedPlayer_IsListedAsAPlayerApplication()
        {
            StartPlayer();
            var studio = _Fixture.Connect();
            var applications = _Fixture.On(() => studio.GetDynamicList(IdTypeConstant.Applications));

            // The player's folder must show up in the Studio's Applications list before its
            // metadata is read.
            DataServerFixture.WaitFor(() => _Fixture.On(() => applications.DataFolders.Cast<BackboneDataFolder>().Any(f => f.Name == PlayerName)));

            // SystemModule (WPF) reads the kind so (GetFolderKnownApplicationType, IsFolderValidType).
            var folder = _Fixture.On(() => applications.DataFolders.Cast<BackboneDataFolder>().Single(f => f.Name == PlayerName));
            var kind = folder.SystemMetadata[BackboneConnection.ApplicationTypeMetadataName].Value;
            Assert.Equal(new Guid(KnownMoxieFullTrustApps.PlayerApplicationGuid), kind);
            // The player guid maps to SignClient, whose display string is "Player".
            Assert.Equal(KnownMoxieFullTrustApps.KnownMoxieApp.SignClient, KnownMoxieFullTrustApps.GetApplicationTypeFromGuid(kind.ToString()));
            Assert.Equal("Player", KnownMoxieFullTrustApps.GetMoxieKnowAppString(KnownMoxieFullTrustApps.KnownMoxieApp.SignClient));
        }

        [Fact]
        public void APlayer_IsSentItsRemoteCommands_AndItsDeployment()
        {
            var player = StartPlayer();
            var studio = _Fixture.Connect();
            var app = ListPlayer(studio);
            // Locked because the command handler fills it while the polling below reads it.
            var received = new List<CommandReceivedEventArgs>();
            _Fixture.On(() => player.CommandReceived += (s, e) => { lock (received) received.Add(e); });
            Assert.Equal(KnownMoxieFullTrustApps.KnownMoxieApp.SignClient, app.ApplicationId);

            _Fixture.On(() =>
            {
                // Three calls, expected in this order: Restart sends PlayerRestart,
                // MonitorCommand(false) sends ScreenOff, PurgeCache sends PurgeCache.
                app.Restart();
                app.MonitorCommand(false);
                app.PurgeCache();
                DeploymentItem.DeployItemPath = "||Data|Deployments|Player 6.1.msi";
                DeploymentItem.DeployArgs = "LAUNCHRDC=\"1\"";
                DeploymentItem.DeployUser = "installer";
                DeploymentItem.DeployDomain = "LOBBY";
                DeploymentItem.DeployData = "secret";
                // The last argument true asks for credentials; the return value is the number of
                // players deployed to, here one.
                Assert.Equal(1, DeploymentItem.DeployToSelectedPlayers(new[] { app }, new List<MoxieFolderItem> { app }, true));
            });

            DataServerFixture.WaitFor(() => { lock (received) return received.Count == 3; });
            Assert.Equal(new[] { MoxieFolderItem.PlayerCommands.PlayerRestart, MoxieFolderItem.PlayerCommands.ScreenOff, MoxieFolderItem.PlayerCommands.PurgeCache },
                received.Select(r => (MoxieFolderItem.PlayerCommands)r.CommandDataType).ToArray());
            var deployments = _Fixture.On(() => (BackboneDataItem)player[player.ApplicationRemoteFolderLocator + "|Settings|Deployments"]);
            DataServerFixture.WaitFor(() => !string.IsNullOrEmpty(_Fixture.On(() => deployments.Value as string)));
            var deployment = XElement.Parse((string)deployments.Value);
            Assert.Equal("||Data|Deployments|Player 6.1.msi", (string)deployment.Attribute("path"));
            Assert.Equal("installer", (string)deployment.Attribute("user"));
            // With credentials requested the XML carries the user and useCredentials true.
            Assert.True((bool)deployment.Attribute("useCredentials"));
        }

        [Fact]
        public void ADeploymentWithoutCredentials_CarriesNone()
        {
            DeploymentItem.DeployItemPath = "||Data|Deployments|Player.msi";
            DeploymentItem.DeployUser = "installer";
            DeploymentItem.DeployData = "secret";
            // With false, neither user nor data is written even though both are set above.
            var deployment = XElement.Parse(DeploymentItem.GetDeploymentXml(Guid.NewGuid(), false));
            Assert.Null(deployment.Attribute("user"));
            Assert.Null(deployment.Attribute("data"));
            // An empty selection deploys to no player and returns 0.
            Assert.Equal(0, DeploymentItem.DeployToSelectedPlayers(new MoxieFolderItem[0], new List<MoxieFolderItem>(), false));
        }

        [Fact]
        public void ARemovedApplication_LeavesTheDataServer_AndTheRemovalIsToldWithItsUserState()
        {
            var player = StartPlayer();
            var studio = _Fixture.Connect();
            var path = "||System|Installed|" + PlayerName;
            DataServerFixture.WaitFor(() => _Fixture.On(() => studio.PathIsInStrandedPaths(path)) == false);
            var key = Guid.NewGuid();
            object userState = null;
            // Preset to a non-null exception so Assert.Null proves the completion handler replaced
            // it.
            Exception error = new Exception();
            var completed = new ManualResetEvent(false);

            _Fixture.On(() =>
            {
                studio.RemoveApplicationCompleted += (s, e) => { userState = e.UserState; error = e.OperationError; completed.Set(); };
                // The key is passed as user state and comes back on the asynchronous completion
                // event.
                studio.RemoveApplication((BackboneDataFolder)studio[path], key);
            });

            Assert.True(completed.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.Equal(key, userState);
            Assert.Null(error);
            // The player's own connection eventually loses the path, so the folder left the data
            // server.
            DataServerFixture.WaitFor(() => _Fixture.On(() => player.PathIsInStrandedPaths(path)));
            completed.Reset();
            // A folder the data server does not know still completes through the event, with an
            // ArgumentException as its error instead of a throw.
            _Fixture.On(() => studio.RemoveApplication(new BackboneDataFolder("Gone"), key));
            Assert.True(completed.WaitOne(TimeSpan.FromSeconds(20)));
            Assert.IsType<ArgumentException>(error);
        }

        [Fact]
        public void AMetadataFieldAnotherClientAdds_IsToldToTheColumns()
        {
            var player = StartPlayer();
            var studio = _Fixture.Connect();
            var path = "||System|Installed|" + PlayerName;
            DataServerFixture.WaitFor(() => _Fixture.On(() => studio.PathIsInStrandedPaths(path)) == false);
            var changes = new List<NotifyCollectionChangedEventArgs>();
            // Watches the Studio's copy of the folder's user metadata while the player changes its
            // own.
            _Fixture.On(() => ((BackboneDataFolder)studio[path]).UserMetadata.CollectionChanged += (s, e) => { lock (changes) changes.Add(e); });

            _Fixture.On(() => player.ApplicationRemoteFolder.UserMetadata.Add("Region", new MetaDataField("Region", "West")));
            DataServerFixture.WaitFor(() => { lock (changes) return changes.Count == 1; });
            _Fixture.On(() => player.ApplicationRemoteFolder.UserMetadata.Remove("Region"));
            DataServerFixture.WaitFor(() => { lock (changes) return changes.Count == 2; });

            Assert.Equal(NotifyCollectionChangedAction.Add, changes[0].Action);
            // NewItems holds key/value pairs of field name and field.
            Assert.Equal("Region", ((KeyValuePair<string, MetaDataField>)changes[0].NewItems[0]).Key);
            Assert.Equal(NotifyCollectionChangedAction.Remove, changes[1].Action);
            var metadata = new MetaDataDictionary { { "Region", new MetaDataField("Region", "West") }, { "Floor", new MetaDataField("Floor", 2, BackboneDataType.IntegerDataType) } };
            // The friendly string orders fields by name and joins name=value pairs with "; ", so
            // Floor comes first though Region was added first.
            Assert.Equal("Floor=2; Region=West", metadata.ToFriendlyString());
        }
    }
}
