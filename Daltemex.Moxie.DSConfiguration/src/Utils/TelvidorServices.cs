/*
 * Stops, starts and finds Windows services through ServiceController, with no fields or shared
 * state. StopServices and StartServices work through a list of service names in order and wait up
 * to 20 seconds for each one. They record each failure as text and carry on with the next name, so
 * one bad service does not halt the rest. The two find methods scan the installed services once
 * and run several name-pattern passes over them. Each match adds its name and status to two caller
 * lists at the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;


namespace Daltemex.Moxie.DSConfiguration.Utils
{
    public class TelvidorServices
    {

        public TelvidorServices() 
        {
           
        }

        /// <summary>
        /// Both ref lists are replaced with new lists, so anything the caller passed in is
        /// discarded. On return, each input name is in exactly one of the two lists:
        /// servicesStopped or errorMessages.
        /// </summary>
        public void StopServices(List<string> services, ref List<string> servicesStopped, ref List<string> errorMessages)
        {
           
            servicesStopped = new List<string>();
            errorMessages = new List<string>();
            for (int i = 0; i < services.Count; i++) 
            {
               try
               {
                   ServiceController osController = new ServiceController(services[i]);
                   osController.Stop();
                   // If the service does not reach Stopped within 20 seconds, WaitForStatus
                   // throws. The name then goes to errorMessages, not servicesStopped, even though
                   // the stop request was already sent.
                   osController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0,0,20));

                   servicesStopped.Add(services[i]);
               }
               catch (System.Exception ex) 
               {
                   // The entry takes the form "name : message", for example "Foo : Cannot open Foo
                   // service on computer '.'."
                   errorMessages.Add(services[i] + " : " + ex.Message);
               }
            }

          
        }
        /// <summary>
        /// Mirrors StopServices: the ref lists are replaced, and each name ends up either in
        /// servicesStarted or in errorMessages with its exception text.
        /// </summary>
        public void StartServices(List<string> services, ref List<string> servicesStarted, ref List<string> errorMessages)
        {
            servicesStarted = new List<string>();
            errorMessages = new List<string>();
            for (int i = 0; i < services.Count; i++)
            {
                try
                {
                    ServiceController osController = new ServiceController(services[i]);
                    osController.Start();
                    // A timeout or a failed start throws here, so a name is added to
                    // servicesStarted only after it is confirmed Running.
                    osController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0,0,20));
                    servicesStarted.Add(services[i]);
                }
                catch (System.Exception ex)
                {
                    errorMessages.Add(services[i] + " : " + ex.Message);
                }
            }

           
        }

        /// <summary>
        /// Unlike the stop and start methods, this appends to the caller's lists, so they must
        /// already exist and earlier contents are kept. Names are lowercased before matching, so
        /// the patterns are case-insensitive. Each status is the ServiceControllerStatus name, such
        /// as "Running" or "Stopped". Results follow the order of the passes, not the order
        /// returned by GetServices.
        /// </summary>
        public void FindSpecificServices(ref List<string> omniServices, ref List<string> statuses)  
        {
          
            ServiceController[] services = ServiceController.GetServices();

            for (int i = 0; i < services.Length; i++)
            {
                // The break keeps only the first service whose name holds both "agent" and
                // "daltemex"; later matches are ignored.
                if (services[i].ServiceName.ToLower().Contains("agent") && services[i].ServiceName.ToLower().Contains("daltemex"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());
                    break;
                }

            }
            // Every service containing either spelling is added. For example, both "Moxie Data
            // Server" and "Moxie DataServer" match.
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower().Contains("data server") || services[i].ServiceName.ToLower().Contains("dataserver"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());
                    
                }

            }
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower().Contains("daltemex moxie data proxy"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }

        }

        /// <summary>
        /// Starts with the same three passes as FindSpecificServices, then adds passes for the
        /// proxy, sync, script, log server and client logging agent patterns, appending to the
        /// caller's lists in that order.
        /// </summary>
        public void FindAllServices(ref List<string> omniServices, ref List<string> statuses)
        {

            ServiceController[] services = ServiceController.GetServices();

            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower().Contains("agent") && services[i].ServiceName.ToLower().Contains("daltemex"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());
                    break;
                }

            }
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower().Contains("data server") || services[i].ServiceName.ToLower().Contains("dataserver") )
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());
                    
                }

            }
            for (int i = 0; i < services.Length; i++)
            {
                // A name such as "Daltemex Moxie Data Proxy" matches here but not in the later
                // "daltemex proxy" pass, because "moxie data" lies between those two words.
                if (services[i].ServiceName.ToLower().Contains("daltemex moxie data proxy"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }
            for (int i = 0; i < services.Length; i++)
            {
                // A name holding "daltemex moxie ... proxy" but not "daltemex proxy" is not matched
                // twice; a name matching several patterns across loops is added once per match.
                if (services[i].ServiceName.ToLower().Contains("daltemex proxy"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }

            for (int i = 0; i < services.Length; i++)
            {
                // Matching is by substring, so a name like "Daltemex Moxie Sync 2" also matches
                // and is added.
                if (services[i].ServiceName.ToLower().Contains("daltemex moxie sync"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }

          

            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower().Contains("daltemex moxie script"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }



            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToLower().Contains("daltemex moxie log server"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }



            for (int i = 0; i < services.Length; i++)
            {
                // This name also holds "agent" and "daltemex", so it may already have been added by
                // the first loop.
                if (services[i].ServiceName.ToLower().Contains("daltemex moxie client logging agent"))
                {
                    omniServices.Add(services[i].ServiceName);
                    statuses.Add(services[i].Status.ToString());

                }

            }

        }


    }
}
