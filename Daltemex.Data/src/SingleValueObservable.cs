using System;

namespace Daltemex.Data
{
    /// <summary>
    /// Gives each subscriber the value the function returns at subscription, then completes;
    /// an exception of the function goes to OnError.
    /// </summary>
    internal sealed class SingleValueObservable<T> : IObservable<T>
    {
        private readonly Func<T> _Get;

        public SingleValueObservable(Func<T> get)
        {
            _Get = get;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            T value;
            try
            {
                value = _Get();
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
                return Nothing.Instance;
            }
            observer.OnNext(value);
            observer.OnCompleted();
            return Nothing.Instance;
        }

        private sealed class Nothing : IDisposable
        {
            public static readonly Nothing Instance = new Nothing();

            public void Dispose()
            {
            }
        }
    }
}
