using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace Daltemex.StaticWebServer
{
    /// <summary>
    /// The Studio's web server (a Windows service that serves previews and streaming packages to the designers): the
    /// modules make sure it runs when they are activated.
    /// </summary>
    public sealed class StudioWebServerConfigurator
    {
        public const string ServiceName = "Daltemex Studio Web Server";

        static readonly StudioWebServerConfigurator _Instance = new StudioWebServerConfigurator();

        StudioWebServerConfigurator()
        {
        }

        public static StudioWebServerConfigurator Instance
        {
            get { return _Instance; }
        }

        /// <summary>Starts the web server's service when it is installed and not running (or stopping).</summary>
        public void StartServices()
        {
            ServiceController service = null;
            try
            {
                service = new ServiceController(ServiceName);
                var status = service.Status;
                if (status == ServiceControllerStatus.StopPending)
                {
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    status = ServiceControllerStatus.Stopped;
                }
                if (status == ServiceControllerStatus.Stopped)
                    service.Start();
            }
            catch (InvalidOperationException ex)
            {
                // Not installed (or no service control manager here).
                Trace.TraceWarning("{0}: {1}", ServiceName, ex.Message);
            }
            finally
            {
                if (service != null)
                    service.Dispose();
            }
        }
    }
}
