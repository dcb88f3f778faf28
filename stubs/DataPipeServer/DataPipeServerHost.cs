// Stand-in Data Pipe server. Protocol (UTF-8 text, one line per cell, each line ended by CR):
//   client -> server: "ID\t<uid>\t<application>\t<version>\r" first, then "S<s>R<r>C<c>\t<value>\r"
//   (a "T" prefix marks a high-priority cell); an empty value removes the cell.
//   server -> client: after the ID line, the initial load: for every sheet 0..19 in rising order its
//   header "S<s>R0C0\t<sheet name>\r" followed by that sheet's cells; then, every heartbeat
//   interval, the 20 sheet headers again from sheet 0 (the client counts a header of a lower sheet
//   than the last one as the end of the initial load, and every header as a heartbeat).
//   Cells a client sends are kept and relayed to the other clients.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DataPipeServer
{
  public sealed class DataPipeServerHost : IDisposable
  {
    public const int SheetCount = 20;

    private static readonly Regex LocatorPattern = new Regex(@"^\[?[ST](\d+)\]?R(\d+)C(\d+)$", RegexOptions.Compiled);

    private readonly object _sync = new object();
    private readonly SortedDictionary<Tuple<int, int, int>, string> _cells = new SortedDictionary<Tuple<int, int, int>, string>();
    private readonly string[] _sheetNames = new string[SheetCount];
    private readonly List<ClientConnection> _clients = new List<ClientConnection>();
    private readonly int _requestedPort;
    private TcpListener _listener;
    private Thread _acceptThread;
    private Timer _heartbeat;
    private volatile bool _running;

    public DataPipeServerHost(int port)
    {
      _requestedPort = port;
      HeartbeatInterval = TimeSpan.FromSeconds(5);
      for (int i = 0; i < SheetCount; i++) { _sheetNames[i] = "Sheet" + (i + 1); }
    }

    /// <summary>A cell line a client sent: client id, locator (S..R..C..) and value.</summary>
    public event Action<string, string, string> CellReceived;

    /// <summary>The ID line of a client: its unique identifier, application and version.</summary>
    public event Action<string, string, string> ClientIdentified;

    public TimeSpan HeartbeatInterval { get; set; }

    public int Port { get; private set; }

    public int ClientCount
    {
      get { lock (_sync) { return _clients.Count; } }
    }

    public void Start()
    {
      _listener = new TcpListener(IPAddress.Loopback, _requestedPort);
      _listener.Start();
      Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
      _running = true;
      _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "DataPipeServer accept" };
      _acceptThread.Start();
      _heartbeat = new Timer(_ => SendHeartbeat(), null, HeartbeatInterval, HeartbeatInterval);
    }

    public void Stop()
    {
      _running = false;
      if (_heartbeat != null) { _heartbeat.Dispose(); _heartbeat = null; }
      if (_listener != null) { _listener.Stop(); }
      DropClients();
    }

    public void Dispose()
    {
      Stop();
    }

    /// <summary>Closes every client connection; the server keeps listening.</summary>
    public void DropClients()
    {
      ClientConnection[] clients;
      lock (_sync) { clients = _clients.ToArray(); _clients.Clear(); }
      foreach (var client in clients) { client.Close(); }
    }

    public string GetCell(int sheet, int row, int column)
    {
      string value;
      lock (_sync) { return _cells.TryGetValue(Tuple.Create(sheet, row, column), out value) ? value : null; }
    }

    public string GetSheetName(int sheet)
    {
      lock (_sync) { return _sheetNames[sheet]; }
    }

    /// <summary>Stores a cell (an empty value removes it) and sends it to every client.</summary>
    public void SetCell(int sheet, int row, int column, string value)
    {
      Store(sheet, row, column, value);
      Broadcast(Line(sheet, row, column, value), null);
    }

    public void SetSheetName(int sheet, string name)
    {
      lock (_sync) { _sheetNames[sheet] = name; }
      Broadcast(Line(sheet, 0, 0, name), null);
    }

    /// <summary>Sends raw text to every identified client, as it is given.</summary>
    public void SendRaw(string text)
    {
      Broadcast(text, null);
    }

    private static string Line(int sheet, int row, int column, string value)
    {
      return "S" + sheet + "R" + row + "C" + column + "\t" + value + "\r";
    }

    private void Store(int sheet, int row, int column, string value)
    {
      lock (_sync)
      {
        var key = Tuple.Create(sheet, row, column);
        if (string.IsNullOrEmpty(value)) { _cells.Remove(key); }
        else { _cells[key] = value; }
      }
    }

    private void AcceptLoop()
    {
      while (_running)
      {
        TcpClient tcp;
        try
        {
          tcp = _listener.AcceptTcpClient();
        }
        catch (Exception)
        {
          return;
        }
        var client = new ClientConnection(this, tcp);
        lock (_sync) { _clients.Add(client); }
        client.Start();
      }
    }

    private string InitialLoad()
    {
      var text = new StringBuilder();
      lock (_sync)
      {
        for (int sheet = 0; sheet < SheetCount; sheet++)
        {
          text.Append(Line(sheet, 0, 0, _sheetNames[sheet]));
          foreach (var cell in _cells.Where(c => c.Key.Item1 == sheet))
          {
            text.Append(Line(sheet, cell.Key.Item2, cell.Key.Item3, cell.Value));
          }
        }
      }
      return text.ToString();
    }

    private void SendHeartbeat()
    {
      Broadcast(HeartbeatText(), null);
    }

    private void Broadcast(string text, ClientConnection except)
    {
      ClientConnection[] clients;
      lock (_sync) { clients = _clients.Where(c => c != except && c.Identified).ToArray(); }
      foreach (var client in clients) { client.Send(text); }
    }

    private void Remove(ClientConnection client)
    {
      lock (_sync) { _clients.Remove(client); }
    }

    private void OnLine(ClientConnection client, string line)
    {
      string[] parts = line.Split(new[] { '\t' }, 2);
      if (!client.Identified)
      {
        if (parts[0] != "ID")
        {
          Trace.TraceWarning("DataPipeServer: line before ID dropped: {0}", line);
          return;
        }
        string[] id = line.Split('\t');
        client.Id = id.Length > 1 ? id[1] : string.Empty;
        var identified = ClientIdentified;
        if (identified != null) { identified(client.Id, id.Length > 2 ? id[2] : string.Empty, id.Length > 3 ? id[3] : string.Empty); }
        client.Send(InitialLoad());
        client.Identified = true;
        client.Send(HeartbeatText());
        return;
      }

      Match match = parts.Length == 2 ? LocatorPattern.Match(parts[0]) : Match.Empty;
      if (!match.Success)
      {
        Trace.TraceWarning("DataPipeServer: malformed line dropped: {0}", line);
        return;
      }
      int sheet = int.Parse(match.Groups[1].Value);
      int row = int.Parse(match.Groups[2].Value);
      int column = int.Parse(match.Groups[3].Value);
      if (row == 0 && column == 0)
      {
        if (sheet < SheetCount) { lock (_sync) { _sheetNames[sheet] = parts[1]; } }
      }
      else
      {
        Store(sheet, row, column, parts[1]);
      }
      var received = CellReceived;
      if (received != null) { received(client.Id, "S" + sheet + "R" + row + "C" + column, parts[1]); }
      Broadcast(Line(sheet, row, column, parts[1]), client);
    }

    private string HeartbeatText()
    {
      var text = new StringBuilder();
      lock (_sync)
      {
        for (int sheet = 0; sheet < SheetCount; sheet++) { text.Append(Line(sheet, 0, 0, _sheetNames[sheet])); }
      }
      return text.ToString();
    }

    private sealed class ClientConnection
    {
      private readonly DataPipeServerHost _server;
      private readonly TcpClient _tcp;
      private readonly NetworkStream _stream;
      private readonly object _writeLock = new object();

      public ClientConnection(DataPipeServerHost server, TcpClient tcp)
      {
        _server = server;
        _tcp = tcp;
        _stream = tcp.GetStream();
        Id = string.Empty;
      }

      public string Id { get; set; }
      public volatile bool Identified;

      public void Start()
      {
        new Thread(ReadLoop) { IsBackground = true, Name = "DataPipeServer client" }.Start();
      }

      public void Send(string text)
      {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        try
        {
          lock (_writeLock) { _stream.Write(bytes, 0, bytes.Length); }
        }
        catch (Exception)
        {
          Close();
        }
      }

      public void Close()
      {
        _server.Remove(this);
        try { _tcp.Close(); } catch (Exception) { }
      }

      private void ReadLoop()
      {
        var decoder = Encoding.UTF8.GetDecoder();
        var buffer = new byte[8192];
        var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
        var pending = new StringBuilder();
        try
        {
          int read;
          while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
          {
            pending.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
            string text = pending.ToString();
            int start = 0;
            int end;
            while ((end = text.IndexOf('\r', start)) >= 0)
            {
              _server.OnLine(this, text.Substring(start, end - start));
              start = end + 1;
            }
            pending.Remove(0, start);
          }
        }
        catch (Exception)
        {
        }
        Close();
      }
    }
  }
}
