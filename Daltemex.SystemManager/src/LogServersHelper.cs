/*
 * Maps a log server name to a configuration path through the shared LogServers list of name and
 * path pairs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltemex.SystemManager
{
	internal static class LogServersHelper
    {
		public static string GetLogServerPath(string logServer)
		{
			if (string.IsNullOrEmpty(logServer) == false)
			{
				// Matching ignores case and the first match wins: with ("Main", "X") in the list,
				// "main" yields "X|Settings|Configuration". Null, empty or unmatched names give
				// string.Empty.
				var server = LogServers.FirstOrDefault(srv => logServer.Equals(srv.Item1, StringComparison.OrdinalIgnoreCase));
				if (server != null)
				{
					return $"{server.Item2}|Settings|Configuration";
				}
			}

			return string.Empty;
		}

		public static ObservableCollection<Tuple<string, string>> LogServers = new ObservableCollection<Tuple<string, string>>();
    }
}
