using System;
using System.Reflection;
using Daltemex.BackboneHelper;
using Daltemex.SQLLink;

namespace Daltemex.SQLLinkService
{
    /// <summary>
    /// The SQLLink 4 engine's host: made, it starts the service's backbone host and connects it
    /// to the configured data server (see Daltemex.Data's DataServerName/DataServerPort
    /// settings); DisconnectHost shuts the host down.
    /// </summary>
    public class SQLLinkService
    {
        public const string ApplicationName = "Daltemex SQLLink 4 Service";

        private TelvidorBackboneAdministrator _Host;

        public SQLLinkService()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            _Host = new TelvidorBackboneAdministrator();
            _Host.StartupBackbone(true, true, assembly, Guid.Empty.ToString(), ApplicationName, "4", null, null, Environment.UserName);
            Logger.Instance.Write("{0} host started, data server {1}.", ApplicationName, _Host.LocalServer.DataServers[0]);
        }

        /// <summary>Whether the host is up (between construction and DisconnectHost).</summary>
        public bool IsHostConnected
        {
            get { return _Host != null; }
        }

        public void DisconnectHost()
        {
            if (_Host == null)
            {
                return;
            }
            _Host.Dispose();
            _Host = null;
            Logger.Instance.Write("{0} host disconnected.", ApplicationName);
        }
    }
}
