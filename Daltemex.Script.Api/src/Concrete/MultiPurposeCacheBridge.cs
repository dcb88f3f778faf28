/*
 * Runs a bool-returning function once on a Dispatcher's thread and caches the result for later
 * GetValue calls. The first call takes a lock. It then either calls the function directly, when
 * already on the dispatcher thread, or queues it and blocks for up to
 * Application.CrossThreadOperationTimeOut. Failures are traced and rethrown, leaving nothing
 * cached, so the next call tries again. After Dispose, calls return the cached value, or false if
 * none was cached, without running anything.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Daltemex.Data;

namespace Daltemex.Script.Api.Concrete
{
    internal sealed class MultiPurposeCacheBridge : IDisposable
    {
        private Func<bool> _functor;
        private Dispatcher _dispatcher;
        private bool _isDisposed;
        /// <summary>
        /// Set only after a successful run. It is checked once outside the lock and again inside,
        /// so concurrent first callers run the function only once.
        /// </summary>
        private bool _init;
        private bool _value;
        private readonly object _initLock = new object();

        public MultiPurposeCacheBridge(Func<bool> functor, Dispatcher dispatcher)
        {
            if (functor == null)
                throw new ArgumentNullException("functor");

            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            _functor = functor;
            _dispatcher = dispatcher;
        }

        public bool GetValue()
        {
            EnsureFunctionRun();
            return _value;
        }

        public void Dispose()
        {
            _isDisposed = true;
            _dispatcher = null;
            _functor = null;
        }

        private void EnsureFunctionRun()
        {
            if (_init)
            {
                return;
            }

            lock (_initLock)
            {
                if (_init)
                {
                    return;
                }
                ExecuteFunctorThreadSafe(_functor);
            }
        }

        private void ExecuteFunctorThreadSafe(Func<bool> func)
        {
            if (_isDisposed)
            {
                Trace.TraceWarning("MultiPurposeCacheBridge called after disposal");
                return;
            }

            try
            {
                if (_dispatcher.CheckAccess())
                {
                    // On the dispatcher thread the function runs inline; an exception from it is
                    // traced and rethrown by the catch below.
                    _value = func();
                    _init = true;
                    return;
                }

                // Exceptions thrown inside the function are traced and turned into null, which the
                // result check below reports as a TimeoutException on the calling thread.
                Func<object> wrapFuncToReturnVoid = () => WrappedFuncExecution(func);
                DispatcherOperation asyncResult = _dispatcher.BeginInvoke(DispatcherPriority.Normal, wrapFuncToReturnVoid);
                // An aborted operation returns without caching anything, so this GetValue call
                // yields false and a later call tries again.
                if (asyncResult.Status == DispatcherOperationStatus.Aborted)
                {
                    return;
                }
                asyncResult.WaitForCompletion(Application.CrossThreadOperationTimeOut);
                if (asyncResult.Status != DispatcherOperationStatus.Completed || !(asyncResult.Result is bool))
                {
                    throw new TimeoutException("The operation has timed out while trying to get the requested data.");
                }
                _value = (bool)asyncResult.Result;
                _init = true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("MultiPurposeCacheBridge ExecuteFunctorThreadSafe exception {0}", ex);
                throw;
            }
        }

        private object WrappedFuncExecution(Func<bool> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                Trace.TraceError("MultiPurposeCacheBridge WrappedFuncExecution exception {0}", ex);
            }
            return null;
        }
    }
}
