/*
 * Builds command-line strings for an upgrade: MSI installer arguments for the Studio client,
 * restart arguments holding path, arguments, new version and rounded window position as key=value
 * pairs, and two-line dialog text.
 */
using System;
using System.Globalization;
using Daltemex.Common;

namespace Daltemex.Studio.Upgrade
{
	internal static class StudioUpgradeUtils
	{
		/// <summary>
		/// These keys name the values in the restart arguments; the first three also serve as the
		/// parameter name in validation exceptions.
		/// </summary>
		internal const string StudioPathKey = "studioPath";
		internal const string StudioArguments = "studioArguments";
		internal const string StudioNewVersion = "newVersion";
		internal const string MonitorWindowPosision = "windowLeftTop";

		public static string BuildMsiCommandLineArguments(string msilocalPath)
		{
			var msiArgs = new RemoteDeploymentArgs();
			return msiArgs.BuildMSIArguments(Client.Studio, msilocalPath);
		}

		/// <summary>
		/// Path and arguments must be non-blank and are quoted; version and position are not.
		/// Example: path C:\s.exe, arguments -x, version 2.1, left 10.6, top 20.4 give
		/// studioPath="C:\s.exe" studioArguments="-x" newVersion=2.1 windowLeftTop=11,20.
		/// </summary>
		public static string GetStudioRestartArguments(string studioPath, string studioArguments, Version newVersion, double windowLeft, double windowTop)
		{
			if (String.IsNullOrWhiteSpace(studioPath))
				throw new ArgumentException("invalid", StudioPathKey);
			if (String.IsNullOrWhiteSpace(studioArguments))
				throw new ArgumentException("invalid", StudioArguments);
			if (newVersion == null)
				throw new ArgumentNullException(StudioNewVersion);
			var vs = newVersion.ToString();
			// Invariant culture keeps a culture's decimal comma from clashing with the comma that
			// separates x and y.
			var x = Math.Round(windowLeft).ToString(CultureInfo.InvariantCulture);
			var y = Math.Round(windowTop).ToString(CultureInfo.InvariantCulture);
			var point = String.Format("{0},{1}", x, y);
			return String.Format("{0}=\"{1}\" {2}=\"{3}\" {4}={5} {6}={7}", StudioPathKey, studioPath, StudioArguments, studioArguments, StudioNewVersion, vs, MonitorWindowPosision, point);
		}

		public static string FormatForDialogBox(string part1, string part2)
		{
			// Yields part1, a newline, then part2.
			return String.Format("{1}{0}{2}", Environment.NewLine, part1, part2);
		}
	}
}
