/*
 * Parses a full process command line into a processing mode and a map of option names to values.
 * TryExtractFromCommandLine strips the quoted executable path through GetRawArgs and requires the
 * rest to begin with "report" or "restart" plus whitespace. Everything after that goes to
 * ExtractOptions, and any failure is logged and gives false with a null result.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Daltemex.ErrorHandling.IReport
{
    internal class ProcessStartupArguments
    {
        public IDictionary<string, string> Arguments { get; set; }

        public ProcessingType ProcessingType { get; set; }

        internal static bool TryExtractFromCommandLine(string commandLine, out ProcessStartupArguments startupArgs)
        {
            var args = GetRawArgs(commandLine);
            if (string.IsNullOrWhiteSpace(args))
            {
                Common.Logger.LogMessage("Command line arguments must be non null");
            }
            else
            {
                // Whitespace is required after the keyword, and the input is already trimmed, so a
                // bare "report" with no options fails.
                var prefixmatch = Regex.Match(args, "^(?<type>report|restart)[\\s]+(?<options>.*)", RegexOptions.IgnoreCase);
                if (!prefixmatch.Success)
                {
                    Common.Logger.LogMessage("Command line arguments are invalid");
                }
                else
                {
                    var parsedStartupArgs = new ProcessStartupArguments();
                    if (string.Equals(prefixmatch.Groups["type"].Value, "report", System.StringComparison.OrdinalIgnoreCase))
                    {
                        parsedStartupArgs.ProcessingType = ProcessingType.Report;
                    }
                    else
                    {
                        parsedStartupArgs.ProcessingType = ProcessingType.Restart;
                    }
                    parsedStartupArgs.Arguments = ExtractOptions(prefixmatch.Groups["options"].Value);
                    startupArgs = parsedStartupArgs;
                    return true;
                }
            }
            startupArgs = null;
            return false;
        }

        private static string GetRawArgs(string rawString)
        {
            if (string.IsNullOrWhiteSpace(rawString))
            {
                return null;
            }

            // The first quoted token is taken as the path, and the text after its closing quote is
            // captured and trimmed; a command line with no quotes returns null.
            var argsMatch = Regex.Match(rawString, "[\\s]*\"[^\"]+\"[\\s]*(?<args>.*)[\\s]*");
            if (!argsMatch.Success)
            {
                return null;
            }

            return argsMatch.Groups["args"].Value.Trim();
        }

        private static IDictionary<string, string> ExtractOptions(string rawArgs)
        {
            // A name must follow - or / (the lookbehind also admits |). A value may follow : or =,
            // either quoted or running to the next :, =, -, / or quote. For example, "-mode=full
            // /v" gives mode=full and v=true.
            var extractedOptions = Regex.Matches(rawArgs, "(?<=[-|/])(?<name>[a-zA-Z0-9]+)(?:\\s*[:|=]\"(?<value>[^\\\"]+)\"|\\s*[:|=]+(?<value>[^:=\\-/\"]*)|\\s*)");

            var options = new Dictionary<string, string>(extractedOptions.Count);
            for (int i = 0; i < extractedOptions.Count; i++)
            {
                var match = extractedOptions[i];

                var name = match.Groups["name"].Value.Trim();
                var valueGroup = match.Groups["value"];
                var value = valueGroup.Success ? valueGroup.Value.Trim() : "true";
                // Add throws on a repeated name, and names are case-sensitive, so "-a -a" fails
                // while "-a -A" gives two entries.
                options.Add(name, value);
            }
            return options;
        }
    }
}
