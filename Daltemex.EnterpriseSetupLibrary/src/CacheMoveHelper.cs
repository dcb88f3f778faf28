/*
 * Helpers that find the data server service among the services that
 * TelvidorServices.FindAllServices reports, report its state, stop it, and turn cache-move
 * progress steps into display text. A service counts as the data server when its name contains
 * either of two resource tokens. The name and status lookups each repeat the same search, and
 * StopDataServerService calls both of them. Status strings from the lookup are parsed into
 * ServiceControllerStatus values, so the rest of the code can compare real enum values.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Daltemex.EnterpriseSetupLibrary.Properties;

namespace Daltemex.EnterpriseSetupLibrary {
	/// <summary>
	/// CacheMoveHelper
	/// </summary>
	public static class CacheMoveHelper {
		/// <summary>Gets the name of the data server service.</summary>
		/// <returns></returns>
		public static string GetDataServerServiceName() {
			var services = new List<string>();
			var statuses = new List<string>();

			string dataServerServiceName = null;

			var telvidorServices = new TelvidorServices();
			telvidorServices.FindAllServices(ref services, ref statuses);
			// Null or empty lists mean no service could be matched, so the caller gets null rather
			// than an exception.
			if ((services == null) || (statuses == null) || services.Count == 0 || statuses.Count == 0) {
				return null;
			}

			var sqlindex = -1;
			// The first matching service wins; later matches are ignored because of the break.
			for (var i = 0; i < services.Count; i++) {
				var s = services[i];
				if (s.IndexOf(Resources.DataServerToken1, StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf(Resources.DataServerToken2, StringComparison.Ordinal) >= 0) {
					sqlindex = i;
					break;
				}
			}

			if (sqlindex == -1) {
				return null;
			}
			dataServerServiceName = services[sqlindex];

			return dataServerServiceName;
		}

		/// <summary>Gets the data server service status.</summary>
		/// <returns></returns>
		public static ServiceControllerStatus? GetDataServerServiceStatus() {
			var services = new List<string>();
			var statuses = new List<string>();

			string dataServerServiceName = null;

			var telvidorServices = new TelvidorServices();
			telvidorServices.FindAllServices(ref services, ref statuses);
			if ((services == null) || (statuses == null) || services.Count == 0 || statuses.Count == 0) {
				return null;
			}

			// This search matches both tokens ignoring case, so its index is then used to read the
			// status from the second list at the same position.
			var sqlindex = -1;
			for (var i = 0; i < services.Count; i++) {
				var s = services[i];
				if (s.IndexOf(Resources.DataServerToken1, StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf(Resources.DataServerToken2, StringComparison.OrdinalIgnoreCase) >= 0) {
					sqlindex = i;
					break;
				}
			}

			if (sqlindex == -1) {
				return null;
			}
			dataServerServiceName = services[sqlindex];
			var serviceStatus = statuses[sqlindex];

			// Enum.Parse is case-sensitive and throws ArgumentException for a name outside the
			// enum; for example, "Running" parses to ServiceControllerStatus.Running.
			var controllerStatus = (ServiceControllerStatus) Enum.Parse(typeof (ServiceControllerStatus), serviceStatus);
			return controllerStatus;
		}

		/// <summary>Determines whether [is data server service running].</summary>
		/// <returns>
		///   <c>true</c> if [is data server service running]; otherwise, <c>false</c>.</returns>
		public static bool IsDataServerServiceRunning() {
			var status = GetDataServerServiceStatus();
			// Null means no data server service was found, and that counts as not running.
			if (status == null) {
				return false;
			}
			// Only Stopped counts as not running, so StartPending, StopPending or Paused all
			// return true.
			if (status.Value == ServiceControllerStatus.Stopped) {
				return false;
			}
			return true;
		}

		/// <summary>Stops the data server service.</summary>
		/// <returns></returns>
		public static bool StopDataServerService() {
			var status = GetDataServerServiceStatus();
			var telvidorServices = new TelvidorServices();

			// With no data server service found, there is nothing to stop, so the call reports
			// success.
			if (status == null) {
				return true;
			}

			var serviceName = GetDataServerServiceName();
			var service = new List<string> { serviceName };
			var stopped = new List<string>();
			var errors = new List<string>();
			if (status.Value == ServiceControllerStatus.Stopped) {
				return true;
			}
			if (status.Value != ServiceControllerStatus.Stopped) {
				telvidorServices.StopServices(service, ref stopped, ref errors);
				// Success depends only on TelvidorServices listing the service name in the stopped
				// list; the errors list is not examined.
				if (stopped.Contains(serviceName)) {
					return true;
				}
				return false;
			}

			return false;
		}

		/// <summary>Gets the display string.</summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static string GetDisplayString(CacheMoveOperationProgress value) {
			// Progress values without a case below fall through and keep the "..." placeholder.
			var status = "...";
			switch (value) {
				case CacheMoveOperationProgress.GetFilesFromOldLocation:
					status = Resources.GetFilesFromOldLocation;
					break;
				case CacheMoveOperationProgress.StoppingDataServerService:
					status = Resources.DataServerServiceStopping;
					break;

				case CacheMoveOperationProgress.CheckingFilesToBeMoved:
					status = Resources.CheckingFilesToBeMoved;
					break;
				case CacheMoveOperationProgress.ConnectingToDatabase:
					status = Resources.ConnectingToDatabase;
					break;
				case CacheMoveOperationProgress.RetrievingRecords:
					status = Resources.RetrievingRecords;
					break;
				case CacheMoveOperationProgress.UpdateRecordsAndMoveFiles:
					status = Resources.UpdateRecordsAndMoveFiels;
					break;
			}
			return status;
		}

		/// <summary>
		///   Writes to log.
		/// </summary>
		/// <param name="p">
		///   The p.
		/// </param>
		public static void WriteToLog(string p) {
		}
		/// <summary>
		///   Writes to log.
		/// </summary>
		/// <param name="ex">
		///   The ex.
		/// </param>
		public static void WriteToLog(Exception ex) {
		}
	}
}
