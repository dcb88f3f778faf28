using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Daltemex.Common;

namespace Daltemex.Data
{
    public partial class LocalBackboneServer
    {
        /// <summary>The folder of the application agent on the data server, which launches the applications of its machine.</summary>
        public const string AgentFolderLocator = "||System|Installed|Agent";

        /// <summary>The command number the agent takes as "launch this application".</summary>
        public const int LaunchApplicationCommand = 1;

        /// <summary>Raised when the local data pipe's state changes; this library has no data pipe, so it stays NotConfigured.</summary>
        public event EventHandler LocalDataPipeStatusChanged;

        /// <summary>Raised when the global data pipe's state changes (see LocalDataPipeStatusChanged).</summary>
        public event EventHandler GlobalDataPipeStatusChanged;

        public DataPipeConnectionStatus LocalDataPipeStatus
        {
            get { return DataPipeConnectionStatus.NotConfigured; }
        }

        public DataPipeConnectionStatus GlobalDataPipeStatus
        {
            get { return DataPipeConnectionStatus.NotConfigured; }
        }

        /// <summary>Starts the local server for a service or a desktop application (see StartServer).</summary>
        public void StartServer(Guid applicationGuid, Assembly assembly, string applicationName, Version version, bool isService)
        {
            StartServer(applicationGuid, assembly, applicationName, version);
        }

        /// <summary>
        /// A connection to the data server that initializes only when StartInitialization is
        /// called (deferInitialization), so handlers can be attached first.
        /// </summary>
        public BackboneConnection Connect(BackboneServerIdentifier serverIdentifier, bool deferInitialization)
        {
            if (!deferInitialization)
            {
                return Connect(serverIdentifier);
            }
            if (serverIdentifier == null || serverIdentifier.IsEmpty)
            {
                throw new ArgumentException("No data server is named.", "serverIdentifier");
            }
            var connection = new BackboneConnection(this, serverIdentifier, _Dispatcher);
            lock (_Connections)
            {
                _Connections.Add(connection);
            }
            return connection;
        }

        /// <summary>
        /// Asks the machine's application agent, through the data server, to launch the
        /// application at the path (with the name given); false when no connection is up.
        /// </summary>
        public bool SendApplicationLaunchCommandToAgent(string applicationPath, string applicationName)
        {
            var connection = FirstInitializedConnection;
            if (connection == null)
            {
                return false;
            }
            var command = new XElement("Launch", new XAttribute("path", applicationPath ?? string.Empty), new XAttribute("name", applicationName ?? string.Empty),
                new XAttribute("machine", Environment.MachineName));
            connection.SendCommand(AgentFolderLocator, LaunchApplicationCommand, command.ToString(SaveOptions.DisableFormatting));
            return true;
        }
    }

    public partial class BackboneConnection
    {
        private int _InitializationStarted;

        /// <summary>Starts connecting and initializing a connection made with deferred initialization (once).</summary>
        public void StartInitialization()
        {
            if (System.Threading.Interlocked.Exchange(ref _InitializationStarted, 1) == 0 && !IsInitialized && State == ConnectionState.Disconnected)
            {
                Start();
            }
        }
    }

    public partial class CommonMoxieDataItems
    {
        /// <summary>The current status as published (empty before anything was).</summary>
        public string CurrentStatus
        {
            get
            {
                var item = _Folder == null ? null : _Folder.FindItem(CurrentStatusItemName);
                return item == null ? string.Empty : item.Value as string ?? string.Empty;
            }
        }
    }
}
