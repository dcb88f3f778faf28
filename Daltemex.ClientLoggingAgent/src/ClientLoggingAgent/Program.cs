using System;
using System.ServiceProcess;

namespace Daltemex.ClientLoggingAgent
{
    /// <summary>
    /// Contains startup logic for running as a Windows Service
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This process hosts only one service, so ServiceBase.Run blocks until that service
            // stops.
            ServiceBase[] ServicesToRun = new ServiceBase[]
            {
                new ClientLoggingAgentService()
            };

            ServiceBase.Run(ServicesToRun);
        }
    }
}
