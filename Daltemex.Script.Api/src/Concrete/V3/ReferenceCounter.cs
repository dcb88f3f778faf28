/*
 * Pairs an object with a locator string, a use count and the time the count last changed.
 * Increment and Decrement move the count by one and stamp the current time. The count starts at
 * zero and has no lower bound here.
 */
namespace Daltemex.Script.Api.Concrete.V3
{
    using System;

    internal sealed class ReferenceCounter<T>
    {
        private long _counter;

        private readonly T _obj;

        private readonly string _locator;

        private DateTimeOffset _lastTimeUsed;

        public string Locator
        {
            get { return _locator; }
        }

        public T Reference
        {
            get { return _obj; }
        }

        public long Counter
        {
            get { return _counter; }
        }

        public DateTimeOffset LastTimeUsed
        {
            get { return _lastTimeUsed; }
        }

        public ReferenceCounter(string locator, T obj)
        {
            _locator = locator;
            _obj = obj;
            _counter = 0;
            // A new counter counts as just used.
            _lastTimeUsed = DateTimeOffset.Now;
        }

        public void Increment()
        {
            _counter++;
            _lastTimeUsed = DateTimeOffset.Now;
        }

        public void Decrement()
        {
            _counter--;
            _lastTimeUsed = DateTimeOffset.Now;
        }

        /// <summary>
        /// Keeps the same object, count and last-used time, and changes only the locator.
        /// </summary>
        public ReferenceCounter<T> CloneWithLocatorUpdate(string newLocator)
        {
            var counter = new ReferenceCounter<T>(newLocator, Reference)
                {
                    _counter = _counter,
                    _lastTimeUsed = _lastTimeUsed
                };

            return counter;
        }
    }
}
