/*
 * Keeps a communication client alive and recovers it after faults. A timer, created disarmed, is
 * armed by Start and calls the client's KeepAlive once per configured interval while the manager
 * is running. Start also subscribes to the client's Faulted event, and Stop reverses both. On a
 * fault the manager stops, then on a pool task re-applies its stored address, port and interval
 * through the factory, restarts, and raises ChannelNeedsReconnect so the owner can connect again.
 */
namespace DedicatedDataPipeClient
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using DedicatedDataPipeCommunication.Client;

    public class ClientChannelManager : IDisposable
    {
        /// <summary>
        /// Used here only in UpdateConfiguration, to push the new address, port and interval into
        /// the existing client.
        /// </summary>
        private readonly DedicatedDataPipeClientComponentFactory _factory = new DedicatedDataPipeClientComponentFactory();
        private readonly DedicatedDataPipeCommClient _client;
        private readonly Timer _timer;

        private bool _disposed;
        private int _keepAliveFreqInMinutes = 1;
        private int _port;
        private bool _running;
        private string _serverListeningAddress;

        internal ClientChannelManager(DedicatedDataPipeCommClient commClient)
        {
            if (commClient == null)
            {
                throw new ArgumentNullException("commClient");
            }

            _running = false;
            _client = commClient;

            _serverListeningAddress = commClient.AssignedServerAddress;
            _port = commClient.AssignedPort;
            _keepAliveFreqInMinutes = commClient.KeepAliveFreqInMinutes;

            // A due time of Infinite leaves the timer disarmed until Start calls ChangeInterval,
            // so the period given here has no effect before then.
            _timer = new Timer(CheckStatus, null, Timeout.Infinite, _keepAliveFreqInMinutes * 60 * 1000);
        }

        public event EventHandler ChannelNeedsReconnect;

        public void ChangeInterval(int minuteInterval)
        {
            _keepAliveFreqInMinutes = minuteInterval;

            // Minutes become milliseconds, so 2 gives 120000, and the product must fit in an int.
            // The same value is used as the first delay and as the period, so the first keep-alive
            // comes one full interval after the call. Zero makes the timer fire once at once
            // without repeating, and negatives other than -1 make Change throw.
            int tickCount = _keepAliveFreqInMinutes * 60 * 1000;

            _timer.Change(tickCount, tickCount);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Call after construction or after Stop. Calling it twice without Stop in between attaches
        /// the fault handler twice.
        /// </summary>
        public void Start()
        {
            _running = true;
            ChangeInterval(_keepAliveFreqInMinutes);
            if (_client != null)
            {
                _client.Faulted += ClientOnFaulted;
            }
        }

        public void Stop()
        {
            if (!_running)
            {
                return;
            }

            _running = false;
            if (_client != null)
            {
                if (_client != null)
                {
                    _client.Faulted -= ClientOnFaulted;
                }

                if (_timer != null)
                {
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        public void UpdateConfiguration(string serverListeningAddress, int port, int keepAliveFrequencyInMinutes)
        {
            // Stopping first keeps the timer and the fault handler idle while the client is
            // reconfigured.
            Stop();

            _serverListeningAddress = serverListeningAddress;
            _port = port;
            _keepAliveFreqInMinutes = keepAliveFrequencyInMinutes;

            try
            {
                // The keep-alive frequency is stored above and given to the factory here, so
                // Start re-arms the timer with the new interval.
                _factory.UpdateCommClient(_client, _serverListeningAddress, _port, keepAliveFrequencyInMinutes);
                Start();
            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown. Any other failure, including one from the factory, is
                // only traced, and Start is skipped, so the manager stays stopped.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                System.Diagnostics.Trace.TraceError("Ex: {0}", new object[] { ex });
            }
        }

        protected virtual void OnChannelNeedsReconnect()
        {
            EventHandler handler = ChannelNeedsReconnect;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void CheckStatus(object stateInfo)
        {
            if (_client == null)
            {
                return;
            }

            // This runs on a timer thread. The running check means a tick that follows Stop sends
            // no keep-alive.
            if (_running)
            {
                _client.KeepAlive();
            }
        }

        private void ClientOnFaulted(object sender, EventArgs eventArgs)
        {
            if (_running)
            {
                // Stop clears _running and detaches this handler, so further fault events during
                // recovery are ignored. The reconnect then runs on a pool task rather than inside
                // the event call.
                Stop();
                Task.Factory.StartNew(ReconnectOnFault);
            }
        }

        private void ReconnectOnFault()
        {
            // Re-applies the stored settings unchanged, which reconfigures the client through the
            // factory and restarts the timer before owners are told to reconnect.
            UpdateConfiguration(_serverListeningAddress, _port, _keepAliveFreqInMinutes);
            if (_client != null)
            {
                OnChannelNeedsReconnect();
            }
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                    if (_client != null)
                    {
                        _client.Close();
                    }

                    _timer.Dispose();
                }

                _disposed = true;
            }
        }
    }
}
