/*
 * Runs one background thread that takes queued messages, highest priority first, and publishes
 * each one to Rx subscribers. Producers can add from any thread, and each add signals an
 * AutoResetEvent that wakes the pump. Start and Stop, serialized by _SyncRoot, create and retire
 * the thread. Members are explicit interface implementations, so callers reach them only through
 * the interfaces.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace DedicatedDataPipeCommon
{
    internal sealed class MessageHandler<T> : IMessagePump<T>, IMessageQueue<T>, IDisposable, IPrioritizedMessageQueue<T>
    {
        private const int WaitHandleTimeout = 10000;
        private const int ThreadShutdownWaitTime = 1000;
        /// <summary>
        /// One queue per MessagePriority value, so the array index equals the enum value.
        /// </summary>
        private const int PriorityCount = 5;

        private readonly Subject<T> _NotificationSubject;
        private readonly SafeQueue<T>[] _MessageQueues;
        private readonly AutoResetEvent _WaitHandle;
        private bool _IsRunning;
        private Thread _PumpThread;
        private readonly object _SyncRoot = new object();
        private readonly object _PublishLock = new object();

        public MessageHandler()
        {
            _NotificationSubject = new Subject<T>();
            _MessageQueues = new SafeQueue<T>[PriorityCount];
            for (int i = 0; i < PriorityCount; i++)
            {
                _MessageQueues[i] = new SafeQueue<T>();
            }
            _WaitHandle = new AutoResetEvent(false);
        }

        #region IMessagePump Impl

        IObservable<T> IMessagePump<T>.MessageReceived
        {
            get
            {
                // AsObservable hides the Subject, so subscribers cannot push messages themselves.
                return _NotificationSubject.AsObservable();
            }
        }

        void IMessagePump<T>.Start()
        {
            lock (_SyncRoot)
            {
                if (!_IsRunning)
                {
                    _IsRunning = true;
                    _PumpThread = CreatePumpThread();
                    _PumpThread.Start();
                }
            }
        }

        void IMessagePump<T>.Stop()
        {
            lock (_SyncRoot)
            {
                if (_IsRunning && _PumpThread != null)
                {
                    _IsRunning = false;
                    _WaitHandle.Set();
                    try
                    {
                        // Waits at most one second. A pump still inside a subscriber's OnNext
                        // keeps running after the timeout and exits at its next loop check,
                        // because _PumpThread no longer points to it.
                        _PumpThread.Join(ThreadShutdownWaitTime);
                    }
                    catch (ThreadStateException)
                    {
                    }
                    _PumpThread = null;
                }
            }
        }

        #endregion

        #region IMessageQueue Impl

        void IMessageQueue<T>.Enqueue(T message)
        {
            Enqueue(MessagePriority.Normal, message);
        }

        #endregion

        #region IPrioritizedMessageQueue Impl

        void IPrioritizedMessageQueue<T>.Enqueue(MessagePriority priority, T message)
        {
            Enqueue(priority, message);
        }

        #endregion
        
        private static void IncrementPerfCounterValue()
        {
        }

        private static void DecrementPerfCounterValue()
        {
        }

        private void Enqueue(MessagePriority messagePriority, T message)
        {
            // The priority is used as an array index, so a value outside 0 to 4 throws
            // IndexOutOfRangeException before the event is set. Messages added before Start wait
            // until the pump runs.
            _MessageQueues[(int)messagePriority].Enqueue(message);
            IncrementPerfCounterValue();
            _WaitHandle.Set();
        }

        private void RunPump()
        {
            // The thread identity check lets a quick Stop followed by Start retire the old thread
            // even though _IsRunning is true again.
            while (_IsRunning && ReferenceEquals(_PumpThread, Thread.CurrentThread))
            {
                T message;
                if (TryDequeue(out message))
                {
                    // Serializes OnNext, so a retiring pump and its replacement never publish at
                    // the same time.
                    lock (_PublishLock)
                    {
                        _NotificationSubject.OnNext(message);
                    }
                    DecrementPerfCounterValue();
                }
                else
                {
                    // The timeout makes the loop recheck its exit condition at least every ten
                    // seconds.
                    _WaitHandle.WaitOne(WaitHandleTimeout);
                }
            }
        }

        private bool TryDequeue(out T message)
        {
            // Scans from Immediate (4) down to Background (0). For example, with items waiting in
            // Low and High, the High item is returned; within one level, order is first in, first
            // out.
            for (int i = PriorityCount - 1; i >= 0; i--)
            {
                if (_MessageQueues[i].TryDequeue(out message))
                {
                    return true;
                }
            }
            message = default(T);
            return false;
        }

        private Thread CreatePumpThread()
        {
            return new Thread(RunPump)
                                 {
                                     Name = "DedicatedDatePipe Message Handler",
                                     IsBackground = true,
                                 };
        }

        public void Dispose()
        {
        }
    }
}
