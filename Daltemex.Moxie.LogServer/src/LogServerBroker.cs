/*
 * Runs the log server's control side: Start opens a named-pipe server for a monitoring client,
 * loads the stored configuration, starts a client service on its own dispatcher thread, checks the
 * databases, reconciles cached log files and status records, then starts the log processor and
 * communication host and a ten-second timer that pushes performance counters to connected pipe
 * clients. Pipe requests arrive through ProcessClientRequest, which answers configuration,
 * statistics and time queries and can stop processing or apply a new configuration. Configuration
 * changes reported by the client service are handled on a thread-pool task, which marks the data
 * server as connected and forwards any configuration a pipe client was waiting for. Boolean fields
 * are shared by the caller's thread, the timer thread, the dispatcher thread and tasks, and only
 * the creation and stop of the processor and host are serialized by a lock. Stop must follow
 * Start, and a second Stop is refused and only traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;

using Daltemex.Common.Diagnostics;
using Daltemex.Diagnostics;
using Daltemex.Moxie.ContentLogging.Communications.Server;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer.Database.Monitoring;
using Daltemex.Moxie.LogServer.LogProcessing;
using Daltemex.Moxie.LogServer.Moxie;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.LogServer.Properties;
using Daltemex.Moxie.LogServer.Status.Database;
using Daltemex.Moxie.LogServer.Status.Database.SqlClient;
using Daltemex.Moxie.LogServer.Status.Reconciliation;
using Daltemex.Moxie.NamedPipes;

using Timer = System.Timers.Timer;

namespace Daltemex.Moxie.LogServer
{
	/// <summary>
	/// Passes itself as the host to the NamedPipesServer it creates, and ProcessClientRequest
	/// builds the reply for each pipe request.
	/// </summary>
	public sealed class LogServerBroker : INamedPipesServerHost, IDisposable
	{
        private const string LOGGING_SERVER_COMPONENT_THREAD_NAME = "Logging Server Component Thread";
		/// <summary>
		/// Name given to the STA thread that runs the client service's dispatcher loop, so it can
		/// be told apart in a debugger.
		/// </summary>
		private const string MOXIE_CLIENT_SERVICE_THREAD_NAME = "Moxie Client Service Thread";

		/// <summary>
		/// Fixed identifier passed with the broker name to the MoxieClientService constructor.
		/// </summary>
		private static readonly Guid MoxieClientServiceGuid = new Guid("80C2B798-02EF-4CCF-93D2-BF18042F669D");

        public event EventHandler<Daltemex.Moxie.NamedPipes.EventArgs<IPCMessageData>> ClientRequestAdded;

	    /// <summary>
	    /// Serializes StopLogServerProcessing against SetupCommunicationHost and
	    /// SetupLogFileHandlerService, so a stop cannot interleave with a start and leave a newly
	    /// created service running.
	    /// </summary>
	    private readonly object _StopStartProcessingLock = new object();

        private readonly string _Name;

		private readonly ILogServerStatusRepository _StatusRepository;

		/// <summary>
		/// Created only by SetupCommunicationHost, and shut down by either StopLogServerProcessing
		/// or StopInternal.
		/// </summary>
		private ICommunicationLoggingServerHost _CommLoggingServerHost;

		/// <summary>
		/// Set once the client service reports a logging configuration, and never reset here; until
		/// then a ConfigRequest is answered with WaitingForConfig.
		/// </summary>
		private bool _DataServerConnected;

		/// <summary>
		/// Lets ProcessLogServerConfiguration start services only on its first call; later calls
		/// only forward the config to the pipe client with a restart notice.
		/// </summary>
		private bool _ConfigurationWasInitialized;

		/// <summary>
		/// Records that a pipe client asked for configuration before it was available, so the next
		/// configuration-changed notification pushes a ConfigResponse without being asked.
		/// </summary>
		private bool _ConfigWizardRequestedConfig;

		/// <summary>
		/// Parsed configuration, set from the registry at startup, by
		/// ProcessLogServerConfiguration, or by a pipe ConfigurationUpdate that parses.
		/// </summary>
		private ILogServerConfiguration _CurrentConfiguration;

		/// <summary>
		/// Raw form kept beside the parsed one so it can be passed to the client service or resent
		/// to the pipe client.
		/// </summary>
		private string _CurrentConfigurationString;

		private ILogProcessorService _LogProcessorService;

		private IMoxieClientService _MoxieClientService;

		/// <summary>
		/// Guards SetupMoxieClientService and serves as the already-started check in StartInternal;
		/// it is set before the thread starts and never cleared.
		/// </summary>
		private bool _MoxieClientServiceIsStarted;

		/// <summary>
		/// Signature used to queue the client service's Startup call onto the dispatcher.
		/// </summary>
		private delegate void MoxieClientServiceDelegate();

		private Thread _MoxieClientServiceThread;

		private NamedPipesServer _NamedPipeServer;

		/// <summary>
		/// Ten-second timer whose handler stops it while it runs, so ticks do not overlap.
		/// </summary>
		private Timer _PerformanceCounterUpdates;

		/// <summary>
		/// One-shot request: the next timer tick with a connected pipe client writes the
		/// configuration summary and clears it.
		/// </summary>
		private bool _SendConfigToMonitorRequest;

		/// <summary>
		/// Set once by StopInternal; startup steps, configuration handlers and file reconciliation
		/// check it and skip their work after a stop.
		/// </summary>
		private bool _ShutdownHasBeenCalled;

		/// <summary>
		/// True while StartupLogServerReconcileMethods runs; a configuration handled by
		/// ProcessLogServerConfiguration in that window is recorded but starts no service.
		/// </summary>
		private bool _StartupReconcileUnderway;

		private DateTime _StartTime;

		/// <summary>
		/// Counts timer ticks that find a connected client; every tenth one requests the full
		/// counter set.
		/// </summary>
		private int _PerfSend;

		private IDatabaseConnectionMonitor _StartUpDatabaseMonitor;

		/// <summary>
		/// Set by ConfigRequestWithStopProcessing and never cleared here; once set, the setup
		/// methods create no processor or host and the remaining startup reconciliation steps are
		/// skipped.
		/// </summary>
		private bool _MLSCRequestedStopProcessing;

		/// <summary>
		/// Set by a NewConnection request so the next timer tick requests the full counter set,
		/// then cleared by that tick.
		/// </summary>
		private bool _PrefSendAll;

        /// <summary>
        /// Created in StartInternal and cancelled in StopInternal; its token is passed to both
        /// reconcilers so they can observe a stop.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSource;
        /// <summary>
        /// Defaults to None so the field holds a valid token before Start creates the source.
        /// </summary>
        private CancellationToken _CancellationToken = CancellationToken.None;

        /// <summary>
        /// A null name gives ArgumentNullException and an empty or whitespace name gives
        /// ArgumentException; the start time recorded here is what RunningTime and NewConnection
        /// report, in local time.
        /// </summary>
        public LogServerBroker(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("is empty or white space", "name");
			}

			_Name = name;
			_MoxieClientServiceIsStarted = false;
			_ConfigurationWasInitialized = false;
			_StartTime = DateTime.Now;
		}

		/// <summary>
		/// Releases the token source, timer, log processor, pipe server and startup monitor; unlike
		/// Stop, it does not shut down the client service or the communication host.
		/// </summary>
		public void Dispose()
		{
			if (_CancellationTokenSource != null)
			{
                _CancellationTokenSource.Dispose();
			}

			if (_PerformanceCounterUpdates != null)
			{
				// Stopped and unhooked before disposal so this timer raises no further Elapsed
				// calls.
				_PerformanceCounterUpdates.Stop();
				_PerformanceCounterUpdates.Elapsed -= _PerformanceCounterUpdates_Elapsed;
				_PerformanceCounterUpdates.Dispose();
				_PerformanceCounterUpdates = null;
			}

			if (_LogProcessorService != null)
			{
				_LogProcessorService.Dispose();
			}

			if (_NamedPipeServer != null)
			{
				_NamedPipeServer.Dispose();
			}

			// Does nothing when the startup monitor has already been released.
			StartupDatabaseMonitorShutDown();
		}

		/// <summary>
		/// Dispatches one pipe request on its integer Key; a null message or an unknown key gets a
		/// reply keyed ACK with the value NAK, while statistics and time replies reuse and modify
		/// the incoming message object.
		/// </summary>
		public IPCMessageData ProcessClientRequest(IPCMessageData message)
		{
			if (message != null)
			{
				switch ((LogServerNamedPipeMessage)message.Key)
				{
					case (LogServerNamedPipeMessage.ConfigRequest):
					case (LogServerNamedPipeMessage.ConfigRequestWithStopProcessing):
                        // This is sent when a MLSC process is starting and comm server will want to soon be restarted
                        // so stop processing and forwarding logs.
				        if (message.Key == (int)LogServerNamedPipeMessage.ConfigRequestWithStopProcessing)
				        {
				            StopLogServerProcessing();
				        }

						// For example, a ConfigRequest that arrives before the client service has
						// reported gets WaitingForConfig, and the flag set below makes
						// OnMoxieClientReportingLogConfigurationChanged push the real
						// ConfigResponse later.
						if (_DataServerConnected)
						{
							return new IPCMessageData { Key = (int)LogServerNamedPipeMessage.ConfigResponse, Value = _MoxieClientService.LoggingConfigurationValue };
						}

						_ConfigWizardRequestedConfig = true;

						return new IPCMessageData { Key = (int)LogServerNamedPipeMessage.ConfigResponse, Value = "WaitingForConfig" };

					case (LogServerNamedPipeMessage.RunningStats):
						// A stats request also queues the configuration summary for the next timer
						// tick.
						string performanceCounterData = LogServerPerformanceCounter.GetPerformanceCounterDataAsString(true, false);
						message.Value = performanceCounterData;
						_SendConfigToMonitorRequest = true;
						return message;

					case (LogServerNamedPipeMessage.RunningTime):
						// The dictionary is keyed by the request's own Key and serialized by
						// DictionaryToString; the value is the broker start time as yyyy-MM-dd
						// HH:mm:ss, not an elapsed time.
						Dictionary<int, string> timeRunningDictionary = new Dictionary<int, string>();
						timeRunningDictionary.Add(message.Key, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", _StartTime));
						message.Value = LogServerPerformanceCounter.DictionaryToString(timeRunningDictionary);
						return message;

					case (LogServerNamedPipeMessage.NewConnection):
						// A new monitor connection gets the same start-time reply, and the flag
						// below makes the next tick request all counters.
						Dictionary<int, string> startDateDictionary = new Dictionary<int, string>();
						startDateDictionary.Add(message.Key, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", _StartTime));
						message.Value = LogServerPerformanceCounter.DictionaryToString(startDateDictionary);
                        _PrefSendAll = true;
						return message;

					case (LogServerNamedPipeMessage.ConfigurationUpdate):
						// populate the configuration only if the client is sending us a configuration
						WizardChangeConfiguration(message.Value);
						// ACK is returned even when the string does not parse, because
						// WizardChangeConfiguration still saves it; if parsing throws, the string
						// is saved and the exception leaves this method with no reply.
						message.Key = (int)LogServerNamedPipeMessage.ACK;
						message.Value = "ACK";
						return message;
				}
			}

			return new IPCMessageData { Key = (int)LogServerNamedPipeMessage.ACK, Value = "NAK" };

		}
	    /// <summary>
	    /// Shuts down a started communication host and log processor under the start/stop lock and
	    /// sets the flag that keeps the setup methods from creating new ones. The client service,
	    /// pipe server and timer keep running, so the pipe client can still exchange configuration.
	    /// </summary>
	    private void StopLogServerProcessing()
	    {
            // Note that at this point the Logging Shared Components need to  to be restarted to get new config
            // and signal that config is ready by setting _DataServerConnected - this may take some time.
            // To avoide then sukpping logs against this new config stop processing bu shutting everything down.
            // For it is assumed monitor will them call the WizardChange Configuration to restart these.

            lock (_StopStartProcessingLock)
            {
                // set this so that the next start up will not restart the processors due to  signalling of  data server present
                _MLSCRequestedStopProcessing = true;

                // Shutdown is called only when the object reports IsStarted as true, so a host or
                // service that is not running is left alone by this method.
                if (_CommLoggingServerHost != null && _CommLoggingServerHost.IsStarted)
                {
                    _CommLoggingServerHost.Shutdown();
                    // enough to kill this one since data would be sent  to this
                }

                if (_LogProcessorService != null && _LogProcessorService.IsStarted)
                {
                    _LogProcessorService.Shutdown();
                }
            }
        }

		/// <summary>
		/// Parses the string and, when that yields a configuration, makes it current and pushes the
		/// raw string to the client service. The finally block saves the raw string to the registry
		/// even when parsing returns null or throws, so the next GetInitialConfiguration loads it.
		/// Nothing is restarted here.
		/// </summary>
		private void WizardChangeConfiguration(string configurationString)
		{
			try
			{
				ILogServerConfiguration tempCurrentConfiguration = ConfigurationHelpers.ExtractConfiguration(configurationString);

				if (tempCurrentConfiguration != null)
				{
					_CurrentConfiguration = tempCurrentConfiguration;
					_CurrentConfigurationString = configurationString;
					_MoxieClientService.UpdateConfiguration(_CurrentConfigurationString);
				}
			}
			finally
			{
				ConfigurationHelpers.SaveConfigToRegistry("Daltemex Moxie Log Server", configurationString);
			}
		}

        /// <summary>
        /// Runs StartInternal, tracing any failure and rethrowing it to the host.
        /// </summary>
        public void Start()
        {
			try
			{
				StartInternal();
			}
			catch (Exception appException)
			{
				LogServerTraces.WindowsServiceTrace.TraceEvent(TraceEventType.Error, 0, "Exception on broker start {0}", appException);
				throw;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Stop()
		{
			try
			{
				StopInternal();
			}
			catch (Exception appException)
			{
				LogServerTraces.WindowsServiceTrace.TraceEvent(TraceEventType.Error, 0, "Exception on broker stop {0}", appException);
			}
		}

        /// <summary>
        /// Registers the service name with ExceptionHandler; being static, it can be called before
        /// any broker exists.
        /// </summary>
        public static void EnsureIReportingHandling(string serviceName)
        {
            ExceptionHandler.InitializeService(serviceName);
        }

        /// <summary>
        /// Sends the text to the monitor only when one is connected, and always writes it to the
        /// service trace.
        /// </summary>
        private static void StatusMessage(TraceEventType eventType, string message)
		{
			if (LogServerPerformanceCounter.MonitorIsConnected())
			{
				LogServerPerformanceCounter.SendMessageToMonitor(0, message);
			}

			LogServerTraces.WindowsServiceTrace.TraceEvent(eventType, 0, message);
		}

		/// <summary>
		/// Returns false only when the registry value is null or empty; a non-empty string that
		/// parses to null still returns true with a null configuration, which the later startup
		/// steps treat as no configuration.
		/// </summary>
		private bool GetInitialConfiguration()
		{
			_CurrentConfigurationString = ConfigurationHelpers.LoadConfigFromRegistry("Daltemex Moxie Log Server");

			if (!string.IsNullOrEmpty(_CurrentConfigurationString))
			{
				_CurrentConfiguration = ConfigurationHelpers.ExtractConfiguration(_CurrentConfigurationString);

				return true;
			}

			return false;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Daltemex.Moxie.LogServer.LogServerBroker.StatusMessage(System.Diagnostics.TraceEventType,System.String)")]
		private void OnMoxieClientReportingLogConfigurationChanged()
		{
			// ReSharper disable LocalizableElement

			if (_ShutdownHasBeenCalled)
			{
				return;
			}

			// From here on, ConfigRequest is answered directly from the client service's current
			// value.
			_DataServerConnected = true;

			if (_ConfigWizardRequestedConfig)
			{
				_ConfigWizardRequestedConfig = false;

				if (_NamedPipeServer != null)
				{
					StatusMessage(TraceEventType.Information, "Log Server configuration initialzed");
					_NamedPipeServer.SendMessageToClient(new IPCMessageData { Key = (int)LogServerNamedPipeMessage.ConfigResponse, Value = _MoxieClientService.LoggingConfigurationValue });
					_SendConfigToMonitorRequest = true;
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Daltemex.Moxie.LogServer.LogServerBroker.StatusMessage(System.Diagnostics.TraceEventType,System.String)")]
		private void ProcessLogServerConfiguration(string rawConfig, ILogServerConfiguration logServerConfiguration)
		{
			if (!_ConfigurationWasInitialized)
			{
				_ConfigurationWasInitialized = true;

				_CurrentConfiguration = logServerConfiguration;
				_CurrentConfigurationString = rawConfig;
				_SendConfigToMonitorRequest = true;

				if (_CurrentConfiguration != null && !_StartupReconcileUnderway)
				{
					try
					{
						// Publishes the cache settings through a static holder before either
						// service is created.
						CommunicationServiceCacheConfigHolder.CacheConfig = _CurrentConfiguration.Cache;

						if (!Directory.Exists(_CurrentConfiguration.Cache.CacheLocation))
						{
							try
							{
								// A failure to create the folder goes to the event log and setup
								// continues.
								Directory.CreateDirectory(_CurrentConfiguration.Cache.CacheLocation);
							}
							catch (Exception)
							{
							    var source = string.Format(CultureInfo.InvariantCulture, Resources.StartupDirectoryFailed, _CurrentConfiguration.Cache.CacheLocation);
                                LogServerCommon.UpdateEventLog(EventLogEntryType.Error, source);
							}
						}
					}
					catch (Exception ex)
					{
						StatusMessage(TraceEventType.Error, string.Format(CultureInfo.InvariantCulture, "{0}: {1}  Config={2}", "Error reading configuration", ex.Message, rawConfig));
					}

					try
					{
						// The log processor is started before the host, in the order the comment
						// in SetupCommunicationHost relies on.
						SetupLogFileHandlerService(_CurrentConfiguration);
					}
					catch (Exception ex)
					{
						StatusMessage(TraceEventType.Error, string.Format(CultureInfo.InvariantCulture, "{0}: {1}", "Error setting up File Handler Service", ex.Message));
					}

					try
					{
						SetupCommunicationHost(_CurrentConfiguration.Cache, _CurrentConfiguration.Communication);
					}
					catch (Exception ex)
					{
						StatusMessage(TraceEventType.Error, string.Format(CultureInfo.InvariantCulture, "{0}: {1}", "Error setting up Communication Host Service", ex.Message));
					}
				}
			}
			else
			{
				// Only a connected pipe server gets the notice; the running services keep the
				// configuration they started with.
				if (_NamedPipeServer != null)
				{
					StatusMessage(TraceEventType.Information, "Log Server configuration changed. Log Server must be restarted");
					_NamedPipeServer.SendMessageToClient(new IPCMessageData { Key = (int)LogServerNamedPipeMessage.ConfigResponse, Value = rawConfig });
					_SendConfigToMonitorRequest = true;
				}
			}
		}

		/// <summary>
		/// Writes a line-by-line summary of the current configuration through StatusMessage: server
		/// name, protocol, ports, certificate, cache folder, free-space threshold, free space on
		/// that drive and database details. The timer handler calls it when a summary has been
		/// requested.
		/// </summary>
		private void SendCurrentConfigurationStatusToMonitor()
		{
			if (_CurrentConfiguration != null)
			{
				StatusMessage(TraceEventType.Information, Resources.LogServerConfiguratingInfo);

				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerConfigLogServer, Resources.InfoSpacer, _CurrentConfiguration.Communication.LogServerName));
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerProtocol, Resources.InfoSpacer, _CurrentConfiguration.Communication.Protocol));

				// Any protocol other than Http is reported with the HTTPS port and certificate
				// settings.
				if (_CurrentConfiguration.Communication.Protocol == LogServerProtocol.Http)
				{
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerHttpConfigPort, Resources.InfoSpacer, _CurrentConfiguration.Communication.HttpPort));
				}
				else
				{
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerHttpsConfigPort, Resources.InfoSpacer, _CurrentConfiguration.Communication.HttpsPort));
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerCertificateStore, Resources.InfoSpacer, _CurrentConfiguration.Communication.CertificateStore));
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerCertificate, Resources.InfoSpacer, _CurrentConfiguration.Communication.Certificate));
				}

				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerCache, Resources.InfoSpacer, _CurrentConfiguration.Cache.CacheLocation));
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerMinimumDisk, Resources.InfoSpacer, _CurrentConfiguration.Cache.MinimumFreeDiskPercent));

				try
				{
					IList<LogicalDiskInformation> diskInformation;
					// The first disk whose Name is a case-insensitive prefix of the cache path and
					// that reports free space is used; for example, a disk named C: would match a
					// cache under C:\Cache. If no disk matches, no line is written, and if the
					// lookup throws, Unknown is written.
					ComputerDiagnostics.TryGetAllDiskInformation(out diskInformation);
					foreach (LogicalDiskInformation logicalDiskInformation in diskInformation)
					{
						if (logicalDiskInformation != null && _CurrentConfiguration.Cache.CacheLocation.StartsWith(logicalDiskInformation.Name, StringComparison.OrdinalIgnoreCase))
						{
							if (logicalDiskInformation.FreeSpace.HasValue)
							{
								StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerFreeSpace, Resources.InfoSpacer, LogServerCommon.GetDiskSizeString(logicalDiskInformation.FreeSpace.Value)));
								break;
							}
						}
					}
				}
				catch (Exception)
				{
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerFreeSpace, Resources.InfoSpacer, "Unknown"));
				}

				StatusMessage(TraceEventType.Information, Resources.LogServerSQLInformation);
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLServerName, Resources.InfoSpacer, _CurrentConfiguration.StatusDatabase.DataSource));
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLServerPort, Resources.InfoSpacer, _CurrentConfiguration.StatusDatabase.TcpPort));

				if (_CurrentConfiguration.LogDatabase.UseIntegratedSecurity)
				{
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLWindowsAuthentication, Resources.InfoSpacer));
				}
				else
				{
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLAuthentication, Resources.InfoSpacer));
					StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLUsername, Resources.InfoSpacer, _CurrentConfiguration.Stage1Database.UserName));
				}

				StatusMessage(TraceEventType.Information, Resources.LogServerSQLDatabases);
				// Each database line is given the shared name prefix, and the resource format
				// decides how it is shown.
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLStatus, Resources.InfoSpacer, _CurrentConfiguration.DatabaseNamesPrefix));
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLStage1, Resources.InfoSpacer, _CurrentConfiguration.DatabaseNamesPrefix));
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLStage2, Resources.InfoSpacer, _CurrentConfiguration.DatabaseNamesPrefix));
				StatusMessage(TraceEventType.Information, string.Format(CultureInfo.InvariantCulture, Resources.LogServerSQLLog, Resources.InfoSpacer, _CurrentConfiguration.DatabaseNamesPrefix));
			}
		}

		/// <summary>
		/// Creates and starts a new host under the start/stop lock, unless a processing stop has
		/// been requested.
		/// </summary>
		private void SetupCommunicationHost(ILogServerCacheConfiguration cacheConfig, ILogServerCommunicationConfiguration commConfig)
		{
		    lock (_StopStartProcessingLock)
		    {
		        if (!_MLSCRequestedStopProcessing)
		        {
		            // Note that once the host is started it will enable the named pipes setup
		            // by the Spool and MLSCS services ... which in turn will attempt to setup
		            // up the file handling described in the file handlig method above to occur
		            // before any MLSCS attempt to use the named pipes.

		            // The file handling cannot be just on the atart of tis service since we may need to change
		            // folder configuarions on a restart and the MLSCS Spool and ASpool  service  would
		            // not have restared at that point.
		            _CommLoggingServerHost = new CommunicationLoggingServerHost(cacheConfig, commConfig);
		            _CommLoggingServerHost.Startup();
		        }
		    }
		}

        /// <summary>
        /// Setups up Log File Handler Service
        /// </summary>
        private void SetupLogFileHandlerService(ILogServerConfiguration logServerConfiguration)
        {
            // Same lock and flag as SetupCommunicationHost, so a concurrent
            // StopLogServerProcessing either runs first and prevents the start, or runs after and
            // shuts the new service down.
            lock (_StopStartProcessingLock)
            {
                if (!_MLSCRequestedStopProcessing)
                {
                    _LogProcessorService = new LogProcessorService(logServerConfiguration);
                    _LogProcessorService.Startup();
                }
            }
        }

		/// <summary>
		/// Creates the client service and subscribes to its configuration event before starting the
		/// thread, so a change reported during its Startup reaches the handler. The thread is STA
		/// and runs StartMoxieClient. Does nothing once set up.
		/// </summary>
		private void SetupMoxieClientService()
		{
			if (!_MoxieClientServiceIsStarted)
			{
				_MoxieClientServiceThread = new Thread(StartMoxieClient);
				_MoxieClientServiceThread.SetApartmentState(ApartmentState.STA);
				_MoxieClientServiceThread.Name = MOXIE_CLIENT_SERVICE_THREAD_NAME;
				var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
				_MoxieClientService = new MoxieClientService(_Name, MoxieClientServiceGuid, executingAssembly);
				_MoxieClientService.LoggingConfigurationValueChanged += _MoxieClientService_LoggingConfigurationValueChanged;
				_MoxieClientServiceIsStarted = true;
				_MoxieClientServiceThread.Start();
			}
		}

		private void SetupNamedPipesServer()
		{
			if (_NamedPipeServer != null)
			{
				throw new InvalidOperationException("NamedPipe Server already initialized");
			}
			// Passes this broker as host, along with the calling thread's SynchronizationContext,
			// which may be null outside a UI or dispatcher context.
			_NamedPipeServer = new NamedPipesServer(this, SynchronizationContext.Current);
			// Associates the server with LogServerPerformanceCounter before any status or counter
			// traffic is sent.
			LogServerPerformanceCounter.AssociateNamedPipesServer(_NamedPipeServer);
		}

		private void SetupPerformanceCounterUpdates()
		{
			if (_PerformanceCounterUpdates != null)
			{
				throw new InvalidOperationException("Performance counters already initialized");
			}

			// 10000 ms with AutoReset; since the handler stops and restarts the timer, each period
			// is measured from the end of the previous tick.
			_PerformanceCounterUpdates = new Timer(10000) { AutoReset = true }; // 10 seconds

            _PerformanceCounterUpdates.Elapsed += _PerformanceCounterUpdates_Elapsed;
			_PerformanceCounterUpdates.Enabled = true;
		}

		/// <summary>
		/// The pipe server is set up before reconciliation so startup messages can reach a monitor,
		/// and the timer starts last and only if Stop has not already been called.
		/// </summary>
		private void StartInternal()
		{
			if (_MoxieClientServiceIsStarted)
			{
				throw new InvalidOperationException("broker already initialized");
			}

            // A fresh token source for this start; the reconcilers read its token during startup.
            _CancellationTokenSource = new CancellationTokenSource();
            _CancellationToken = _CancellationTokenSource.Token;

			LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StartupBegin);

			SetupNamedPipesServer();

            // Do this here to force errors onto the service event log. 
            // Necessary to allow monitor to send configuration information and shut down if failure to set up database details.
            // If its only done on receiving config, no way for monitor to shut row down, since it is a wizard process
            // which then never gets progressed.
            StartupLogServerReconcileMethods();

			if (!_ShutdownHasBeenCalled)
			{
				SetupPerformanceCounterUpdates();
			}
		}

		/// <summary>
		/// Body of the client service thread. Startup is queued to this thread's dispatcher before
		/// Dispatcher.Run, so it runs inside the loop, and the loop keeps running until the
		/// dispatcher shuts down. If the loop throws, the service is shut down, the dispatcher
		/// stopped and the exception rethrown out of the thread.
		/// </summary>
		private void StartMoxieClient()
		{
			// Get a reference to the current dispatcher.
			Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

			MoxieClientServiceDelegate moxieClientServiceDelegate = delegate { _MoxieClientService.Startup(); };
			dispatcher.BeginInvoke(DispatcherPriority.Normal, moxieClientServiceDelegate);

			try
			{
				LogServerTraces.WindowsServiceTrace.TraceInformation("MoxieClientService dispatcher loop will be started.");

				Dispatcher.Run();

				LogServerTraces.WindowsServiceTrace.TraceInformation("MoxieClientService dispatcher loop has ended.");
			}
			catch (Exception ex)
			{
				LogServerTraces.WindowsServiceTrace.TraceInformation("MoxieClientService dispatcher loop has been stopped due to an error.");
				LogServerTraces.WindowsServiceTrace.TraceEvent(TraceEventType.Error, 0, "{0}", ex);
				_MoxieClientService.Shutdown();
				Dispatcher.ExitAllFrames();
				Dispatcher.CurrentDispatcher.InvokeShutdown();
				throw;
			}
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Daltemex.Moxie.LogServer.LogServerCommon.UpdateEventLog(System.Diagnostics.EventLogEntryType,System.String)")]
		private ISet<Guid> StartupProcedureReconcileContentLogsOnTheFileSystem()
		{
			if (_CurrentConfiguration != null)
			{
				LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StatupReconcileFileSystem);

				try
				{
					ILogServerStatusRepository statusRepository = new LogServerStatusRepository(_CurrentConfiguration.StatusDatabase);

					if (statusRepository != null)
					{
						statusRepository.StartService();

						try
						{
							return ReconcileAllContentLogFilesFromFileSystem(_CurrentConfiguration.Cache.CacheLocation, statusRepository);
						}
						finally
						{
							statusRepository.StopService();
						}
					}
					LogServerCommon.UpdateEventLog(EventLogEntryType.Error, "Could not initialize LogServerStatusRepository in StartupProcedureReconcileContentLogsOnTheFileSystem");
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch
				{
					return null;
				}
			}
			return null;
		}
        /// <summary>
        /// Common sequence of method invocations for the service and for the EXE for debugging.
        /// </summary>
		private void StartupLogServerReconcileMethods()
		{
			try
			{
				_StartupReconcileUnderway = true;

                // Getting the connection strings is the important point here.
                // Also inializes the commn host used to receive log from the  MXLSC communication host/
				StartupProcedureGetCurrentConfiguration();
				SetupMoxieClientService();
				if (!_ShutdownHasBeenCalled && _CurrentConfiguration != null)
				{
					StartupProcedureGetDatabaseConnection();
				}

                // Most of the operations below will fail if the datbases are not online and
                // present, the configuration is not set and the file folder is not available.
                // All are critical here.
                if (!_ShutdownHasBeenCalled && _CurrentConfiguration != null && !_MLSCRequestedStopProcessing)
				{
					StartupProcedureReconcileStatusDatabaseErrors();
				}
				// Stays null when the file pass is skipped or fails, and the status-database pass
				// then receives null.
				ISet<Guid> guidsToIgnore = null;
				if (!_ShutdownHasBeenCalled && _CurrentConfiguration != null && !_MLSCRequestedStopProcessing)
				{
					guidsToIgnore = StartupProcedureReconcileContentLogsOnTheFileSystem();
				}

				if (!_ShutdownHasBeenCalled && _CurrentConfiguration != null && !_MLSCRequestedStopProcessing)
				{
					StartupProcedureReconcileContentLogsInTheStatusDatabase(guidsToIgnore);
				}
			}
			finally
			{
				LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StartupComplete);
				// Cleared before ProcessLogServerConfiguration, which would otherwise record the
				// configuration without starting any service.
				_StartupReconcileUnderway = false;

				if (!_ShutdownHasBeenCalled && _CurrentConfiguration != null)
				{
					LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StartupProcessConfiguration);
					ProcessLogServerConfiguration(_CurrentConfigurationString, _CurrentConfiguration);
				}
			}
		}

		/// <summary>
		/// A missing configuration is only logged; startup continues and skips the steps that need
		/// one.
		/// </summary>
		private void StartupProcedureGetCurrentConfiguration()
		{
			LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StartupGetConfig);
			if (!GetInitialConfiguration())
			{
				LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StartupNoAssignedConfiguration);
			}
		}

		/// <summary>
		/// Starts a connection monitor with the Stage1 and status database settings, then stops and
		/// disposes it in finally. An exception from creating or starting it propagates to
		/// StartupLogServerReconcileMethods and skips its reconciliation steps.
		/// </summary>
		private void StartupProcedureGetDatabaseConnection()
		{
			if (_CurrentConfiguration != null)
			{
				LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StartupDatabaseCheck);

				try
				{
					IEventLogWriter eventLogWriter = new EventLogWriter();
					_StartUpDatabaseMonitor = new StartupDatabaseConnectionMonitor(_CurrentConfiguration.Stage1Database, _CurrentConfiguration.StatusDatabase, eventLogWriter);
					_StartUpDatabaseMonitor.StartService();
				}
				finally
				{
					StartupDatabaseMonitorShutDown();
				}
			}
		}

		/// <summary>
		/// Stops and disposes the monitor and clears the field. Out-of-memory is rethrown; other
		/// errors are traced and leave the field set.
		/// </summary>
		private void StartupDatabaseMonitorShutDown()
		{
			// Cheap insurance
			if (_StartUpDatabaseMonitor != null)
			{
				try
				{
					_StartUpDatabaseMonitor.StopService();
					((IDisposable)_StartUpDatabaseMonitor).Dispose();
					_StartUpDatabaseMonitor = null;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (Exception ex)
				{
					LogServerTraces.WindowsServiceTrace.TraceEvent(TraceEventType.Error, 0, " Dispose error on  disposing _StartUpDbMonitor {0} {1}", ex.Message, ex.StackTrace);
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void StopInternal()
		{
			if (_ShutdownHasBeenCalled)
			{
				throw new InvalidOperationException("shutdown has already been invoked");
			}

			_ShutdownHasBeenCalled = true;

            // Cancelled before the other shutdowns so a reconciliation still running on the
            // starting thread can observe the stop.
            _CancellationTokenSource.Cancel();

			StartupDatabaseMonitorShutDown();

			if (_MoxieClientService != null)
			{
				_MoxieClientService.LoggingConfigurationValueChanged -= _MoxieClientService_LoggingConfigurationValueChanged;
				_MoxieClientService.Shutdown();
			}

			if (_LogProcessorService != null)
			{
				try
				{
					_LogProcessorService.Shutdown();
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (Exception)
				{
					// Swallow
				}
			}

			if (_StartUpDatabaseMonitor != null)
			{
				try
				{
					_StartUpDatabaseMonitor.StopService();
				}
				catch (Exception ex)
				{
					if (ex is OutOfMemoryException)
					{
						throw;
					}
					LogServerTraces.WindowsServiceTrace.TraceEvent(TraceEventType.Error, 0, " StopInternal error on stopping _StartUpDbMonitor {0} {1}", ex.Message, ex.StackTrace);
				}
			}

			if (_CommLoggingServerHost != null)
			{
				try
				{
					_CommLoggingServerHost.Shutdown();
				}
				catch (Exception)
				{
					// Swallow
				}
			}

			if (_NamedPipeServer != null)
			{
				try
				{
					_NamedPipeServer.Dispose();
					// Cleared so later timer ticks and configuration notices find no server to
					// send to.
					_NamedPipeServer = null;
				}
				catch (Exception)
				{
					// Swallow
				}
			}
		}

		private void _MoxieClientService_LoggingConfigurationValueChanged(object sender, EventArgs e)
		{
			ProcessLogServerConfig();
		}

		private void ProcessLogServerConfig()
		{
			if (!_ShutdownHasBeenCalled)
			{
				// The handler returns at once and the work runs on a thread-pool task, so it does
				// not hold the client service's dispatcher thread; it may run at the same time as
				// timer ticks and pipe requests.
				Task.Factory.StartNew(() => OnMoxieClientReportingLogConfigurationChanged());
			}
		}

		private void _PerformanceCounterUpdates_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stopped for the whole tick and restarted in finally, so ticks do not overlap and an
			// exception does not end the updates. Nothing is sent while no pipe client is
			// connected.
			_PerformanceCounterUpdates.Stop();
			try
			{
				if (_NamedPipeServer != null && _NamedPipeServer != null && _NamedPipeServer.HasConnectedClients)
				{
					_PerfSend++;
					// For example, with no NewConnection, ticks 10, 20 and 30 request all counters
					// and the others pass false; a NewConnection makes the next tick request all
					// counters and clears the flag.
					var sendAllCounters = ((_PrefSendAll) || ((_PerfSend % 10) == 0));

					if (_PrefSendAll || sendAllCounters)
					{
                        _PrefSendAll = false;
					}

					// Empty data sends no stats message, but the start-time message below is still
					// sent.
					string performanceCounterData = LogServerPerformanceCounter.GetPerformanceCounterDataAsString(sendAllCounters, true);

					if (!string.IsNullOrEmpty(performanceCounterData))
					{
						_NamedPipeServer.SendMessageToClient(new IPCMessageData { Key = (int)LogServerNamedPipeMessage.RunningStats, Value = performanceCounterData });
					}

					if (_SendConfigToMonitorRequest && _CurrentConfiguration != null)
					{
						_SendConfigToMonitorRequest = false;
						SendCurrentConfigurationStatusToMonitor();
					}

					_NamedPipeServer.SendMessageToClient(new IPCMessageData { Key = (int)LogServerNamedPipeMessage.RunningTime, Value = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", _StartTime) });
				}
			}
			finally
			{
				_PerformanceCounterUpdates.Start();
			}
		}


		/// <summary>
		/// Opens its own repository and runs the status-database reconciliation with the GUIDs to
		/// ignore and the stop token, stopping the repository in finally. A failure to construct
		/// the repository is logged and ends the pass, while errors from StartService or the
		/// reconciliation propagate to the caller.
		/// </summary>
		private void StartupProcedureReconcileContentLogsInTheStatusDatabase(ISet<Guid> guidsToIgnore)
		{
		    // Only called at initialisation as part of StartupLogServerReconcileMethods(); emthod

			if (_CurrentConfiguration != null)
			{
			    ILogServerStatusRepository repo = null;
			    try
			    {
			        repo = new LogServerStatusRepository(_CurrentConfiguration.StatusDatabase);
                }
			    catch (OutOfMemoryException)
			    {
			        throw;
			    }
			    catch (Exception exception)
			    {
			                var source = string.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationFailedCreateStatusRepositoryError ,exception.GetType().Name, exception.Message);
                            LogServerCommon.UpdateEventLog(EventLogEntryType.Error, source);
                    }

			    if (repo == null)
			    {
			        return;
			    }

			    repo.StartService();
				try
				{
				    var LogServerStatusReconciler = new StatusDatabaseReconciler(repo);
                    LogServerStatusReconciler.ReconcileContentLogsInStatusDatabase(_CurrentConfiguration, guidsToIgnore, _CancellationToken);
				}
				finally
				{
					repo.StopService();
				}
			}
			else
			{
				LogServerCommon.UpdateEventLog(EventLogEntryType.Error, Resources.StatusDatabaseReconciliationFailedNoConfiguration);
			}
		}

		/// <summary>
		/// Returns null at once after a stop, validates its arguments, then returns the set
		/// produced by LogFileReconciler; every exception propagates to the caller, which turns it
		/// into null.
		/// </summary>
		private ISet<Guid> ReconcileAllContentLogFilesFromFileSystem(string folderPath, ILogServerStatusRepository statusRepository)
		{
			if (_ShutdownHasBeenCalled)
			{
				return null;
			}

			if (string.IsNullOrEmpty(folderPath))
			{
				throw new ArgumentException("folderPath required", "folderPath");
			}

			if (statusRepository == null)
			{
				throw new ArgumentNullException("statusRepository");
			}

			try
			{
			    LogFileReconciler r = new LogFileReconciler(folderPath, statusRepository);
                return r.ReconcileContentLogFilesOnFileSystem(_CancellationToken);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
		}

        /// <summary>
        /// Removes any container computer ids and resets sent statuses in the status database.
        /// </summary>
		private void StartupProcedureReconcileStatusDatabaseErrors()
		{
			if (_CurrentConfiguration != null)
			{
				LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.StatusDatabaseReconciliationStartup);

				// Errors from creating or starting the repository and from either reconciliation
				// call go to the event log and do not stop startup; container ids are removed
				// before sent statuses are reset.
				try
				{
					ILogServerStatusRepository statusRepository = new LogServerStatusRepository(_CurrentConfiguration.StatusDatabase);
					statusRepository.StartService();

					try
					{
					    var statusReconciler = new StatusDatabaseReconciler(statusRepository);
						statusReconciler.RemoveAnyContainerComputerIds();
						statusReconciler.ResetSentStatuses();
					}
					catch (Exception ex)
					{
						string source = string.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationError, ex.GetType().Name, ex.Message);
						LogServerCommon.UpdateEventLog(EventLogEntryType.Error, source);
					}
					finally
					{
						statusRepository.StopService();
					}
				}
				catch (Exception ex)
				{
					string source = string.Format(CultureInfo.InvariantCulture, Resources.StatusDatabaseReconciliationError, ex.GetType().Name, ex.Message);
					LogServerCommon.UpdateEventLog(EventLogEntryType.Error, source);
				}
			}
		}
    }
}
