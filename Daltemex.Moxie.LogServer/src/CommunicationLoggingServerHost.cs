using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Web;

using Daltemex.Common.IO.Watching;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.Communications.Server;
using Daltemex.Moxie.ContentLogging.Configuration;
using _CommSvr = Daltemex.Moxie.ContentLogging.Communications.Server;


namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// A communication logger service host.
    /// Hosts the web service through which client agents communicate with the log server,
    /// either on a plain HTTP endpoint or on a secure endpoint, depending on the configured protocol.
    /// </summary>
    public class CommunicationLoggingServerHost : ICommunicationLoggingServerHost
    {
        #region private members

        // this is the web service host to host the WCF WebService which client agent communicates with log server through
        private WebServiceHost _WebServiceHost;
        // this is the communication logger service that handles all client agent requests for logging media, proof of play
        private CommunicationLoggerService _CommLoggerService;
        private IStorageSpaceWatcherService _StorageSpaceMonitor;
        private bool _IsStarted;
        private ILogServerCacheConfiguration _CurrentCacheConfig;
        private ILogServerCommunicationConfiguration _CurrentCommConfig;

        #endregion

        #region public members

        public bool IsStarted
        {
            get { return _IsStarted; }
        }

        #endregion

        #region private constants
        /// <summary>
        /// Interval between free-space checks, passed to every space watcher this host creates,
        /// including replacements made by UpdateConfiguration.
        /// </summary>
        TimeSpan _SpaceCheckTimeDelay = new TimeSpan(0, 0, 0, 30);
        #endregion

        #region ctors

        /// <summary>
        /// The default ctor. It is not really used, need to provide the service configuration
        /// </summary>
        private CommunicationLoggingServerHost()
        {
        }

        /// <summary>
        /// a ctor for the host
        /// </summary>
        /// <param name="cacheConfig">configuration for the cache</param>
        /// <param name="communicationConfig">configuration for the server communication</param>
        public CommunicationLoggingServerHost(ILogServerCacheConfiguration cacheConfig, ILogServerCommunicationConfiguration communicationConfig)
        {
            // Validation runs before the fields are assigned, so a null argument leaves no
            // half-built host. The configs must be stored before CreateWebServiceHost, which reads
            // both fields.
            ValidateConfiguration(cacheConfig, communicationConfig);
            _CurrentCacheConfig = cacheConfig;
            _CurrentCommConfig = communicationConfig;

            // Building the host also creates a space watcher, and that watcher is already started
            // before Startup is called.
            CreateWebServiceHost();
        }

        #endregion

        #region public interface methods

        /// <summary>
        /// Startup
        /// </summary>
        public void Startup()
        {
            StartUpInternal();
        }

        /// <summary>
        /// Shutdown
        /// </summary>
        public void Shutdown()
        {
            ShutdownInternal();
        }

        /// <summary>
        /// update the configuration settings during operation
        /// </summary>
        /// <param name="cacheConfig">The cache configuration.</param>
        /// <param name="communicationConfig">The communication configuration.</param>
        public void UpdateConfiguration(ILogServerCacheConfiguration cacheConfig, ILogServerCommunicationConfiguration communicationConfig)
        {
            UpdateConfigurationInternal(cacheConfig, communicationConfig);
        }

        /// <summary>
        /// gets the current cache config
        /// </summary>
        public ILogServerCacheConfiguration CurrentCacheConfig { get { return _CurrentCacheConfig; } }
        /// <summary>
        /// gets the current comm.config
        /// </summary>
        public ILogServerCommunicationConfiguration CurrentCommunicationConfig { get { return _CurrentCommConfig; } }

        #endregion

        #region private members

        /// <summary>
        /// private Startup method
        /// </summary>
        private void StartUpInternal()
        {
            _IsStarted = true;
            // Opening fails if the host was already closed, because the WebServiceHost is built
            // once in the constructor.
            _WebServiceHost.Open();


            // now startup the watcher service
            if (_StorageSpaceMonitor != null && !_StorageSpaceMonitor.IsStarted)
            {
                // The constructor's watcher is normally already running, so this starts it only
                // after a previous Shutdown stopped it.
                _StorageSpaceMonitor.Startup();
            }
        }

        /// <summary>
        /// private shutdown method
        /// </summary>
        private void ShutdownInternal()
        {
            _IsStarted = false;
            // Builds a server description from the current communication config so the factory can
            // release what it set up for that server, before the host closes.
            CommunicationLogServiceFactory.Shutdown(CommunicationConfigAdapter.CreateCommunicationServer(_CurrentCommConfig));

            // now close WebServiceHost
            _WebServiceHost.Close();


            // now shutdown the watcher service
            if (_StorageSpaceMonitor != null && _StorageSpaceMonitor.IsStarted)
            {
                // This stops only the watcher made in the constructor. A replacement from
                // UpdateConfiguration is held by the service's SpaceMonitor, not by this field.
                _StorageSpaceMonitor.Shutdown();
            }
        }

        /// <summary>
        /// update the configuration during running server
        /// </summary>
        /// <param name="cacheConfig">configuration for the cache</param>
        /// <param name="commConfig">configuration for the server communication</param>
        private void UpdateConfigurationInternal(ILogServerCacheConfiguration cacheConfig, ILogServerCommunicationConfiguration commConfig)
        {
            // Validated before any field changes, so a null argument leaves the current configs in
            // place.
            ValidateConfiguration(cacheConfig, commConfig);

            // only start updating configuration if in the started state
            if (_CommLoggerService == null)
            {
                _CurrentCacheConfig = cacheConfig;
                _CurrentCommConfig = commConfig;
                return;
            }

            // Only a cache location change (case-insensitive) or a new free-disk percent rebuilds
            // the watcher. A new communication config is never stored on this path, and the host
            // is not rebuilt.
            if (String.Compare(_CurrentCacheConfig.CacheLocation, cacheConfig.CacheLocation, StringComparison.OrdinalIgnoreCase) != 0 ||
                _CurrentCacheConfig.MinimumFreeDiskPercent != cacheConfig.MinimumFreeDiskPercent)
            {
                // now create a new space watcher, shutdown an old space watcher and assign this to the communication
                _CurrentCacheConfig = cacheConfig;
                // _CurrentCacheConfig must already hold the new values, since CreateSpaceWatcher
                // reads the drive and percent from that field.
                var watcher = CreateSpaceWatcher();
                if (_CommLoggerService.SpaceMonitor != null)
                {
                    _CommLoggerService.SpaceMonitor.Shutdown();
                }
                watcher.Startup();
                // The service switches to the new watcher only after the old one is shut down.
                _CommLoggerService.SpaceMonitor = watcher;
            }
        }

        /// <summary>
        /// validate configuration sections if enough configuration sections are provided
        /// </summary>
        /// <param name="cacheConfig">configuration for the cache</param>
        /// <param name="commConfig">configuration for the server communication</param>
        private static void ValidateConfiguration(ILogServerCacheConfiguration cacheConfig, ILogServerCommunicationConfiguration commConfig)
        {
            if (cacheConfig == null)
            {
                throw new ArgumentNullException("cacheConfig");
            }
            if (commConfig == null)
            {
                throw new ArgumentNullException("commConfig");
            }
        }

        /// <summary>
        /// Create a space watcher, a communication service and the web service host.
        /// </summary>
        private void CreateWebServiceHost()
        {
            // now create a space watcher service handler
            _StorageSpaceMonitor = CreateSpaceWatcher();

            // create a communication logger service
            _CommLoggerService = new CommunicationLoggerService(_StorageSpaceMonitor);

            // providing the configuration for the Log Server
            _CommLoggerService.LogServerConfig = _CurrentCommConfig;

            // get the appropriate web service host using CommunicationLogServiceFactory,
            if (_CurrentCommConfig.Protocol == LogServerProtocol.Http)
            {
                // Only Http uses the plain host; every other protocol value gets the secure host
                // built from a server description.
                _WebServiceHost = CommunicationLogServiceFactory.GetCommunicationHost(_CurrentCommConfig, _CommLoggerService );
            }
            else
            {
                _WebServiceHost = CommunicationLogServiceFactory.GetCommunicationHostSecure(CommunicationConfigAdapter.CreateCommunicationServer(_CurrentCommConfig), _CommLoggerService );
            }
        }

        /// <summary>
        /// create a space watcher based on configuration
        /// </summary>
        /// <returns>a started space watcher</returns>
        private FileSystemStorageSpaceWatcherService CreateSpaceWatcher()
        {
            // Free space is watched per volume. For example, "D:\Cache\Logs" yields "D:\", and a
            // relative location yields an empty root.
            string drive = Path.GetPathRoot(_CurrentCacheConfig.CacheLocation);
            var watcher = new FileSystemStorageSpaceWatcherService(Properties.Resources.LogServerEventLogSourceName, drive, _CurrentCacheConfig.MinimumFreeDiskPercent, _SpaceCheckTimeDelay);
            // Callers receive a watcher that is already running.
            watcher.Startup();
            return watcher;
        }

  
        #endregion
    }
}
