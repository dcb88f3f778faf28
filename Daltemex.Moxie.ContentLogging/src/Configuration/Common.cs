namespace Daltemex.Moxie.ContentLogging.Configuration
{
	using System;

	/// <summary>
	/// Manages common configuration values for the generic app settings class.
	/// </summary>
	internal static class Common
	{
		private const string CacheLabel = "Daltemex\\Moxie\\Cache";

		/// <summary>
		/// Gets the default logging server cache. "%SystemDrive%\ProgramData\Daltemex\Moxie\Cache" e.g. 'c:\ProgramData\Daltemex\Moxie\Cache'.
		/// </summary>
		public static string DefaultLoggingServerCache()
		{
			// Example: "C:\ProgramData" becomes "C:\ProgramData\Daltemex\Moxie\Cache\"; the result
			// always ends with a backslash.
			string systemRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			// Adds a separator only when the folder path lacks one, so no doubled backslash
			// appears.
			if (!systemRoot.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
			{
				systemRoot += @"\";
			}
			systemRoot += CacheLabel + @"\";
			return systemRoot;
		}
	}
}
