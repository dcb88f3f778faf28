using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceProcess;
using System.Timers;

using Daltemex.Common.Diagnostics;
using Daltemex.Diagnostics;
using Daltemex.Moxie.ContentLogging.Communications.Common;
using Daltemex.Moxie.ContentLogging.Configuration;

using Daltemex.Moxie.ContentLogging.Communications.Client;

namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// Daltemex Content logs are processed and packaged by components acting as loggers.
    /// Daltemex Content logs are transferred to the server via a transfer manager service.
    /// This class is the service responsible for managing content logs at the client end.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ClientLoggingAgentService : ServiceBase
    {
        ICommunicationLoggerClientService _CommunicationLoggerClientService;
        IConfigurationHelperService _ConfigurationMonitorService;
        bool _IsDisposing;
        bool _IsStopping;
        LoggingBroker _LoggingBroker;
        Timer _StartupTimer;
        System.ComponentModel.IContainer components;

        /// <summary>
        /// C'tor, uses the C'tor defined in the default template.
        /// </summary>
        public ClientLoggingAgentService()
        {
            // InitializeComponent sets ServiceName to "ClientLoggingAgent", so the assignment
            // below must come after it; otherwise the resource name would be overwritten.
            InitializeComponent();

            string serviceFriendlyName = Properties.Resources.ServiceFriendlyName;

            // The installer registers the service under the same text as the ServiceFriendlyName
            // resource, so the two must stay equal for the service control manager to match this
            // instance.
            ServiceName              = serviceFriendlyName;
            AutoLog                  = false;
            CanPauseAndContinue      = false;
            CanHandleSessionChangeEvent         = true;

            // The description is written for the service registered under the friendly name, so
            // this call depends on the installer having used that exact name.
            WindowsServiceHelper.SetServiceDescription(serviceFriendlyName, Properties.Resources.ServiceDescription);
        }

        /// <summary>
        /// Calls the base class dispose, first disposing of all known controls.
        /// </summary>
        /// <param name="disposing">Value indicating whether the service is being disposed (vice finalized).</param>
        protected override void Dispose(bool disposing)
        {
            // The _IsDisposing guard makes a second Dispose call skip the teardown, because the
            // broker and client service would otherwise be stopped or disposed twice.
            if (disposing &&
                components != null &&
                !_IsDisposing)
            {
                _IsDisposing = true;

                components.Dispose();

                // The configuration monitor is disposed before the broker is stopped, so the
                // broker must tolerate losing its configuration source while stopping.
                if (_ConfigurationMonitorService != null)
                    _ConfigurationMonitorService.Dispose();
                if (_LoggingBroker != null)
                    _LoggingBroker.Stop();
                // The field is declared as the interface, so the cast assumes the concrete client
                // service is IDisposable; any other implementation would throw
                // InvalidCastException here.
                if (_CommunicationLoggerClientService != null)
                    ((IDisposable)_CommunicationLoggerClientService).Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Definition of the method that is called when the service is asked to shutdown.
        /// </summary>
        protected void DoServiceShutdown()
        {
            CommonMethods.UpdateEventLog(EventLogEntryType.Information, Properties.Resources.EventLogServiceStop, EventLogArea.ClaService);

            // The broker is null until the startup timer fires, so a stop within the first five
            // seconds only writes the event log entry.
            ShutdownLoggingBroker();
        }

        /// <summary>
        /// Called when the operating system is shutting down.
        /// </summary>
        protected override void OnShutdown()
        {
            // OnShutdown does not check or set _IsStopping, so a shutdown after OnStop stops the
            // broker a second time.
            DoServiceShutdown();

            base.OnShutdown();
        }

        /// <summary>
        /// Called when the service has been started or in the case of a service which runs as a shared process,
        /// the first service has been started within the same process boundaries.
        /// </summary>
        /// <param name="args">Arguments passed to OnStart.</param>
        protected override void OnStart(string[] args)
        {
            // The exception handler is initialized before anything else logs, so that failures
            // during startup are reported under this service's name.
            ExceptionHandler.InitializeService(Properties.Resources.ServiceFriendlyName);

            CommonMethods.UpdateEventLog(EventLogEntryType.Information, Properties.Resources.EventLogServiceStart, EventLogArea.ClaServiceStart);

            // Start a timer to allow Web service to fully start before we start interacting with it.
            InitializeStartupTimer();
        }

        /// <summary>
        /// Called when the service has been asked to stop.
        /// </summary>
        protected override void OnStop()
        {
            // Note: this overrides the virtual OnStop so that we can set the IsStopping flag to allow the flow of the service shutdown to be consistent. Since the
            // virtual OnStop is not specifically defined to Stop the service, OnShutdown and Dispose both Stop the service, and may be called while we're already
            // in the middle of our Stop procedure.
            if (_IsStopping == false)
            {
                // The flag is set before the shutdown runs, so a reentrant OnStop during shutdown
                // returns without stopping the broker again.
                _IsStopping = true;

                DoServiceShutdown();
            }
        }

        /// <summary>
        /// Initializes the Communication Logger service
        /// </summary>
        void InitializeAndStartServiceLogic()
        {
            // This runs on a timer thread after OnStart has already returned, so exceptions here
            // are not reported to the service control manager.
            _ConfigurationMonitorService = new ConfigurationMonitorService(true, null);

            IClientLogServerConfiguration config = _ConfigurationMonitorService.Configuration;
            string cacheConfigURI = CommonMethods.BuildCacheConfigForLoggingService();

            // Host service only when there is valid configuration
            if (config != null && cacheConfigURI != null)
            {
                // When the configuration or the cache URI is null, the client service stays null
                // and the broker is still created and started without it.
                _CommunicationLoggerClientService = new CommunicationLoggerClientService(Environment.MachineName, config, cacheConfigURI);
            }

            //  Use the logging broker helper class to start the service.
            _LoggingBroker = new LoggingBroker(_ConfigurationMonitorService, _CommunicationLoggerClientService);

            // A constructor never returns null, so this check always passes.
            if (_LoggingBroker != null)
                _LoggingBroker.Start();
        }

        /// <summary>
        /// Create and start a timer to trigger at a specified interval
        /// </summary>
        void InitializeStartupTimer()
        {
            // Wait 5 seconds before starting logging broker
            _StartupTimer = new Timer(5000);
            // AutoReset is false, so the startup logic runs exactly once after the delay.
            _StartupTimer.Elapsed += StartUpTimer_Elapsed;
            _StartupTimer.AutoReset = false;
            _StartupTimer.Start();
        }

        /// <summary>
        /// Stops the Broker Service
        /// </summary>
        void ShutdownLoggingBroker()
        {
            if (_LoggingBroker != null)
                _LoggingBroker.Stop();
        }

        /// <summary>
        /// Handles timer elapsed event.
        /// </summary>
        /// <param name="sender">object that invoked this callback</param>
        /// <param name="e">arguments</param>
        void StartUpTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_StartupTimer != null)
            {
                // The timer is detached and released before the startup logic runs, so a slow or
                // failing start cannot keep a live timer referenced.
                _StartupTimer.Stop();
                _StartupTimer.Elapsed -= StartUpTimer_Elapsed;
                _StartupTimer.Dispose();
                _StartupTimer = null;
            }

            // Invoke the start-up logic
            InitializeAndStartServiceLogic();
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        void InitializeComponent()
        {
            components  = new System.ComponentModel.Container();
            ServiceName = "ClientLoggingAgent";
        }
    }
}
