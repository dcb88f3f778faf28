/*
 * Main hands the arguments to Deployment.ParseCommandLineParameters. When that returns false, it
 * prints the usage text and exits without deploying anything. Otherwise it runs
 * Deployment.DoDeployment.
 */
using System;

namespace RemoteDeployConsole
{
    /// <summary>
    /// Console start of the remote deployment: reads the command line, shows the help for "/?",
    /// otherwise runs the deployment.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Any false result shows the help, whether the user asked for it or the arguments were
            // not accepted.
            if (!Deployment.ParseCommandLineParameters(args))
            {
                ShowHelp();
                return;
            }

            Deployment.DoDeployment();
        }

        /// <summary>
        /// Writes straight to Console rather than Logger, the same output either way.
        /// </summary>
        private static void ShowHelp()
        {
            Console.WriteLine("Daltemex Moxie Remote Deploy Console");
            Console.WriteLine();
            Console.WriteLine("Stops the running players, copies the newly installed files into every player folder and restarts them.");
            Console.WriteLine();
            Console.WriteLine("RemoteDeployConsole [/descr=<process name> /path=<install folder>]");
            Console.WriteLine();
            Console.WriteLine("  /descr=  process name of the application (default: Daltemex Moxie Player)");
            Console.WriteLine("  /path=   folder of the main install of that application; needed with /descr=");
            Console.WriteLine("  /?       show this help");
        }
    }
}
