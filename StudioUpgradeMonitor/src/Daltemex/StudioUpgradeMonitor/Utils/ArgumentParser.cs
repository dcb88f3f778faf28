/*
 * Turns "key=value" command-line arguments into a case-insensitive lookup, parsing lazily on the
 * first GetSetting call and answering later calls from the dictionary. Arguments that do not split
 * into exactly two parts are skipped, and parse errors are only traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Daltemex.StudioUpgradeMonitor.Utils
{
    ///<summary>     
    ///    This class parses args    
    ///</summary> 
    internal sealed class ArgumentParser
    {
        /// <summary>
        /// OrdinalIgnoreCase makes "Start=x" and "start=x" the same key; 10 is just the initial
        /// capacity.
        /// </summary>
        private readonly Dictionary<string, string> _parsedArgs = new Dictionary<string, string>(10, StringComparer.OrdinalIgnoreCase);
        private readonly string[] _args;
        /// <summary>
        /// Guards the lazy parse so the arguments are read at most once per instance.
        /// </summary>
        private bool _parsed;

        ///<summary>
        ///Constructor
        ///</summary>
        ///<param name="args">Command arguments to parse</param>
        public ArgumentParser(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            _args = args;
        }

        ///<summary>
        /// Read a setting from the command arguments
        ///</summary>
        ///<param name="key">The argument to lookup</param>
        ///<returns>The value if present</returns>
        public string GetSetting(string key)
        {
            if (!_parsed)
            {
                ParseArguments(_args);
                _parsed = true;
            }

            string settingValue;
            if (_parsedArgs.TryGetValue(key, out settingValue))
            {
                return settingValue;
            }

            // Null means the key was absent or its argument was skipped; a null key makes
            // TryGetValue throw ArgumentNullException.
            return null;
        }


        private void ParseArguments(string[] args)
        {
            var parsedArgs = _parsedArgs;
            try
            {
                if (args != null)
                {
                    for (var i = 0; i < args.Length; i++)
                    {
                        var arg = args[i];
                        //Splits the argument into its parts.
                        var splitArg = arg.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (splitArg.Count() == 2)
                        {
                            // Trimming turns " start = x " into the key "start" and the value "x".
                            var key = splitArg[0].Trim();
                            var value = splitArg[1].Trim();
                            Trace.TraceInformation("parsing {0} Key={1} value={2}", arg, key, value);
                            // A later duplicate wins: "start=a start=b" leaves "b".
                            if (!parsedArgs.ContainsKey(key))
                            {
                                parsedArgs.Add(key, value);
                            }
                            else
                            {
                                //if dupe keys, override
                                parsedArgs[key] = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries parsed before the exception stay in the dictionary, and the caller still
                // sets _parsed, so parsing is not retried.
                Trace.TraceError("Parse command arguments error {0}", ex);
            }
        }
    }
}
