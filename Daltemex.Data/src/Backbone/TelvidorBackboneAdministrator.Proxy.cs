using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Daltemex.BackboneHelper.Connection;
using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.BackboneHelper
{
    /// <summary>
    /// The data proxy's engine: the data server it stands for is the registry's Proxy values
    /// (ProxyDataServer, ProxyDataServerPort); it listens for clients on the registry's
    /// DataServerCommunication Port, as a data server would, and passes each client's traffic on
    /// to that data server and the answers back.
    /// </summary>
    public partial class TelvidorBackboneAdministrator
    {
        private readonly DataCacheHelper _DataCacheHelper = new DataCacheHelper();
        private readonly List<TcpClient> _Relayed = new List<TcpClient>();
        private TcpListener _ProxyListener;

        /// <summary>The proxy's copy of the data server's folders and item values.</summary>
        public DataCacheHelper DataCacheHelper
        {
            get { return _DataCacheHelper; }
        }

        /// <summary>The data server the proxy stands for, with this process's backbone.</summary>
        public TelvidorBackboneReference BackboneReference
        {
            get { return _LocalServer == null || _LocalServer.DataServers.Count == 0 ? null : new TelvidorBackboneReference(this, _LocalServer.DataServers[0], _LocalServer.ApplicationName, _LocalServer.ApplicationGuid); }
        }

        /// <summary>The port the proxy listens on; 0 until ProxyListener succeeded.</summary>
        public int ProxyPort
        {
            get { return _ProxyListener == null ? 0 : ((IPEndPoint)_ProxyListener.LocalEndpoint).Port; }
        }

        /// <summary>Opens the proxy's port for clients; Failed when the port cannot be had.</summary>
        public CommunicationInitialization ProxyListener()
        {
            int port;
            DataServerPortSettings.Load();
            if (BackboneReference == null || !int.TryParse(DataServerPortSettings.FindValue("Port"), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                return CommunicationInitialization.Failed;
            }
            try
            {
                _ProxyListener = new TcpListener(IPAddress.Any, port);
                _ProxyListener.Start();
            }
            catch (SocketException ex)
            {
                System.Diagnostics.Trace.TraceError("The data proxy cannot listen on port {0}: {1}", port, ex.Message);
                _ProxyListener = null;
                return CommunicationInitialization.Failed;
            }
            var listener = _ProxyListener;
            new Thread(() => AcceptClients(listener)) { IsBackground = true, Name = "Data proxy" }.Start();
            return CommunicationInitialization.Success;
        }

        /// <summary>Takes the data server from the registry's Proxy values, where one is named.</summary>
        private void UseProxyDataServer()
        {
            ProxySettings.Load();
            var name = ProxySettings.FindValue("ProxyDataServer");
            if (!string.IsNullOrEmpty(name))
            {
                _LocalServer.DataServers[0] = new BackboneServerIdentifier(name, ProxySettings.FindValue("ProxyDataServerPort"));
            }
        }

        private void AcceptClients(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                var upstream = new TcpClient();
                try
                {
                    upstream.Connect(BackboneReference.Name, BackboneReference.Port);
                }
                catch (SocketException ex)
                {
                    System.Diagnostics.Trace.TraceWarning("The data proxy cannot reach {0}: {1}", BackboneReference, ex.Message);
                    client.Close();
                    upstream.Close();
                    continue;
                }
                lock (_Relayed)
                {
                    _Relayed.Add(client);
                    _Relayed.Add(upstream);
                }
                Relay(client, upstream);
                Relay(upstream, client);
            }
        }

        /// <summary>Copies what one side sends to the other until either closes, then closes both.</summary>
        private void Relay(TcpClient from, TcpClient to)
        {
            new Thread(() =>
            {
                try
                {
                    from.GetStream().CopyTo(to.GetStream());
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
                from.Close();
                to.Close();
                lock (_Relayed)
                {
                    _Relayed.Remove(from);
                    _Relayed.Remove(to);
                }
            }) { IsBackground = true, Name = "Data proxy relay" }.Start();
        }

        private void StopProxyListener()
        {
            if (_ProxyListener != null)
            {
                _ProxyListener.Stop();
                _ProxyListener = null;
            }
            lock (_Relayed)
            {
                foreach (var client in _Relayed)
                {
                    client.Close();
                }
                _Relayed.Clear();
            }
        }
    }
}

namespace Daltemex.BackboneHelper.Connection
{
    using Daltemex.Data.Protocol;
    using System.Xml.Linq;

    /// <summary>
    /// The data proxy's copy of the data server's data: its tree of folders (with the items
    /// they hold) and the values of its items, read from the data server.
    /// </summary>
    public class DataCacheHelper
    {
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);
        private readonly Dictionary<string, string> _ItemValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The root of the data server's tree, as last loaded; null before.</summary>
        public BackboneDataFolder Root { get; private set; }

        /// <summary>The values of the items by their full path, as last loaded.</summary>
        public IDictionary<string, string> ItemValues
        {
            get { return _ItemValues; }
        }

        /// <summary>Loads the data server's tree.</summary>
        public void LoadAllDataFolders(BackboneServerIdentifier server)
        {
            using (var channel = Open(server))
            {
                var root = new BackboneDataFolder(string.Empty);
                DataTree.Load(root, XElement.Parse(channel.Request("TREE")[0]));
                Root = root;
            }
        }

        /// <summary>Reads the value of each item of the loaded tree from the data server.</summary>
        public void LoadAllDataItemValues(BackboneServerIdentifier server)
        {
            if (Root == null)
            {
                return;
            }
            using (var channel = Open(server))
            {
                _ItemValues.Clear();
                LoadValues(channel, Root);
            }
        }

        private void LoadValues(DataServerChannel channel, BackboneDataFolder folder)
        {
            foreach (var item in folder.Items)
            {
                var answer = channel.Request("GET", item.FullPath);
                _ItemValues[item.FullPath] = answer.Length > 0 ? answer[0] : string.Empty;
            }
            foreach (var child in folder.Children)
            {
                LoadValues(channel, child);
            }
        }

        private static DataServerChannel Open(BackboneServerIdentifier server)
        {
            var channel = new DataServerChannel();
            channel.Open(server.Name, server.Port, ConnectTimeout);
            channel.Request("HELLO", "Daltemex Moxie Data Proxy", Environment.MachineName);
            return channel;
        }
    }
}
