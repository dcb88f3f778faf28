/*
 * Polls a source observable until one of its values says stop. Sequence wraps the source in
 * Repeating, whose Subscribe makes one Run per observer. A Run subscribes to the source, passes
 * each value on, and records whether repeatWhile held for the latest one. When the source
 * completes after such a value, a one-shot timer subscribes again once the interval has passed.
 * Any of these ends the Run through Stop, which disposes the current subscription and timer: a
 * value that fails repeatWhile, an error, or disposal. _Gate guards _Repeat, _Stopped,
 * _Subscription and _Timer against the source's and the timer's threads.
 */
using System;
using System.Threading;

namespace Daltemex.Data
{
    /// <summary>Polling of the data server's answers (GetDataFromPath and the like).</summary>
    public static class ObservableSequence
    {
        /// <summary>
        /// The source's values; after a value for which repeatWhile holds, the source is asked again once the interval
        /// has passed. The sequence ends with the first value for which repeatWhile does not hold (it is handed on), or
        /// with the source's error.
        /// </summary>
        public static IObservable<T> Sequence<T>(this IObservable<T> source, Func<T, bool> repeatWhile, TimeSpan interval)
        {
            // The arguments are checked when Sequence is called, not at subscription, and interval
            // is not checked at all.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (repeatWhile == null)
            {
                throw new ArgumentNullException("repeatWhile");
            }
            // Nothing is subscribed until an observer subscribes.
            return new Repeating<T>(source, repeatWhile, interval);
        }

        private sealed class Repeating<T> : IObservable<T>
        {
            private readonly IObservable<T> _Source;
            private readonly Func<T, bool> _RepeatWhile;
            private readonly TimeSpan _Interval;

            public Repeating(IObservable<T> source, Func<T, bool> repeatWhile, TimeSpan interval)
            {
                _Source = source;
                _RepeatWhile = repeatWhile;
                _Interval = interval;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                // Each observer gets its own Run, so two subscribers poll the source
                // independently.
                var run = new Run(this, observer);
                run.Start();
                return run;
            }

            private sealed class Run : IObserver<T>, IDisposable
            {
                private readonly Repeating<T> _Parent;
                private readonly IObserver<T> _Observer;
                private readonly object _Gate = new object();
                private IDisposable _Subscription;
                private Timer _Timer;
                /// <summary>
                /// Tells OnCompleted whether to start another round; it reflects only the latest
                /// value of the current round.
                /// </summary>
                private bool _Repeat;
                private bool _Stopped;

                public Run(Repeating<T> parent, IObserver<T> observer)
                {
                    _Parent = parent;
                    _Observer = observer;
                }

                public void Start()
                {
                    lock (_Gate)
                    {
                        if (_Stopped)
                        {
                            return;
                        }
                        // Reset for each round, so a round in which the source completes without
                        // any value ends the sequence instead of repeating.
                        _Repeat = false;
                    }
                    // A source may run a whole round inside Subscribe, so the subscription is
                    // stored only after it returns. If Stop ran meanwhile, it found nothing to
                    // dispose, and the check below disposes the subscription instead.
                    var subscription = _Parent._Source.Subscribe(this);
                    lock (_Gate)
                    {
                        if (_Stopped)
                        {
                            subscription.Dispose();
                        }
                        else
                        {
                            _Subscription = subscription;
                        }
                    }
                }

                public void OnNext(T value)
                {
                    bool repeat;
                    try
                    {
                        // An exception thrown by repeatWhile ends the sequence as its error, and
                        // the value is not passed on.
                        repeat = _Parent._RepeatWhile(value);
                    }
                    catch (Exception ex)
                    {
                        OnError(ex);
                        return;
                    }
                    lock (_Gate)
                    {
                        // Values that arrive after Stop are dropped.
                        if (_Stopped)
                        {
                            return;
                        }
                        _Repeat = repeat;
                    }
                    // The value is passed on outside the lock, even the one that ends the
                    // sequence.
                    _Observer.OnNext(value);
                    if (!repeat)
                    {
                        // With repeatWhile v => v < 3 and rounds yielding 1 and then 3, the value
                        // 1 leads to another round after the interval. The value 3 is passed on,
                        // then Stop runs and the sequence completes.
                        Stop();
                        _Observer.OnCompleted();
                    }
                }

                public void OnError(Exception error)
                {
                    // Stop returns true only the first time, so after a Stop this path passes no
                    // error on.
                    if (Stop())
                    {
                        _Observer.OnError(error);
                    }
                }

                public void OnCompleted()
                {
                    lock (_Gate)
                    {
                        if (_Stopped)
                        {
                            return;
                        }
                        if (_Repeat)
                        {
                            // The infinite period makes the timer fire once, calling Start on a
                            // thread-pool thread.
                            _Timer = new Timer(state => Start(), null, _Parent._Interval, Timeout.InfiniteTimeSpan);
                            return;
                        }
                    }
                    // Reached when the source completed after a value that did not ask to repeat,
                    // or after no value at all.
                    if (Stop())
                    {
                        _Observer.OnCompleted();
                    }
                }

                public void Dispose()
                {
                    Stop();
                }

                /// <summary>False when it was stopped already.</summary>
                private bool Stop()
                {
                    IDisposable subscription;
                    Timer timer;
                    lock (_Gate)
                    {
                        if (_Stopped)
                        {
                            return false;
                        }
                        _Stopped = true;
                        subscription = _Subscription;
                        timer = _Timer;
                    }
                    // The subscription and timer are disposed outside the lock, so their disposal
                    // does not run while _Gate is held.
                    if (subscription != null)
                    {
                        subscription.Dispose();
                    }
                    if (timer != null)
                    {
                        timer.Dispose();
                    }
                    return true;
                }
            }
        }
    }
}
