/*
 * Entry point that hands a single ScriptEngineService to the Windows service host through
 * ServiceBase.Run.
 */
using System.ServiceProcess;

namespace Daltemex.ScriptEngine.Service
{
    internal static class Program
    {
        private static void Main()
        {
            var ServicesToRun = new ServiceBase[] { new ScriptEngineService() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
