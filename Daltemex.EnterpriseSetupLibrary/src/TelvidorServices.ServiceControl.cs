using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Daltemex.EnterpriseSetupLibrary
{
	/// <summary>
	/// Library with functions, methods for Enterprise version
	/// </summary>
	public class TelvidorServices
	{
		public TelvidorServices()
		{
		}

		/// <summary>
		/// Stops TelvidorService
		/// </summary>
		/// <param name="services">List of services to be stopped</param>
		/// <remarks>stops TelvidorService</remarks>
		public void StopServices(List<string> services, ref List<string> servicesStopped, ref List<string> errorMessages)
		{
			// Both out lists are replaced with new lists here, so anything the caller passed in is
			// discarded rather than appended to.
			servicesStopped = new List<string>();
			errorMessages = new List<string>();
		
			for (int i = 0; i < services.Count; i++)
			{
				// Each service is tried on its own, so one failure never stops the rest; the error
				// goes to errorMessages and the loop carries on.
				try
				{
					ServiceController sc = new ServiceController(services[i]);
					sc.Stop();
					// WaitForStatus throws System.ServiceProcess.TimeoutException after 20
					// seconds, so a slow stop is reported as an error even if the service stops
					// later.
					sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 20));	// wait 20 for service to stop
					// A name is added only after the wait succeeds, so servicesStopped holds only
					// services confirmed as stopped.
					servicesStopped.Add(services[i]);
			}
				catch (Exception e)
				{
					errorMessages.Add(services[i] + " : " + e.Message);
				}
			}
	   }

		/// <summary>
		/// Starts TelvidorService
		/// </summary>
		/// <param name="services">List of services to be started</param>
		///<remarks>starts TelviDorService</remarks>
		public void StartServices(List<string> services, ref List<string> servicesStarted, ref List<string> errorMessages)
		{
			// As in StopServices, earlier contents of the caller's lists are discarded.
			servicesStarted = new List<string>();
			errorMessages = new List<string>();
		
			for (int i = 0; i < services.Count; i++)
			{
				try
				{
					ServiceController sc = new ServiceController(services[i]);
					sc.Start();
					// A start that takes longer than 20 seconds is reported as a failure, and the
					// service is left out of servicesStarted.
					sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 20));	// wait 20 for service to start
					servicesStarted.Add(services[i]);
			}
				catch (Exception e)
				{
					errorMessages.Add(services[i] + " : " + e.Message);
				}
			}
		}
		/// <summary>
		/// finds the omniAgent & omniServices 
		/// </summary>
		/// <param name="omniServices">references omniServices; list needs to be populated</param>
		public void FindSpecificServices(ref List<string> omniServices, ref List<string> statuses)
		{		   
			// Unlike the start and stop methods, this appends to the caller's lists, so they must
			// be non-null. Both lists grow in step, keeping names and statuses index-aligned.
			ServiceController[] services;
			try
			{
				services = ServiceController.GetServices();
			}
			catch (NotImplementedException)
			{
				// No service control manager (Mono on Linux): no product service is installed.
				services = new ServiceController[0];
			}

			for (int j = 0; j < services.Length; j++)
			{
				// The name is lowercased, so the match ignores case; a name containing both words
				// in any position matches.
				if (services[j].ServiceName.ToLower().Contains("agent") && services[j].ServiceName.ToLower().Contains("daltemex"))
				{
					omniServices.Add(services[j].ServiceName);
					statuses.Add(services[j].Status.ToString());
					// The break keeps at most one agent service; every data server match is still
					// added.
					break;
				}
			}

			for (int j = 0; j < services.Length; j++)
			{
				if (services[j].ServiceName.ToLower().Contains("data server") || services[j].ServiceName.ToLower().Contains("dataserver"))
				{
					omniServices.Add(services[j].ServiceName);
					statuses.Add(services[j].Status.ToString());
				}
			}
			
			for (int j = 0; j < services.Length; j++)
			{
				if (services[j].ServiceName.ToLower().Contains("daltemex moxie data proxy") )
				{
					omniServices.Add(services[j].ServiceName);
					statuses.Add(services[j].Status.ToString());
				}
			}  
		}

		public static String GetImagePath(string ServiceName)
		{
			String imagePath = "";
			string machineName = "LocalHost";
			try
			{
				// On failure the name stays "LocalHost"; machineName is never empty after this, so
				// the else branch below is never taken.
				machineName = Dns.GetHostName();
			}
			catch (Exception) { }

			// build path
			string servicePath;
			servicePath = "SYSTEM\\CurrentControlSet\\Services\\" + ServiceName;

			RegistryKey localMachineKey = Registry.LocalMachine;
			RegistryKey serviceBaseKey;
			if (machineName != "")
			{
				// This opens HKLM through the remote registry API even for the local host. A
				// missing service key makes OpenSubKey return null, and the next access throws.
				serviceBaseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName);
				serviceBaseKey = serviceBaseKey.OpenSubKey(servicePath);
			}
			else
				serviceBaseKey = localMachineKey.OpenSubKey(servicePath);


			// If the ImagePath value is absent, GetValue returns null and ToString throws.
			imagePath = serviceBaseKey.GetValue("ImagePath").ToString();

			// close the key
			serviceBaseKey.Close();

			return imagePath;
		}

		/// <summary>
		/// finds the omniAgent & omniServices 
		/// </summary>
		/// <param name="omniServices">references omniServices; list needs to be populated</param>
		public void FindAllServices(ref List<string> omniServices, ref List<string> statuses)
		{		   
			// The search order fixes the list order: agent first, then data servers, proxies,
			// sync, script, log server and client logging agent.
			ServiceController[] services;
			try
			{
				services = ServiceController.GetServices();
			}
			catch (NotImplementedException)
			{
				// No service control manager (Mono on Linux): no product service is installed.
				services = new ServiceController[0];
			}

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
				if (services[i].ServiceName.ToLower().Contains("data server") || services[i].ServiceName.ToLower().Contains("dataserver"))
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}
			
			for (int i = 0; i < services.Length; i++)
			{
				if (services[i].ServiceName.ToLower().Contains("daltemex moxie data proxy") )
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}  

			for (int i = 0; i < services.Length; i++)
			{
				// "daltemex proxy" is not a substring of "daltemex moxie data proxy", so the same
				// service is not listed twice by these two loops.
				if (services[i].ServiceName.ToLower().Contains("daltemex proxy") )
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}  

			for (int i = 0; i < services.Length; i++)
			{
				if (services[i].ServiceName.ToLower().Contains("daltemex moxie sync") )
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}  

			for (int i = 0; i < services.Length; i++)
			{
				if (services[i].ServiceName.ToLower().Contains("daltemex moxie script") )
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}  

			for (int i = 0; i < services.Length; i++)
			{
				if (services[i].ServiceName.ToLower().Contains("daltemex moxie log server") )
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}

			for (int i = 0; i < services.Length; i++)
			{
				if (services[i].ServiceName.ToLower().Contains("daltemex moxie client logging agent") )
				{
					omniServices.Add(services[i].ServiceName);
					statuses.Add(services[i].Status.ToString());
				}
			}
		}
	}
}
