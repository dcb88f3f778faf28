/*
 * Holds the host and port for the CodeSite TCP connection and opens that connection. The public
 * Connect always stores the given target and connects. The internal Connect connects only once,
 * and first replaces the "localhost"/3434 defaults with any values found in the trace
 * configuration. Both overloads take the same lock, so the connected flag and the stored host and
 * port change together.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Raize.CodeSiteLogging;

namespace Daltemex.Diagnostics
{
    public static class CodeSiteConnectionManager
    {
        static string _ConnectionHostName = "localhost";
        static int _ConnectionPort = 3434;
        static object _ConnectionSyncRoot = new Object();
        static bool _IsConnected = false;

        public static string ConnectionHostName
        {
            get { return _ConnectionHostName; }
        }

        public static int ConnectionPort
        {
            get { return _ConnectionPort; }
        }

        public static void Connect(string hostName, int port)
        {
            lock (_ConnectionSyncRoot)
            {
                _ConnectionHostName = hostName;
                _ConnectionPort = port;
                CodeSiteManager.ConnectUsingTcp(hostName, port);
                _IsConnected = true;
            }
        }

        /// <summary>
        /// Does nothing once either overload has connected, so the configuration is read at most
        /// once and is never read after the public overload has set the target.
        /// </summary>
        internal static void Connect()
        {
            lock (_ConnectionSyncRoot)
            {
                if (!_IsConnected)
                {
                    LoadConnectionInformationFromConfig();
                    CodeSiteManager.ConnectUsingTcp(ConnectionHostName, ConnectionPort);
                    _IsConnected = true;
                }
            }
        }

        private static void LoadConnectionInformationFromConfig()
        {
            var configNode = TraceManager.GetConfigXML();
            if (configNode != null)
            {
                // Only the first Connection element under any CodeSiteSettings element is used; an
                // attribute missing from it leaves the current value in place.
                var connectionNode = configNode.Descendants("CodeSiteSettings").Elements("Connection").FirstOrDefault();
                if (connectionNode != null)
                {
                    GetAttribute(connectionNode, "HostName", ref _ConnectionHostName);
                    GetAttribute(connectionNode, "Port", ref _ConnectionPort);
                }
            }
        }

        private static void GetAttribute(XElement connectionNode, string name, ref int value)
        {
            XAttribute attribute = connectionNode.Attribute(name);
            int attributeValue;
            // A Port value that does not parse as Int32, such as "34x4", is ignored and the
            // previous port is kept.
            if ((attribute != null) && Int32.TryParse(attribute.Value, out attributeValue))
            {
                value = attributeValue;
            }
        }

        private static void GetAttribute(XElement connectionNode, string name, ref string value)
        {
            XAttribute attribute = connectionNode.Attribute(name);
            if (attribute != null)
            {
                value = attribute.Value;
            }
        }
    }
}
