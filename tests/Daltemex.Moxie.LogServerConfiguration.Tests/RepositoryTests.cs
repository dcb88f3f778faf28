/*
 * Drives the configuration wizard's repository and the log server's broker together in one
 * process. Each request goes to broker.ProcessClientRequest as an integer key and a value, and
 * each reply is passed by reflection to the repository's private message handler. A data server on
 * a loopback port holds the running configuration, which the broker fetches once it is started;
 * environment variables point the broker at that server and at a local cache. The first test runs
 * the whole cycle: an early request, retrieval, loading into the options, edits, saving, and
 * reading the saved copy back from the registry. The second test checks the wizard's client
 * endpoint settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel.Configuration;
using System.Threading;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Repository;
using Daltemex.Moxie.ContentLogging.Configuration.ViewModels;
using Daltemex.Moxie.LogServer;
using Daltemex.Moxie.NamedPipes;
using DataServerStandIn;
using Xunit;

/// <summary>
/// The wizard's repository and the log server's broker as the pipe joins them: WCF named pipes do not connect
/// under Mono, so each request the repository's state names is handed to the broker's ProcessClientRequest and
/// its answer to the repository's message handling, as 014's client would hand it on.
/// </summary>
public class RepositoryTests : IDisposable
{
    /// <summary>
    /// The name passed to LoadConfigFromRegistry when reading back what the broker saved.
    /// </summary>
    private const string ServiceName = "Daltemex Moxie Log Server";
    /// <summary>
    /// The path is not created here; the registry, the server store and the caches all live under
    /// it, and Dispose removes it, ignoring an IOException.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "logserver-wizard-" + Guid.NewGuid().ToString("N"));

    public RepositoryTests()
    {
        // Moves the Mono registry into this test's folder, so the configuration the broker saves
        // is removed along with the folder.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_Folder, "registry"));
        ConfigOptions.ConfigurationOptions = null;
    }

    public void Dispose()
    {
        ConfigOptions.ConfigurationOptions = null;
        try { Directory.Delete(_Folder, true); } catch (IOException) { }
    }

    private static IPCMessageData Ask(LogServerBroker broker, LogServerRepositoryState request, string value = "")
    {
        // The request's state enum travels as the integer Key, with an optional Value such as new
        // configuration text.
        return broker.ProcessClientRequest(new IPCMessageData { Key = (int)request, Value = value });
    }

    private static void Receive(MoxieLogServerConfigRepositoryService repository, IPCMessageData answer)
    {
        // Calls the private handler for server messages by name with a null sender, as a reply
        // arriving over the pipe would; renaming that method breaks this test at run time, not at
        // compile time.
        typeof(MoxieLogServerConfigRepositoryService).GetMethod("_ConnectionToLogServerService_ServerMessageReceived", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(repository, new object[] { null, new EventArgs<IPCMessageData>(answer) });
    }

    [Fact]
    public void TheWizardReadsTheRunningLogServersConfigurationAndSavesItsChanges()
    {
        var store = new FileStore(Path.Combine(_Folder, "server"));
        // With port 0 the server takes a free port, which is read back from server.Port below.
        var server = new StandInServer(store, IPAddress.Loopback, 0);
        server.Start();
        Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_NAME", "127.0.0.1");
        Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", server.Port.ToString());
        Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", Path.Combine(_Folder, "localcache"));
        // Reads the configuration file from the working directory and replaces its PASSWORD text
        // with 'secret' encrypted.
        var running = File.ReadAllText("LogServerConfiguration.xml").Replace("PASSWORD", ConfigurationHelpers.EncryptPassword("secret"));
        // Each parent folder is created in turn before the item is stored under Settings.
        foreach (var folder in new[] { "||System", "||System|Installed", "||System|Installed|Log Server", "||System|Installed|Log Server|Settings" })
        {
            store.MakeFolder(FileStore.Names(folder));
        }
        store.PutItem(FileStore.Names("||System|Installed|Log Server|Settings|Configuration"), 1, running);

        var repository = new MoxieLogServerConfigRepositoryService();
        var states = new List<string>();
        // Records every state the repository reports, so the test can check the latest one after
        // each reply.
        repository.RepositoryServiceStateChanged += (sender, e) => states.Add(e.State);
        var broker = new LogServerBroker("Log Server");

        // Before the log server has its configuration, the first request (which also stops log processing)
        // is told to wait: the wizard stays on retrieval.
        Receive(repository, Ask(broker, LogServerRepositoryState.GetLogServerStateAndShutdownLogProcessing));
        // The broker has not been started, so its reply moves the repository to
        // RetrieveCurrentLogServerConfiguration and nothing is retrieved.
        Assert.Equal(new[] { "RetrieveCurrentLogServerConfiguration" }, states);
        Assert.Null(repository.RawLogServerConfiguration);

        try
        {
            // Once started, the broker fetches the configuration from the data server; until it
            // has it, the broker answers WaitingForConfig.
            broker.Start();
            IPCMessageData answer = null;
            var end = DateTime.UtcNow.AddSeconds(40);
            // Polls every 100 ms for up to 40 seconds; the assignment inside the condition keeps
            // the last answer, the one that is not waiting, for the repository.
            while ((answer = Ask(broker, LogServerRepositoryState.RetrieveCurrentLogServerConfiguration)).Value == "WaitingForConfig")
            {
                Assert.True(DateTime.UtcNow < end, "The log server did not get its configuration in time.");
                Thread.Sleep(100);
            }
            Receive(repository, answer);
            Assert.Equal("LogServerConfigurationRetrievalComplete", states[states.Count - 1]);
            // The repository keeps the raw text exactly as it was stored on the data server.
            Assert.Equal(running, repository.RawLogServerConfiguration);

            // The controller loads the retrieved configuration into the wizard's options.
            ILogServerConfiguration retrieved;
            string[] errors;
            Assert.True(ModelUtilities.TryGetLogServerConfiguration(ModelUtilities.GetSerializerService(), repository.RawLogServerConfiguration, out retrieved, out errors));
            var options = ConfigOptions.ConfigurationOptions;
            ModelUtilities.ReverseAdapter(retrieved, options);
            Assert.Equal("127.0.0.1", options.LogServerName);
            // These values come from the configuration file, apart from the password, which comes
            // back decrypted as 'secret'.
            Assert.Equal(8081, options.LogServerHttpPort);
            Assert.Equal("/tmp/MoxieLogServerCache", options.LogServerCacheLocation);
            Assert.Equal("MoxieStage2", options.Stage2DatabaseName);
            Assert.Equal("moxie", options.SqlServerUserNameForGenOperations);
            Assert.Equal("secret", options.SqlServerPasswordForGenOperations);
            Assert.False(options.UseWindowsAuthenticationForGenOperations);

            // The pages change it; Finish sends it and the log server saves it and acknowledges.
            options.LogServerCacheLocation = Path.Combine(_Folder, "cache");
            options.LogServerHttpPort = 8082;
            // NewRawConfiguration builds the text from the edited shared options, and that text is
            // what gets sent.
            var updated = new LogServerConfigurationSaveViewModel().NewRawConfiguration;
            // The new text goes as the request's Value; the broker saves it and replies with the
            // completion state.
            Receive(repository, Ask(broker, LogServerRepositoryState.UpdateConfigurationToLogServer, updated));
            Assert.Equal("UpdateConfigurationComplete", states[states.Count - 1]);

            // Reads what the broker saved to the redirected registry under ServiceName.
            var saved = ConfigurationHelpers.ExtractConfiguration(ConfigurationHelpers.LoadConfigFromRegistry(ServiceName));
            Assert.Equal(Path.Combine(_Folder, "cache"), saved.Cache.CacheLocation);
            Assert.Equal(8082, saved.Communication.HttpPort);
            Assert.Equal("secret", saved.LogDatabase.EncryptedPassword);
            // Fields that were not edited keep their retrieved values, e.g. the log database name.
            Assert.Equal("MoxieLog", saved.LogDatabase.DatabaseName);
        }
        finally
        {
            // Stopped in the finally block so a failed assertion leaves neither the broker nor the
            // server running.
            broker.Stop();
            server.Stop();
        }
    }

    [Fact]
    public void TheWizardsPipeClientFindsTheLogServersEndpointInTheWizardsConfiguration()
    {
        // 014's client reads the running program's configuration: here the wizard's own .exe.config.
        var configuration = ConfigurationManager.OpenExeConfiguration(typeof(MoxieLogServerConfigRepositoryService).Assembly.Location);
        // Checks the first client endpoint in that file: its pipe address, its binding and the IPC
        // message contract.
        var endpoint = ServiceModelSectionGroup.GetSectionGroup(configuration).Client.Endpoints[0];
        Assert.Equal(new Uri("net.pipe://localhost/DaltemexMoxieLogServer"), endpoint.Address);
        Assert.Equal("netNamedPipeBinding", endpoint.Binding);
        Assert.Equal(typeof(IIPCMessageService).FullName, endpoint.Contract);
    }
}
