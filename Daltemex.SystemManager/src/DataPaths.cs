/*
 * Holds pipe-delimited path strings used as identifiers, grouped under a Data or a Settings root.
 * Each full identifier is its section prefix followed by an item name, so DataPath followed by
 * "Name" spells PlayerNameIdString.
 */
namespace Daltemex.SystemManager
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
	public static class DataPaths
	{
		public const string DataPath = "|Data|";
		public const string PlayerNameIdString = "|Data|Name";
		public const string PlayerInstallPathIdString = "|Data|Location";
		public const string VersionIdString = "|Data|Version";
		public const string CurrentProgressIdString = "|Data|Current Progress";
		public const string CurrentStatusIdString = "|Data|Current Status";
		public const string ConnectedStatusIdString = "|Data|Connected";
		public const string LogIdString = "|Data|Log";
		public const string PlayerIdString = "|Data|Player ID";

		public const string SettingsPath = "|Settings|";
		public const string DeploymentsIdString = "|Settings|Deployments";
		public const string CurrentScheduleIdString = "|Settings|Current Schedule";
		public const string ClientConfigIdString = "|Settings|Config";
		/// <summary>
		/// Although this prefix is listed among the settings entries, it nests under DataPath, and
		/// the two hard-drive identifiers below extend it.
		/// </summary>
		public const string HardDrivePath = "|Data|Hard Drive|";
		public const string HdFreeSpaceIdString = "|Data|Hard Drive|Free Space";
		public const string HdSizeIdString = "|Data|Hard Drive|Total Size";
	}
}
