using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Web.Administration;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.QuickLink.Configuration.Business
{
	/// <summary>
	/// Wraps Microsoft.Web.Administration. Each public call opens its own ServerManager, so no
	/// state is held between calls and each commit covers only that call's changes.
	/// </summary>
	public class InternetInformationServicesManager
	{
		public InternetInformationServicesManager() { }

		#region Application pool

		/// <summary>
		/// Check if application pool exists.
		/// </summary>
		/// <param name="name">Application pool name.</param>
		/// <returns>True if it exists otherwise false.</returns>
		public bool ApplicationPoolExists(string name)
		{
			bool result = false;

			// The ServerManager is disposed before the result is returned, so only the bool leaves
			// the block. An unknown name yields false rather than an exception.
			using (ServerManager serverManager = new ServerManager())
			{
				result = serverManager.ApplicationPools[name] != null;
			}

			return result;
		}

		/// <summary>
		/// Gets all application pool by web server by machine name.
		/// </summary>
		/// <returns>Collection of application pool.</returns>
		public IEnumerable<ApplicationPoolModel> GetAllApplicationPool()
		{
			List<ApplicationPoolModel> appPoolCollection = new List<ApplicationPoolModel>();

			using (ServerManager serverManager = new ServerManager())
			{
				foreach (ApplicationPool appPool in serverManager.ApplicationPools)
				{
					appPoolCollection.Add(PopulateAppPoolModel(appPool));
				}
			}

			// The result is copied to an array so callers get a fixed snapshot that they cannot
			// add to.
			return appPoolCollection.ToArray();
		}

		/// <summary>
		/// Gets application pool by name.
		/// </summary>
		/// <param name="applicationPoolName">Application pool name.</param>
		/// <returns>Application pool.</returns>
		public ApplicationPoolModel GetApplicationPoolByName(string applicationPoolName)
		{
			if (string.IsNullOrEmpty(applicationPoolName))
			{
				throw new ArgumentNullException("applicationPoolName");
			}

			ApplicationPoolModel result = null;

			using (ServerManager serverManager = new ServerManager())
			{
				ApplicationPoolCollection applicationPoolCollection = serverManager.ApplicationPools;
				foreach (ApplicationPool appPool in applicationPoolCollection)
				{
					// The match ignores case. Every pool is visited with no early exit, so if two
					// names differ only by case, the last one wins.
					if (appPool.Name.ToLower(CultureInfo.InvariantCulture) ==
						applicationPoolName.ToLower(CultureInfo.InvariantCulture))
					{
						result = PopulateAppPoolModel(appPool);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Create application pool.
		/// </summary>
		/// <param name="applicationPool">Instance of ApplicationPoolModel.</param>
		/// <returns>true if the operation is successful.</returns>
		public bool CreateApplicationPool(ApplicationPoolModel applicationPool)
		{
			if (applicationPool == null)
			{
				throw new ArgumentNullException("applicationPool");
			}

			if (string.IsNullOrEmpty(applicationPool.Name))
			{
				throw new ArgumentNullException("applicationPool", "Name must be set in applicationPool.");
			}

			if (string.IsNullOrEmpty(applicationPool.RuntimeVersion))
			{
				throw new ArgumentNullException("applicationPool", "RuntimeVersion must be set in applicationPool.");
			}

			if (applicationPool.UseCustomAccount && string.IsNullOrEmpty(applicationPool.UserName))
			{
				throw new ArgumentNullException("applicationPool", "UserName must be set in applicationPool.");
			}

			try
			{
				// This check opens a separate ServerManager. A pool created by another process
				// between this check and the commit is not caught here.
				if (ApplicationPoolExists(applicationPool.Name))
				{
					throw new ArgumentException(QLC.ApplecationPoolExist);
				}

				using (ServerManager serverManager = new ServerManager())
				{
					ApplicationPool newAppPool = serverManager.ApplicationPools.Add(applicationPool.Name);
					newAppPool.ManagedRuntimeVersion = applicationPool.RuntimeVersion;
					newAppPool.ManagedPipelineMode = applicationPool.PipelineMode;

					// If the custom account flag is off, the pool keeps the identity that IIS
					// gives by default. UserName and Password are then ignored.
					if (applicationPool.UseCustomAccount)
					{
						newAppPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
						newAppPool.ProcessModel.UserName = applicationPool.UserName;
						newAppPool.ProcessModel.Password = applicationPool.Password;
					}

					serverManager.CommitChanges();
				}
			}
			catch (Exception)
			{
				throw;
			}

			return true;
		}

		/// <summary>
		/// Remove application pool by name. This will also delete any applications associated with the app pool
		/// </summary>
		/// <param name="applicationPoolName">Name of applicationPool.</param>
		/// <returns>true if the operation is successful.</returns>
		public bool RemoveApplicationPool(string applicationPoolName)
		{
			if (string.IsNullOrEmpty(applicationPoolName))
			{
				throw new ArgumentNullException("applicationPoolName");
			}

			bool result = false;

			using (ServerManager serverManager = new ServerManager())
			{
				// A missing pool returns false and commits nothing. The site id comes from the
				// registry, so the pool to remove is looked up by name only.
				ApplicationPool applicationPool = serverManager.ApplicationPools[applicationPoolName];

				if (applicationPool != null)
				{
					ApplicationPoolCollection appPools = serverManager.ApplicationPools;
					appPools.Remove(applicationPool);
					serverManager.CommitChanges();
					result = true;
				}
			}

			return result;

		}

		/// <summary>
		/// Start qlc app Pool
		/// </summary>
		public bool StartApplicaitonPool()
		{
			try
			{
				SiteModel quicklinkSite = null;
				var quicklinkSiteId = RegistryManager.QuickLinkSiteId;
				// A site id of zero or less means no site is registered. The lookup is skipped and
				// the WebsiteNotFound message reports that id.
				if (quicklinkSiteId > 0)
				{
					quicklinkSite = GetWebsiteById(quicklinkSiteId);
				}
				if (quicklinkSite == null)
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, QLC.WebsiteNotFound, quicklinkSiteId));
				}
				using (ServerManager serverManager = new ServerManager())
				{
					// The pool is found through the site model's pool name, which
					// PopulateSiteModel takes from the site's root application. If no pool has that name,
					// the indexer gives null and State throws.
					ApplicationPool applicationPool = serverManager.ApplicationPools[quicklinkSite.ApplicationPoolModel.Name];
					// Starting and Stopping are skipped because the pool is already changing
					// state. Started is skipped because Start would do nothing useful.
					if (applicationPool.State != ObjectState.Started &&
						applicationPool.State != ObjectState.Stopping &&
						applicationPool.State != ObjectState.Starting)
					{
						applicationPool.Start();
					}
				}
				return true;
			}
			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Stop qlc app Pool
		/// </summary>
		public bool StopApplicaitonPool()
		{
			try
			{
				SiteModel quicklinkSite = null;

				var quicklinkSiteId = RegistryManager.QuickLinkSiteId;
				if (quicklinkSiteId > 0)
				{
					quicklinkSite = GetWebsiteById(quicklinkSiteId);
				}
				if (quicklinkSite == null)
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, QLC.WebsiteNotFound, quicklinkSiteId));
				}
				using (ServerManager serverManager = new ServerManager())
				{
					ApplicationPool applicationPool = serverManager.ApplicationPools[quicklinkSite.ApplicationPoolModel.Name];
					// This mirrors StartApplicaitonPool. Stop is called only from a settled
					// running state, and a pool in transition is left alone.
					if (applicationPool.State != ObjectState.Stopped &&
						applicationPool.State != ObjectState.Starting &&
						applicationPool.State != ObjectState.Stopping)
					{
						applicationPool.Stop();
					}
				}
				return true;
			}
			catch
			{
				throw;
			}
		}

		#endregion

		#region Website

		/// <summary>
		/// Check if website exists.
		/// </summary>
		/// <param name="name">Website name.</param>
		/// <returns>true if exists otherwise false.</returns>
		public bool SiteExists(string name)
		{
			bool result = false;

			using (ServerManager serverManager = new ServerManager())
			{
				// An unknown name returns false, so callers can test for a site before creating
				// it.
				result = serverManager.Sites[name] != null;
			}

			return result;
		}

		/// <summary>
		/// Gets all websites.
		/// </summary>
		/// <returns>Collectioin of website.</returns>
		public IEnumerable<SiteModel> GetAllWebsites()
		{
			List<SiteModel> siteCollection = new List<SiteModel>();

			using (ServerManager serverManager = new ServerManager())
			{
				SiteCollection sites = serverManager.Sites;
				foreach (Site site in sites)
				{
					siteCollection.Add(PopulateSiteModel(site));
				}
			}

			return siteCollection.ToArray();
		}

		/// <summary>
		/// Gets website.
		/// </summary>
		/// <param name="websiteName">Name of IIS Site.</param>
		/// <returns>Instance of SiteModel.</returns>
		public SiteModel GetWebsiteByName(string websiteName)
		{
			if (string.IsNullOrEmpty(websiteName))
			{
				throw new ArgumentNullException("websiteName");
			}

			SiteModel result = null;

			using (ServerManager serverManager = new ServerManager())
			{
				// The Sites indexer returns null for an unknown name, and PopulateSiteModel reads
				// site.Name at once. An unknown name therefore throws instead of returning null.
				result = PopulateSiteModel(serverManager.Sites[websiteName]);
			}

			return result;
		}

		/// <summary>
		/// Gets website.
		/// </summary>
		/// <param name="siteId">Id of IIS site.</param>
		/// <returns>Instance of SiteModel.</returns>
		public SiteModel GetWebsiteById(long siteId)
		{
			SiteModel result = null;

			using (ServerManager serverManager = new ServerManager())
			{
				foreach (Site site in serverManager.Sites)
				{
					// Every site is scanned without breaking out of the loop. Each site ids is
					// unique in IIS, so at most one model is built.
					if (site.Id == siteId)
					{
						result = PopulateSiteModel(site);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Gets website id.
		/// </summary>
		/// <param name="websiteName">Name of IIS Site.</param>
		/// <returns>Id of IIS Site.</returns>
		public long GetWebsiteIdByName(string websiteName)
		{
			// Zero means not found. Other code treats ids of zero or less as no site.
			long result = 0L;

			using (ServerManager serverManager = new ServerManager())
			{
				Site iisSite = serverManager.Sites[websiteName];
				if (iisSite != null)
				{
					result = iisSite.Id;
				}
			}

			return result;
		}

		/// <summary>
		/// Creates a new web site.
		/// </summary>
		/// <param name="siteModel">Site properties.</param>
		/// <returns>true if the operation is successful.</returns>
		public bool CreateWebsite(SiteModel siteModel)
		{
			ValidateSiteModel(siteModel);

			// The pool must already exist. Sites.Add does not create the pool that is assigned
			// below.
			if (!ApplicationPoolExists(siteModel.ApplicationPoolModel.Name))
			{
				throw new ArgumentException(QLC.ApplicationPoolNotFound);
			}

			if (SiteExists(siteModel.Name))
			{
				throw new ArgumentException(QLC.WebsiteExist);
			}

			try
			{
				using (ServerManager serverManager = new ServerManager())
				{
					// The binding string has the form IP:port:host. For example, port 8080 and
					// host "ql.local" give "*:8080:ql.local", where "*" means all addresses.
					Site site = serverManager.Sites.Add(
						siteModel.Name,
						"http",
						string.Concat("*:", siteModel.BindingHttp, ":", siteModel.HostName),
						siteModel.SitePath);

					site.ApplicationDefaults.ApplicationPoolName = siteModel.ApplicationPoolModel.Name;
					site.TraceFailedRequestsLogging.Enabled = true;

					// add https binding
					string storeName = string.Empty;
					// SelectedSslCertificate must not be null here. If the serial number matches
					// no valid certificate, the site is created with an HTTP binding only.
					X509Certificate2Collection certificates = FindCertificate(
						siteModel.SelectedSslCertificate.SerialNumber,
						X509FindType.FindBySerialNumber,
						out storeName);

					if (certificates != null && certificates.Count > 0)
					{
						X509Certificate certificate = certificates[0];
						// The HTTPS binding has an empty host part, for example "*:443:". The
						// certificate is passed by its hash plus the store it came from.
						Binding binding = site.Bindings.Add(
							string.Concat("*:", siteModel.BindingHttps, ":"),
							certificate.GetCertHash(),
							storeName);

						binding.Protocol = "https";
					}


					serverManager.CommitChanges();
				}

				return true;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Update website path in IIS.
		/// </summary>
		public bool UpdateWebsitePath()
		{
			try
			{
				SiteModel quicklinkSite = null;
				var quicklinkSiteId = RegistryManager.QuickLinkSiteId;
				var quicklinkPath = RegistryManager.QuickLinkInstallFolder;
				if (quicklinkSiteId > 0)
				{
					quicklinkSite = GetWebsiteById(quicklinkSiteId);
				}
				// This returns false instead of throwing, so the caller can tell "nothing to
				// update" apart from a failure.
				if (quicklinkSite == null || quicklinkPath == null)
				{
					return false;
				}
				using (ServerManager serverManager = new ServerManager())
				{
					Site site = serverManager.Sites[quicklinkSite.Name];
					site.Applications["/"].VirtualDirectories["/"].PhysicalPath = quicklinkPath;
					var applicationPool = serverManager.ApplicationPools[quicklinkSite.ApplicationPoolModel.Name];
					// Changes are committed before the recycle, so the restarted worker process
					// picks up the new physical path.
					serverManager.CommitChanges();
					applicationPool.Recycle();
				}
				return true;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Update website.
		/// </summary>
		/// <param name="siteModel">Instance of SiteModel.</param>
		/// <returns>true if the operation is successful.</returns>
		public bool UpdateWebsite(SiteModel siteModel)
		{
			ValidateSiteModel(siteModel);

			try
			{
				//Get a quicklink website
				var quicklinkSiteId = RegistryManager.QuickLinkSiteId;
				// No id check is done first. An id of zero or less simply finds no site and takes
				// the WebsiteNotFound path.
				var quicklinkSite = GetWebsiteById(quicklinkSiteId);
				if (quicklinkSite == null)
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, QLC.WebsiteNotFound, quicklinkSiteId));
				}
				using (ServerManager serverManager = new ServerManager())
				{
					Site site = serverManager.Sites[quicklinkSite.Name];
					var applicationPool = serverManager.ApplicationPools[quicklinkSite.ApplicationPoolModel.Name];
					// This renames the existing pool instead of creating a new one. Applications
					// that refer to it by its old name are changed to the new name at line 490.
					applicationPool.Name = siteModel.ApplicationPoolModel.Name;

					// The password is written only when the user name changes. Changing only the
					// password for the same user is not applied.
					if (string.Compare(applicationPool.ProcessModel.UserName,
						 siteModel.ApplicationPoolModel.UserName,
						 StringComparison.Ordinal) != 0)
					{
						applicationPool.ProcessModel.UserName = siteModel.ApplicationPoolModel.UserName;
						applicationPool.ProcessModel.Password = siteModel.ApplicationPoolModel.Password;
					}

					site.Name = siteModel.Name;
					site.Applications["/"].ApplicationPoolName = siteModel.ApplicationPoolModel.Name;
					site.Applications["/"].VirtualDirectories["/"].PhysicalPath = siteModel.SitePath;

					// The current binding strings are rebuilt from the stored model. They must use
					// the same "*:port:host" form that CreateWebsite writes, or no match is found.
					var currentHttp = string.Concat("*:", quicklinkSite.BindingHttp, ":", quicklinkSite.HostName);
					var currentHttps = string.Concat("*:", quicklinkSite.BindingHttps, ":");

					// Only the binding that exactly matches the old HTTP port and host is changed.
					// Other HTTP bindings on the site are kept.
					var http = site.Bindings.Where(x => x.BindingInformation == currentHttp && x.Protocol == "http").FirstOrDefault();
					if (http != null)
					{
						http.BindingInformation = string.Concat("*:", siteModel.BindingHttp, ":", siteModel.HostName);
					}

					// http://support.microsoft.com/kb/955259
					// IIS is unable to set multiple bindings with the same SSL certificate if they are configured to listen on different ports.
					// As workaround can be used following approach:
					// Step 1 - Remove bindings on port 443 for host foo.com and remove the SSL certificate for this host.
					// Step 2 - Add a new binding on port 8443 for host foo.com and add the SSL certificate to this host binding.
					int httpsIndex = -1;
					foreach (Binding binding in site.Bindings)
					{
						if (binding.Protocol.ToLower(CultureInfo.InvariantCulture) == "https"
							&& binding.BindingInformation == currentHttps)
						{
							// The index is saved and removal happens after the loop, because
							// changing Bindings during the foreach would break the enumeration.
							httpsIndex = site.Bindings.IndexOf(binding);
							break;
						}
					}

					// add https binding
					string storeName = string.Empty;
					X509Certificate2Collection certificates = FindCertificate(
						siteModel.SelectedSslCertificate.SerialNumber,
						X509FindType.FindBySerialNumber,
						out storeName);

					// The old HTTPS binding is removed only when a certificate matches. If no
					// certificate matches, the site keeps its current HTTPS binding.
					if (certificates != null && certificates.Count > 0)
					{
						if (httpsIndex != -1)
						{
							site.Bindings.RemoveAt(httpsIndex);
						}

						X509Certificate certificate = certificates[0];
						Binding binding = site.Bindings.Add(
							string.Concat("*:", siteModel.BindingHttps, ":"),
							certificate.GetCertHash(),
							storeName);

						binding.Protocol = "https";
					}


					serverManager.CommitChanges();

					// The pool is recycled only after the commit, so the new settings take effect.
					// A false return means every recycle attempt failed with a COM error.
					return RecycleApplicationPool(ref applicationPool);
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Remove website.
		/// </summary>
		/// <param name="siteName">Site name.</param>
		/// <returns>true if the operation is successful.</returns>
		public bool RemoveWebsite(string siteName)
		{
			if (string.IsNullOrEmpty(siteName))
			{
				throw new ArgumentNullException("siteName");
			}

			bool result = false;

			using (ServerManager serverManager = new ServerManager())
			{
				Site site = serverManager.Sites[siteName];

				if (site != null)
				{
					// Removing a site does not remove its application pool. That is done
					// separately with RemoveApplicationPool.
					serverManager.Sites.Remove(site);
					serverManager.CommitChanges();
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets ssl certificates.
		/// </summary>
		/// <returns>Collection of certificates.</returns>
		public IEnumerable<SslCertificateModel> GetSslCertificates()
		{
			try
			{
				var sslCertificates = new List<SslCertificateModel>();
				// The default store name for this constructor is "My" under LocalMachine.
				// FriendlyName may be empty for certificates that have none.
				var localMachineCertificates = new X509Store(StoreLocation.LocalMachine);
				localMachineCertificates.Open(OpenFlags.ReadOnly);
				var certificates = localMachineCertificates.Certificates;
				foreach (var certificate in certificates)
				{
					sslCertificates.Add(new SslCertificateModel
					{
						Name = certificate.FriendlyName,
						SerialNumber = certificate.SerialNumber
					});
				}
				localMachineCertificates.Close();
				return sslCertificates.ToArray();
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns true if there aren't any processes listening on the selected port.
		/// </summary>
		/// <param name="port">Port number.</param>
		/// <param name="protocol"> </param>
		/// <returns>True or false.</returns>
		public static bool IsTcpPortAvailable(int port, string protocol)
		{
			bool result = true;

			IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
			System.Net.IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();

			foreach (System.Net.IPEndPoint endPoint in ipEndPoints)
			{
				// A busy port counts as available only when it belongs to the registered site
				// itself under the same protocol. This lets the site keep its own ports.
				if (endPoint.Port == port)
				{
					var quickLinkSiteId = RegistryManager.QuickLinkSiteId;
					if (quickLinkSiteId > 0)
					{
						var iis = new InternetInformationServicesManager();
						var quickLinkSite = iis.GetWebsiteById(quickLinkSiteId);
						if (quickLinkSite != null)
						{
							if ((protocol == "http" && port == quickLinkSite.BindingHttp)
								|| (protocol == "https" && port == quickLinkSite.BindingHttps))
							{
								result = true;
								break;
							}
						}
					}

					// This line is reached when no site is registered or the port belongs to
					// something else, so the port is reported as taken.
					result = false;
					break;
				}
			}

			return result;
		}
		#endregion

		#region Local

		/// <summary>
		/// Inner method for applicationPool.Recycle.
		/// </summary>
		/// <param name="applicationPool">Instance of ApplicationPool.</param>
		/// <returns>true if the operation is successful.</returns>
		[SuppressMessage("Microsoft.Globalization",
			"CA1303:Do not pass literals as localized parameters",
			MessageId = "Daltemex.QuickLink.Logging.Interfaces.ILogService.LogWarn(System.String)")]
		[SuppressMessage("Microsoft.Globalization",
			"CA1303:Do not pass literals as localized parameters",
			MessageId = "Daltemex.QuickLink.Logging.Interfaces.ILogService.LogInfo(System.String)")]
		private bool RecycleApplicationPool(ref ApplicationPool applicationPool)
		{
			ILogService logService = new LogService();
			// COMException (0x800704de): The remote procedure call failed and did not execute. (Exception from HRESULT: 0x800706BE)
			for (int attempt = 3; attempt > 0; attempt--)
			{
				try
				{
					applicationPool.Recycle();
					logService.LogInfo(string.Format(CultureInfo.CurrentCulture, "Application Pool {0} restarted.", applicationPool.Name));
					return true;
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					logService.LogWarn(string.Format(CultureInfo.CurrentCulture, "Application Pool {0} did not start correctly. Attempt: {1} of 3", applicationPool.Name, 3 - (attempt - 1)));
					// The wait between attempts is 500 ms, so the worst case is about 1.5 s before
					// returning false.
					Thread.Sleep(500);
				}
				catch (Exception)
				{
					throw;
				}
			}

			return false;
		}

		/// <summary>
		/// Tests if siteModel is correct.
		/// </summary>
		/// <param name="siteModel">Instance of SiteModel.</param>
		private void ValidateSiteModel(SiteModel siteModel)
		{
			if (siteModel == null)
			{
				throw new ArgumentNullException("siteModel");
			}

			if (string.IsNullOrEmpty(siteModel.Name))
			{
				throw new ArgumentNullException("siteModel", "Name must be set in siteModel.");
			}

			if (string.IsNullOrEmpty(siteModel.HostName))
			{
				throw new ArgumentNullException("siteModel", "HostName must be set in siteModel.");
			}

			if (string.IsNullOrEmpty(siteModel.SitePath))
			{
				throw new ArgumentNullException("siteModel", "SitePath must be set in siteModel.");
			}

			// ApplicationPoolModel must not be null. Only its name is checked.
			if (string.IsNullOrEmpty(siteModel.ApplicationPoolModel.Name))
			{
				throw new ArgumentNullException("siteModel", "Application pool name must be set in siteModel.ApplicationPoolModel");
			}

			// The port is accepted in the range 0 to 65535. Because the check runs on the decimal
			// text of an int, any negative value fails, since "-" never matches.
			Match matchHttp = Regex.Match(
				siteModel.BindingHttp.ToString(CultureInfo.InvariantCulture),
				@"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$",
				RegexOptions.IgnoreCase);

			if (!matchHttp.Success)
			{
				throw new ArgumentOutOfRangeException("siteModel", "Port out of range.");
			}

			Match matchHttps = Regex.Match(
				siteModel.BindingHttps.ToString(CultureInfo.InvariantCulture),
				@"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$",
				RegexOptions.IgnoreCase);

			if (!matchHttps.Success)
			{
				throw new ArgumentOutOfRangeException("siteModel", "HTTPS port out of range.");
			}
		}

		/// <summary>
		/// Finds the certificate by criteria.
		/// </summary>
		/// <param name="value">Finds by value.</param>
		/// <param name="findType">Display parameter according to X509FindType.</param>
		/// <param name="storeName">ValidOnly parameter is set to true.</param>
		/// <returns>X509Certificate2Collection</returns>
		private X509Certificate2Collection FindCertificate(string value, X509FindType findType, out string storeName)
		{
			X509Store localMachine = new X509Store(StoreLocation.LocalMachine);
			localMachine.Open(OpenFlags.ReadOnly);
			storeName = localMachine.Name;
			// The third argument, validOnly = true, drops certificates whose chain does not
			// validate. A self-signed certificate may therefore not be found.
			X509Certificate2Collection certificates = localMachine.Certificates.Find(findType, value, true);
			localMachine.Close();
			return certificates;
		}

		/// <summary>
		/// Coverts ApplicationPool to ApplicationPoolModel.
		/// </summary>
		/// <param name="appPool">Instance of ApplicationPool.</param>
		/// <returns>Instance of ApplicationPoolModel.</returns>
		private ApplicationPoolModel PopulateAppPoolModel(ApplicationPool appPool)
		{
			return new ApplicationPoolModel
			{
				Name = appPool.Name,
				PipelineMode = appPool.ManagedPipelineMode,
				RuntimeVersion = appPool.ManagedRuntimeVersion,
				UseCustomAccount = appPool.ProcessModel.IdentityType == ProcessModelIdentityType.SpecificUser,
				UserName = appPool.ProcessModel.UserName
			};
		}

		/// <summary>
		/// Coverts Site to SiteModel.
		/// </summary>
		/// <param name="site">Instance of Site.</param>
		/// <returns>Instance of SiteModel.</returns>
		private SiteModel PopulateSiteModel(Site site)
		{
			var siteModel = new SiteModel();
			// The pool is looked up using the pool name of the site's root application. An
			// empty model is used when no pool has that name.
			string poolName = site.Applications["/"].ApplicationPoolName;
			var appPoolModel = GetApplicationPoolByName(poolName);

			siteModel.SslCertificateCollection = GetSslCertificates();

			if (appPoolModel == null)
			{
				siteModel.ApplicationPoolModel = new ApplicationPoolModel();
			}
			else
			{
				siteModel.ApplicationPoolModel = appPoolModel;
			}

			siteModel.Name = site.Name;
			// The name setter gives the pool the site's name; a pool that was found keeps its own.
			if (appPoolModel != null)
			{
				siteModel.ApplicationPoolModel.Name = poolName;
			}

			// The root application and root virtual directory must exist. Without them the indexer
			// returns null and this line throws.
			siteModel.SitePath = site.Applications["/"].VirtualDirectories["/"].PhysicalPath;

			// Get SitePath with environment variables substituted
			siteModel.SitePath = System.Environment.ExpandEnvironmentVariables(siteModel.SitePath);

			int foundBindings = 0;
			byte[] certificateHash = null;

			foreach (Binding binding in site.Bindings)
			{
				if (binding.Protocol == "http")
				{
					siteModel.HostName = binding.Host;
					// BindingInformation has the form "IP:port:host", so the port is at index 1.
					// For example, "*:80:ql.local" splits into ["*","80","ql.local"].
					string[] endPoint = binding.BindingInformation.Split(':');
					if (endPoint.Length == 3)
					{
						int port;
						if (int.TryParse(endPoint[1], out port))
						{
							siteModel.BindingHttp = port;
						}
					}
					foundBindings++;
				}

				if (binding.Protocol == "https")
				{
					string[] endPoint = binding.BindingInformation.Split(':');
					if (endPoint.Length == 3)
					{
						int port;
						if (int.TryParse(endPoint[1], out port))
						{
							siteModel.BindingHttps = port;
						}
					}
					certificateHash = binding.CertificateHash;
					foundBindings++;
				}

				// The loop stops after two matching bindings. With more than one HTTP or HTTPS
				// binding, which one is recorded depends on the order of the bindings.
				if (foundBindings >= 2)
				{
					break;
				}
			}

			//find certificate from hash string
			if (certificateHash != null)
			{
				// This turns the binding's hash into a thumbprint string with no dashes, as
				// FindByThumbprint expects. For example, bytes 0A-1B give "0A1B".
				var hashString = BitConverter.ToString(certificateHash).Replace("-", "");
				string storeName = string.Empty;
				X509Certificate2Collection certificates = FindCertificate(
					hashString,
					X509FindType.FindByThumbprint,
					out storeName);

				if (certificates != null && certificates.Count > 0)
				{
					X509Certificate2 certificate = certificates[0];
					// The certificate is matched back to the listed certificates by serial number,
					// so SelectedSslCertificate is the same instance as the one in
					// SslCertificateCollection.
					var sslCertificate = siteModel.SslCertificateCollection.FirstOrDefault(item =>
						string.Compare(item.SerialNumber, certificate.SerialNumber, StringComparison.Ordinal) == 0);

					if (sslCertificate != null)
					{
						siteModel.SelectedSslCertificate = sslCertificate;
					}
				}
			}
			return siteModel;
		}

		#endregion
	}
}
