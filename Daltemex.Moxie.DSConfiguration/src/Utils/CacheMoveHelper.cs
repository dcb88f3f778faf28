/*
 * Event-argument types carry per-item results, progress stages and disk-space figures for a cache
 * move. A static helper finds the data server Windows service, reads its status, stops it, and
 * turns progress stages into resource strings. To find the service, the lookups list all services
 * through TelvidorServices and pick the first name that contains either lowercase token.
 * StopDataServerService runs both lookups, then asks TelvidorServices to stop only that one name.
 * The two token strings are the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Enterprise;
using Daltemex.Moxie.DSConfiguration.Resources;
using System.ServiceProcess;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    /// <summary>
    /// Reports the result for one moved data item. Only the constructor sets the properties, so
    /// handlers see a fixed snapshot of the item and its errors.
    /// </summary>
    internal class CacheItemMoveEventArgs : EventArgs
    {
        public IDataItem DataItem
        {
            get;
            private set;
        }

        public bool HasErrors
        {
            get;
            private set;
        }

        public string Errors
        {
            get;
            private set;
        }

        public CacheItemMoveEventArgs(IDataItem dataItem, bool hasErrors, string errors)
        {
            DataItem = dataItem;
            HasErrors = hasErrors;
            Errors = errors;
        }
    }
    internal class CacheMoveOperationProgressArgs : EventArgs
    {
        public CacheMoveOperationProgress State
        {
            get;
            private set;
        }

        /// <summary>
        /// Being private, this constructor makes callers always supply a progress stage.
        /// </summary>
        private CacheMoveOperationProgressArgs()
        {
        }

        public CacheMoveOperationProgressArgs(CacheMoveOperationProgress state)
        {
            State = state;
        }
    }

    /// <summary>
    /// Internal setters let code in this assembly change the figures after construction. Progress
    /// is not set by the constructor and stays 0 until it is assigned.
    /// </summary>
    internal class CacheMoveSpaceEventArgs : EventArgs
    {
        public long SpaceRequired
        {
            get;
            internal set;
        }

        public long SpaceAvailable
        {
            get;
            internal set;
        }

        public string Errors
        {
            get;
            internal set;
        }

        public int Progress
        {
            get;
            internal set;
        }

        public CacheMoveSpaceEventArgs(long spaceRequired, long spaceAvailable, string errors)
        {
            SpaceRequired = spaceRequired;
            SpaceAvailable = spaceAvailable;
            Errors = errors;
        }
    }


    internal static class CacheMoveHelper
    {
        #region strings for getting dataserver service



        /// <summary>
        /// Both tokens are lowercase because the lookups lowercase each service name before a
        /// substring test. They match spaced and joined spellings alike.
        /// </summary>
        static string _DataServerToken1 = "data server";
        static string _DataServerToken2 = "dataserver";

        #endregion


        /// <summary>
        /// Returns the first service name whose lowercased form contains either token, or null when
        /// the lists come back null or empty or nothing matches. For example, "Moxie Data Server
        /// Service" lowercases to "moxie data server service", which contains "data server", so it
        /// is returned.
        /// </summary>
        public static string GetDataServerServiceName()
        {
            // get all services

            List<string> serviceNames = new List<string>();
            List<string> serviceStatuses = new List<string>();

            string retVal = null;

            TelvidorServices servicesOps = new TelvidorServices();

            servicesOps.FindAllServices(ref serviceNames, ref serviceStatuses);

            // A null or empty status list also yields null here, even though only the names are
            // used.
            if (serviceNames == null || serviceStatuses == null)
            {
                return null;
            }

            if (serviceNames.Count == 0 || serviceStatuses.Count == 0)
            {
                return null;
            }
 
            int foundIndex = -1;            
              
            for (int index = 0; index < serviceNames.Count; index++)
            {
                string s = serviceNames[index];
                if (s.ToLower().Contains(_DataServerToken1) || s.ToLower().Contains(_DataServerToken2))
                {
                    foundIndex = index;
                    break;
                }
            }


            if (foundIndex == -1)
            {
                return null;
            }

            retVal = serviceNames[foundIndex];

            return retVal;
        }


        /// <summary>
        /// Runs the same search, then reads the status string at the matched index, so the two
        /// lists are treated as parallel. Enum.Parse turns, for example, "Running" into
        /// ServiceControllerStatus.Running. It throws when the string is not a member name of that
        /// enum.
        /// </summary>
        public static ServiceControllerStatus? GetDataServerServiceStatus()
        {
            // get all services
            List<string> serviceNames = new List<string>();
            List<string> serviceStatuses = new List<string>();

            string dataServerServiceStatus = null;

            TelvidorServices servicesOps = new TelvidorServices();

            servicesOps.FindAllServices(ref serviceNames, ref serviceStatuses);

            if (serviceNames == null || serviceStatuses == null)
            {
                return null;
            }

            if (serviceNames.Count == 0 || serviceStatuses.Count == 0)
            {
                return null;
            }

            int foundIndex = -1;

            for (int index = 0; index < serviceNames.Count; index++)
            {
                string s = serviceNames[index];
                if (s.ToLower().Contains(_DataServerToken1) || s.ToLower().Contains(_DataServerToken2))
                {
                    foundIndex = index;
                    break;
                }
            }

            if (foundIndex == -1)
            {
                return null;
            }

            string serviceName = serviceNames[foundIndex];
            dataServerServiceStatus = serviceStatuses[foundIndex];

            return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), dataServerServiceStatus);
        }

        /// <summary>
        /// A missing service counts as not running. Any status other than Stopped counts as
        /// running, including StartPending, StopPending and Paused.
        /// </summary>
        public static bool IsDataServerServiceRunning()
        {
            ServiceControllerStatus? status = GetDataServerServiceStatus();
            if (!status.HasValue)
            {
                return false;
            }
            if (status.Value == ServiceControllerStatus.Stopped)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns true when no matching service exists or it is already stopped. Otherwise it
        /// stops the service by name and returns true only if TelvidorServices reports that name as
        /// stopped.
        /// </summary>
        public static bool StopDataServerService()
        {
            ServiceControllerStatus? status = GetDataServerServiceStatus();
            TelvidorServices servicesOps = new TelvidorServices();

            if (!status.HasValue)
            {
                return true; // no service found; assume it was uninstalled
            }

            // This name comes from a second, separate listing of services, taken after the status
            // was read.
            string dataServerServiceName = GetDataServerServiceName();

            List<string> serviceNames = new List<string>();
            serviceNames.Add(dataServerServiceName);
            List<string> stoppedNames = new List<string>();

            List<string> failedNames = new List<string>();


            if (status.Value == ServiceControllerStatus.Stopped)
            {
                return true; // it's already stopped
            }
            else
            {
                if (status.Value != ServiceControllerStatus.Stopped)
                {
                    servicesOps.StopServices(serviceNames, ref stoppedNames, ref failedNames);

                    // failedNames is not checked, so the result depends only on stoppedNames.
                    if (stoppedNames.Contains(dataServerServiceName))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false; // we should never reach this
        }

        /// <summary>
        /// Turns each listed progress stage into its label from the CacheMove resources. Any stage
        /// not covered by the switch keeps the "..." placeholder.
        /// </summary>
        static public String GetDisplayString(CacheMoveOperationProgress value)
        {
            string LabelText = "...";

            switch (value)
            {
                case CacheMoveOperationProgress.GetFilesFromOldLocation:
                    LabelText = Daltemex.Moxie.DSConfiguration.Resources.CacheMove.GetFilesFromOldLocation;
                    break;
                case CacheMoveOperationProgress.StoppingDataServerService:
                    LabelText = Daltemex.Moxie.DSConfiguration.Resources.CacheMove.DataServerServiceStopping;
                    break;
                case CacheMoveOperationProgress.CheckingFilesToBeMoved:
                    LabelText = Daltemex.Moxie.DSConfiguration.Resources.CacheMove.CheckingFilesToBeMoved;
                    break;
                case CacheMoveOperationProgress.ConnectingToDatabase:
                    LabelText = Daltemex.Moxie.DSConfiguration.Resources.CacheMove.ConnectingToDatabase;
                    break;
                case CacheMoveOperationProgress.RetrievingRecords:
                    LabelText = Daltemex.Moxie.DSConfiguration.Resources.CacheMove.RetrievingRecords;
                    break;
                case CacheMoveOperationProgress.UpdateRecordsAndMoveFiles:
                    LabelText = Daltemex.Moxie.DSConfiguration.Resources.CacheMove.UpdateRecordsAndMoveFiels;
                    break;
            }
            return LabelText;
        }


        static public void WriteToLog(string p)
        {
        }


        static public void WriteToLog(Exception ex)
        {
        }
    }
}
