using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Daltemex.Backbone;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.Script.Api.Concrete;
using Daltemex.Script.Api.Concrete.V3;
using Daltemex.Script.Common;

namespace Daltemex.Script.Api
{
	/// <summary>
	/// A context class holding the names of the properties that are supported
	/// for applications, such as name, version, location, connection state,
	/// current status, window placement and sheet offsets.
	/// </summary>
	public sealed class MoxieApplicationProperty
	{
		/// <summary> Data string required for computer data </summary>
		public readonly string Computer = "Computer";

		/// <summary> Data string required for connected data </summary>
		public readonly string Connected = "Connected";

		/// <summary> Data string required for current status data </summary>
		public readonly string CurrentStatus = "Current Status";

		/// <summary> Data string required for script status data </summary>
		public readonly string ScriptStatus = "ScriptStatus";

		/// <summary> Data string required for location data </summary>
		public readonly string Location = "Location";

		/// <summary> Data string required for installation path data </summary>
		public readonly string InstallationPath = "Location";

		/// <summary> Data string required for name data </summary>
		public readonly string Name = "Name";

		/// <summary> Data string required for version data </summary>
		public readonly string Version = "Version";

		/// <summary> Data string required for free space data </summary>
		public readonly string FreeSpace = "Free Space";

		/// <summary> Data string required for hard disk free data </summary>
		public readonly string HardDiskFree = "Free Space";

		/// <summary> Data string required for total size data </summary>
		public readonly string TotalSize = "Total Size";

		/// <summary> Data string required for hard disk size data </summary>
		public readonly string HardDiskSize = "Total Size";

		/// <summary> Data string required for current progress data </summary>
		public readonly string CurrentProgress = "Current Progress";

		/// <summary> Data string required for player id data </summary>
		public readonly string PlayerID = "Player ID";

		/// <summary> Data string required for column data </summary>
		public readonly string Column = "Column";

		/// <summary> Data string required for column offset data </summary>
		public readonly string ColumnOffset = "Column";

		/// <summary> Data string required for row offset data </summary>
		public readonly string RowOffset = "Row";

		/// <summary> Data string required for row data </summary>
		public readonly string Row = "Row";

		/// <summary> Data string required for sheet data </summary>
		public readonly string Sheet = "Sheet";

		/// <summary> Data string required for sheet offset data </summary>
		public readonly string SheetOffset = "Sheet";

		/// <summary> Data string required for top data </summary>
		public readonly string Top = "Top";

		/// <summary> Data string required for left data </summary>
		public readonly string Left = "Left";

		/// <summary> Data string required for width data </summary>
		public readonly string Width = "Width";

		/// <summary> Data string required for height data </summary>
		public readonly string Height = "Height";

		/// <summary> Data string required for state data </summary>
		public readonly string State = "State";

		/// <summary> Data string required for window state data </summary>
		public readonly string WindowState = "State";

		/// <summary> Data string required for style data </summary>
		public readonly string Style = "Style";

		/// <summary> Data string required for window style data </summary>
		public readonly string WindowStyle = "Style";

		/// <summary> Data string required for lock data </summary>
		public readonly string Lock = "Lock";

		/// <summary> Data string required for window lock data </summary>
		public readonly string WindowLock = "Lock";

		/// <summary> Data string required for mouse cursor data </summary>
		public readonly string MouseCursor = "Mouse Cursor";

		/// <summary> Data string required for mouse pointer data </summary>
		public readonly string MousePointer = "Mouse Cursor";

		/// <summary> Data string required for config data </summary>
		public readonly string Config = "Config";

		/// <summary> Data string required for current schedule data </summary>
		public readonly string CurrentSchedule = "Current Schedule";

		/// <summary> Data string required for assigned item data </summary>
		public readonly string AssignedItem = "Current Schedule";

		/// <summary> Data string required for logging data </summary>
		public readonly string Logging = "Logging";

		/// <summary> Data string required for monitor data </summary>
		public readonly string Monitor = "Monitor";

		/// <summary>
		/// Hidden constructor called only once by the class static initializer
		/// </summary>
		private MoxieApplicationProperty()
		{
		}

		/// <summary>A static, readonly, instance of the class</summary>
		public static readonly MoxieApplicationProperty Instance = new MoxieApplicationProperty();
	}

	/// <summary>
	/// A context class for storing a logical grouping of valid application types
	/// that are supported in the script API.  This means the application types that
	/// are reachable by scripting clients.
	/// </summary>
	public class MoxieApplicationType
	{
		/// <summary>
		/// Data String required for DataServer applications type value
		/// </summary>
		public readonly string DataServer = _apiSupportedApplicationStrings[0];

		/// <summary>
		/// Data String required for ScriptEngine applications type value
		/// </summary>
		public readonly string ScriptEngine = _apiSupportedApplicationStrings[1];

		/// <summary>
		/// Data String required for SyncService applications type value
		/// </summary>
		public readonly string SyncService = _apiSupportedApplicationStrings[2];

		/// <summary>
		/// Data String required for LogServer applications type value
		/// </summary>
		public readonly string LogServer = _apiSupportedApplicationStrings[3];

