/*
 * Connects the log server to a data server and tracks its logging configuration there. Each time
 * the connection comes up, it subscribes to incoming commands and replaces the configuration
 * monitor with a new one on the "Configuration" data item. Every change the monitor reports is
 * copied into LoggingConfigurationValue, which raises LoggingConfigurationValueChanged only on a
 * real change, and an error is logged if the value is missing. Each received command records its
 * source and raises RequestInfoReceived. SendRequesterInfo later moves onto the connection's
 * dispatcher thread and sends a command to every recorded source. Shutdown unhooks the command
 * handler and closes the monitor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using Daltemex.Common;
using Daltemex.Common.Diagnostics;
using Daltemex.Data;
using Daltemex.Moxie.LogServer.Properties;
using Daltemex.Moxie.ServiceProcess;

namespace Daltemex.Moxie.LogServer.Moxie
{
    public sealed class MoxieClientService : ConnectionComponentBase, IMoxieClientService
    {
        #region Data Members

        /// <summary>
        /// Gains one entry per received command, with no duplicate check, so a source that sends
        /// twice is listed twice; the capacity of 10 is only an initial size.
        /// </summary>
        private readonly List<IApplicationIdentifier> _RequestorList = new List<IApplicationIdentifier>(10);
        /// <summary>
        /// Serializes adding to the requestor list and raising RequestInfoReceived across
        /// concurrent command callbacks.
        /// </summary>
        private object _LockObject = new object();

        private const string ConfigDataItemName = "Configuration";
        /// <summary>
        /// The monitor for the current connection; each OnConnected closes the previous one and
        /// creates a new one.
        /// </summary>
        LoggingConfigurationDSMonitor _LogConfigItemMonitor;
        private string _LoggingConfigurationValue;

        private readonly Assembly _ApplicationAssembly;
        private readonly Guid _ApplicationGuid;
        private readonly string _ApplicationName;

        private MoxieClientService()
        {
        }

        public MoxieClientService(string applicationName, Guid applicationIdentifier, Assembly applicationAssembly)
        {
            if (applicationName == null)
            {
                throw new ArgumentNullException("applicationName");
            }
            // Null was already rejected above, so this only catches names such as "" or "   ";
            // IsNullOrWhiteSpace alone would cover both cases.
            if (string.IsNullOrEmpty(applicationName) || string.IsNullOrWhiteSpace(applicationName))
            {
                throw new ArgumentException("is empty or white spaces", "applicationName");
            }
            if (applicationIdentifier == Guid.Empty)
            {
                throw new ArgumentException("is invalid", "applicationIdentifier");
            }
            if (applicationAssembly == null)
            {
                throw new ArgumentNullException("applicationAssembly");
            }

            _ApplicationName = applicationName;
            _ApplicationGuid = applicationIdentifier;
            _ApplicationAssembly = applicationAssembly;
        }

        #endregion

        #region Events

        public string LoggingConfigurationValue
        {
            get
            {
                return _LoggingConfigurationValue;
            }
            private set
            {
                // Ordinal ignore-case comparison: going from "Abc" to "ABC" neither stores the new
                // text nor raises the event, while null to "" counts as a change because Compare
                // orders null before any string.
                if (string.Compare(_LoggingConfigurationValue, value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _LoggingConfigurationValue = value;
                    OnLoggingConfigurationChanged();
                }
                
            }
        }

        /// <summary>
        /// Passes the work to SendRequesterInfoInternal, which sends to each recorded requestor on
        /// the dispatcher thread.
        /// </summary>
        public void SendRequesterInfo(string content)
        {
            this.SendRequesterInfoInternal();
        }

        public bool Modified()
        {
            return true;
        }

        #region _RequestInfoReceived Event Implementation

        /// <summary>
        /// Private backing event; the public RequestInfoReceived only forwards add and remove to
        /// it.
        /// </summary>
        private event EventHandler _RequestInfoReceived;

        public event EventHandler RequestInfoReceived
        {
            add { _RequestInfoReceived += value; }
            remove { _RequestInfoReceived -= value; }
        }

        #endregion

        #region _LoggingConfigurationValueChanged Event Implementation

        private event EventHandler _LoggingConfigurationValueChanged;

        public event EventHandler LoggingConfigurationValueChanged
        {
            add { _LoggingConfigurationValueChanged += value; }
            remove { _LoggingConfigurationValueChanged -= value; }
        }

        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Only logs the disconnect; the monitor stays in place until the next connect or shutdown.
        /// </summary>
        protected override void OnDisconnected()
        {
            LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.DataServerDisconnected);
        }

        protected override void OnConnected()
        {
            Connection.CommandReceived += Connection_CommandReceived;

            LogServerCommon.UpdateEventLog(EventLogEntryType.Information, Resources.DataServerConnected);

           
            // Closes and unhooks the monitor from an earlier connection, so it no longer feeds
            // PropertyChanged into this instance.
            UnwireOldDataItem(_LogConfigItemMonitor);

            _LogConfigItemMonitor = new LoggingConfigurationDSMonitor(Connection, ConfigDataItemName);
            _LogConfigItemMonitor.PropertyChanged += _LogConfigItemMonitor_PropertyChanged;
            // The handler is attached before Start, so changes reported once the monitor runs are
            // not missed.
            _LogConfigItemMonitor.Start();

        }

        protected override void OnShuttingDown()
        {
            // Connection can be null here if the service never connected.
            if (Connection != null)
            {
                Connection.CommandReceived -= Connection_CommandReceived;
            }

            UnwireOldDataItem(_LogConfigItemMonitor);
        }

        public override Assembly ApplicationAssembly { get { return _ApplicationAssembly; } }
        public override Guid ApplicationGuid { get { return _ApplicationGuid; } }
        public override string ApplicationName { get { return _ApplicationName; } }

        #endregion

        #region DataServerConnector Event Handlers

        void Connection_CommandReceived(object sender, CommandReceivedEventArgs e)
        {
            // Event handlers run inside the lock, so a slow subscriber delays other incoming
            // commands.
            lock (_LockObject)
            {
                _RequestorList.Add(e.CommandSource);
                OnRequestReceived();
            }
        }
        
        #endregion

        private void SendRequesterInfoInternal()
        {
            // Off the dispatcher thread, the method queues itself at Normal priority and returns
            // at once, so the commands go out later on that thread.
            if (Connection != null && !Connection.Dispatcher.CheckAccess())
            {
                Connection.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(SendRequesterInfoInternal));
                return;
            }

            // When the data server is not connected, nothing is sent and the requestor list is
            // left as it is.
            if (Connection != null && Connection.LocalServer.IsDataServerConnected)
            {
                foreach (IApplicationIdentifier applicationIdentifier in this._RequestorList)
                {//As of now keeping it dummy command as test
                    Connection.SendCommand(applicationIdentifier, 34, "test");
                }
            }
        }

        private void OnRequestReceived()
        {
            // Reads the delegate once so that an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var handler = _RequestInfoReceived;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnLoggingConfigurationChanged()
        {
            var handler = _LoggingConfigurationValueChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }        

        private void _LogConfigItemMonitor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_LogConfigItemMonitor != null)
            {
                LoggingConfigurationValue = _LogConfigItemMonitor.DataItemValue;
            }
            else
            {
                // A missing monitor sets the value to null, which raises the change event if a
                // value was set before.
                LoggingConfigurationValue = null;
            }

            // Runs after every property change, even when the value compares equal, so a missing
            // configuration is logged each time.
            CheckLoggingConfigurationValue();
        }

      
        private void UnwireOldDataItem(LoggingConfigurationDSMonitor monitor)
        {
            // Allows null so that the first connect, when no monitor exists yet, passes through.
            if (monitor != null)
            {
                monitor.Close();
                monitor.PropertyChanged -= _LogConfigItemMonitor_PropertyChanged;
            }
        }

        /// <summary>
        /// The two checks exclude each other, so each call writes at most one error entry: when
        /// there is no monitor, or when its value is null or empty.
        /// </summary>
        private void CheckLoggingConfigurationValue()
        {
            if(_LogConfigItemMonitor == null)
            {
                EventLogWrapper.WriteEntry(Resources.LogServerConfigurationIsMissing, EventLogEntryType.Error, EventLogArea.LogServer);
            }

            if ((_LogConfigItemMonitor != null) && String.IsNullOrEmpty(_LogConfigItemMonitor.DataItemValue))
            {
                EventLogWrapper.WriteEntry(Resources.LogServerConfigurationIsMissing, EventLogEntryType.Error, EventLogArea.LogServer);
            }
        }

        public void UpdateConfiguration(string newConfig)
        {
            // Before the first connect there is no monitor, so the new configuration is dropped
            // without notice.
            if(_LogConfigItemMonitor != null)
                _LogConfigItemMonitor.UpdateLogServerConfiguration(newConfig);
        }

        #region Explicit Interface implementation

        /// <summary>
        /// Explicit implementations forward the interface's Startup and Shutdown to the base
        /// component's methods.
        /// </summary>
        void IMoxieClientService.Startup()
        {
            base.Startup();
        }

        void IMoxieClientService.Shutdown()
        {
            base.Shutdown();
        }

        #endregion
    }
}
