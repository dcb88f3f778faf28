/*
 * Drives the System Manager option models against a data-server fixture. One connection writes
 * settings through PassPhraseViewModel, DataPipeSettings or the logging configuration monitor. A
 * second connection, with fresh objects, reads them back to show they reached the server and are
 * not just the writer's in-memory state. Most calls into the models run inside _Fixture.On, and
 * assertions on values already fetched run outside it. xunit builds a new class instance per test,
 * so each test has its own fixture, which Dispose tears down.
 */
using System;
using System.Linq;
using System.Threading;
using Daltemex.Common.Backbone.X509Certificates;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.SystemManager.DataPipeSetting;
using Xunit;

namespace Daltemex.SystemManager.Tests
{
    /// <summary>
    /// The module options' settings kept on the data server: pass phrases, the global and local data-pipe settings with
    /// their client certificate, and the client logging agents' default configuration.
    /// </summary>
    public sealed class OptionsTests : IDisposable
    {
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        [Fact]
        public void PassPhrases_AddedAndApplied_AreTheDataServers_AndCancelDropsUnappliedOnes()
        {
            var studio = _Fixture.Connect();
            var model = _Fixture.On(() => new PassPhraseViewModel(new PassPhraseProviderData(studio)));
            // selected starts at -1, so the assertion below proves that SelectedIndexChanged
            // really fired.
            int selected = -1;
            _Fixture.On(() =>
            {
                model.SelectedIndexChanged += (s, e) => selected = e.SelectedIndex;
                // After tango and then alpha are added, index 0 holds alpha and alpha is the
                // selected item: the list is ordered by pass phrase.
                model.AddPassPhrase(new PassPhraseData("tango", "Lobby players"));
                model.AddPassPhrase(new PassPhraseData("alpha", "Studios"));
                Assert.Equal(0, selected);
                Assert.Equal("alpha", model.SelectedItem.PassPhrase);
                // Save applies alpha and tango. zulu is added afterwards and Cancel drops it, so
                // both the model and a second connection list only alpha and tango.
                model.SaveCommand.Execute(null);
                model.AddPassPhrase(new PassPhraseData("zulu", "not applied"));
                model.CancelCommand.Execute(null);
            });

            Assert.Equal(new[] { "alpha", "tango" }, model.PassPhrases.Select(p => p.PassPhrase));
            var other = _Fixture.Connect();
            var read = _Fixture.On(() => new PassPhraseProviderData(other).GetDefaultPassPhrases().ToList());
            Assert.Equal(new[] { "alpha", "tango" }, read.Select(p => p.PassPhrase));
            // read[1] is tango, whose comment was Lobby players.
            Assert.Equal("Lobby players", read[1].Comments);

            _Fixture.On(() =>
            {
                // Delete cannot run while nothing is in SelectedItems. Once alpha is selected it
                // runs, and Save then leaves only tango on the server.
                Assert.False(model.DeletePassPhrasesCommand.CanExecute(null));
                model.SelectedItems = model.PassPhrases.Where(p => p.PassPhrase == "alpha").ToList();
                model.DeletePassPhrasesCommand.Execute(null);
                model.SaveCommand.Execute(null);
            });
            Assert.Equal(new[] { "tango" }, _Fixture.On(() => new PassPhraseProviderData(other).GetDefaultPassPhrases().Select(p => p.PassPhrase).ToList()));
        }

        [Fact]
        public void DataPipeSettings_AreKeptInTheirDeploymentsFolder_WithTheClientCertificate()
        {
            var studio = _Fixture.Connect();
            // The certificate is stored as the XML of this record, made by
            // CertificateRecordSerializer.GetXmlString.
            var record = new CertificateRecord { StoreType = SupportedCertStoreType.LocalMachine, StoreName = "My", CertSubjectName = "CN=Lobby", CertSha1Thumbprint = "AB12" };
            _Fixture.On(() =>
            {
                var global = new DataPipeSettings(studio, DataPipeDeploymentType.GlobalSettings);
                global.Refresh();
                // The options page applies its fields through their bindings, the certificate as its record.
                global.UseDataPipe = true;
                global.UseSecuredDataPipe = true;
                global.ClientIdentifier = "Studio 1";
                global.PrimaryAddress = "127.0.0.1";
                global.PrimaryPort = "9091";
                global.DataItemClientCertificate.Value = CertificateRecordSerializer.GetXmlString(record);
                var local = new DataPipeSettings(studio, DataPipeDeploymentType.LocalSettings);
                local.Refresh();
                // The local settings are written through SaveSettings with port 9092 and read back
                // from the Local DataPipe folder.
                local.SaveSettings(false, "Local", "127.0.0.1", "9092", false, string.Empty, string.Empty, "Open", string.Empty);
            });

            // A new connection with a new DataPipeSettings makes the reads come from the server,
            // not from the objects that wrote them.
            var other = _Fixture.Connect();
            var settings = _Fixture.On(() =>
            {
                var s = new DataPipeSettings(other, DataPipeDeploymentType.GlobalSettings);
                s.Refresh();
                return s;
            });
            Assert.Equal("9091", settings.DataItemPrimaryPort.Value);
            // UseDataPipe = true reads back through the DP3 item as the string True; no secondary
            // address was set, so UseSecondary is false.
            Assert.Equal(bool.TrueString, settings.DataItemUseDP3.Value);
            Assert.True(settings.UseSecuredDataPipe);
            Assert.Equal("Studio 1", settings.ClientIdentifier);
            Assert.False(settings.UseSecondary);
            Assert.Equal("CN=Lobby", settings.ClientCertificateVM.SubjectName);
            Assert.Equal("LocalMachine", settings.ClientCertificateVM.StoreType);
            // The global settings live under ||System|Global Defaults|DataPipe, and the local ones
            // under Local DataPipe.
            Assert.Equal("||System|Global Defaults|DataPipe|Primary Port", settings.DataItemPrimaryPort.Pointer.FullPath);
            Assert.Equal("9092", _Fixture.On(() => ((BackboneDataItem)other["||System|Global Defaults|Local DataPipe|Primary Port"]).Value));
        }

