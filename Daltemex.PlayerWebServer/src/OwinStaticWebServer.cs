/*
 * Hosts a self-contained OWIN web application that serves files from one folder over HTTP.
 * OwinStaticWebServer checks and stores the listening URI and folder. Start then builds the host
 * through WebApp.Start, passing OwinStaticWebServerConfigurator.Configuration to set up the
 * file-serving middleware. The running host is held as a disposable handle that start and stop
 * share. Stop disposes it and clears the started flag, so Start can run again.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.Infrastructure;
using Owin;

namespace Daltemex.PlayerWebServer
{
    internal sealed class OwinStaticWebServer : IStaticWebServer
    {
        private readonly string _fileServerPath;
        private readonly int _listeningPort;
        private readonly string _listeningUri;
        /// <summary>
        /// Handle returned by WebApp.Start. It is null while no host is running, and disposing it
        /// shuts the host down.
        /// </summary>
        private IDisposable _runningWebApplication;
        /// <summary>
        /// Set by Start and cleared only when StopInternal disposes a host, so repeated Start calls
        /// return early.
        /// </summary>
        private bool isStarted = false;


        public int ListeningPort => _listeningPort;

        public string RootFolderPath => _fileServerPath;

        public string ListeningUri => _listeningUri;

        public OwinStaticWebServer(Uri listeningUri, string fileServerPath)
        {
            if (listeningUri == null)
            {
                throw new ArgumentNullException("listeningUri");
            }

            // Port cannot be read from a relative Uri, so relative input is rejected up front.
            if (listeningUri.IsAbsoluteUri == false)
            {
                throw new ArgumentException("must be absolute URI", "listeningUri");
            }

            if (fileServerPath == null)
            {
                throw new ArgumentNullException("fileServerPath");
            }

            if (String.IsNullOrWhiteSpace(fileServerPath))
            {
                throw new ArgumentException("invalid path", fileServerPath);
            }
          
            _listeningPort = listeningUri.Port;
            _listeningUri = listeningUri.ToString();
            _fileServerPath = fileServerPath;
        }

        public void Start()
        {
            if (isStarted)
                return;

            StartInternal();

            Task.Factory.StartNew(StartInternal).ContinueWith((completedTask) =>
            {
                if (completedTask.Exception == null)
                {
                    System.Diagnostics.Trace.TraceInformation("Web Server started");
                }
                else
                {
                    System.Diagnostics.Trace.TraceError("Web Server startup exception {0}", completedTask.Exception);
                }
            });
            isStarted = true;
        }

        public void Stop()
        {
            // Disposal runs on a background task, so Stop returns before the host has shut down.
            // Failures are traced, not thrown to the caller.
            Task.Factory.StartNew(StopInternal)
                .ContinueWith((completedTask) =>
                {
                    if (completedTask.Exception == null)
                    {
                        System.Diagnostics.Trace.TraceInformation("Web Server stopped");
                    }
                    else
                    {
                        System.Diagnostics.Trace.TraceError("Web Server shutdown exception {0}", completedTask.Exception);
                    }
                });
        }

        private void StopInternal()
        {
            if (_runningWebApplication != null)
            {
                _runningWebApplication.Dispose();
                _runningWebApplication = null;
                isStarted = false;
            }
        }

        private void StartInternal()
        {
            // When a host is already held, the call does nothing and the URL is not bound again.
            if (_runningWebApplication == null)
            {
                var startOptions = new StartOptions();
                startOptions.Urls.Add(_listeningUri);

                var configuration = new OwinStaticWebServerConfigurator(_fileServerPath);
                // Binds the URL and calls Configuration to build the pipeline. This can throw if
                // the URL cannot be bound.
                _runningWebApplication = WebApp.Start(startOptions, configuration.Configuration);
            }
                
        }
    }

    internal sealed class OwinStaticWebServerConfigurator
    {
        private readonly string _currentPath;

        public OwinStaticWebServerConfigurator(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException();
            }

            if (String.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException(filePath);
            }
            _currentPath = filePath;
        }

        public void Configuration(IAppBuilder app)
        {
            var sharedFilesPath = new PhysicalFileSystem(_currentPath);

            // An empty RequestPath maps the URL root to the folder root, e.g. /media/a.mp4 reads
            // <folder>/media/a.mp4.
            var commonOptions = new SharedOptions { RequestPath = new PathString(string.Empty), FileSystem = sharedFilesPath };

            app.UseStaticFiles(new StaticFileOptions(commonOptions));

            // Requests the first middleware does not answer, such as folder URLs, fall through to
            // here. This middleware serves default files or a directory listing.
            app.UseFileServer(new FileServerOptions
            {
                EnableDirectoryBrowsing = true,
                RequestPath = PathString.Empty,
                FileSystem = sharedFilesPath
            });
        }
    }
    
}
