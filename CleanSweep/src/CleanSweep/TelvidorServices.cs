/*
 * Manages a fixed set of seven Daltemex Moxie Windows services by name: it finds which are
 * installed and their status, stops or starts a list of names the caller supplies, and kills
 * leftover processes. FindAllServices fills two parallel lists in a fixed order.
 * FindAllServiceExecutables maps those service names to executable file names.
 * KillAllRemainingServices uses that mapping to pick running processes whose process name and
 * main-module path both match a Moxie executable. Stop and start report each service's outcome
 * through ref lists instead of throwing, so one failing service does not halt the rest.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Diagnostics;

namespace CleanSweep
{
    public class TelvidorServices
    {
        public TelvidorServices()
        {
        }
        /// <summary>
        /// Each TextName constant is matched case-insensitively against service names. Its paired
        /// FileName constant is the executable name that FindAllServiceExecutables reports for that
        /// service.
        /// </summary>
        private const string MoxieAgentTextName = "Daltemex Moxie Agent";
        private const string MoxieAgentFileName = "Agent.exe";
        private const string MoxieDataServerTextName = "Daltemex Moxie Data Server";
        private const string MoxieDataServerFileName = "DataServer.exe";
        private const string MoxieProxyTextName = "Daltemex Moxie Data Proxy";
        private const string MoxieProxyFileName = "DataProxy.exe";
        private const string MoxieSyncTextName = "Daltemex Moxie Sync";
        private const string MoxieSyncFileName = "SyncService.exe";
        private const string MoxieScriptEngineTextName = "Daltemex Moxie Script Engine";
        private const string MoxieScriptEngineFileName = "ScriptEngine.exe";
        private const string MoxieClientLoggingAgentTextName = "Daltemex Moxie Client Logging Agent";
        private const string MoxieClientLoggingAgentFileName = "Daltemex Moxie Client Logging Agent.exe";
        private const string MoxieLogServerTextName = "Daltemex Moxie Log Server";
        private const string MoxieLogServerFileName = "Daltemex Moxie Log Server.exe";

        /// <summary>
        /// Public and writable, unlike the constants; both FindAllServices and
        /// FindAllServiceExecutables match the data server against this field, so assigning it
        /// changes which name both lookups treat as the data server.
        /// </summary>
        public static string MoxieDataServerTextName1 = "Daltemex Moxie Data Server";

        public static object TelvidorBackboneCommon { get; private set; }


        /// <summary>
        /// Replaces both ref lists with new ones, so whatever the caller passed in is discarded;
        /// each name is stopped independently and ends up in one of the two lists.
        /// </summary>
        public void StopServices(List<string> services, ref List<string> servicesStopped, ref List<string> errorMessages)
        {
            servicesStopped = new List<string>();
            errorMessages = new List<string>();
            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    // An unknown service name, or a service that cannot be stopped, makes this
                    // block throw, and the catch below records it as an error.
                    ServiceController sc = new ServiceController(services[i]);
                    sc.Stop();
                    // Waits at most 20 seconds; if the service has not reached Stopped by then,
                    // WaitForStatus throws a timeout exception, so the service is reported as an
                    // error even if it stops later.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 20));
                    servicesStopped.Add(services[i]);
                }
                catch (System.Exception ex)
                {
                    // Error entries have the form name, space, colon, space, message, for example
                    // "Daltemex Moxie Sync : " followed by the exception text.
                    errorMessages.Add(services[i] + " : " +
                        ex.Message);
                }
            }

        }

        /// <summary>
        /// Kill all remaining service processes, there might be more than one
        /// </summary>
        public void KillAllRemainingServices(List<string> services)
        {
            // Any exception from the name lookup, process enumeration or Kill ends the method
            // silently, so processes after the failing one are not examined and the caller gets no
            // signal.
            try
            {
                var servicesToKill = new List<string>();
                // Translates the given service names into executable file names; unrecognised
                // names contribute nothing, and an empty result returns before any process is
                // enumerated.
                this.FindAllServiceExecutables(services, ref servicesToKill);
                if (servicesToKill.Count < 1)
                {
                    return;
                }

                Process[] processes = Process.GetProcesses();
                var stoppedSomething = false;
                for (int i = 0; i < processes.Length; i++)
                {
                    var prc = processes[i];
                    if (prc == null)
                    {
                        continue;
                    }

                    var isService = false;
                    foreach (var svc in servicesToKill)
                    {
                        // ProcessName carries no .exe extension, so a process is a candidate when
                        // an executable name starts with it; for example, process "Agent" matches
                        // "Agent.exe" at index 0.
                        if (svc.IndexOf(prc.ProcessName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isService = true;
                        }
                    }

                    if (!isService)
                    {
                        continue;
                    }

                    var mainModuleName = string.Empty;
                    // Reading MainModule can throw for processes this one may not inspect; those
                    // keep an empty name and are skipped by the check below.
                    try
                    {
                        if (prc.MainModule != null && prc.MainModule.FileName != null)
                        {
                            mainModuleName = prc.MainModule.FileName;
                        }
                    }
                    catch (System.Exception)
                    {
                        //Ignore
                    }
                    // This case-sensitive check requires the full executable path to contain
                    // "Moxie", so a process that shares a short name such as Agent.exe but lives
                    // elsewhere is left running.
                    if (mainModuleName.Contains("Moxie") == false)

                    {
                        continue;
                    }

                    foreach (var svc in servicesToKill)
                    {
                        // Requires the executable name to appear after the start of the full path,
                        // as in a path ending in \Agent.exe; a match at index 0, or no match,
                        // skips it.
                        if (mainModuleName.IndexOf(svc, StringComparison.OrdinalIgnoreCase) <= 0)
                        {
                            continue;
                        }

                        // Each process is killed at most once, then the loop breaks to the next
                        // process.
                        prc.Kill();
                        stoppedSomething = true;
                        break;
                    }
                }

                // Sleeps for one second only when something was killed; with no kills the method
                // returns at once.
                if (stoppedSomething)
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch (Exception)
            {
                //eat it
            }
        }

        /// <summary>
        /// Works like StopServices: it resets both ref lists, starts each name independently and
        /// waits up to 20 seconds for Running before recording success. A start that throws or
        /// times out goes to errorMessages instead.
        /// </summary>
        public void StartServices(List<string> services, ref List<string> servicesStarted, ref List<string> errorMessages)
        {
            servicesStarted = new List<string>();
            errorMessages = new List<string>();
            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    ServiceController sc = new ServiceController(services[i]);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 20));
                    servicesStarted.Add(services[i]);
                }
                catch (System.Exception ex)
                {
                    errorMessages.Add(services[i] + " : " +
                        ex.Message);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's lists without clearing them, so both lists must be non-null and
        /// any earlier entries remain. Each service found adds its name to omniServices and its
        /// Status text, such as "Running" or "Stopped", to statuses at the same index.
        /// </summary>
        public void FindAllServices(ref List<string> omniServices, ref List<string> statuses)
        {

            ServiceController[] serviceControllers;
            try
            {
                serviceControllers = ServiceController.GetServices();
            }
            catch (NotImplementedException)
            {
                // No service control manager (Mono on Linux): no product service is installed.
                serviceControllers = new ServiceController[0];
            }

            // Running one pass per known service keeps the output in a fixed order, Agent first
            // and Log Server last, whatever order GetServices returns; each of the first six
            // passes stops at its first case-insensitive match.
            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieAgentTextName, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                    break;
                }
            }

            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieDataServerTextName1, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                    break;
                }
            }

            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieProxyTextName, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                    break;
                }
            }

            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieSyncTextName, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                    break;
                }
            }

            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieScriptEngineTextName, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                    break;
                }
            }
            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieClientLoggingAgentTextName, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                    break;
                }
            }
            for (int i = 0; i < serviceControllers.Length; i++)
            {
                if (String.Compare(serviceControllers[i].ServiceName, MoxieLogServerTextName, true) == 0)
                {
                    omniServices.Add(serviceControllers[i].ServiceName);
                    statuses.Add(serviceControllers[i].Status.ToString());
                }
            }
        }
        /// <summary>
        /// Appends one executable file name for each known service name found in omniServices,
        /// comparing case-insensitively and keeping FindAllServices' order; unknown names are
        /// ignored. For example, ["Daltemex Moxie Sync", "daltemex moxie agent"] yields
        /// ["Agent.exe", "SyncService.exe"]. servicesExecutables must already exist because it is
        /// added to, not replaced.
        /// </summary>
        public void FindAllServiceExecutables(List<string> omniServices, ref List<string> servicesExecutables)
        {
            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieAgentTextName, true) == 0)
                {
                    servicesExecutables.Add(MoxieAgentFileName);
                    break;
                }
            }

            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieDataServerTextName1, true) == 0)
                {
                    servicesExecutables.Add(MoxieDataServerFileName);
                    break;
                }
            }

            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieProxyTextName, true) == 0)
                {
                    servicesExecutables.Add(MoxieProxyFileName);
                    break;
                }
            }

            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieSyncTextName, true) == 0)
                {
                    servicesExecutables.Add(MoxieSyncFileName);
                    break;
                }
            }

            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieScriptEngineTextName, true) == 0)
                {
                    servicesExecutables.Add(MoxieScriptEngineFileName);
                    break;
                }
            }

            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieClientLoggingAgentTextName, true) == 0)
                {
                    servicesExecutables.Add(MoxieClientLoggingAgentFileName);
                    break;
                }
            }

            foreach (var service in omniServices)
            {
                if (String.Compare(service, MoxieLogServerTextName, true) == 0)
                {
                    servicesExecutables.Add(MoxieLogServerFileName);
                }
            }
        }
    }
}
