using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Daltemex.Data;
using DataServerStandIn;

// Mono lets one thread at a time run Dispatcher.Run, so the tests of an assembly run one by one.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Daltemex.Data.Tests
{
    /// <summary>
    /// Runs the data-server stand-in on 127.0.0.1 (a free port, a fresh data folder) and a thread
    /// with a running dispatcher, as the applications have; points the client settings at them.
    /// </summary>
    public sealed class DataServerFixture : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly Thread _Thread;

        public DataServerFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "dstest-" + Guid.NewGuid().ToString("N"));
            Server = new StandInServer(new FileStore(Path.Combine(Folder, "server")), IPAddress.Loopback, 0);
            Server.Start();
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_NAME", "127.0.0.1");
            Environment.SetEnvironmentVariable("DALTEMEX_DATASERVER_PORT", Server.Port.ToString());
            Environment.SetEnvironmentVariable("DALTEMEX_LOCALBACKBONE_CACHE", Path.Combine(Folder, "cache"));
            var ready = new ManualResetEvent(false);
            _Thread = new Thread(() =>
            {
                Dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true };
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.Start();
            ready.WaitOne();
        }

        public string Folder { get; private set; }

        public StandInServer Server { get; private set; }

        public Dispatcher Dispatcher { get; private set; }

        /// <summary>Runs the function on the dispatcher thread and gives its result.</summary>
        public T On<T>(Func<T> function)
        {
            // Mono's Dispatcher.Invoke can hang, so the work is posted and waited for.
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEvent(false);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                done.Set();
            }));
            if (!done.WaitOne(Wait))
            {
                throw new TimeoutException("The dispatcher did not run the work.");
            }
            if (error != null)
            {
                throw new InvalidOperationException(error.Message, error);
            }
            return result;
        }

        public void On(Action action)
        {
            On(() => { action(); return 0; });
        }

        /// <summary>A new local server and an initialized connection made on the dispatcher thread.</summary>
        public BackboneConnection Connect()
        {
            return Connect(On(() => new LocalBackboneServer()));
        }

        /// <summary>
        /// An initialized connection of a local server started as the application, as the applications make theirs:
        /// the server started with the application's Guid, its first data server connected once the server is initialized.
        /// </summary>
        public BackboneConnection Connect(Guid application, string name, Version version)
        {
            var local = On(() => new LocalBackboneServer());
            var started = new ManualResetEvent(false);
            On(() =>
            {
                local.Initialized += (s, e) => started.Set();
                local.StartServer(application, Assembly.GetExecutingAssembly(), name, version);
            });
            if (!started.WaitOne(Wait))
            {
                throw new TimeoutException("The local server was not initialized.");
            }
            return Connect(local);
        }

        private BackboneConnection Connect(LocalBackboneServer local)
        {
            var initialized = new ManualResetEvent(false);
            var connection = On(() =>
            {
                var c = local.Connect(local.DataServers[0]);
                c.Initialized += (s, e) => initialized.Set();
                return c;
            });
            if (!initialized.WaitOne(Wait))
            {
                throw new TimeoutException("The connection was not initialized.");
            }
            return connection;
        }

        public static void WaitFor(Func<bool> condition)
        {
            WaitFor(condition, Wait);
        }

        public static void WaitFor(Func<bool> condition, TimeSpan wait)
        {
            var end = DateTime.UtcNow + wait;
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The condition was not met in time.");
                }
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => Dispatcher.CurrentDispatcher.InvokeShutdown()));
            _Thread.Join(5000);
            Server.Stop();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
