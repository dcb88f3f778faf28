/*
 * Carries one outgoing request: the service proxy to call, the payload stream, and whether
 * NonBlockingCommandSender posts it through the encrypted or the plain command.
 */
using System.IO;

using DedicatedDataPipeCommunication;

namespace DedicatedDataPipeCommon
{
    public class DataPipeClientRequest<TServerInterface> where TServerInterface : IDedicatedDataPipeService
    {
        public TServerInterface RemoteService { get; set; }
        public MemoryStream Data { get; set; }
        public bool Encrypted { get; set; }

        private DataPipeClientRequest()
        {
        }

        public DataPipeClientRequest(TServerInterface service, MemoryStream memoryStreams,bool encrypted)
        {
            this.RemoteService = service;
            this.Data = memoryStreams;
            this.Encrypted = encrypted;
        }
    }
}
