/*
 * Priority levels, whose values 0 to 4 index MessageHandler's queues with higher values served
 * first, and a queue contract that takes one with each message.
 */
namespace DedicatedDataPipeCommon
{
    public enum MessagePriority
    {
        Background = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Immediate = 4
    }
    
    internal interface IPrioritizedMessageQueue<in T>
    {
        void Enqueue(MessagePriority priority, T message);
    }
}
