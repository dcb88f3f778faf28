/*
 * Implemented by the server's host application, which answers client requests on a background
 * worker.
 */
namespace Daltemex.Moxie.NamedPipes
{
    using System;

    public interface INamedPipesServerHost
    {
        event EventHandler<EventArgs<IPCMessageData>> ClientRequestAdded;

        IPCMessageData ProcessClientRequest(IPCMessageData message);
    }
}
