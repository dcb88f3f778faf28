// Stand-in for the product's data server: not the real server. One thread per client; each
// request line is answered OK/ERR/REFUSED, and every change is sent to the other clients as an
// EVT line. Licence and registration requests are always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Daltemex.Data.Protocol;

namespace DataServerStandIn
{
    public sealed partial class StandInServer
    {
        public const string ServerName = "Daltemex data server stand-in";

        private readonly FileStore _Store;
        private readonly TcpListener _Listener;
        private readonly List<StreamWriter> _Clients = new List<StreamWriter>();
        private readonly object _Gate = new object();
        private volatile bool _Stopping;

        public StandInServer(FileStore store, IPAddress address, int port)
        {
            _Store = store;
            _Listener = new TcpListener(address, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)_Listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            _Listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "Accept" }.Start();
        }

        public void Stop()
        {
            _Stopping = true;
            _Listener.Stop();
            lock (_Gate)
            {
                foreach (var client in _Clients)
                {
                    try { client.BaseStream.Close(); } catch (IOException) { }
                }
                _Clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (!_Stopping)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "Client" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                lock (_Gate)
                {
                    _Clients.Add(writer);
                }
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lock (_Gate)
                        {
                            writer.WriteLine(Handle(Wire.Split(line), writer));
                        }
                    }
                }
                catch (IOException)
                {
                }
                finally
                {
                    lock (_Gate)
                    {
                        _Clients.Remove(writer);
                    }
                }
            }
        }

        /// <summary>Answers one request (under the gate, so changes and their events keep their order).</summary>
        private string Handle(string[] request, StreamWriter from)
        {
            try
            {
                switch (request[0])
                {
                    case "HELLO":
                        // The server's state: its store (standing in for the database and the
                        // file cache) is up while its folder is there; the stand-in enforces no
                        // player ids, pass phrases or default content.
                        var up = Directory.Exists(_Store.Root) ? "1" : "0";
                        return Wire.Join("OK", ServerName, "database=" + up, "filecache=" + up, "playerid=0", "passphrase=0", "defaultcontent=0");
                    case "TREE":
                        return Wire.Join("OK", _Store.Tree().ToString(SaveOptions.DisableFormatting));
                    case "GET":
                        return Wire.Join("OK", _Store.GetValue(Path(request)));
                    case "MKDIR":
                        _Store.MakeFolder(Path(request));
                        break;
                    case "PUT":
                        _Store.PutItem(Path(request), int.Parse(request[2]), request[3]);
                        break;
                    case "SET":
                        _Store.SetValue(Path(request), request[2]);
                        break;
                    case "META":
                        _Store.SetMetadata(Path(request), request[2], request[3]);
                        break;
                    case "DEL":
                        _Store.Delete(Path(request));
                        break;
                    case "REN":
                        _Store.Rename(Path(request), request[2]);
                        break;
                    case "FILE":
                        // The file of an item (base64): kept for the clients that fetch it; they are told it is there.
                        _Store.PutContent(Path(request), Convert.FromBase64String(request[2]));
                        Broadcast(new[] { request[0], request[1] }, from);
                        return "OK";
                    case "FILEGET":
                        return Wire.Join("OK", Convert.ToBase64String(_Store.GetContent(Path(request))));
                    case "FILECOPY":
                        // FILECOPY target source: the target item takes the source item's file.
                        _Store.PutContent(Path(request), _Store.GetContent(Path(new[] { request[0], request[2] })));
                        return "OK";
                    case "CMD":
                        // A command for another application (CMD target source type data): passed on.
                        Path(request);
                        break;
                    case "LICENSE":
                    case "REGISTER":
                        return Wire.Join("REFUSED", "This data server stand-in grants no licence and takes no registration.");
                    default:
                        return HandleBackbone(request) ?? HandlePermissions(request) ?? HandleRegistrations(request, from) ?? Wire.Join("ERR", "Unknown request '" + request[0] + "'.");
                }
                Broadcast(request, from);
                return "OK";
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is IndexOutOfRangeException || ex is FormatException || ex is IOException || ex is System.Xml.XmlException)
            {
                return Wire.Join("ERR", request.Length > 1 ? request[1] + ": " + ex.Message : ex.Message);
            }
        }

        private static string[] Path(string[] request)
        {
            var names = FileStore.Names(request.Length > 1 ? request[1] : null);
            if (names == null)
            {
                throw new InvalidOperationException("Not a pointer.");
            }
            return names;
        }

        private void Broadcast(string[] request, StreamWriter from)
        {
            var fields = new string[request.Length + 1];
            fields[0] = "EVT";
            Array.Copy(request, 0, fields, 1, request.Length);
            var line = Wire.Join(fields);
            foreach (var client in _Clients)
            {
                if (client != from)
                {
                    try { client.WriteLine(line); } catch (IOException) { }
                }
            }
        }
    }
}
