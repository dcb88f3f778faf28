using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.CommServer;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer.Database;
using Daltemex.Moxie.LogServer.FileSystem;
using Daltemex.Moxie.LogServer.LogProcessing;
using Daltemex.Moxie.LogServer.Properties;
using Daltemex.Moxie.LogServer.Status;

namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// Runs log processing as a unit that can be started, stopped and reconfigured at runtime, and
    /// releases its resources when disposed.
    /// </summary>
    internal interface ILogProcessorService : IDisposable
    {
        #region Properties

        /// <summary>
        /// Property to check the LogProcessorService's running status.
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Get the current configuration.
        /// </summary>
        ILogServerConfiguration CurrentConfiguration { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Startup log server.
        /// </summary>
        void Startup();

        /// <summary>
        /// Shutdown log server.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Dynamically update the log server configuration.
        /// </summary>
        /// <param name="logServerConfiguration"></param>
        void UpdateConfiguration(ILogServerConfiguration logServerConfiguration);

        #endregion
    }
}
