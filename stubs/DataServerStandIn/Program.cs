// Stand-in for the product's data server: not the real server. Command line:
//   mono DataServerStandIn.exe [--port 8790] [--data <folder>] [--permissions true|false]
// It listens on 127.0.0.1 only and keeps its tree in the data folder (default ./DataServerData).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;

namespace DataServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8790;
            string data = Path.Combine(Environment.CurrentDirectory, "DataServerData");
            bool usePermissions = false;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    case "--data": data = args[i + 1]; break;
                    case "--permissions": usePermissions = bool.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: DataServerStandIn.exe [--port N] [--data folder] [--permissions true|false]");
                        return 2;
                }
            }
            var server = new StandInServer(new FileStore(data), IPAddress.Loopback, port) { UsePermissions = usePermissions };
            server.Start();
            Console.WriteLine("Data server stand-in listening on 127.0.0.1:{0}, data in {1}", server.Port, data);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
