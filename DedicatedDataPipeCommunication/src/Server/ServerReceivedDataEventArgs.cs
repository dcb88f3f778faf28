using System;
using System.IO;
using DedicatedDataPipeCommonExtension.Common;

namespace DedicatedDataPipeCommunication.Server
{
    /// <summary>
    /// One message from a client: its kind, the contact data of a connect or disconnect (the
    /// client's registration id), the payload as raw bytes or as a stream, and the callback channel
    /// of the client that sent it (ClientCommunication).
    /// </summary>
    public class ServerReceivedDataEventArgs : EventArgs
    {
        public ServerReceivedDataEventArgs(SessionControlContactType contactType, string contactData, object clientCommunication)
        {
            ContactType = contactType;
            ContactData = contactData;
            ClientCommunication = clientCommunication;
        }

        public ServerReceivedDataEventArgs(byte[] data, bool isEncrypted, object clientCommunication)
        {
            ContactType = SessionControlContactType.Data;
            Data = data;
            IsEncrypted = isEncrypted;
            ClientCommunication = clientCommunication;
        }

        public ServerReceivedDataEventArgs(MemoryStream streamData, bool isEncrypted, uint priority)
        {
            ContactType = SessionControlContactType.Data;
            StreamData = streamData;
            IsEncrypted = isEncrypted;
            Priority = priority;
        }

        public SessionControlContactType ContactType { get; set; }
        public string ContactData { get; set; }
        public object ClientCommunication { get; set; }
        public byte[] Data { get; private set; }
        public MemoryStream StreamData { get; private set; }
        public bool IsEncrypted { get; private set; }
        public uint Priority { get; private set; }
    }
}
