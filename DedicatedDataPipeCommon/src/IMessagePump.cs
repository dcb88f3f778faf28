/*
 * Contract for a source that publishes messages to subscribers between Start and Stop.
 */
using System;

namespace DedicatedDataPipeCommon
{
    internal interface IMessagePump<out T>
    {
        IObservable<T> MessageReceived { get; }
        void Start();
        void Stop();
    }
}
