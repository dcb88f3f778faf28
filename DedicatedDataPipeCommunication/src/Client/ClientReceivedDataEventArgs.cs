using System;
using System.IO;

namespace DedicatedDataPipeCommunication.Client
{
    /// <summary>
    /// One message from the server, as a stream (Data) or as raw bytes (BData).
    /// </summary>
    public class ClientReceivedDataEventArgs : EventArgs
    {
        public ClientReceivedDataEventArgs(byte[] data, bool isEncrypted)
        {
            BData = data;
            IsEncrypted = isEncrypted;
        }

        public ClientReceivedDataEventArgs(MemoryStream data, bool isEncrypted)
        {
            Data = data;
            IsEncrypted = isEncrypted;
        }

        public MemoryStream Data { get; private set; }
        public byte[] BData { get; private set; }
        public bool IsEncrypted { get; private set; }
    }
}
