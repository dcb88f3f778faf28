/*
 * Defines event arguments that carry container file paths or a broker status string, and an
 * in-memory configuration helper service built around a configuration passed to its constructor.
 * Its Start serializes that configuration and hands it to UpdateConfiguration as an initial load,
 * which re-parses it and raises ConfigurationChangedEvent. Later calls replace the configuration
 * only when the XML text differs. Status messages are timestamped and raised through StatusEvent
 * rather than sent over a pipe, while the switching, saving and monitor-reporting members have
 * empty bodies.
 */
using Daltemex.Moxie.ContentLogging.CommClient;
using Daltemex.Moxie.NamedPipes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using MCLC = Daltemex.Moxie.ContentLogging.Configuration;
using NamedPipes = Daltemex.Moxie.NamedPipes;

namespace Daltemex.ClientLoggingAgent
{
    public class ContainerFilesUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the array reference passed in; the private setter keeps it from being replaced
        /// afterwards.
        /// </summary>
        public string[] PathsToBeProcessed { get; private set; }
        public ContainerFilesUpdatedEventArgs(string[] pathsToBeProcessed) {
            PathsToBeProcessed = pathsToBeProcessed;
        }
    }

    public class LoggingBrokerStatusEventArgs : EventArgs
    {
        public string Status { get; private set; }
        public LoggingBrokerStatusEventArgs(string status) { Status = status; }
    }
}

namespace Daltemex.ClientLoggingAgent.Services
{

    public class MockConfigurationMonitorService : Daltemex.ClientLoggingAgent.IConfigurationHelperService
    {
        /// <summary>
        /// Set by the constructor and replaced by UpdateConfiguration; outside code can read it but
        /// only its own assembly can assign it.
        /// </summary>
        public MCLC.IClientLogServerConfiguration Configuration { get; internal set; }

        public bool HasConfig { get; set; }
        public bool SwitchingLogServers { get; set; }
        public MCLC.IClientLogServerConfiguration SwitchConfiguration { get; set; }

        public MockConfigurationMonitorService(MCLC.IClientLogServerConfiguration configuration)
        {
        this.Configuration = configuration;
        }
        #region ConfigurationHelperService functions
        /// <summary>
        /// There is no disposed flag, so every call runs Dispose(true), whose body is empty.
        /// </summary>
        public void Dispose()
       {
          Dispose(true);
         System.GC.SuppressFinalize(this);
       }
        public void Shutdown()
        {
        }
        public void Start()
        {
            // Round-trips the constructor's configuration through XML. With initialConfig true the
            // comparison is bypassed, so Configuration becomes a newly parsed instance and
            // ConfigurationChangedEvent is raised even though nothing changed, with no status
            // message.
            UpdateConfiguration(CommonMethods.BuildStringFromClientLogServerConfig(Configuration), initialConfig: true);
        }
        
