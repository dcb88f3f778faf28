/*
 * Single-method sink that a producer uses to hand over a message.
 */
using System.Diagnostics.CodeAnalysis;

namespace DedicatedDataPipeCommon
{
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    internal interface IMessageQueue<in T>
    {
        void Enqueue(T message);
    }
}
