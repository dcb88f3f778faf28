// Stand-in Data Pipe server: console start of DataPipeServerHost.
using System;
using System.Threading;

namespace DataPipeServer
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      int port = 9091;
      if (args.Length > 0 && !int.TryParse(args[0], out port))
      {
        Console.Error.WriteLine("usage: DataPipeServer.exe [port]");
        return 2;
      }
      using (var server = new DataPipeServerHost(port))
      {
        server.Start();
        Console.WriteLine("Data Pipe server stand-in listening on 127.0.0.1:{0}", server.Port);
        var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.WaitOne();
      }
      return 0;
    }
  }
}
