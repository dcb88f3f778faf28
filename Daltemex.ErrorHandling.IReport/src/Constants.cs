/*
 * Holds the fixed names, paths, timings and defaults for incident reporting and restarts, grouped
 * in nested static classes. The three AppSettings fields hold TimeSpan.Zero and 0 until
 * InitializeAppSettings runs. That method reads each key from the application configuration and
 * falls back to a built-in default when the key is missing or cannot be parsed. The RestartWindow
 * class keeps its own values, which do not change when the AppSettings values are loaded.
 * IncidentsFile holds the XML node and attribute names and the machine-wide file path for the
 * incident log.
 */
namespace Daltemex.ErrorHandling.IReport
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using Environment = System.Environment;
    using Logger = Daltemex.ErrorHandling.Common.Logger;

    internal static class Constants
    {
        internal static class AppSettings
        {
            internal const string ReportErrorsKey = "ReportErrors";
            internal const string RestartWindowDurationKey = "RestartWindowDuration";
            internal const string RestartWindowViolationDelayKey = "RestartWindowViolationDelay";
            internal const string MaxErrorsPerRestartWindowKey = "MaxErrorsPerRestartWindow";

            /// <summary>
            /// These are the fallbacks GetValue returns when a key is absent or its text fails to
            /// parse.
            /// </summary>
            private static TimeSpan DefaultRestartWindowDuration = TimeSpan.FromMinutes(5);
            private static TimeSpan DefaultRestartWindowViolationDelay = TimeSpan.FromMinutes(30);
            private static int DefaultMaxErrorsPerRestartWindow = 3; 

            /// <summary>
            /// Each of these is zero until InitializeAppSettings assigns it, so reads made before
            /// that call see TimeSpan.Zero or 0.
            /// </summary>
            internal static TimeSpan RestartWindowDuration;
            internal static TimeSpan RestartWindowViolationDelay;
            internal static int MaxErrorsPerRestartWindow;
        
            
            /// <summary>
            /// Both durations are read as whole seconds through invariant int parsing, so a value
            /// of "90" becomes 1 minute 30 seconds and is logged as "1:30". Only the Minutes and
            /// Seconds parts of each duration are logged.
            /// </summary>
            public static void InitializeAppSettings()
            {
                Logger.LogMessage("Get Application Settings");
                RestartWindowDuration = GetValue(RestartWindowDurationKey, s => TimeSpan.FromSeconds(int.Parse(s, NumberFormatInfo.InvariantInfo)), DefaultRestartWindowDuration);
                Logger.LogMessage("App Setting: RestartWindowDuration {0}:{1}", RestartWindowDuration.Minutes, RestartWindowDuration.Seconds);
                
                RestartWindowViolationDelay = GetValue(RestartWindowViolationDelayKey, s => TimeSpan.FromSeconds(int.Parse(s, NumberFormatInfo.InvariantInfo)), DefaultRestartWindowViolationDelay);
                Logger.LogMessage("App Setting: RestartWindowViolationDelay {0}:{1}", RestartWindowViolationDelay.Minutes, RestartWindowViolationDelay.Seconds);
                
                MaxErrorsPerRestartWindow = GetValue(MaxErrorsPerRestartWindowKey, s => int.Parse(s, NumberFormatInfo.InvariantInfo), DefaultMaxErrorsPerRestartWindow);
                Logger.LogMessage("App Setting: MaxErrorsPerRestartWindow: {0}", MaxErrorsPerRestartWindow);
            }

            /// <summary>
            /// Returns the default when the key is missing, because the indexer gives null, and
            /// also when the selector throws for any reason, such as non-numeric text or an int
            /// overflow. An empty catch swallows every selector failure, so a bad value is never
            /// reported.
            /// </summary>
            private static TValue GetValue<TValue>(string key, Func<string, TValue> selector, TValue defaultValue)
            {
                var configValue = ConfigurationManager.AppSettings[key];

                if (configValue != null)
                {
                    try
                    {
                        return selector(configValue);
                    }
                    catch
                    {
                    }
                }

                return defaultValue;
            }
        }

        internal static class IncidentsFile
        {
            internal const string RootNodeName = "incidentLog";
            internal const string ApplicationsNodeName = "applications";
            internal const string ApplicationNodeName = "application";
            internal const string IncidentsNodeName = "incidents";
            internal const string IncidentNodeName = "incident";
            internal const string NameAttributeName = "name";
            internal const string DateAttributeName = "date";
            internal const string IdentifierAttributeName = "identifier";
            internal const string OccurrencesAttributeName = "occurrences";
            internal const string MaxApplicationIncidentsAttributeName = "maxApplicationIncidents";
            internal const string IncidentLogVersionAttributeName = "version";
            internal const string IncidentLogVersion = "2.0";

            internal const int MaxApplicationIncidents = 100;
            
            /// <summary>
            /// The path is built once, when the class is first used, from the common application
            /// data folder. DoNotVerify returns that path even if the folder does not exist yet.
            /// </summary>
            internal static string LocalPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify), @"Daltemex\IReport\Incidents.xml");
        }

        internal static class Reporting
        {
            internal static TimeSpan UploadTimeout = TimeSpan.FromMinutes(5);
            // The address comes from the "IncidentServiceAddress" app setting; the placeholder stays the default.
            internal static Uri ServiceAddress = new Uri(ConfigurationManager.AppSettings["IncidentServiceAddress"] ?? "http://services.example/IncidentReporting/ReportService.svc");
        }

        /// <summary>
        /// These values are separate from the ones in AppSettings: this window lasts 2 minutes,
        /// against a 5-minute AppSettings default.
        /// </summary>
        internal static class RestartWindow
        {
            internal static int MaxErrorsPerRestartWindow = 3;
            internal static TimeSpan RestartWindowDuration = TimeSpan.FromMinutes(2);
            internal static TimeSpan RestartWindowViolationDelay = TimeSpan.FromMinutes(30);
        }

        internal static class Restart
        {
            internal static TimeSpan ProcessStopTimeout = TimeSpan.FromMinutes(1);
            internal static TimeSpan ServiceStopTimeout = TimeSpan.FromMinutes(5);
            internal static TimeSpan ServiceStartTimeout = TimeSpan.FromMinutes(1);
        }

        internal static class StartupArgs
        {
            internal const string Silent = "silent";
            internal const string ErrorPath = "error";
            internal const string ProcessID = "pid";
            internal const string ProcessPath = "exe";
            internal const string RestartArgs = "args";
            internal const string ServiceName = "service";

        }
    }
}
