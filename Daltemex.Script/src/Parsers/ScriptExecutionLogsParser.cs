using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Daltemex.Script.Parsers
{
    /// <summary>
    /// Turns the script execution logs a player reports (the script engine's summary report, 031's
    /// ScriptExecutionLogsManager.GetExecutionLogs: a title line, a separator line, the tasks' summaries, the separator
    /// again, then the debug messages) into the text the player views show.
    /// </summary>
    public static class ScriptExecutionLogsParser
    {
        private static readonly Regex UtcStamp = new Regex(@"(\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}) UTC", RegexOptions.Compiled);

        /// <summary>
        /// The report's lines. With toLocalTime the engine's UTC time stamps ("2024-01-02 03:04:05 UTC") are shown in
        /// this computer's time; without showRestrictedLogs the debug messages (the section after the second separator)
        /// are left out.
        /// </summary>
        public static string ParseExecutionLogs(string executionLogs, bool toLocalTime, bool showRestrictedLogs)
        {
            if (string.IsNullOrEmpty(executionLogs))
            {
                return string.Empty;
            }
            var lines = executionLogs.Replace("\r\n", "\n").Split('\n');
            var separator = lines.Length > 1 && lines[1].Trim().Length > 0 ? lines[1].Trim() : null;
            var kept = new List<string>();
            var separators = 0;
            foreach (var line in lines)
            {
                if (separator != null && line.Trim() == separator && ++separators == 2 && !showRestrictedLogs)
                {
                    break;
                }
                kept.Add(toLocalTime ? UtcStamp.Replace(line, ToLocal) : line);
            }
            while (kept.Count > 0 && kept[kept.Count - 1].Length == 0)
            {
                kept.RemoveAt(kept.Count - 1);
            }
            return string.Join(Environment.NewLine, kept);
        }

        private static string ToLocal(Match match)
        {
            DateTime utc;
            if (!DateTime.TryParseExact(match.Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out utc))
            {
                return match.Value;
            }
            return utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