        [Fact]
        public void SavingDataPipeSettings_WhenTheDataServerIsGone_Throws()
        {
            var studio = _Fixture.Connect();
            var local = _Fixture.On(() =>
            {
                var s = new DataPipeSettings(studio, DataPipeDeploymentType.LocalSettings);
                s.Refresh();
                return s;
            });
            // The server is stopped and the test waits until the connection reports it has
            // dropped. SaveSettings then throws InvalidOperationException with a
            // DataServerException inside.
            _Fixture.Server.Stop();
            DataServerFixture.WaitFor(() => !studio.IsConnected);

            var error = Assert.Throws<InvalidOperationException>(() => _Fixture.On(() => local.SaveSettings(true, "Local", "127.0.0.1", "9093", false, string.Empty, string.Empty, "Open", string.Empty)));
            Assert.IsType<DataServerException>(error.InnerException);
        }

        [Fact]
        public void ACertificateRecord_IsReadBack_AndAnUnknownStoreTypeIsRefused()
        {
            var record = new CertificateRecord { StoreType = SupportedCertStoreType.CurrentUser, StoreName = "My", CertSubjectName = "CN=Desk", CertSha1Thumbprint = "CD34" };
            // A record comes back intact from its XML, and null becomes XML that reads back as
            // null. An unknown StoreType or a root element other than CertificateRecord gives
            // FormatException.
            var read = CertificateRecordSerializer.GetRecord(CertificateRecordSerializer.GetXmlString(record));
            Assert.Equal(SupportedCertStoreType.CurrentUser, read.StoreType);
            Assert.Equal("CD34", read.CertSha1Thumbprint);
            Assert.Null(CertificateRecordSerializer.GetRecord(CertificateRecordSerializer.GetXmlString(null)));
            Assert.Throws<FormatException>(() => CertificateRecordSerializer.GetRecord("<CertificateRecord StoreType=\"Elsewhere\" />"));
            Assert.Throws<FormatException>(() => CertificateRecordSerializer.GetRecord("<Certificate />"));
        }

        [Fact]
        public void TheLogConfigurationApplied_IsTheOneTheLogServerAndOtherStudiosRead()
        {
            var studio = _Fixture.Connect();
            var monitor = _Fixture.On(() => studio.LoggingConfigurationMonitor);
            // Before any configuration is applied, the monitor reports none available.
            Assert.False(monitor.IsConfigurationAvalible);
            // MinDiskSpace, FrequencyOfContainers and DefaultLogServerPath come back on the other
            // studio as MinimumFreeDiskPercent, ContainerPackageFrequency and
            // DefaultLogServerPath.
            var shim = new ConfigurationShim { MinDiskSpace = 25, FrequencyOfContainers = TimeSpan.FromMinutes(2), DefaultLogServerPath = "||System|Installed|Log Server" };

            _Fixture.On(() => monitor.UpdateConfig(shim));

            var other = _Fixture.Connect();
            // The change handler is attached before the second update, so the update to 40 sets
            // the event.
            var changed = new ManualResetEvent(false);
            var otherMonitor = _Fixture.On(() =>
            {
                var m = other.LoggingConfigurationMonitor;
                m.ClientLogAgentConfigurationChanged += (s, e) => changed.Set();
                return m;
            });
            DataServerFixture.WaitFor(() => _Fixture.On(() => otherMonitor.IsConfigurationAvalible));
            var configuration = otherMonitor.CurrentClientLoggingAgentConfiguration;
            Assert.Equal(25, configuration.MinimumFreeDiskPercent);
            Assert.Equal(TimeSpan.FromMinutes(2), configuration.ContainerPackageFrequency);
            Assert.Equal("||System|Installed|Log Server", configuration.DefaultLogServerPath);

            shim.MinDiskSpace = 40;
            _Fixture.On(() => monitor.UpdateConfig(shim));
            // Allows 20 seconds for the change event, then polls until the other monitor's
            // configuration reads 40.
            Assert.True(changed.WaitOne(TimeSpan.FromSeconds(20)));
            DataServerFixture.WaitFor(() => _Fixture.On(() => otherMonitor.CurrentClientLoggingAgentConfiguration.MinimumFreeDiskPercent) == 40);
        }
    }
}
