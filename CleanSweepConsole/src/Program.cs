/*
 * Console entry point that passes its arguments unchanged to CleanSweep.Silent.Execute, plus
 * helpers that delete database files and stop services through shared static CleanSweep objects
 * and print the results. Startup must run before the other helpers, because they use the static
 * fields it assigns.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CleanSweepConsole
{
    class Program
    {
        static CleanSweep.TelvidorDatabases _Databases;
        static CleanSweep.TelvidorServices _Services;
        static CleanSweep.TelvidorLogin _Login;

        static void Main(string[] args)
        {
            CleanSweep.Silent.Execute(args);
        }

        static void Startup()
        {
            _Login = new CleanSweep.TelvidorLogin();
            _Databases = new CleanSweep.TelvidorDatabases();
            _Services = new CleanSweep.TelvidorServices();
        }

        static void DeleteDatabases()
        {
            List<string> deleted = new List<string>();
            List<string> errors = new List<string>();
            // DeleteAll fills both lists passed by ref, and all deleted paths are printed before
            // any failures.
            _Databases.DeleteAll(ref deleted, ref errors);
            for (int i = 0; i < deleted.Count; i++)
            {
                Console.WriteLine("File Deleted: " + deleted[i]);
            }
            for (int i = 0; i < errors.Count; i++)
            {
                Console.WriteLine("Error Deleting File: " + errors[i]);
            }
            Console.WriteLine("Finished Deleting Files");
        }
        static void StopServices(List<string> services)
        {
            List<string> stopped = new List<string>();
            List<string> errors = new List<string>();
            _Services.StopServices(services, ref stopped, ref errors);

            // Gives the stop requests five seconds before KillAllRemainingServices is called with
            // the same service list.
            Thread.Sleep(5000);

            _Services.KillAllRemainingServices(services);

            // These lists hold only what StopServices reported, and the kill step's outcome is not
            // printed.
            for (int i = 0; i < stopped.Count; i++)
            {
                Console.WriteLine("Stopped Service: " + stopped[i]);
            }
            for (int i = 0; i < errors.Count; i++)
            {
                Console.WriteLine(errors[i]);
            }
            Console.WriteLine("Finished Stopping Services");
        }
    }
}
