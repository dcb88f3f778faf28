// Stand-in for xsp4 (Mono's ASP.NET web server, which does not start under Debian's Mono 6.8): takes xsp4's
// options --port, --address and --root, and serves the ASP.NET application of the root folder over HTTP,
// through System.Web's hosting (one application domain for the site, one worker request per HTTP request).
// It copies itself into the site's bin folder, where the site's application domain loads it from. When
// ASP.NET restarts the site's domain (a file of the site changed), the next request makes a new one.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Hosting;

namespace XspHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 8080;
            var address = "127.0.0.1";
            var root = Directory.GetCurrentDirectory();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--address": address = args[i + 1]; break;
                    case "--root": root = args[i + 1]; break;
                    default: Console.Error.WriteLine("Options: --port <port> --address <address> --root <site folder>"); return 1;
                }
            }

            root = Path.GetFullPath(root);
            var self = typeof(Program).Assembly.Location;
            var copy = Path.Combine(root, "bin", Path.GetFileName(self));
            if (!string.Equals(Path.GetFullPath(self), copy, StringComparison.Ordinal))
            {
                File.Copy(self, copy, true);
            }

            _root = root;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + address + ":" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on address: {0}", address);
            Console.WriteLine("Root directory: {0}", root);
            Console.WriteLine("Listening on port: {0}", port);
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }

            return 0;
        }

        private static readonly object Sync = new object();
        private static string _root;
        private static SiteHost _application;

        /// <summary>The site's host, made again when its application domain is gone.</summary>
        private static SiteHost Application(bool renew)
        {
            lock (Sync)
            {
                if (_application == null || renew)
                {
                    _application = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", _root);
                }

                return _application;
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            var exchange = new Exchange(context);
            try
            {
                var application = Application(false);
                try
                {
                    application.Process(exchange);
                }
                catch (AppDomainUnloadedException)
                {
                    Application(application == _application).Process(exchange);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
