using System.ServiceProcess;

namespace Daltemex.Proxy
{
    static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new ProxyService()
            };
            // Blocks until the services stop; it needs the Service Control Manager to start it.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
