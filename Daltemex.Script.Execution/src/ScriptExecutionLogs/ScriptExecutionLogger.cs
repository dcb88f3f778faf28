/*
 * Builds a content-logging pipeline once per logger and turns each script run into a content log
 * record. The constructor fixes the application name and the folder, and wires the serializers,
 * directory calculation and file-system storage into one service. TryLog fills a record from a
 * run's values and times and hands it to that service. The instance manager keeps the process's
 * single logger; ScriptRunner reads it after each run and skips logging while it is null.
 */
using System;
using System.Configuration;
using System.Linq;
using Daltemex.Data;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Logger;
using Daltemex.Moxie.ContentLogging.Serialization;
using Daltemex.Moxie.ContentLogging.Storage;
using Daltemex.Moxie.ContentLogging.Storage.FileSystem;
using Daltemex.Moxie.Serialization;

namespace Daltemex.Script.Execution.ScriptExecutionLogs
{
    /// <summary>
    /// Writes each script run as a content log ("ScriptExecution", the run's times and its
    /// ScriptExecutionDynamicValues) to the content-log folder the logging agent collects from:
    /// the setting ScriptExecutionLogFolder (environment DALTEMEX_SCRIPT_EXECUTION_LOGS), by
    /// default the producers' folder of the content logging.
    /// </summary>
    public class ScriptExecutionLogger
    {
        public const string LogType = "ScriptExecution";

        private readonly ContentLoggingService _Logger;

        public ScriptExecutionLogger(BackboneConnection connection)
        {
            // Falls back to "ScriptEngine" when there is no connection or its server has no
            // application name.
            ApplicationName = connection != null && !string.IsNullOrEmpty(connection.LocalServer.ApplicationName) ? connection.LocalServer.ApplicationName : "ScriptEngine";
            // An explicit setting wins; otherwise the content logging's default producer folder is
            // used.
            LogFolder = LogFolderSetting ?? ContentLoggingDefaultPathProvider.GetContentLogsProducerStorageDefaultPath();
            var serializers = new SerializerService(new ISerializer[]
            {
                new ContentLogSerializer(), new ContentLogKeyValuePairXmlSerializer(), new ContentLogKeyValuePairCollectionXmlSerializer()
            });
            // Log files are placed in folders derived from LogFolder down to the
            // application-instance level.
            _Logger = new ContentLoggingService(new ContentLogFileSystemStorageService(
                new ContentLogDirectoryCreationService(new ContentLogDirectoryPathCalculationService(LogFolder, ContentLogDirectoryHierarchyLevel.ApplicationInstance)),
                serializers));
        }

        public string ApplicationName { get; private set; }

        public string LogFolder { get; private set; }

        private static string LogFolderSetting
        {
            get
            {
                // The environment variable is checked first and overrides the app setting; an
                // empty value counts as unset, so null means that neither is given.
                var value = System.Environment.GetEnvironmentVariable("DALTEMEX_SCRIPT_EXECUTION_LOGS");
                if (string.IsNullOrEmpty(value))
                {
                    value = ConfigurationManager.AppSettings["ScriptExecutionLogFolder"];
                }
                return string.IsNullOrEmpty(value) ? null : value;
            }
        }

        public bool TryLog(ScriptExecutionDynamicValues values, DateTime runStart, DateTime runEnd, out string[] errors)
        {
            // Each record gets a new id; the run's local times are converted to UTC, while
            // Duration is taken from the two values as given, so a start of 10:00:00 and an end of
            // 10:00:02.5 give 2.5 seconds.
            var log = new ContentLog
            {
                Id = Guid.NewGuid(),
                LogType = LogType,
                IncidentDateTime = runEnd.ToUniversalTime(),
                LoggedDateTime = DateTime.UtcNow,
                StartDateTime = runStart.ToUniversalTime(),
                EndDateTime = runEnd.ToUniversalTime(),
                Duration = runEnd - runStart,
                Source = new ContentLogSource
                {
                    ApplicationName = ApplicationName,
                    ApplicationInstanceName = System.Environment.MachineName,
                    ComputerName = System.Environment.MachineName,
                    UserName = System.Environment.UserName,
                    Domain = System.Environment.UserDomainName,
                    Forest = System.Environment.UserDomainName
                }
            };
            // Each pair of the run's values becomes one dynamic value of the record.
            foreach (var pair in values.GetValues())
            {
                log.DynamicValues.Add(pair);
            }
            // Success and any errors come from the storage service, not from this class.
            return _Logger.TryLog(log, out errors);
        }
    }

    /// <summary>The script execution logger of the process, built for the engine's connection.</summary>
    public static class ScriptExecutionLoggerInstanceManager
    {
        /// <summary>
        /// Guards replacing and clearing Instance.
        /// </summary>
        private static readonly object _Gate = new object();

        public static ScriptExecutionLogger Instance { get; private set; }

        public static void BuildScriptExecutionLoggerInstance(BackboneConnection connection)
        {
            lock (_Gate)
            {
                // A later build replaces the earlier logger, so later runs log with the newer
                // connection's application name and the folder setting read at that time.
                Instance = new ScriptExecutionLogger(connection);
            }
        }

        public static void StopScriptExecutionLoggerInstance()
        {
            lock (_Gate)
            {
                // While Instance is null, runs are not logged.
                Instance = null;
            }
        }
    }
}
