/*
 * Keeps the agent's current log server configuration, loading it as XML from the registry or
 * falling back to built-in defaults, and reports its values as timestamped lines over a named pipe
 * to any connected monitor client. New XML enters through TryToLoadConfigFromString. That method
 * either applies it at once or, when one non-localhost server is replaced by a different one,
 * holds it in SwitchConfiguration and sets SwitchingLogServers until PerformLogServerSwitch
 * applies it. Both paths raise ConfigurationChangedEvent so subscribers can reconfigure. HasConfig
 * decides whether SendConfigToMonitor sends anything, so the order in which it and Configuration
 * are set matters.
 */
using Daltemex.ClientLoggingAgent.Properties;
using Daltemex.Common.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.NamedPipes;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Serialization;
using MCLC = Daltemex.Moxie.ContentLogging.Configuration;
using NamedPipes = Daltemex.Moxie.NamedPipes;
namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// Configuration monitor service that loads the client log server configuration from the registry
    /// and reports it to the monitor application.
    /// </summary>

    public class ConfigurationMonitorService : IConfigurationHelperService
    {
        // variables
        private string OfficialCLAName = "Daltemex Moxie Client Logging Agent"; //Common path for registry.
        /// <summary>
        /// Starts as an empty instance so the constructor can write defaults into it before any
        /// load replaces it.
        /// </summary>
        private MCLC.IClientLogServerConfiguration _Configuration = new MCLC.ClientLogServerConfiguration();
        /// <summary>
        /// Pending configuration for a log server switch: set by TryToLoadConfigFromString, applied
        /// and cleared by PerformLogServerSwitch, null when no switch is pending.
        /// </summary>
        private MCLC.IClientLogServerConfiguration _SwitchConfiguration = null;

        /// <summary>
        /// Decides whether SendConfigToMonitor sends anything; set to true once a configuration has
        /// been parsed or applied.
        /// </summary>
        private bool _HasConfig;
        private bool _SwitchingLogServers;
        /// <summary>
        /// Makes the Dispose body run once; later calls to Dispose or Shutdown do nothing.
        /// </summary>
        private bool _IsDisposed;
        /// <summary>
        /// May be null, in which case SendStatusToMonitorApplication drops every message;
        /// SetNamedPipeServer can replace it later.
        /// </summary>
        private NamedPipesServer _NamedPipesServer;
        /// <summary>
        /// Used in place of the registry value when that value has an empty LogServer element:
        /// localhost, HTTP port 80 and HTTPS port 443, no encryption or proxy, a 10 percent disk
        /// minimum and 30-second status and container package frequencies.
        /// </summary>
        private string _DefaultConfigString = "<ClientLogServerConfiguration Version=\"2.0.0.0\"><MinDiskSpace>10</MinDiskSpace><LogServer>localhost</LogServer><DefaultLogServerPath></DefaultLogServerPath><HttpPort>80</HttpPort><HttpsPort>443</HttpsPort><UseEncryption>False</UseEncryption><Version>1</Version><UseHttpProxy>False</UseHttpProxy><HttpProxyHostName></HttpProxyHostName><HttpProxyPort>0</HttpProxyPort><HttpProxyUserName></HttpProxyUserName><HttpProxyPassword></HttpProxyPassword><HttpProxyCredentialType></HttpProxyCredentialType><StatusRequestFrequency>00:00:30</StatusRequestFrequency><ContainerPackageFrequency>00:00:30</ContainerPackageFrequency></ClientLogServerConfiguration>";
        
        // EVENTS
        private EventHandler ConfigurationModifiedEvent = null;
        /// <summary>
        /// Handlers are stored with a lock-free compare-and-swap loop, so concurrent add or remove
        /// calls don't lose each other's handlers.
        /// </summary>
        public event EventHandler ConfigurationChangedEvent
        {
            add
            {
                EventHandler prevHandler;
                EventHandler currHandler = this.ConfigurationModifiedEvent;

                do
                {
                    prevHandler = currHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    // CompareExchange returns what the field held; if that isn't the snapshot the
                    // new delegate was built from, another thread changed it and the loop retries
                    // from that value.
                    currHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ConfigurationModifiedEvent, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
            remove
            {
                EventHandler prevHandler;
                EventHandler currHandler = this.ConfigurationModifiedEvent;

                do
                {
                    prevHandler = currHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ConfigurationModifiedEvent, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
        }


        /// <summary>
        /// Unlike ConfigurationChangedEvent, this event uses plain += and -= without the
        /// compare-and-swap loop.
        /// </summary>
        private EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> _StatusEvent;
        public event EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> StatusEvent
        {
            add { _StatusEvent += value; }
            remove { _StatusEvent -= value; }
        }
        /// <summary>
        /// Raises StatusEvent with this service as the sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void OnStatusEvent(NamedPipes.IPCMessageData message)
        {
            OnStatusEvent(this, message);
        }

        protected void OnStatusEvent(object sender,IPCMessageData message)
        {
            if (_StatusEvent != null)
            {
                _StatusEvent(sender, new NamedPipes.EventArgs<NamedPipes.IPCMessageData>(message));
            }

        }
        /// <summary>
        /// Assigning Configuration directly bypasses UpdateCurrentConfiguration, so no monitor
        /// report is sent and HasConfig and SwitchingLogServers keep their values.
        /// </summary>
        public MCLC.IClientLogServerConfiguration Configuration { get { return _Configuration; } set { _Configuration = value; } }
        public MCLC.IClientLogServerConfiguration SwitchConfiguration { get { return _SwitchConfiguration; } set { _SwitchConfiguration = value; } }
        public bool HasConfig { get { return _HasConfig; } set { _HasConfig = value; } }
        public bool SwitchingLogServers { get { return _SwitchingLogServers; } set { _SwitchingLogServers = value; } }

        #region Constructor / Destructor
        /// <summary>
        /// Defaults constructor
        /// </summary>
        /// <param name="loadConfiguration">If true, will load the configuration</param>
        public ConfigurationMonitorService(bool loadConfiguration, NamedPipesServer namedPipesServer)
        {
            // These defaults remain only when no load runs or the load's parse fails, since both a
            // successful load and the fallback branches replace the whole object.
            this.Configuration.MinimumFreeDiskPercent = 10;
            this.Configuration.HttpPort =80;
            // Stored before loading so that SendConfigToMonitor, reached through
            // UpdateCurrentConfiguration, can already use it.
            _NamedPipesServer = namedPipesServer;

            // No handler can be attached during construction, so the StatusEvent raised by the
            // load goes nowhere and TryToLoadConfigFromString applies the configuration directly
            // without raising ConfigurationChangedEvent.
            if (loadConfiguration)
                GetInitialConfiguration();
        }

        #endregion


        #region IConfigurationHelperService Members

        public void Dispose()
        {
            if (!_IsDisposed)
            {
                // Set before Dispose(true) runs, so a repeated or reentrant call skips the body.
                _IsDisposed=true;

                Dispose(true);

                System.GC.SuppressFinalize(this);
            }
        }

        public void Shutdown()
        {
            if (!_IsDisposed)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Loads the initial configuration
        /// </summary>
        public void Start()
        {
            // Reads the registry again on each call; with handlers attached, this can raise
            // ConfigurationChangedEvent or stage a log server switch.
            GetInitialConfiguration();
        }

        #endregion



        /// <summary>
        /// Load the config xml from registry in case it has changed
        /// </summary>
        private void GetInitialConfiguration()
        {
            try
            {
                var configFromRegistry = WindowsServiceHelper.LoadConfigFromRegistry(OfficialCLAName);

                // An empty LogServer element counts as no usable configuration and is replaced by
                // the default XML, which then takes the normal load path.
                if (configFromRegistry.Contains("<LogServer></LogServer>"))
                {
                    configFromRegistry = _DefaultConfigString;
                }
                // An empty value skips loading and falls back to a fresh configuration with only
                // the 10 percent disk threshold set; HasConfig is left as it was.
                if (!string.IsNullOrEmpty(configFromRegistry))
                {
                    OnStatusEvent(new IPCMessageData()
                    {
                        Key = IPCMessageType.StatusInformation,
                        Value = string.Format(CultureInfo.InvariantCulture, "{0}",Resources.ConfigurationLoadedFromRegistry)
                    });
                      // saveIt is false because the XML came from the registry already.
                      TryToLoadConfigFromString(configFromRegistry, false);
                }
                else
                {
                    //can't get from registry, so create empty and default 
                    Configuration = new MCLC.ClientLogServerConfiguration();
                    Configuration.MinimumFreeDiskPercent = 10;
         }



            }
            catch (Exception)
            {
                //can't get from registry, so create empty and default 
                Configuration = new MCLC.ClientLogServerConfiguration();
                // Any exception from the registry read or the checks above ends in the same
                // minimal defaults as an empty value.
                Configuration.MinimumFreeDiskPercent = 10;
            }
        }


        /// <summary>
        /// Prefixes DateTime.Now and three spaces to message.Value in place, then sends it. Sending
        /// the same object again would add a second timestamp. The message is dropped when there is
        /// no pipe server, the message is null, or no client is connected.
        /// </summary>
        private void SendStatusToMonitorApplication(IPCMessageData message)
        {
            if (_NamedPipesServer != null && message != null)
            {
                if (_NamedPipesServer.HasConnectedClients)
                {
                    message.Value = string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}   {1}",
                        DateTime.Now,
                        message.Value);
                    _NamedPipesServer.SendMessageToClient(message);
                }
            }
        }
        /// <summary>
        /// Sends six status lines describing Configuration, and nothing at all while HasConfig is
        /// false.
        /// </summary>
        public  void SendConfigToMonitor()
        {
            if (this.HasConfig)
            {
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.LogServer,
                    this.Configuration.LogServer)
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.LogServerProtocol,
                    this.Configuration.Protocol)
                });
                // Shows HttpPort when Protocol equals Http in any letter case and HttpsPort
                // otherwise; for example, Protocol https with HttpsPort 443 shows 443.
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.LogServerPort,
                    (this.Configuration.Protocol.Equals("Http", StringComparison.OrdinalIgnoreCase) ? this.Configuration.HttpPort: this.Configuration.HttpsPort))
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationMinDisk,
                    this.Configuration.MinimumFreeDiskPercent )
                });
                // Uses the Minutes and Seconds components with seconds padded to two digits, so
                // 01:02:05 shows as 2:05 and any hours part is not shown.
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   " + Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationStatusUploadFrequency, string.Format(CultureInfo.InvariantCulture, "{0}:{1,2:00}", this.Configuration.StatusRequestFrequency.Minutes, this.Configuration.StatusRequestFrequency.Seconds))
                    });
                // Uses TotalSeconds instead, so minutes above 59 stay in the minute count: 90
                // seconds gives 1:30 and 3700 seconds gives 61:40, and the int cast drops
                // fractional seconds.
                var controlFilesInSeconds = (int)this.Configuration.ContainerPackageFrequency.TotalSeconds;;
                int minutes = controlFilesInSeconds / 60;
                int secondsLeft = controlFilesInSeconds - ((minutes) * 60);
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   " + Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationPackageContainerFrequency, string.Format(CultureInfo.InvariantCulture, "{0}:{1,2:00}", minutes, secondsLeft))
                });
            }

        }

        /// <summary>
        /// Runs only while a switch is pending. The first line names the requested server from
        /// SwitchConfiguration. The protocol, port, disk and frequency lines read Configuration,
        /// the one still in effect, and the last line names the current server whose logs are being
        /// reconciled.
        /// </summary>
        public void SendSwitchingConfigToMonitor()
        {
            if (this.SwitchConfiguration != null)
            {
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "Log Server switch requested {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.LogServer,
                    this.SwitchConfiguration.LogServer)
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.LogServerProtocol,
                    this.Configuration.Protocol)
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.LogServerPort,
                    (this.Configuration.Protocol.Equals("Http", StringComparison.OrdinalIgnoreCase) ? this.Configuration.HttpPort: this.Configuration.HttpsPort))
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   {0} {1}",
                    Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationMinDisk,
                    this.Configuration.MinimumFreeDiskPercent )
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   " + Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationStatusUploadFrequency, string.Format(CultureInfo.InvariantCulture, "{0}:{1,2:00}", this.Configuration.StatusRequestFrequency.Minutes, this.Configuration.StatusRequestFrequency.Seconds))
                    });
                var controlFilesInSeconds = (int)this.Configuration.ContainerPackageFrequency.TotalSeconds;;
                int minutes = controlFilesInSeconds / 60;
                int secondsLeft = controlFilesInSeconds - ((minutes) * 60);
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "   " + Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationPackageContainerFrequency, string.Format(CultureInfo.InvariantCulture, "{0}:{1,2:00}", minutes, secondsLeft))
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = " --------------------------------------------------------------- "
                });
                SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
                {
                    Key = NamedPipes.IPCMessageType.StatusInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "Reconciling remaining Logs with current {0} {1}", Daltemex.ClientLoggingAgent.Properties.Resources.LogServer,
                    this.Configuration.LogServer)
                });
            }

        }

        #region Protected/private Functions

        /// <summary>
        /// Parses configXml and either applies it now, stages it as a log server switch, or applies
        /// it silently, depending on handlers, the target server and whether the XML changed.
        /// </summary>
        public  void TryToLoadConfigFromString(string configXml, bool saveIt)
        {
            if (!string.IsNullOrEmpty(configXml))
            {
                try
                {
                    // The current configuration is serialized so it can be compared with the
                    // incoming text; a null Configuration compares as the empty string.
                    string currentConfigXml = this.Configuration == null ? string.Empty : CommonMethods.BuildStringFromClientLogServerConfig(this.Configuration);

                    MCLC.IClientLogServerConfiguration newConfig =
                    CommonMethods.BuildClientLogServerConfig(configXml);
                    // Set only once parsing succeeds; if either the serialization or the parse
                    // throws, the catch below leaves all state unchanged.
                    HasConfig = true;

                    // With no ConfigurationChangedEvent handler, all the checks are skipped and
                    // the new configuration is applied directly below.
                    if (ConfigurationModifiedEvent != null)
                    {
                        // A localhost target goes to the else branch instead of the change
                        // handling.
                        if (string.Compare(newConfig.LogServer, "localhost", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            //if this is a different config than already have
                            if (!configXml.Equals(currentConfigXml, StringComparison.OrdinalIgnoreCase))
                            {
                                // A switch needs a current non-localhost server that differs from
                                // the new one, and this name match is case-sensitive while the XML
                                // comparison ignores case. With current A and new B, B is staged;
                                // with current localhost and new B, B is applied at once.
                                SwitchingLogServers = this.Configuration != null 
                                    && !this.Configuration.LogServer.Equals("localhost", StringComparison.OrdinalIgnoreCase) 
                                    && this.Configuration.LogServer != newConfig.LogServer;
                                if (SwitchingLogServers)
                                {
                                    this.SwitchConfiguration = newConfig;
                                }
                                else
                                {
                                    UpdateCurrentConfiguration(newConfig);
                                 }

                                // EVENT to ClientBroker to Reconfigure Sessions
                                if (ConfigurationModifiedEvent != null)
                                {
                                    // Raised both for a staged switch and for an immediate update;
                                    // a handler can tell them apart through SwitchingLogServers.
                                    ConfigurationModifiedEvent(this, new EventArgs());
                                }

                                if (saveIt)
                                {
                                    // The raw input XML is saved after the event, and only on this
                                    // changed, non-localhost path; the other paths never write to
                                    // the registry.
                                    WindowsServiceHelper.SaveConfigToRegistry(OfficialCLAName, configXml);
                                }
                                // Returning here skips the apply below, which would otherwise
                                // overwrite Configuration with a switch target that was only meant
                                // to be staged.
                                return;
                            }
                        }
                        else

                        {
                            // Clearing HasConfig makes the SendConfigToMonitor call inside
                            // UpdateCurrentConfiguration send nothing for a localhost server;
                            // UpdateCurrentConfiguration then sets it back to true.
                            HasConfig = false;
                        }
                    }
                    // Reached when there are no handlers, the server is localhost, or the XML
                    // matches the current configuration; applies newConfig without raising the
                    // event or saving.
                    UpdateCurrentConfiguration(newConfig);
                }
                catch (Exception)

                {
                }

            }
        }

        /// <summary>
        /// SendConfigToMonitor runs before HasConfig is set, so the new values are reported only if
        /// HasConfig was already true. The switch flag is then cleared, but SwitchConfiguration is
        /// left as it is.
        /// </summary>
        private void UpdateCurrentConfiguration(MCLC.IClientLogServerConfiguration newConfig)
        {
            this.Configuration = newConfig;
            SendConfigToMonitor();
            this.HasConfig = true;
            this.SwitchingLogServers = false;
        }

        /// <summary>
        /// Sets the named pipe server used to send status to the monitor application.
        /// </summary>
        /// <param name="namedPipesServer"></param>
        public void SetNamedPipeServer( NamedPipesServer namedPipesServer)
        {
            _NamedPipesServer = namedPipesServer;

        }

        /// <summary>
        /// Applies the configuration staged by TryToLoadConfigFromString and expects
        /// SwitchConfiguration to be set. It reports the new values and announces the switch to the
        /// monitor and the Windows event log. SwitchConfiguration is cleared only after being
        /// applied, then ConfigurationChangedEvent tells handlers to reconfigure.
        /// </summary>
        public void PerformLogServerSwitch()
        {
            this.SwitchingLogServers = false;
            UpdateCurrentConfiguration(this.SwitchConfiguration);
            string message = string.Format(CultureInfo.InvariantCulture, "Log Server Switch reconcile is complete. Switching to:   {0} {1}", Daltemex.ClientLoggingAgent.Properties.Resources.LogServer,
                    this.Configuration.LogServer);  
            SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
            {
                Key = NamedPipes.IPCMessageType.StatusInformation,
                Value =  message
            });
            CommonMethods.UpdateEventLog(EventLogEntryType.Information, message, EventLogArea.LogServerConfig);
            SendStatusToMonitorApplication(new NamedPipes.IPCMessageData()
            {
                Key = NamedPipes.IPCMessageType.StatusInformation,
                Value = " --------------------------------------------------------------- "
            });
            this.SwitchConfiguration = null;
            // ClientBroker to Reconfigure Sessions
            if (ConfigurationModifiedEvent != null)
            {
                ConfigurationModifiedEvent(this, new EventArgs());
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// IDisposable pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
