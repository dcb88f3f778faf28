/*
 * Entry point that hands one LogServerService instance to ServiceBase.Run, which blocks while the
 * SCM drives it.
 */
using System.ServiceProcess;

namespace Daltemex.Moxie.LogServer.Service
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new LogServerService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
