using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
namespace Daltemex.EnterpriseSetupLibrary
{
    /// <summary>
    /// TelvidorServices class provides basic utilities to check a services state, start, stop, restart a service.
    /// Provides information and retrieval of all the services on the system and Services that have
    /// dependencies on them.
    /// </summary>
    public class TelvidorServices
    {
        #region Public Methods

        /// <summary>
        /// Determine whether a specified service exists on the computer or not.
        /// </summary>
        /// <param name="serviceName">The name of the target service.</param>
        /// <returns>Ture if a specified service exists on the computer, otherwise, false.</returns>
        public bool ExistsService(string serviceName)
        {
            // The ServiceController constructor does not contact the service manager; the lookup
            // happens when ServiceName is first read inside the try, so a missing service surfaces
            // there and not here.
            using (ServiceController sc = new ServiceController(serviceName))
            {
                try
                {
                    // Reading ServiceName forces the lookup. The comparison ignores case because
                    // the service manager matches names case-insensitively, so a caller passing
                    // "myservice" for "MyService" still gets true.
                    return String.Equals(serviceName, sc.ServiceName, StringComparison.OrdinalIgnoreCase);
                }
                catch (InvalidOperationException ex)
                {
                    if (ex.InnerException != null)
                    {
                        Win32Exception win32Exc = ex.InnerException as Win32Exception;
                        // Win32 error 1060 is ERROR_SERVICE_DOES_NOT_EXIST. Only that case is
                        // turned into false; access denied or any other failure is rethrown so it
                        // is not mistaken for "not installed".
                        if (win32Exc != null && win32Exc.NativeErrorCode == 1060)
                        {
                            return false;
                        }
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Find all of the services in the computer.
        /// </summary>
        /// <param name="names">Contain all of the services' display names in the computer</param>
        /// <param name="status">Contain the status of all of the services</param>
        /// <param name="namesStr">Contain all of the services' display names in the computer. Each display name is separated by ",".</param>
        /// <param name="statusStr">Contain the status of all of the services. Each status is separated by ",".</param>
        public void FindAllServices(ref List<string> names, ref List<string> status, ref string namesStr, ref string statusStr)
        {
            // A list that is null or already holds entries is replaced instead of cleared. The
            // caller's original list object is left untouched, and the ref parameter is pointed at
            // a fresh list.
            if (names == null || names.Count > 0)
            {
                names = new List<string>();
            }

            if (status == null || status.Count > 0)
            {
                status = new List<string>();
            }

            // Both strings are reset even if the caller passed values in, so their prior contents
            // never leak into the result.
            namesStr = string.Empty;
            statusStr = string.Empty;

            // get the list of all services
            ServiceController[] allServices = ServiceController.GetServices();

            // structure the data
            foreach (ServiceController service in allServices)
            {
                // The four outputs are filled in one pass, so index i in names and status, and the
                // i-th comma-separated entry in each string, always describe the same service.
                names.Add(service.DisplayName);
                status.Add(service.Status.ToString());
                namesStr += service.DisplayName + ",";
                statusStr += service.Status.ToString() + ",";
            }

            // Only the trailing comma from the last append is removed. For services "A" and "B"
            // the string is "A,B,", which becomes "A,B". With no services both strings stay empty.
            namesStr = namesStr.TrimEnd(new char[] { ',' });
            statusStr = statusStr.TrimEnd(new char[] { ','});
        }

        /// <summary>
        /// Find all of the services in the computer.
        /// </summary>
        /// <param name="names">Contain all of the services' display names in the computer</param>
        /// <param name="status">Contain the status of all of the services</param>
        public void FindAllServices(ref List<string> names, ref List<string> status)
        {
            // The same reset rule as the four-argument overload applies: a null or non-empty list
            // is replaced, and an empty list passed in is reused.
            if (names == null || names.Count > 0)
            {
                names = new List<string>();
            }

            if (status == null || status.Count > 0)
            {
                status = new List<string>();
            }

            // get the list of all services
            ServiceController[] allServices = ServiceController.GetServices();

            // structure the data
            foreach (ServiceController service in allServices)
            {
                // names[i] and status[i] always refer to the same service.
                // EnsureDataServerServiceIsStopped relies on this pairing when it reads both lists
                // at one index.
                names.Add(service.DisplayName);
                status.Add(service.Status.ToString());
            }
        }

        /// <summary>
        /// Find all of the services that have dependencies on some given services.
        /// </summary>
        /// <param name="names">Contain the display names of some given services</param>
        /// <param name="status">Contain the status of some given services</param>
        /// <param name="namesStr">Contain the display names of some given services. Use ","
        /// to separate each display name.</param>
        /// <param name="namesOfSvcToBeStopped">Contain all of the services' display names in the
        /// computer that have dependencies on some given services</param>
        /// <param name="statusOfSvcToBeStopped">Contain the status of all of the services in the
        /// computer that have dependencies on some given services</param>
        /// <returns>Ture if succeed, otherwise, false</returns>
        public bool FindAllServicesWhichDependsOnGivenServices(List<string> names, List<string> status, string namesStr,
            ref List<string> namesOfSvcToBeStopped, ref List<string> statusOfSvcToBeStopped)
        {
            // validate parameters
            if (namesOfSvcToBeStopped == null || namesOfSvcToBeStopped.Count > 0)
            {
                // Callers get fresh output lists whenever they pass a populated list, so results
                // from an earlier call are never merged into this one.
                namesOfSvcToBeStopped = new List<string>();
            }

            if (statusOfSvcToBeStopped == null || statusOfSvcToBeStopped.Count > 0)
            {
                statusOfSvcToBeStopped = new List<string>();
            }

            // process 
            List<string> allNames;
            List<string> allStatus;
            string allNamesStr, allStatusStr;

            // The all-services snapshot is gathered but not consulted below; the matching loop
            // queries the service manager again on its own.
            FindAllServicesInternal(out allNames, out allStatus, out allNamesStr, out allStatusStr);
          
            // namesStr takes precedence over names. names is only read when namesStr is null or
            // empty, and then it must not be null, because names.Count is evaluated before
            // GetServicesFullName's own null check.
            if (string.IsNullOrEmpty(namesStr))
            {
                namesStr = GetServicesFullName(names, names.Count);
            }

            // Empty entries are dropped, so "A,,B" and a trailing comma yield just A and B. Each
            // entry is then trimmed so "A, B" matches a display name of "B".
            string[] arrServiceNames = namesStr.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arrServiceNames.Length; i++)
            {
                arrServiceNames[i] = arrServiceNames[i].Trim();
            }

            // Filter all of the services in the computer is to extract those Services that have
            // dependencies on given Services.
            foreach (ServiceController svcCtrl in ServiceController.GetServices())
            {
                // ServicesDependedOn of svcCtrl lists the services that svcCtrl depends on. A match
                // here therefore records svcCtrl, the service that depends on the given service.
                foreach (ServiceController depSvcCtrl in svcCtrl.ServicesDependedOn)
                {
                    foreach (string s in arrServiceNames)
                    {
                        if (depSvcCtrl.DisplayName.Trim() == s.Trim())
                        {
                            // A service is recorded at most once. The break only leaves the name
                            // loop, so later dependents of the same svcCtrl are still examined and
                            // skipped by this check.
                            if (namesOfSvcToBeStopped.Contains(svcCtrl.DisplayName))
                            {
                                break;
                            }

                            namesOfSvcToBeStopped.Add(svcCtrl.DisplayName);
                            // The status recorded is the given service's when it is stopped, otherwise
                            // svcCtrl's own. This keeps the two output lists index-aligned, one
                            // status per recorded name.
                            if (depSvcCtrl.Status == ServiceControllerStatus.Stopped)
                            {
                                statusOfSvcToBeStopped.Add(depSvcCtrl.Status.ToString());
                            }
                            else
                            {
                                statusOfSvcToBeStopped.Add(svcCtrl.Status.ToString());
                            }

                            break;
                        }
                    }
                }
            }

            // False means no service was found. The two lists always grow together, so both counts
            // are equal.
            return (namesOfSvcToBeStopped.Count > 0 && statusOfSvcToBeStopped.Count > 0);
        }
      
        /// <summary>
        /// Start all of the services in the given list.
        /// </summary>
        /// <param name="serviceNames">The display name list of the services which will be started </param>
        /// <param name="startedSvc">Contain the display name list of those services that are started successfully</param>
        /// <param name="failedSvc">Contain the display name list of those services that are starte unsuccessfully</param>
        public void StartServices(ref List<string> serviceNames, ref List<string> startedSvc, ref List<string> failedSvc)
        {
            // validate parameters
            if (startedSvc != null && startedSvc.Count > 0)
            {
                // Unlike the Find methods, a null list is kept as null here. The Add calls below
                // would then throw inside the try, and that name would be reported to failedSvc.
                // If failedSvc is also null, the catch itself throws.
                startedSvc = new List<string>();
            }

            if (failedSvc != null && failedSvc.Count > 0)
            {
                failedSvc = new List<string>();
            }

            // A null or empty request list returns before any service is touched, leaving the
            // output lists empty or as reset above.
            if (null == serviceNames || 0 == serviceNames.Count)
            {
                return;
            }

            // process
            foreach (string svcName in serviceNames)
            {
                // Each service is attempted on its own. One failure is recorded and the loop
                // continues with the next name.
                try
                {
                    // Try to start a service.
                    using (ServiceController svcCtrl = new ServiceController(svcName.Trim()))
                    {
                        // This refreshes the controller's cached state before Start. The wait-time
                        // value it computes is discarded.
                        GetLongestWaitTime(svcCtrl);

                        svcCtrl.Start();
                        // WaitForStatus without a timeout blocks until the service reports
                        // Running, however long that takes. A service that never reaches Running
                        // stalls this loop.
                        svcCtrl.WaitForStatus(ServiceControllerStatus.Running);
                        // The name is recorded as passed in, untrimmed, so callers can match it
                        // against their own list entries.
                        startedSvc.Add(svcName);
                    }
                }
                catch
                {
                    // Start the service unsuccessfully 
                    failedSvc.Add(svcName);
                }
            }
        }

        /// <summary>
        /// Stop all of the services in the given list.
        /// </summary>
        /// <param name="serviceNames">The display name list of the services which will be stopped </param>
        /// <param name="stoppedSvc">Contain the display name list of those services that are stopped successfully</param>
        /// <param name="failedSvc">Contain the display name list of those services that are stopped unsuccessfully</param>
        public void StopServices(List<string> serviceNames, ref List<string> stoppedSvc, ref List<string> failedSvc)
        {
            // validate parameters
            if (stoppedSvc != null && stoppedSvc.Count > 0)
            {
                // As in StartServices, null output lists are left null and would make Add throw.
                // EnsureDataServerServiceIsStopped always passes non-null lists.
                stoppedSvc = new List<string>();
            }

            if (failedSvc != null && failedSvc.Count > 0)
            {
                failedSvc = new List<string>();
            }

            // Nothing is stopped when the list is null or empty, and the call returns with no
            // failures.
            if (null == serviceNames || 0 == serviceNames.Count)
            {
                return;
            }

            // process
            foreach (string svcName in serviceNames)
            {
                try
                {
                    // try to stop a service
                    using (ServiceController svcCtrl = new ServiceController(svcName.Trim()))
                    {
                        // This refreshes state before Stop. Stop raises InvalidOperationException
                        // when the service cannot be stopped, and that lands the name in
                        // failedSvc.
                        GetLongestWaitTime(svcCtrl);

                        svcCtrl.Stop();
                        // This blocks with no timeout until the service reports Stopped. A service
                        // stuck in StopPending hangs the caller here.
                        svcCtrl.WaitForStatus(ServiceControllerStatus.Stopped);
                        stoppedSvc.Add(svcName);
                    }
                }
                catch
                {
                    // Stop the service unsuccessfully
                    failedSvc.Add(svcName);
                }
            }
        }

        #endregion

        /// <summary>
        /// This is the out-parameter form of FindAllServices. It always creates new lists, because
        /// out parameters carry nothing in.
        /// </summary>
        private void FindAllServicesInternal(out List<string> names, out List<string> status, out string namesStr, out string statusStr)
        {
            // get the list of all services
            ServiceController[] allServices = ServiceController.GetServices();

            namesStr = string.Empty;
            statusStr = string.Empty;

            names = new List<string>();
            status = new List<string>();

            // structure the data
            foreach (ServiceController service in allServices)
            {
                // Each property is read once per service, so the list entries and string entries
                // come from the same read of DisplayName and Status.
                string dispName = service.DisplayName;
                ServiceControllerStatus svcCtrlStatus = service.Status;

                names.Add(dispName);
                status.Add(svcCtrlStatus.ToString());
                namesStr += (dispName + ",");
                statusStr += (svcCtrlStatus.ToString() + ",");
            }

            namesStr = namesStr.TrimEnd(new char[] { ',' });
            statusStr = statusStr.TrimEnd(new char[] { ',' });
        }

        #region Private Methods

        /// <summary>
        /// Get the longest waiting time of any services in the computer.
        /// </summary>
        /// <param name="svcCtrl"><see cref="System.ServiceProcess.ServiceController"/> object to initialize the servicecontrol object.</param>
        private void GetLongestWaitTime(ServiceController svcCtrl)
        {
            // ServiceController caches status and dependents; Refresh makes the values below
            // reflect the current service state.
            svcCtrl.Refresh();

            // Get the longest waiting time of the dependent Service(s)
            int longestWaitTime = 0;
            foreach (ServiceController dependentSvcCtrl in svcCtrl.DependentServices)
            {
                dependentSvcCtrl.Refresh();
                // WaitTime is in milliseconds. Dividing by 2000 gives half that in seconds, with
                // integer division, for example 5000 ms gives 2. The result is never returned or
                // stored.
                int remainTimeInSec = (dependentSvcCtrl.WaitTime / 2000);
                if (remainTimeInSec > longestWaitTime)
                {
                    longestWaitTime = remainTimeInSec;
                }
            }

            // Reset the longestWaitTime
            longestWaitTime = 0;

            // Get the waiting time of the target service
            svcCtrl.Refresh();
            longestWaitTime = svcCtrl.WaitTime / 2000;
        }

        /// <summary>
        /// Get all of the Services' name that are attaching to the target Service's name
        /// </summary>
        /// <param name="serviceNames">Contain the name(s) of target service(s).</param>
        /// <param name="svcLength">The length of serviceNames.</param>
        /// <returns>All of the Services' name that are attaching to the target Service's, seperated by ",". If find nothing, return empty.</returns>
        private string GetServicesFullName(List<string> serviceNames, int svcLength)
        {
            string allNames;
            
            // An empty string is returned for a null list or a non-positive length. svcLength must
            // not exceed serviceNames.Count, or the index below throws.
            if (serviceNames == null || svcLength <= 0)
            {
                return string.Empty;
            }

            allNames = string.Empty;
            foreach (ServiceController svcCtrl in ServiceController.GetServices())
            {
                foreach (ServiceController depSvcCtrl in svcCtrl.DependentServices)
                {
                    for (int i = 0; i < svcLength; i++)
                    {
                        // A target may be given by its service name or its display name. Either
                        // match adds the dependent's display name.
                        if (depSvcCtrl.ServiceName == serviceNames[i].Trim() || depSvcCtrl.DisplayName == serviceNames[i].Trim())
                        {
                            // A display name can be appended more than once if it depends on
                            // several services in the scan.
                            allNames += (depSvcCtrl.DisplayName + ",");
                            break;
                        }
                    }
                }
            }

            return allNames.TrimEnd(new char[] { ',' });
        }

        #endregion
    }
}