		/// <summary>
		/// Data String required for Studio applications type value
		/// </summary>
		public readonly string Studio = _apiSupportedApplicationStrings[4];

		/// <summary>
		/// Data String required for Player applications type value
		/// </summary>
		public readonly string Player = _apiSupportedApplicationStrings[5];

		/// <summary>
		/// Data String required for Unknown/undefined applications type value
		/// </summary>
		public readonly string Unknown = "Unknown";

		/// <summary>
		/// Private constructor called by the static Instance field
		/// </summary>
		private MoxieApplicationType()
		{
		}

		/// <summary>
		/// Internal type codes that IsApplicationTypeMatch and GetApplicationType map to the
		/// script-facing names.
		/// </summary>
		private static readonly string DataServerServiceType = "DataServerService";
		private static readonly string PlayerApplicationType = "PlayerApplication";
		private static readonly string StudioApplicationType = "StudioApplication";
		private static readonly string ScriptEngineServiceType = "ScriptEngineService";
		private static readonly string SyncServiceType = "SyncService";
		private static readonly string LogServerServiceType = "LogServerService";

		/// <summary>
		/// Devlopers of any new application type should add the string from the logical grouping
		/// here.
		/// </summary>
		private static readonly string[] _apiSupportedApplicationStrings =
			{
				"Data Server",
				"Script Engine",
				"Sync Service",
				"Log Server",
				"Studio",
				"Player",
			};

		/// <summary>
		/// String value for all stations
		/// </summary>
		internal static readonly string All = "All";

		/// <summary>
		/// String value to get the ApplicationTypesByLocatorSet
		/// </summary>
		internal static readonly string ApplicationByLocatorSet = "ApplicationByLocatorSet";

		/// <summary>
		/// Checks if input application type is supported in Script API.
		/// </summary>
		/// <param name="applicationType"></param>
		/// <returns>Returns true if application type is supported.</returns>
		public static bool IsApplicationTypeSupported(string applicationType)
		{
			if (string.IsNullOrEmpty(applicationType))
				return false;

			bool isSupported = false;

			// The comparison ignores case, so "player" and "PLAYER" are both accepted; internal
			// codes such as "PlayerApplication" are not in the list and are rejected.
			isSupported = _apiSupportedApplicationStrings.Contains(applicationType, StringComparer.OrdinalIgnoreCase);

			return isSupported;
		}


		/// <summary>
		/// Checks if known application type code and script api application type matches.
		/// </summary>
		/// <param name="knownTypeAppCode"></param>
		/// <param name="scriptApiAppType"></param>
		/// <returns></returns>
		public static bool IsApplicationTypeMatch(string knownTypeAppCode, string scriptApiAppType)
		{
			// An exact name match, ignoring case, counts first, including two nulls, which compare
			// as equal.
			if (string.Compare(knownTypeAppCode, scriptApiAppType, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			// Otherwise each internal code matches only its own script name, for example
			// "PlayerApplication" with "Player".
			if (string.Compare(knownTypeAppCode, PlayerApplicationType, StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(scriptApiAppType, Instance.Player, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			if (string.Compare(knownTypeAppCode, StudioApplicationType, StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(scriptApiAppType, Instance.Studio, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			if (string.Compare(knownTypeAppCode, ScriptEngineServiceType, StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(scriptApiAppType, Instance.ScriptEngine, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			if (string.Compare(knownTypeAppCode, SyncServiceType, StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(scriptApiAppType, Instance.SyncService, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			if (string.Compare(knownTypeAppCode, LogServerServiceType, StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(scriptApiAppType, Instance.LogServer, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			if (string.Compare(knownTypeAppCode, DataServerServiceType, StringComparison.OrdinalIgnoreCase) == 0 &&
				string.Compare(scriptApiAppType, Instance.DataServer, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Get the moxie application type corresponding to known application type code.
		/// </summary>
		/// <param name="knownTypeAppCode"></param>
		/// <returns></returns>
		public static string GetApplicationType(string knownTypeAppCode)
		{
			if (string.Compare(knownTypeAppCode, PlayerApplicationType, StringComparison.OrdinalIgnoreCase) == 0)
				return Instance.Player;

			if (string.Compare(knownTypeAppCode, StudioApplicationType, StringComparison.OrdinalIgnoreCase) == 0)
				return Instance.Studio;

			if (string.Compare(knownTypeAppCode, ScriptEngineServiceType, StringComparison.OrdinalIgnoreCase) == 0)
				return Instance.ScriptEngine;

			if (string.Compare(knownTypeAppCode, SyncServiceType, StringComparison.OrdinalIgnoreCase) == 0)
				return Instance.SyncService;

			if (string.Compare(knownTypeAppCode, LogServerServiceType, StringComparison.OrdinalIgnoreCase) == 0)
				return Instance.LogServer;

			if (string.Compare(knownTypeAppCode, DataServerServiceType, StringComparison.OrdinalIgnoreCase) == 0)
				return Instance.DataServer;

			// Unknown codes give an empty string, not the Unknown field's value, so callers must
			// test for empty.
			return string.Empty;
		}

		/// <summary>A static, readonly, instance of the class</summary>
		public static readonly MoxieApplicationType Instance = new MoxieApplicationType();
	}
}
