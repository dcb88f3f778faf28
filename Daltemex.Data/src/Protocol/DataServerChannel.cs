/*
 * Keeps one TCP link to a data server and runs requests over it one at a time. Open connects
 * within a timeout, wraps the stream in a UTF-8 line reader and writer, and starts a background
 * reader. The reader raises EVT lines as events and queues every other line in _Answers. Request
 * writes under _SendGate and takes the next queued line, so answers match requests only by order.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Daltemex.Data.Protocol
{
    /// <summary>
    /// The TCP link to one data server: requests are answered in turn; lines starting with EVT
    /// are changes made by other clients and go to EventReceived (on the reading thread).
    /// </summary>
    internal sealed class DataServerChannel : IDisposable
    {
        /// <summary>
        /// Each Request waits up to this long for its answer.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Keeps one request outstanding at a time, so the next queued answer belongs to the caller
        /// holding this lock.
        /// </summary>
        private readonly object _SendGate = new object();
        /// <summary>
        /// Filled only by the reader, with each non-EVT line and one null marker when the link
        /// ends.
        /// </summary>
        private readonly BlockingCollection<string> _Answers = new BlockingCollection<string>();
        private TcpClient _Client;
        private StreamWriter _Writer;
        private StreamReader _Reader;
        private Thread _ReadThread;
        /// <summary>
        /// Volatile because Dispose sets it on the caller's thread while ReadLoop reads it on its
        /// own.
        /// </summary>
        private volatile bool _Closing;

        public event Action<string[]> EventReceived;

        public event EventHandler Closed;

        public bool IsOpen { get; private set; }

        public void Open(string host, int port, TimeSpan timeout)
        {
            // A channel opened again (a connection reconnecting) waits for its last link's reader to end and
            // drops what that link left.
            if (_ReadThread != null)
            {
                // Waits up to timeout for the previous reader to finish, so its trailing null
                // lands before the queue is drained.
                _ReadThread.Join(timeout);
            }
            _Closing = false;
            string stale;
            // Drops leftover answers and the null marker, so the first new request cannot read
            // them.
            while (_Answers.TryTake(out stale))
            {
            }
            _Client = new TcpClient();
            var connect = _Client.BeginConnect(host, port, null, null);
            // On expiry the client is closed and TimeoutException names host and port.
            if (!connect.AsyncWaitHandle.WaitOne(timeout))
            {
                _Client.Close();
                throw new TimeoutException("The data server at " + host + ":" + port + " did not answer.");
            }
            // Raises any connect failure, such as a refused connection.
            _Client.EndConnect(connect);
            var stream = _Client.GetStream();
            // No byte order mark; AutoFlush sends each line at once, ended by a single line feed.
            _Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            _Reader = new StreamReader(stream, new UTF8Encoding(false));
            IsOpen = true;
            _ReadThread = new Thread(ReadLoop) { IsBackground = true, Name = "Data server reader" };
            _ReadThread.Start();
        }

        /// <summary>
        /// Sends a request and waits for its answer: the fields after OK. ERR raises
        /// DataServerException, REFUSED raises DataServerRefusedException.
        /// </summary>
        public string[] Request(params string[] fields)
        {
            lock (_SendGate)
            {
                if (!IsOpen)
                {
                    throw new DataServerException("The connection to the data server is closed.");
                }
                // Wire.Join escapes tabs, backslashes and line breaks, so the request stays one
                // line.
                _Writer.WriteLine(Wire.Join(fields));
                string answer;
                if (!_Answers.TryTake(out answer, RequestTimeout))
                {
                    throw new TimeoutException("The data server did not answer " + fields[0] + ".");
                }
                // The null marker ReadLoop queues when the link ends.
                if (answer == null)
                {
                    throw new DataServerException("The connection to the data server was lost.");
                }
                var parts = Wire.Split(answer);
                switch (parts[0])
                {
                    case "OK":
                        // Example: "OK\ta\tb" returns [a, b]; a bare OK returns an empty array.
                        var result = new string[parts.Length - 1];
                        Array.Copy(parts, 1, result, 0, result.Length);
                        return result;
                    case "REFUSED":
                        throw new DataServerRefusedException(parts.Length > 1 ? parts[1] : "Refused by the data server.");
                    default:
                        // ERR and any other first field carry the second field, or the whole line
                        // when there is none.
                        throw new DataServerException(parts.Length > 1 ? parts[1] : answer);
                }
            }
        }

        private void ReadLoop()
        {
            try
            {
                string line;
                while ((line = _Reader.ReadLine()) != null)
                {
                    // Ordinal, tab-terminated check, so only a first field of exactly EVT counts
                    // as an event.
                    if (line.StartsWith("EVT\t", StringComparison.Ordinal))
                    {
                        var parts = Wire.Split(line);
                        // Drops the EVT field; handlers get the op first, then its fields.
                        var fields = new string[parts.Length - 1];
                        Array.Copy(parts, 1, fields, 0, fields.Length);
                        EventReceived?.Invoke(fields);
                    }
                    else
                    {
                        _Answers.Add(line);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            // Reached on end of stream and on I/O or disposal errors alike.
            IsOpen = false;
            // Wakes a blocked Request so it fails with a lost-connection error instead of waiting
            // out the timeout.
            _Answers.Add(null);
            // Closed is raised on this reading thread, only for ends that Dispose did not start.
            if (!_Closing)
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // Set before closing, so the reader, woken by the close, skips Closed.
            _Closing = true;
            IsOpen = false;
            if (_Client != null)
            {
                _Client.Close();
            }
        }
    }
}
