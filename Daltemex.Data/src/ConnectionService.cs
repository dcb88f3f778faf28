using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Daltemex.Data
{
    /// <summary>
    /// Tells when this machine has a network to reach the data server over: once started,
    /// Connected gives true as soon as a network is available (at once when it already is), and
    /// again each time it comes back.
    /// </summary>
    public class ConnectionService
    {
        private readonly List<IObserver<bool>> _Observers = new List<IObserver<bool>>();
        private bool _Started;

        static ConnectionService()
        {
            // Mono closes its network-change socket when the process's last handler is removed, and
            // the socket's finalizer later closes that descriptor number again, shutting whatever
            // socket or file holds it by then. This handler stays, so that socket is never closed.
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => { };
        }

        public IObservable<bool> Connected
        {
            get { return new Stream(this); }
        }

        public void Start()
        {
            if (_Started)
            {
                return;
            }
            _Started = true;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            if (IsNetworkAvailable())
            {
                Publish();
            }
        }

        /// <summary>Stops watching; the subscribers are completed.</summary>
        public void Stop()
        {
            if (!_Started)
            {
                return;
            }
            _Started = false;
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            IObserver<bool>[] observers;
            lock (_Observers)
            {
                observers = _Observers.ToArray();
                _Observers.Clear();
            }
            foreach (var observer in observers)
            {
                observer.OnCompleted();
            }
        }

        private static bool IsNetworkAvailable()
        {
            try
            {
                // A data server on this machine is reached over the loopback interface.
                return NetworkInterface.GetIsNetworkAvailable()
                    || NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down);
            }
            catch (NetworkInformationException)
            {
                // The loopback interface of this machine is always there for a local data server.
                return true;
            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                Publish();
            }
        }

        private void Publish()
        {
            IObserver<bool>[] observers;
            lock (_Observers)
            {
                observers = _Observers.ToArray();
            }
            foreach (var observer in observers)
            {
                observer.OnNext(true);
            }
        }

        private sealed class Stream : IObservable<bool>
        {
            private readonly ConnectionService _Service;

            public Stream(ConnectionService service)
            {
                _Service = service;
            }

            public IDisposable Subscribe(IObserver<bool> observer)
            {
                lock (_Service._Observers)
                {
                    _Service._Observers.Add(observer);
                }
                return new Subscription(_Service, observer);
            }
        }

        private sealed class Subscription : IDisposable
        {
            private readonly ConnectionService _Service;
            private readonly IObserver<bool> _Observer;

            public Subscription(ConnectionService service, IObserver<bool> observer)
            {
                _Service = service;
                _Observer = observer;
            }

            public void Dispose()
            {
                lock (_Service._Observers)
                {
                    _Service._Observers.Remove(_Observer);
                }
            }
        }
    }
}
