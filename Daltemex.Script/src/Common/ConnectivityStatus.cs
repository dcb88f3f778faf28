/*
 * Keeps one process-wide record of three connection flags, for the data server, the global data
 * pipe and the local data pipe, reached through Now. The private constructor starts all three as
 * false. The Update methods set them and the properties read them back, with no locking around
 * either.
 */
using System;

namespace Daltemex.Script.Common
{
    public sealed class ConnectivityStatus
    {
        private bool _isConnectedToDataServer;
        private bool _isGlobalDataPipeConnected;
        private bool _isLocalDataPipeConnected;

        private ConnectivityStatus()
        {
            _isConnectedToDataServer = false;
            _isLocalDataPipeConnected = false;
            _isGlobalDataPipeConnected = false;
        }

        /// <summary>
        /// Every read returns the same instance, so an update made through it is seen by all later
        /// readers.
        /// </summary>
        public static ConnectivityStatus Now
        {
            get
            {
                return now.Value;
            }
        }

        public bool IsConnectedToDataServer
        {
            get
            {
                return _isConnectedToDataServer;
            }
        }

        public bool IsGlobalDataPipeConnected
        {
            get
            {
                return _isGlobalDataPipeConnected;
            }
        }

        public bool IsLocalDataPipeConnected
        {
            get
            {
                return _isLocalDataPipeConnected;
            }
        }

        public void UpdateIsDataSeverConnected(bool isConnected)
        {
            _isConnectedToDataServer = isConnected;
        }

        public void UpdateIsLocalDataPipeConnected(bool isConnected)
        {
            _isLocalDataPipeConnected = isConnected;
        }
        public void UpdateIsGlobalDataPipeConnected(bool isConnected)
        {
            _isGlobalDataPipeConnected = isConnected;
        }
        /// <summary>
        /// Lazy with ExecutionAndPublication creates the single instance once, on the first read of
        /// Now, even when several threads read it at the same time.
        /// </summary>
        private static Lazy<ConnectivityStatus> now = new Lazy<ConnectivityStatus>(() => { return new ConnectivityStatus(); }, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
    }
}
