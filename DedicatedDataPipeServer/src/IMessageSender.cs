/*
 * Contract for sending formatted response data to subscribed clients, reporting send results
 * through MessageSendOperationCompleted, dropping subscribers and switching sending on and off.
 */
using System;
using System.IO;

namespace DedicatedDataPipeServer
{
    public interface IMessageSender
    {
        event EventHandler<MessageSendOperationResultEventArgs> MessageSendOperationCompleted;
        void PostResponseDataToSubscribers(DedicatedClientDescriptor[] subscribers, MemoryStream memoryStream, bool isEncrypted, uint priority);
        DedicatedClientDescriptor[] PostResponseDataToSubscribers(DedicatedClientDescriptor[] subscribers, byte[] data, bool isEncrypted, uint priority);
        void InvalidateSubscribers(object[] subscribers);
        void ActivateSending();
        void DeactivateSending();
    }
}
