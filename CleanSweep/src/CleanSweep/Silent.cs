/*
 * Runs the cleanup tool from command-line switches with no user interface. Execute shows help, or
 * builds login, database and service helpers, collects the service names once, and runs each
 * requested step in a fixed order: stop, clean, start, then the combined clean-restart. Switches
 * are matched case-insensitively as a slash followed by the option letter. Fixed sleeps between
 * steps give services time to stop or start before the next step acts on them.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Linq;
using System.Threading;

namespace CleanSweep
{
    public class Silent
    {

        private static string OptionHelp = "?";
        private static string OptionSilent = "q";
        private static string OptionStopAllServices = "x";
        private static string OptionStartAllServices = "s";
        private static string OptionClean = "c";
        private static string OptionCleanRestart = "r";

        private static string OptionIndentFormat = "/t {0}";
        private static string OptionLineFormat = "/t {0} /t {1}";

        /// <summary>
        /// Builds one help line from an option letter and its description.
        /// </summary>
        private static string OptionCmdLine(string cmd, string text) { return string.Format(OptionLineFormat, cmd, text); }

        /// <summary>
        /// Show command line help.
        /// </summary>
        public static void ShowOptions()
        {
            Console.WriteLine("Daltemex Moxie CleanSweep");
            Console.WriteLine(string.Empty);
            Console.WriteLine(string.Format(OptionIndentFormat, "Options:"));
            Console.WriteLine(OptionCmdLine(OptionSilent, "Silent mode"));
            Console.WriteLine(OptionCmdLine(OptionStopAllServices, "Stop all services"));
            Console.WriteLine(OptionCmdLine(OptionStartAllServices, "Start all services"));
            Console.WriteLine(OptionCmdLine(OptionClean, "Clean all databases, queues and restart services"));
            Console.WriteLine(String.Empty);
        }

        /// <summary>
        /// Returns true as soon as any argument, lowercased, equals "/" plus the lowercased option,
        /// so "/Q" matches option "q"; an empty array gives false.
        /// </summary>
        public static bool CheckOption(string[] args, string option)
        {
            var opt = string.Format("/{0}", option.ToLower());
            foreach (var arg in args)
                if (arg.ToLower() == opt)
                {
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Check if silent mode specified on command line
        /// </summary>
        public static bool IsSilent(string[] args)
        {
            // A null array counts as not silent and never reaches CheckOption.
            return args != null && CheckOption(args, Silent.OptionSilent);        // silent mode
        }

        /// <summary>
        /// Execute silent mode.
        /// </summary>
        public static void Execute(string[] args)
        {
            if (args == null)
                return;

            // Help takes precedence over every other switch, and nothing else runs.
            if (CheckOption(args, OptionHelp))
            {
                Silent.ShowOptions();     // display help
                return;
            }
            
            TelvidorLogin login = new TelvidorLogin();
            TelvidorDatabases database = new TelvidorDatabases();
            TelvidorServices services = new TelvidorServices();


            List<string> names = new List<string>();
            List<string> displays = new List<string>();
            List<string> stopped = new List<string>();
            List<string> started = new List<string>();
            List<string> updated = new List<string>();
            List<string> results = new List<string>();

            // The names are gathered once and reused by every step below, so all steps act on the
            // same service list.
            services.FindAllServices(ref names, ref displays);

            // Steps run in this order whatever order the switches appear in, so "/s /x" still
            // stops services before starting them.
            if (CheckOption(args, OptionStopAllServices))
            {
                services.StopServices(names, ref stopped, ref results);
                // Gives services five seconds to stop before any that are still running are
                // killed.
                Thread.Sleep(5 * 1000);
                services.KillAllRemainingServices(names);
            }

            if (CheckOption(args, OptionClean))
            {
                // Deletion uses the current login's domain and user name, an empty string and
                // false.
                database.DeleteAll(ref updated, ref results, login.GetDomainName(), login.GetUserName(), string.Empty, false);
                Thread.Sleep(5 * 1000);
            }

            if (CheckOption(args, OptionStartAllServices))
            {
                services.StartServices(names, ref started, ref results);
                // Starting the agent service gets a 20-second wait instead of 5.
                if (started.Contains("Daltemex Moxie Agent"))
                {
                    System.Threading.Thread.Sleep(20 * 1000);
                }
                else
                {
                    System.Threading.Thread.Sleep(5 * 1000);
                }
            }

            // Repeats stop, kill, delete and start in one pass, independent of the separate
            // switches above.
            if (CheckOption(args, OptionCleanRestart))
            {
                services.StopServices(names, ref stopped, ref results);
                Thread.Sleep(5 * 1000);
                services.KillAllRemainingServices(names);
                database.DeleteAll(ref updated, ref results, login.GetDomainName(), login.GetUserName(), string.Empty, false);
                Thread.Sleep(5 * 1000);
                services.StartServices(names, ref stopped, ref results);
                Thread.Sleep(5 * 1000);
            }
        }
    }
}