        public void UpdateConfiguration(string configXml, bool initialConfig)
        {
            try
            {
                string oldConfig = CommonMethods.BuildStringFromClientLogServerConfig(Configuration);
                // The ordinal comparison is case-sensitive, so XML differing only in letter case
                // counts as a change here, unlike in ConfigurationMonitorService.
                if (
                    initialConfig == true ||
                    string.Compare(configXml, oldConfig, StringComparison.Ordinal) != 0) // Do nothing if the same
                {
                    Configuration = CommonMethods.BuildClientLogServerConfig(configXml);
                    HasConfig = true;
                    // Initial loads stay quiet; only later changes report
                    // ConfigurationModifiedByUser.
                    if (!initialConfig)
                    {
                        OnStatusEvent(Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationModifiedByUser);
                    }
                    // EVENT to ClientBroker to Reconfigure Sessions
                    if (ivConfigurationChangedEvent != null)
                    {
                        ivConfigurationChangedEvent(this, new EventArgs());
                    }
                }
                else
                {
                    OnStatusEvent(string.Format(CultureInfo.InvariantCulture, "{0}", Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationSentButNoChanges));
                }
            }
            catch (Exception ex)
            {
                // If parsing fails, Configuration and HasConfig keep their values. The status
                // reports the modified-by-user text, a newline, the invalid-configuration text and
                // the exception message.
                OnStatusEvent(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2} {3}", 
                    Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationModifiedByUser, 
                    Environment.NewLine, 
                    Daltemex.ClientLoggingAgent.Properties.Resources.ConfigurationInvalid, 
                    ex.Message)
                );
            }
        }

        /// <summary>
        /// Has an empty body; this service takes new XML through UpdateConfiguration instead.
        /// </summary>
        public  void TryToLoadConfigFromString(string configXml, bool saveIt)
        {
        }

        protected   virtual void Dispose(bool disposing)
        {
        }
        public void SendConfigToMonitor()
        {
      }
        // EVENTS
        private EventHandler ivConfigurationChangedEvent = null;
        /// <summary>
        /// Uses the same compare-and-swap subscription loop as ConfigurationMonitorService, so
        /// concurrent subscribers are not lost.
        /// </summary>
        public event EventHandler ConfigurationChangedEvent
        {
            add
            {
                EventHandler prevHandler;
                EventHandler currHandler = this.ivConfigurationChangedEvent;

                do
                {
                    prevHandler = currHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ivConfigurationChangedEvent, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
            remove
            {
                EventHandler prevHandler;
                EventHandler currHandler = this.ivConfigurationChangedEvent;

                do
                {
                    prevHandler = currHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ivConfigurationChangedEvent, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
        }


                    // EVENTS
        private EventHandler <Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> StatusModifiedEvent = null;
        /// <summary>
        /// Also uses the compare-and-swap loop, unlike the StatusEvent in
        /// ConfigurationMonitorService.
        /// </summary>
        public event EventHandler<NamedPipes.EventArgs<NamedPipes.IPCMessageData>> StatusEvent
        {
            add
            {
                EventHandler <Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> prevHandler;
                 EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> currHandler = this.StatusModifiedEvent;

                do
                {
                    prevHandler = currHandler;
                     EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> newHandler = (EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>>)Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>>>(ref this.StatusModifiedEvent, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
            remove
            {
                 EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> prevHandler;
                 EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> currHandler = this.StatusModifiedEvent;

                do
                {
                    prevHandler = currHandler;
                     EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>> newHandler = (EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>>)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventHandler<Moxie.NamedPipes.EventArgs<Moxie.NamedPipes.IPCMessageData>>>(ref this.StatusModifiedEvent, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
        }
        #endregion ConfigurationHelperService functions
        public void SetNamedPipeServer(NamedPipesServer namedPipesServer)
        {
        }
        /// <summary>
        /// Stamps the message with the current local time.
        /// </summary>
        protected void OnStatusEvent(string message)
        {
            OnStatusEvent(DateTime.Now, message);
        }

        /// <summary>
        /// Builds a message with the ConfigurationInformation key whose text is the time, one space
        /// and the message; nothing is built when no handler is attached.
        /// </summary>
        protected void OnStatusEvent(DateTime dateTime,string message)
        {
            if (this.StatusModifiedEvent != null)
            {
                IPCMessageData messageData = new IPCMessageData()
                {
                    Key = IPCMessageType.ConfigurationInformation,
                    Value = string.Format(CultureInfo.InvariantCulture, "{0} {1}", dateTime, message)
                };
                StatusModifiedEvent(this, new NamedPipes.EventArgs<NamedPipes.IPCMessageData>(messageData));

            }
        }


        /// <summary>
        /// Like PerformLogServerSwitch, SendConfigToMonitor and SetNamedPipeServer, this has an
        /// empty body; nothing in this class changes SwitchingLogServers or SwitchConfiguration.
        /// </summary>
        public void SendSwitchingConfigToMonitor()
        {
        }

        public void PerformLogServerSwitch()
        {
        }
    }

}
