/*
 * Runs a small SMTP listener on a loopback port chosen by the system, so tests can send mail to it
 * and read back what was sent. The constructor starts listening and starts a background thread
 * that serves one connection at a time. That thread answers every command with success and stores
 * the body of each DATA block in Messages. Dispose stops the listener, which ends the thread.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A mail server of the test's own on 127.0.0.1: it accepts every message and keeps its text.
/// </summary>
internal sealed class SmtpSink : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port; Port reads the real one once the listener has
    /// started.
    /// </summary>
    private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

    public SmtpSink()
    {
        _listener.Start();
        // The thread is a background thread, so an accept that is still waiting does not keep the
        // test process alive.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>
    /// A blocking collection lets a test wait, with Take or TryTake, for a message that arrives on
    /// the server thread.
    /// </summary>
    public BlockingCollection<string> Messages { get; } = new BlockingCollection<string>();

    public int Port
    {
        get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    public void Dispose()
    {
        _listener.Stop();
    }

    private void Serve()
    {
        // After Dispose stops the listener, the waiting accept throws, and one of the two catches
        // below ends the thread without an error.
        try
        {
            while (true)
            {
                using (var client = _listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // AutoFlush sends each reply at once, and SMTP replies must end with CR LF.
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 sink");
                    string line;
                    // A closed connection (null) or QUIT ends the session; every other command
                    // gets the 250 reply below.
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                    {
                        if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                        {
                            writer.WriteLine("354 end with .");
                            var text = new StringBuilder();
                            // Lines up to the lone dot are kept as they arrive, each ended with
                            // the system line break; the dot line itself is not kept.
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                text.AppendLine(line);
                            }

                            Messages.Add(text.ToString());
                        }

                        writer.WriteLine("250 ok");
                    }

                    writer.WriteLine("221 bye");
                }
            }
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }
}
