/*
 * Reports one send's outcome: success flag, byte count (zero when the send task did not complete),
 * and the client's id and descriptor.
 */
using System;
using DedicatedDataPipeCommunication;

namespace DedicatedDataPipeServer
{
    public class MessageSendOperationResultEventArgs : EventArgs
    {
        public bool SendSuccess { get; set; }
        public string Rid { get; set; }
        public long ByteCount { get; set; }
        public DedicatedClientDescriptor ClientDescriptor { get; set; }
    }
}
