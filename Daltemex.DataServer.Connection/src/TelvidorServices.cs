/*
 * Finds installed product services by name and stops, starts or restarts lists of them through
 * ServiceController. RestartServices first stops every listed service. If the log server is
 * listed, it then waits for the log server process to exit, and afterwards starts every service
 * again. It raises RestartCompleted on the caller's thread. CheckIfAnyOmniServicesToRestart
 * filters FindAllServices' results down to those that a restart should touch. Failures for a
 * single service are recorded as "name : message" strings and do not stop the loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace Daltemex.DataServer.Connection
{
    public class TelvidorServices
    {
        /// <summary>
        /// Raised synchronously at the end of RestartServices, on whatever thread called it.
        /// </summary>
        public event EventHandler RestartCompleted;

        private const string MoxieAgentTextName = "Daltemex Moxie Agent";
        private const string MoxieDataServerTextName = "Daltemex Moxie Data Server";
        private const string MoxieProxyTextName = "Daltemex Moxie Data Proxy";
        private const string MoxieSyncTextName = "Daltemex Moxie Sync";
        private const string MoxieScriptEngineTextName = "Daltemex Moxie Script Engine";
        private const string MoxieClientLoggingAgentTextName = "Daltemex Moxie Client Logging Agent";
        private const string MoxieLogServerTextName = "Daltemex Moxie Log Server";
        /// <summary>
        /// Upper bound on the log-server wait. With one check per second, this gives about 60
        /// checks.
        /// </summary>
        private const int maxSecondsToWait = 60;

        public TelvidorServices()
        {
        }

        /// <summary>
        /// Both ref lists are replaced by new lists, so the caller's list instances are not filled.
        /// servicesStopped stays empty here.
        /// </summary>
        public void RestartServices(List<string> services, ref List<string> servicesStopped, ref List<string> errorMessages)
        {
            servicesStopped = new List<string>();
            errorMessages = new List<string>();

            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    var service = new ServiceController(services[i]);
                    // Already-stopped services are skipped. If a stop takes longer than 20
                    // seconds, WaitForStatus throws, the error is recorded and the loop moves on.
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
                    }
                }
                catch (Exception ex)
                {
                    errorMessages.Add(services[i] + " : " + ex.Message);
                }

            }

            // List.Contains compares case-sensitively, so the entry must match the log server name
            // exactly.
            if (services.Contains(MoxieLogServerTextName))
            {
                // Starting resumes only once no matching process is found or about 60 seconds have
                // passed.
                WaitTillLogServerProcessIsTerminated();
            }

            // The start pass covers every listed service that is not running, including any that
            // failed to stop.
            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    var service = new ServiceController(services[i]);
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                    }
                }
                catch (Exception ex)
                {
                    errorMessages.Add(services[i] + " : " + ex.Message);
                }

            }

            // If nothing is subscribed, no one is notified of completion.
            if (RestartCompleted != null)
            {
                RestartCompleted(this, new EventArgs());
            }

        }

        private void WaitTillLogServerProcessIsTerminated()
        {
            int secondsWaited = 0;

            // If the process never exits, the loop sleeps 60 times. When secondsWaited reaches 60,
            // the check breaks out after roughly a minute.
            while (IsProcessRunning(MoxieLogServerTextName))
            {
                if (secondsWaited >= maxSecondsToWait)
                {
                    break;
                }

                Thread.Sleep(1000);
                ++secondsWaited;
            }
        }

        /// <summary>
        /// Compares each Process.ProcessName case-insensitively and returns true at the first
        /// match. Processes with an empty name are skipped.
        /// </summary>
        bool IsProcessRunning(string appName)
        {
            var processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (!string.IsNullOrEmpty(p.ProcessName))
                {
                    if (string.Compare(p.ProcessName, appName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stop is called whatever the service's current status, so any exception it raises ends up
        /// in errorMessages.
        /// </summary>
        public void StopServices(List<string> services, ref List<string> servicesStopped, ref List<string> errorMessages)
        {
            servicesStopped = new List<string>();
            errorMessages = new List<string>();

            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    var service = new ServiceController(services[i]);
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
                    // A service is added only after it reaches Stopped within 20 seconds.
                    servicesStopped.Add(services[i]);
                }
                catch (Exception ex)
                {
                    errorMessages.Add(services[i] + " : " + ex.Message);
                }

            }

        }

        public void StartServices(List<string> services, ref List<string> servicesStarted, ref List<string> errorMessages)
        {
            servicesStarted = new List<string>();
            errorMessages = new List<string>();

            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    var service = new ServiceController(services[i]);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                    // A service is added only after it reaches Running within 20 seconds.
                    servicesStarted.Add(services[i]);
                }
                catch (Exception ex)
                {
                    errorMessages.Add(services[i] + " : " + ex.Message);
                }

            }
        }

        /// <summary>
        /// Appends to the caller's lists without clearing them. The two lists are parallel:
        /// statuses[i] belongs to omniServices[i].
        /// </summary>
        public void FindAllServices(ref List<string> omniServices, ref List<string> statuses)
        {
            ServiceController[] allServices;
            try
            {
                allServices = System.ServiceProcess.ServiceController.GetServices();
            }
            catch (NotImplementedException)
            {
                // No service control manager (Mono on Linux): no product service is installed.
                allServices = new ServiceController[0];
            }

            for (int i = 0; i < allServices.Length; i++)
            {
                // Matches ServiceName, ignoring case, against the agent, data server, sync, script
                // engine and log server names.
                if (string.Compare(allServices[i].ServiceName, MoxieAgentTextName, true) == 0
                    || string.Compare(allServices[i].ServiceName, MoxieDataServerTextName, true) == 0
                    || string.Compare(allServices[i].ServiceName, MoxieSyncTextName, true) == 0
                    || string.Compare(allServices[i].ServiceName, MoxieScriptEngineTextName, true) == 0
                    || string.Compare(allServices[i].ServiceName, MoxieLogServerTextName, true) == 0
                    )
                {
                    omniServices.Add(allServices[i].ServiceName);
                    // Stores the enum name of the status, such as "Running" or "Stopped".
                    statuses.Add(allServices[i].Status.ToString());
                }
            }
        }

        /// <summary>
        /// Example: if the agent, data server and log server are installed, restOfServices becomes
        /// [log server] and the method returns true. If only the agent and data server are
        /// installed, the list is empty and it returns false.
        /// </summary>
        public bool CheckIfAnyOmniServicesToRestart(ref List<string> restOfServices)
        {
            bool ret = false;
            List<string> omniServices = new List<string>();
            List<string> statuses = new List<string>();
            List<string> servicesStopped = new List<string>();

            FindAllServices(ref omniServices, ref statuses);

            List<string> dontRestartServices = new List<string>();
            dontRestartServices.Add(MoxieAgentTextName);
            dontRestartServices.Add(MoxieDataServerTextName);

            // Except uses case-sensitive equality and yields distinct items. A name that differs
            // from the excluded names only in case therefore stays in the list.
            restOfServices = omniServices.Except(dontRestartServices).ToList();
            ret = restOfServices.Count > 0 ? true : false;

            return ret;
        }
    }
}
