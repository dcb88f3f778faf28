namespace Daltemex.ClientLoggingAgent {
    using Daltemex.Moxie.ContentLogging.Configuration;
    using Daltemex.Moxie.NamedPipes;
    using System;

    /// <summary>
    /// Interface used by the configuration helper service
    /// </summary>
    /// <remarks>
    /// keeps track of the configuration, save/load, send to remote monitor,etc.,
    /// </remarks>
    public interface IConfigurationHelperService : IDisposable {
        #region properties

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        IClientLogServerConfiguration Configuration { get; }

        /// <summary>
        /// Gets the new configuration.
        /// </summary>
        /// <value>The new configuration.</value>
        IClientLogServerConfiguration SwitchConfiguration { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has configuration.
        /// </summary>
        /// <value><c>true</c> if this instance has configuration; otherwise, <c>false</c>.</value>
        bool HasConfig { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is switching LogServers.
        /// </summary>
        /// <value><c>true</c> if this instance is switching LogServers; otherwise, <c>false</c>.</value>
        bool SwitchingLogServers { get; }

        #endregion

        #region events

        /// <summary>
        /// Called when [configuration changed].
        /// </summary>
        event EventHandler ConfigurationChangedEvent;

        /// <summary>
        /// Status event
        /// </summary>
        event EventHandler<Daltemex.Moxie.NamedPipes.EventArgs<IPCMessageData>> StatusEvent;

        #endregion

        #region methods

        /// <summary>
        /// Shutdown the service
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Starts this instance.
        /// </summary>
        void Start();

        /// <summary>
        /// Tries to load the configuration from the configXml string
        /// </summary>
        /// <param name="configXml">configuration in xml format</param>
        /// <param name="saveIt">if set to <c>true</c> [save it].</param>
        void TryToLoadConfigFromString(string configXml, bool saveIt);

        /// <summary>
        /// Sends the configuration to monitor.
        /// </summary>
        void SendConfigToMonitor();

        /// <summary>
        /// Sends the switching configuration to monitor.
        /// </summary>
        void SendSwitchingConfigToMonitor();

        /// <summary>
        /// Sets the name pipe server.
        /// </summary>
        /// <param name="namedPipesServer">The name pipe server.</param>
        void SetNamedPipeServer(Daltemex.Moxie.NamedPipes.NamedPipesServer namedPipesServer);

        /// <summary>
        /// Performs the log server switch.
        /// </summary>
        void PerformLogServerSwitch();
        #endregion
    }
}
