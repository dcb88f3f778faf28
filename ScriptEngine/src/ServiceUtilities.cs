/*
 * Holds a shared trace source and a helper that writes a service's description into its key under
 * HKLM\System\CurrentControlSet\Services, returning quietly if any key along that path is missing.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace Daltemex.ScriptEngine.Service
{
	/// <summary>
	/// Members carry explicit, non-contiguous numbers, so casting any other integer gives an
	/// unnamed value.
	/// </summary>
	public enum IncommingCommands
	{
		None = 0,

		EnableTransmissionLogPreview = 5,
		DisableTransmissionLogPreview = 6,

		RunTask = 9,
		PurgeScriptLogs = 10,

		RestartService = 13,
	}

	public class ServiceHelpers
	{
		public static readonly TraceSource TraceSource = new TraceSource("Daltemex Moxie Script Engine");

		public const string SERVICENAME = "ScriptEngineService";

		#region Private constants

		private const string CONFIG = "Configuration";
		private const string CURRENT_CONTROL_SET = "CurrentControlSet";
		private const string DESCRIPTION = "Description";
		private const string MOXIE = "Moxie";
		private const string DALTEMEX = "Daltemex";
		private const string SERVICES = "Services";
		private const string SOFTWARE = "SOFTWARE";
		private const string SYSTEM = "System";

		#endregion

		/// <summary>
		///     Set the service's description
		/// </summary>
		/// <param name="location"></param>
		/// <param name="description"></param>
		public static void SetServiceDescription(string location, string description)
		{
			// Any exception, such as lacking write access to the key, is swallowed, leaving the
			// description unset.
			try
			{
				var reg = Registry.LocalMachine.OpenSubKey(SYSTEM);

				if (reg == null)
				{
					return;
				}

				var controlset = reg.OpenSubKey(CURRENT_CONTROL_SET);

				if (controlset == null)
				{
					return;
				}

				var services = controlset.OpenSubKey(SERVICES);

				if (services == null)
				{
					return;
				}

				// Opened writable; location must match the service's key name, otherwise key is
				// null and nothing is written.
				var key = services.OpenSubKey(location, true);

				key?.SetValue(DESCRIPTION, description);
			}
			catch (Exception)
			{
				//ignore
			}
		}

	}
}
