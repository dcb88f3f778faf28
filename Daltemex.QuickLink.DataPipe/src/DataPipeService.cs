using System;
using System.Globalization;
using System.Net.Sockets;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataPipe
{
    /// <summary>
    /// The public face of <see cref="DataPipeConnectionManager"/>: opens, switches and closes the
    /// process-wide primary and backup data pipe connections. The stored configuration is read
    /// through the function given at construction each time a connection is opened.
    /// </summary>
    public class DataPipeService : IDataPipeService
    {
        /// <summary>
        /// How long TestConnection waits for the server to accept a connection.
        /// </summary>
        private const int TestConnectionTimeoutMilliseconds = 5000;

        private readonly Func<DataPipeConfig> _dataPipeConfigSource;

        public DataPipeService(Func<DataPipeConfig> dataPipeConfigSource)
        {
            if (dataPipeConfigSource == null)
            {
                throw new ArgumentNullException("dataPipeConfigSource");
            }

            _dataPipeConfigSource = dataPipeConfigSource;
        }

        public bool IsPrimaryConnected
        {
            get { return DataPipeConnectionManager.IsPrimaryConnected; }
        }

        public bool IsBackupConnected
        {
            get { return DataPipeConnectionManager.IsBackupConnected; }
        }

        /// <summary>
        /// A missing configuration, or one that does not use the data pipe, opens nothing.
        /// </summary>
        public void Open()
        {
            var dataPipeConfig = _dataPipeConfigSource();
            if (dataPipeConfig == null || !dataPipeConfig.UseDataPipe)
            {
                return;
            }

            DataPipeConnectionManager.TaskRunning = true;
            DataPipeConnectionManager.Open(dataPipeConfig);
        }

        /// <summary>
        /// Closes the primary connection and connects with the backup at once.
        /// </summary>
        public void ChangeServer()
        {
            DataPipeConnectionManager.DisconnectPrimary();
            DataPipeConnectionManager.InitBackupConnection();
        }

        public void StopTask()
        {
            DataPipeConnectionManager.TaskRunning = false;
        }

        public void DisconnectPrimary()
        {
            DataPipeConnectionManager.DisconnectPrimary();
        }

        public void DisconnectBackup()
        {
            DataPipeConnectionManager.DisconnectBackup();
        }

        /// <summary>
        /// True when the primary server of the given configuration, or its backup when one is
        /// used, accepts a TCP connection; the data pipe connections are left as they are.
        /// </summary>
        public bool TestConnection(DataPipeConfig dataPipeConfig)
        {
            if (dataPipeConfig == null)
            {
                throw new ArgumentNullException("dataPipeConfig");
            }

            if (CanConnect(dataPipeConfig.Host, dataPipeConfig.Port))
            {
                return true;
            }

            return dataPipeConfig.UseSecondary && CanConnect(dataPipeConfig.SecondaryHost, dataPipeConfig.SecondaryPort);
        }

        private static bool CanConnect(string host, string port)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    IAsyncResult result = client.BeginConnect(host, Convert.ToInt32(port, CultureInfo.InvariantCulture), null, null);
                    if (!result.AsyncWaitHandle.WaitOne(TestConnectionTimeoutMilliseconds))
                    {
                        return false;
                    }

                    client.EndConnect(result);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
