// Stand-in for IPWorks' TCPClient: a TCP client over System.Net.Sockets (SslStream when
// SSLStartMode is sslImplicit) that raises the IPWorks events the suite listens to.
// Connect blocks until the connection is made; success is reported through OnConnected with
// StatusCode 0, failure through OnConnected with a non-zero StatusCode and OnError (Connect
// itself does not throw). Received bytes are decoded as UTF-8 and raised through OnDataIn on a
// reader thread; an exception thrown by a DataIn handler is reported through OnError.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace nsoftware.IPWorks
{
  public class TCPClient : IDisposable
  {
    public delegate void OnConnectedHandler(object sender, TCPClientConnectedEventArgs e);
    public delegate void OnDisconnectedHandler(object sender, TCPClientDisconnectedEventArgs e);
    public delegate void OnDataInHandler(object sender, TCPClientDataInEventArgs e);
    public delegate void OnErrorHandler(object sender, TCPClientErrorEventArgs e);
    public delegate void OnConnectionStatusHandler(object sender, TCPClientConnectionStatusEventArgs e);
    public delegate void OnSSLStatusHandler(object sender, TCPClientSSLStatusEventArgs e);
    public delegate void OnSSLServerAuthenticationHandler(object sender, TCPClientSSLServerAuthenticationEventArgs e);

    public event OnConnectedHandler OnConnected;
    public event OnDisconnectedHandler OnDisconnected;
    public event OnDataInHandler OnDataIn;
    public event OnErrorHandler OnError;
    public event OnConnectionStatusHandler OnConnectionStatus;
    public event OnSSLStatusHandler OnSSLStatus;
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    private const int ErrorConnect = 10061;
    private const int ErrorSsl = 270;
    private const int ErrorHandler = 1;

    private readonly object _sync = new object();
    private readonly Dictionary<string, string> _config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private TcpClient _tcp;
    private Stream _stream;
    private Thread _reader;
    private bool _connected;

    public TCPClient()
    {
      RemotePort = 0;
      Timeout = 60;
      SSLStartMode = TCPClientSSLStartModes.sslNone;
    }

    /// <summary>Taken and kept as given; nothing reads it.</summary>
    public string RuntimeLicense { get; set; }
    public string RemoteHost { get; set; }
    public int RemotePort { get; set; }
    /// <summary>Connect timeout in seconds.</summary>
    public int Timeout { get; set; }
    public bool SSLEnabled { get; set; }
    public Certificate SSLCert { get; set; }
    public TCPClientSSLStartModes SSLStartMode { get; set; }

    public bool Connected
    {
      get { lock (_sync) { return _connected; } }
    }

    /// <summary>Sets ("name=value") or reads ("name") a configuration setting.</summary>
    public string Config(string configurationString)
    {
      if (configurationString == null) { return string.Empty; }
      int eq = configurationString.IndexOf('=');
      if (eq < 0)
      {
        string value;
        return _config.TryGetValue(configurationString.Trim(), out value) ? value : string.Empty;
      }
      // Any name is stored, but of all settings only SSLEnabledProtocols is ever read back by this
      // class. Every other setting takes no effect here, while IPWorks acts on the settings it
      // defines.
      _config[configurationString.Substring(0, eq).Trim()] = configurationString.Substring(eq + 1).Trim();
      return string.Empty;
    }

    public void Connect()
    {
      Connect(RemoteHost, RemotePort);
    }

    public void Connect(string host, int port)
    {
      RemoteHost = host;
      RemotePort = port;
      if (Connected) { return; }

      RaiseConnectionStatus("Remote host located", 0, "OK");
      TcpClient tcp = new TcpClient();
      Stream stream;
      try
      {
        IAsyncResult ar = tcp.BeginConnect(host, port, null, null);
        // A Timeout of zero or less still blocks, for 60 seconds here, whereas IPWorks treats a
        // zero Timeout as non-blocking operation that returns at once.
        if (!ar.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Timeout > 0 ? Timeout : 60)))
        {
          throw new SocketException((int)SocketError.TimedOut);
        }
        tcp.EndConnect(ar);
        stream = tcp.GetStream();
      }
      catch (Exception ex)
      {
        tcp.Close();
        int code = ex is SocketException ? ((SocketException)ex).ErrorCode : ErrorConnect;
        RaiseError(code, ex.Message);
        RaiseConnected(code == 0 ? ErrorConnect : code, ex.Message);
        return;
      }

      if (SSLStartMode == TCPClientSSLStartModes.sslImplicit || SSLStartMode == TCPClientSSLStartModes.sslAutomatic && SSLEnabled)
      {
        try
        {
          stream = StartTls(stream, host);
        }
        catch (Exception ex)
        {
          tcp.Close();
          RaiseError(ErrorSsl, ex.Message);
          RaiseConnected(ErrorSsl, ex.Message);
          return;
        }
      }

      lock (_sync)
      {
        _tcp = tcp;
        _stream = stream;
        _connected = true;
        _reader = new Thread(ReadLoop) { IsBackground = true, Name = "TCPClient reader" };
      }
      RaiseConnectionStatus("Connected", 0, "OK");
      RaiseConnected(0, "OK");
      _reader.Start(stream);
    }

    public void Send(byte[] text)
    {
      Stream stream;
      lock (_sync) { stream = _stream; }
      if (stream == null)
      {
        throw new InvalidOperationException("Not connected.");
      }
      lock (stream)
      {
        stream.Write(text, 0, text.Length);
        stream.Flush();
      }
    }

    public void Disconnect()
    {
      CloseConnection(0, "Disconnected");
    }

    public void Dispose()
    {
      Disconnect();
    }

    private Stream StartTls(Stream inner, string host)
    {
      var ssl = new SslStream(inner, false, ValidateServerCertificate);
      var clientCerts = new X509CertificateCollection();
      X509Certificate2 cert = SSLCert != null ? SSLCert.ToX509() : null;
      if (cert != null) { clientCerts.Add(cert); }
      RaiseSslStatus("Starting TLS negotiation");
      ssl.AuthenticateAsClient(host, clientCerts, EnabledProtocols(), false);
      RaiseSslStatus(string.Format("Negotiated {0}", ssl.SslProtocol));
      return ssl;
    }

    /// <summary>
    /// Reads the IPWorks protocol mask of SSLEnabledProtocols (192 TLS1.0, 768 TLS1.1, 3072
    /// TLS1.2, 12288 TLS1.3); without it the system default applies.
    /// </summary>
    private SslProtocols EnabledProtocols()
    {
      int mask;
      if (!int.TryParse(Config("SSLEnabledProtocols"), out mask)) { return SslProtocols.None; }
      SslProtocols protocols = SslProtocols.None;
      if ((mask & 192) != 0) { protocols |= SslProtocols.Tls; }
      if ((mask & 768) != 0) { protocols |= SslProtocols.Tls11; }
      if ((mask & 3072) != 0) { protocols |= SslProtocols.Tls12; }
      if ((mask & 12288) != 0) { protocols |= SslProtocols.Tls13; }
      return protocols;
    }

    private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
      var args = new TCPClientSSLServerAuthenticationEventArgs(
        certificate != null ? certificate.Subject : string.Empty,
        certificate != null ? certificate.Issuer : string.Empty,
        errors == SslPolicyErrors.None ? "OK" : errors.ToString(),
        errors == SslPolicyErrors.None);
      var handler = OnSSLServerAuthentication;
      if (handler != null) { handler(this, args); }
      return args.Accept;
    }

    private void ReadLoop(object state)
    {
      var stream = (Stream)state;
      var decoder = Encoding.UTF8.GetDecoder();
      var buffer = new byte[8192];
      var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
      string reason = "Connection closed by remote host";
      int code = 0;
      try
      {
        int read;
        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
          int count = decoder.GetChars(buffer, 0, read, chars, 0);
          byte[] bytes = new byte[read];
          Buffer.BlockCopy(buffer, 0, bytes, 0, read);
          var handler = OnDataIn;
          if (handler == null) { continue; }
          try
          {
            handler(this, new TCPClientDataInEventArgs(new string(chars, 0, count), bytes));
          }
          catch (Exception ex)
          {
            RaiseError(ErrorHandler, ex.Message);
          }
        }
      }
      catch (Exception ex)
      {
        // A stream closed by Disconnect ends here too; CloseConnection then finds nothing to do.
        reason = ex.Message;
        code = ErrorConnect;
      }
      lock (_sync)
      {
        if (!ReferenceEquals(_stream, stream)) { return; }
      }
      CloseConnection(code, reason);
    }

    private void CloseConnection(int statusCode, string description)
    {
      TcpClient tcp;
      Stream stream;
      lock (_sync)
      {
        if (!_connected) { return; }
        _connected = false;
        tcp = _tcp;
        stream = _stream;
        _tcp = null;
        _stream = null;
      }
      try { stream.Close(); } catch (Exception) { }
      try { tcp.Close(); } catch (Exception) { }
      RaiseConnectionStatus("Disconnected", statusCode, description);
      var handler = OnDisconnected;
      if (handler != null) { handler(this, new TCPClientDisconnectedEventArgs(statusCode, description)); }
    }

    private void RaiseConnected(int statusCode, string description)
    {
      var handler = OnConnected;
      if (handler != null) { handler(this, new TCPClientConnectedEventArgs(statusCode, description)); }
    }

    private void RaiseError(int code, string description)
    {
      var handler = OnError;
      if (handler != null) { handler(this, new TCPClientErrorEventArgs(code, description)); }
    }

    private void RaiseConnectionStatus(string connectionEvent, int code, string description)
    {
      var handler = OnConnectionStatus;
      if (handler != null) { handler(this, new TCPClientConnectionStatusEventArgs(connectionEvent, code, description)); }
    }

    private void RaiseSslStatus(string message)
    {
      var handler = OnSSLStatus;
      if (handler != null) { handler(this, new TCPClientSSLStatusEventArgs(message)); }
    }
  }
}
