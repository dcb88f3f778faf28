/*
 * Sends trace calls for a named category to a list of trace providers, and passes trace text on to
 * subscribed remote clients. TraceSource registers itself with TraceManager when it is built and
 * loads its providers from TraceManager on first use. It holds one lock while it walks the
 * providers, and the wrapper returned by Providers takes the same lock for every read or edit.
 * WcfTraceListener turns each write into one queued callback request per open subscriber, and a
 * timer thread drains that queue, so the remote calls run there rather than on the writer's
 * thread. Clients join and leave through the service methods, and a client is dropped when its
 * channel is no longer open or one of its callbacks throws.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Each public trace method carries Conditional("TRACE"), so call sites compiled without the
    /// TRACE symbol are removed, along with the evaluation of their arguments.
    /// </summary>
    internal sealed class TraceSource
    {
        /// <summary>
        /// These constants hold the same levels that the shorter overloads below pass: Information
        /// for messages and for method entry and exit, Error for exceptions, and Verbose for stack
        /// traces and XML data.
        /// </summary>
        public const TraceLevel DefaultTraceLevel = TraceLevel.Information;
        public const TraceLevel DefaultEnterMethodLevel = TraceLevel.Information;
        public const TraceLevel DefaultExitMethodLevel = TraceLevel.Information;
        public const TraceLevel DefaultTraceExceptionLevel = TraceLevel.Error;
        public const TraceLevel DefaultTraceStackTraceLevel = TraceLevel.Verbose;
        public const TraceLevel DefaultTraceXmlDataLevel = TraceLevel.Verbose;
        private readonly string _Category;
        /// <summary>
        /// Guards _Providers and _IsInitialized. It is held for each whole walk over the providers,
        /// and TraceProviderCollection takes it for each forwarded member.
        /// </summary>
        private readonly object _SyncRoot = new object();
        /// <summary>
        /// Null until Initialize or Refresh first loads it from TraceManager; Refresh replaces it
        /// as a whole rather than merging into it.
        /// </summary>
        private IList<TraceProvider> _Providers;
        private bool _IsInitialized;

        public string Category { get { return _Category; } }

        /// <summary>
        /// Each call returns a new live wrapper, not a copy. Its members read _Providers at call
        /// time, so edits reach the list that tracing uses, and after a Refresh they act on the
        /// reloaded list.
        /// </summary>
        public IList<TraceProvider> Providers
        {
            get
            {
                Initialize();
                return new TraceProviderCollection(this);
            }
        }

        /// <summary>
        /// Registers before anything is loaded; the providers are fetched lazily on the first trace
        /// call or Providers access.
        /// </summary>
        public TraceSource(string category)
        {
            _Category = category;
            TraceManager.RegisterTraceSource(this);
        }

        /// <summary>
        /// Double-checked: the unlocked test skips the lock once loading is done, and the test
        /// inside the lock stops two threads that both saw false from loading twice. The flag is
        /// set only after the load returns, so if LoadFromConfig throws, the next call tries again.
        /// </summary>
        private void Initialize()
        {
            if (!_IsInitialized)
            {
                lock (_SyncRoot)
                {
                    if (!_IsInitialized)
                    {
                        LoadFromConfig();
                        _IsInitialized = true;
                    }
                }
            }
        }

        private void LoadFromConfig()
        {
            _Providers = TraceManager.GetTraceProviders(_Category);
        }

        /// <summary>
        /// Unlike Initialize, this reloads every time it is called. Because it takes the same lock,
        /// it waits for any trace walk already in progress, and the next walk uses the new list.
        /// </summary>
        internal void Refresh()
        {
            lock (_SyncRoot)
            {
                LoadFromConfig();
                _IsInitialized = true;
            }
        }

        [Conditional("TRACE")]
        public void Trace(string message) { Trace(TraceLevel.Information, message); }
        [Conditional("TRACE")]
        public void Trace(string format, params object[] args) { Trace(TraceLevel.Information, format, args); }
        /// <summary>
        /// Providers run one at a time under the lock, so calls from several threads on the same
        /// source are serialized, and a slow provider holds up the others.
        /// </summary>
        [Conditional("TRACE")]
        public void Trace(TraceLevel level, string message)
        {
            Initialize();
            lock (_SyncRoot)
            {
                foreach (var provider in _Providers)
                    provider.Trace(level, message);
            }
        }

        /// <summary>
        /// string.Format runs before Initialize, so a malformed format string, or too few args such
        /// as Trace("{1}", x), throws FormatException to the caller.
        /// </summary>
        [Conditional("TRACE")]
        public void Trace(TraceLevel level, string format, params object[] args)
        {
            string message = string.Format(format, args);
            Trace(level, message);
        }

        [Conditional("TRACE")]
        public void TraceIf(bool expression, string message) { TraceIf(expression, TraceLevel.Information, message); }
        [Conditional("TRACE")]
        public void TraceIf(bool expression, string format, params object[] args) { TraceIf(expression, TraceLevel.Information, format, args); }
        /// <summary>
        /// The message is formatted before expression is checked, so the cost of formatting is
        /// paid, and a bad format string throws, even when expression is false.
        /// </summary>
        [Conditional("TRACE")]
        public void TraceIf(bool expression, TraceLevel level, string format, params object[] args)
        {
            string message = string.Format(format, args);
            TraceIf(expression, level, message);

        }
        /// <summary>
        /// A false expression returns before Initialize, so it never triggers loading the
        /// providers.
        /// </summary>
        [Conditional("TRACE")]
        public void TraceIf(bool expression, TraceLevel level, string message)
        {
            if (expression)
            {
                Initialize();
                lock (_SyncRoot)
                {
                    foreach (var provider in _Providers)
                        provider.Trace(level, message);
                }
            }
        }

        [Conditional("TRACE")]
        public void EnterMethod(string methodName) { EnterMethod(TraceLevel.Information, methodName); }
        [Conditional("TRACE")]
        public void EnterMethod(object obj, string methodName) { EnterMethod(TraceLevel.Information, obj, methodName); }
        /// <summary>
        /// Passes null for the object, so the providers receive no instance.
        /// </summary>
        [Conditional("TRACE")]
        public void EnterMethod(TraceLevel level, string methodName) { EnterMethod(level, null, methodName); }

        [Conditional("TRACE")]
        public void EnterMethod(TraceLevel level, object obj, string methodName)
        {
            Initialize();
            lock (_SyncRoot)
            {
                foreach (var provider in _Providers)
                    provider.EnterMethod(level, obj, methodName);
            }
        }

        [Conditional("TRACE")]
        public void ExitMethod(string methodName) { ExitMethod(TraceLevel.Information, methodName); }
        [Conditional("TRACE")]
        public void ExitMethod(object obj, string methodName) { ExitMethod(TraceLevel.Information, obj, methodName); }
        [Conditional("TRACE")]
        public void ExitMethod(TraceLevel level, string methodName) { ExitMethod(level, null, methodName); }

        [Conditional("TRACE")]
        public void ExitMethod(TraceLevel level, object obj, string methodName)
        {
            Initialize();
            lock (_SyncRoot)
            {
                foreach (var provider in _Providers)
                    provider.ExitMethod(level, obj, methodName);
            }
        }

        [Conditional("TRACE")]
        public void TraceException(Exception e) { TraceException(TraceLevel.Error, e); }
        [Conditional("TRACE")]
        public void TraceException(string message, Exception e) { TraceException(TraceLevel.Error, message, e); }
        /// <summary>
        /// Passes a null message, so the providers get the exception alone.
        /// </summary>
        [Conditional("TRACE")]
        public void TraceException(TraceLevel level, Exception e) { TraceException(level, null, e); }

        [Conditional("TRACE")]
        public void TraceException(TraceLevel level, string message, Exception e)
        {
            Initialize();
            lock (_SyncRoot)
            {
                foreach (var provider in _Providers)
                    provider.TraceException(level, message, e);
            }
        }

        [Conditional("TRACE")]
        public void TraceStackTrace(string message) { TraceStackTrace(TraceLevel.Verbose, message); }
        [Conditional("TRACE")]
        public void TraceStackTrace(TraceLevel level, string message)
        {
            Initialize();
            lock (_SyncRoot)
            {
                foreach (var provider in _Providers)
                    provider.TraceStackTrace(level, message);
            }
        }

        [Conditional("TRACE")]
        public void TraceXmlData(string message, string xmlData) { TraceXmlData(TraceLevel.Verbose, message, xmlData); }
        [Conditional("TRACE")]
        public void TraceXmlData(TraceLevel level, string message, string xmlData)
        {
            Initialize();
            lock (_SyncRoot)
            {
                foreach (var provider in _Providers)
                    provider.TraceXmlData(level, message, xmlData);
            }
        }

        #region Nested Types

        /// <summary>
        /// Every member takes the owner's _SyncRoot and forwards to the owner's current _Providers,
        /// so edits cannot interleave with a trace walk. It relies on Initialize having run, which
        /// the Providers getter ensures, because _Providers is null before that.
        /// </summary>
        private sealed class TraceProviderCollection : IList<TraceProvider>
        {
            private TraceSource _Owner;

            public TraceProviderCollection(TraceSource owner)
            {
                _Owner = owner;
            }

            #region IList<TraceProvider> Members

            public int IndexOf(TraceProvider item)
            {
                int index;
                lock (_Owner._SyncRoot)
                {
                    index = _Owner._Providers.IndexOf(item);
                }
                return index;
            }

            public void Insert(int index, TraceProvider item)
            {
                lock (_Owner._SyncRoot)
                {
                    _Owner._Providers.Insert(index, item);
                }
            }

            public void RemoveAt(int index)
            {
                lock (_Owner._SyncRoot)
                {
                    _Owner._Providers.RemoveAt(index);
                }
            }

            public TraceProvider this[int index]
            {
                get
                {
                    TraceProvider provider;
                    lock (_Owner._SyncRoot)
                    {
                        provider = _Owner._Providers[index];
                    }
                    return provider;
                }
                set
                {
                    lock (_Owner._SyncRoot)
                    {
                        _Owner._Providers[index] = value;
                    }
                }
            }

            #endregion

            #region ICollection<TraceProvider> Members

            public void Add(TraceProvider item)
            {
                lock (_Owner._SyncRoot)
                {
                    _Owner._Providers.Add(item);
                }
            }

            public void Clear()
            {
                lock (_Owner._SyncRoot)
                {
                    _Owner._Providers.Clear();
                }
            }

            public bool Contains(TraceProvider item)
            {
                bool contains;
                lock (_Owner._SyncRoot)
                {
                    contains = _Owner._Providers.Contains(item);
                }
                return contains;
            }

            public void CopyTo(TraceProvider[] array, int arrayIndex)
            {
                lock (_Owner._SyncRoot)
                {
                    _Owner._Providers.CopyTo(array, arrayIndex);
                }
            }

            public int Count
            {
                get
                {
                    int count;
                    lock (_Owner._SyncRoot)
                    {
                        count = _Owner._Providers.Count;
                    }
                    return count;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    bool readOnly;
                    lock (_Owner._SyncRoot)
                    {
                        readOnly = _Owner._Providers.IsReadOnly;
                    }
                    return readOnly;
                }
            }

            public bool Remove(TraceProvider item)
            {
                bool removed;
                lock (_Owner._SyncRoot)
                {
                    removed = _Owner._Providers.Remove(item);
                }
                return removed;
            }

            #endregion

            #region IEnumerable<TraceProvider> Members

            public IEnumerator<TraceProvider> GetEnumerator()
            {
                IEnumerator<TraceProvider> enumerator;
                lock (_Owner._SyncRoot)
                {
                    enumerator = _Owner._Providers.GetEnumerator();
                }
                return enumerator;
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// InstanceContextMode.Single is needed because Connect hands this existing instance to
    /// ServiceHost, which WCF allows only for singleton services; as a result, every client shares
    /// one _Subscriptions list.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WcfTraceListener : TraceListener, ITraceListenerService, INotifyPropertyChanged
    {
        /// <summary>
        /// SendMessage fills it and Tick drains it; it is locked on itself, and each entry holds a
        /// deferred callback call.
        /// </summary>
        private readonly Queue<CallbackInvocationRequest> _CallbackInvocationQueue = new Queue<CallbackInvocationRequest>();
        /// <summary>
        /// The constructor starts it so it ticks at once; after that, each Tick re-arms it as a
        /// one-shot timer.
        /// </summary>
        private readonly Timer _Timer;

        /// <summary>
        /// These are the defaults unless the second constructor or the configuration attributes
        /// replace them; the host name is only ever this value.
        /// </summary>
        private string _Hostname = "localhost";
        private int _PortNumber = 8700;
        private string _ServicePath = "Daltemex/Moxie";
        private ServiceHost _ServiceHost;

        /// <summary>
        /// Callback channels of remote clients; it is locked on itself in the service methods, in
        /// SendMessage and in Tick.
        /// </summary>
        private readonly List<ITraceListenerCallback> _Subscriptions = new List<ITraceListenerCallback>();

        /// <summary>
        /// Declares the two configuration attributes this listener accepts; Connect reads their
        /// values from Attributes.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return new string[] { "portNumber", "servicePath" };
        }

        /// <summary>
        /// The timer is created disabled and then started with a due time of 0 and a period of 1000
        /// ms; the first Tick stops it and switches to one-shot re-arming.
        /// </summary>
        public WcfTraceListener()
        {
            _Timer = new Timer(Tick, null, Timeout.Infinite, Timeout.Infinite);
            _Timer.Change(0, 1000);
        }

        public WcfTraceListener(int portNumber, string servicePath) : this()
        {
            _PortNumber = portNumber;
            _ServicePath = servicePath;
        }

        /// <summary>
        /// Attributes are read here rather than in the constructor because configuration fills
        /// Attributes after construction. With the defaults, the base address uses http, host
        /// localhost and port 8700, and the endpoint adds the relative path Daltemex/Moxie. Any
        /// failure is swallowed. If it happens before _ServiceHost is assigned, for example when
        /// int.Parse rejects a non-numeric portNumber, _ServiceHost stays null and the next message
        /// tries again.
        /// </summary>
        private void Connect()
        {
            try
            {
                if (Attributes.ContainsKey("portNumber"))
                    _PortNumber = int.Parse(Attributes["portNumber"]);

                if (Attributes.ContainsKey("servicePath"))
                    _ServicePath = Attributes["servicePath"];

                var scheme = "http";
                var serviceUrl = string.Format("{0}://{1}:{2}", scheme, _Hostname, _PortNumber);

                var tcpBinding = new WSDualHttpBinding();
                // SendTimeout bounds each outgoing call on this endpoint, which includes the
                // callbacks Tick makes to clients.
                tcpBinding.SendTimeout = new TimeSpan(0, 0, 15);
                tcpBinding.ReceiveTimeout = new TimeSpan(0, 0, 15);
                _ServiceHost = new ServiceHost(this, new Uri(serviceUrl));
                _ServiceHost.AddServiceEndpoint(typeof(ITraceListenerService), tcpBinding, _ServicePath);
                _ServiceHost.Open();
            }
            catch (Exception)
            { }
        }

        #region Service Methods

        /// <summary>
        /// Takes the callback channel of the calling client from OperationContext.Current; a repeat
        /// subscription from the same channel is ignored. Any exception yields false, including a
        /// call made outside a service operation, where Current is null.
        /// </summary>
        public bool Subscribe()
        {
            try
            {
                var callback = OperationContext.Current.GetCallbackChannel<ITraceListenerCallback>();
                lock (_Subscriptions)
                {
                    if (!_Subscriptions.Contains(callback))
                        _Subscriptions.Add(callback);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true even when the channel was not subscribed; it returns false only when
        /// reading the channel or the list throws.
        /// </summary>
        public bool Unsubscribe()
        {
            try
            {
                var callback = OperationContext.Current.GetCallbackChannel<ITraceListenerCallback>();
                lock (_Subscriptions)
                {
                    if (_Subscriptions.Contains(callback))
                        _Subscriptions.Remove(callback);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Connects lazily on the first message. Callbacks are not invoked here: each open
        /// subscriber gets a queued request, so the remote call runs later on the timer thread.
        /// </summary>
        private void SendMessage(string message)
        {
            if (_ServiceHost == null)
            {
                Connect();
            }

            lock (_Subscriptions)
            {
                // Walking the snapshot backwards keeps index i valid in _Subscriptions, since
                // RemoveAt only shifts entries already visited. For example, with [A, B, C] and B
                // closed: C is queued, B is removed to leave [A, C], and then A is queued at index
                // 0.
                var callbacks = _Subscriptions.ToArray();
                for (var i = callbacks.Length - 1; i >= 0; i--)
                {
                    var callback = callbacks[i];
                    if (((ICommunicationObject)callback).State == CommunicationState.Opened)
                    {
                        lock (_CallbackInvocationQueue)
                        {
                            // The lambda captures this iteration's callback and the message, so
                            // each request calls its own subscriber with the text of this write.
                            _CallbackInvocationQueue.Enqueue(new CallbackInvocationRequest(callback, () =>
                            {
                                callback.Trace(message);
                            }));
                        }
                    }
                    else
                    {
                        _Subscriptions.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the timer first so that a slow drain cannot overlap the next tick. Each request is
        /// dequeued under the lock but invoked outside it, so writers can keep enqueuing while a
        /// remote call runs. A callback that throws gets its subscriber removed, though requests
        /// already queued for that subscriber still run.
        /// </summary>
        public void Tick(object stateInfo)
        {
            _Timer.Change(Timeout.Infinite, Timeout.Infinite);

            while (true)
            {
                CallbackInvocationRequest entry;
                lock (_CallbackInvocationQueue)
                {
                    if (_CallbackInvocationQueue.Count == 0)
                        break;
                    entry = _CallbackInvocationQueue.Dequeue();
                }
                try
                {
                    entry.Method();
                }
                catch (Exception)
                {
                    lock (_Subscriptions)
                    {
                        _Subscriptions.Remove(entry.Callback);
                    }
                }
            }

            // Re-armed as a one-shot timer, so the next drain starts 250 ms after this one
            // finishes rather than on a fixed period.
            _Timer.Change(250, 0);
        }

        public override void Write(string message)
        {
            SendMessage(message);
        }

        /// <summary>
        /// Appends Environment.NewLine so that subscribers receive the line break; Write sends its
        /// text unchanged.
        /// </summary>
        public override void WriteLine(string message)
        {
            SendMessage(message + Environment.NewLine);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Keeps the target channel beside the deferred call so that Tick can unsubscribe that channel
    /// if the call throws.
    /// </summary>
    public class CallbackInvocationRequest
    {
        private ITraceListenerCallback _Callback;
        private NoArgsDelegate _Method;
        public ITraceListenerCallback Callback
        {
            get { return _Callback; }
            private set { _Callback = value; }
        }
        public NoArgsDelegate Method
        {
            get { return _Method; }
            private set { _Method = value; }
        }

        public CallbackInvocationRequest(ITraceListenerCallback callback, NoArgsDelegate method)
        {
            Callback = callback;
            Method = method;
        }

        public delegate void NoArgsDelegate();
    }
}
