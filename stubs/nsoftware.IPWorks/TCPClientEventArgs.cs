// Stand-in for the IPWorks TCPClient event argument classes (only the members the suite reads).
using System;

namespace nsoftware.IPWorks
{
  public class TCPClientConnectedEventArgs : EventArgs
  {
    public TCPClientConnectedEventArgs(int statusCode, string description) { StatusCode = statusCode; Description = description; }
    public int StatusCode { get; private set; }
    public string Description { get; private set; }
  }

  public class TCPClientDisconnectedEventArgs : EventArgs
  {
    public TCPClientDisconnectedEventArgs(int statusCode, string description) { StatusCode = statusCode; Description = description; }
    public int StatusCode { get; private set; }
    public string Description { get; private set; }
  }

  public class TCPClientDataInEventArgs : EventArgs
  {
    public TCPClientDataInEventArgs(string text, byte[] textB) { Text = text; TextB = textB; }
    public string Text { get; private set; }
    public byte[] TextB { get; private set; }
  }

  public class TCPClientErrorEventArgs : EventArgs
  {
    public TCPClientErrorEventArgs(int errorCode, string description) { ErrorCode = errorCode; Description = description; }
    public int ErrorCode { get; private set; }
    public string Description { get; private set; }
  }

  public class TCPClientConnectionStatusEventArgs : EventArgs
  {
    public TCPClientConnectionStatusEventArgs(string connectionEvent, int statusCode, string description)
    {
      ConnectionEvent = connectionEvent; StatusCode = statusCode; Description = description;
    }
    public string ConnectionEvent { get; private set; }
    public int StatusCode { get; private set; }
    public string Description { get; private set; }
  }

  public class TCPClientSSLStatusEventArgs : EventArgs
  {
    public TCPClientSSLStatusEventArgs(string message) { Message = message; }
    public string Message { get; private set; }
  }

  public class TCPClientSSLServerAuthenticationEventArgs : EventArgs
  {
    public TCPClientSSLServerAuthenticationEventArgs(string certSubject, string certIssuer, string status, bool accept)
    {
      CertSubject = certSubject; CertIssuer = certIssuer; Status = status; Accept = accept;
    }
    public string CertSubject { get; private set; }
    public string CertIssuer { get; private set; }
    public string Status { get; private set; }
    /// <summary>A handler may set this to accept a server certificate that failed validation.</summary>
    public bool Accept { get; set; }
  }
}
