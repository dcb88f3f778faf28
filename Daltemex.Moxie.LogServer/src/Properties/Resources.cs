/*
 * Exposes the strings stored in the assembly's embedded resources under the base name
 * Daltemex.Moxie.LogServer.Properties.Resources, with one static property for each key. The
 * ResourceManager is created on first use and then cached for the life of the process. Every
 * property asks it for one key, using the culture in Culture, which is null unless a caller sets
 * it. All members are static, so a culture set anywhere changes every later lookup in the process.
 */
namespace Daltemex.Moxie.LogServer.Properties
{
    /// <summary>
    /// DebuggerNonUserCode makes the debugger step over these members. GeneratedCode names the
    /// resource tool that writes this class, so hand edits are lost when the tool rewrites the
    /// file.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal class Resources
    {
        /// <summary>
        /// Null until ResourceManager is first read; after that it holds the one shared instance.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// While null, lookups use the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        /// <summary>
        /// The constructor exists only so the type can be declared; nothing needs an instance,
        /// because every member is static.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
        /// <summary>
        /// EditorBrowsable Advanced hides this member from IntelliSense by default, but it can
        /// still be called.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // There is no lock here. Two threads reading at the same moment can each create a
                // manager; the last assignment is kept, and both managers read the same resources.
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    // The base name must match the manifest name of the embedded resource. If it
                    // does not, lookups throw MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Moxie.LogServer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        /// <summary>
        /// Setting this value redirects every property below to that culture. Setting it back to
        /// null returns lookups to the current UI culture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        /// <summary>
        /// GetString falls back from a specific culture to its neutral culture and then to the
        /// invariant resources. It returns null when none of them has the key.
        /// </summary>
        internal static string ApplicationName
        {
            get
            {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        /// <summary>
        /// Each property passes a key literal that matches its own name. Renaming a property
        /// therefore leaves the key unchanged, but renaming the entry in the resource file requires
        /// changing the literal too.
        /// </summary>
        internal static string CommonEventLogFailed
        {
            get
            {
                return ResourceManager.GetString("CommonEventLogFailed", resourceCulture);
            }
        }
        internal static string DataServerConnected
        {
            get
            {
                return ResourceManager.GetString("DataServerConnected", resourceCulture);
            }
        }
        internal static string DataServerDisconnected
        {
            get
            {
                return ResourceManager.GetString("DataServerDisconnected", resourceCulture);
            }
        }
        /// <summary>
        /// DiskBytes, DiskGB and DiskMB are three separate keys. Any unit text or format
        /// placeholders live in the resource entries, not in this code.
        /// </summary>
        internal static string DiskBytes
        {
            get
            {
                return ResourceManager.GetString("DiskBytes", resourceCulture);
            }
        }
        internal static string DiskGB
        {
            get
            {
                return ResourceManager.GetString("DiskGB", resourceCulture);
            }
        }
        internal static string DiskMB
        {
            get
            {
                return ResourceManager.GetString("DiskMB", resourceCulture);
            }
        }
        internal static string InfoSpacer
        {
            get
            {
                return ResourceManager.GetString("InfoSpacer", resourceCulture);
            }
        }
        /// <summary>
        /// Keys from here through LogDatabaseUploaderWorkCycleError share the LogDatabaseUploader
        /// prefix. Each one is looked up afresh on every read.
        /// </summary>
        internal static string LogDatabaseUploaderConnectionError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderConnectionError", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderCriticalErrorEventLog
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderCriticalErrorEventLog", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderCriticalErrorMonitor
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderCriticalErrorMonitor", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderErrorConnectingToStatusDb
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderErrorConnectingToStatusDb", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderLogCorruptError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderLogCorruptError", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderLogFailedError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderLogFailedError", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderLogSuccessfulError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderLogSuccessfulError", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderMonitorStatusDbAvailable
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderMonitorStatusDbAvailable", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderMonitorStatusDbUnavailable
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderMonitorStatusDbUnavailable", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStarted
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStarted", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStartError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStartError", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStartFailed
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStartFailed", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStarting
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStarting", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStartSucceeded
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStartSucceeded", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStopError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStopError", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStopFailed
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStopFailed", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStopped
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStopped", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStopping
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStopping", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStoppingDueToDispose
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStoppingDueToDispose", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStopSucceeded
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStopSucceeded", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderStopTaskWaitTimeout
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderStopTaskWaitTimeout", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderTaskWaitFailed
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderTaskWaitFailed", resourceCulture);
            }
        }
        internal static string LogDatabaseUploaderWorkCycleError
        {
            get
            {
                return ResourceManager.GetString("LogDatabaseUploaderWorkCycleError", resourceCulture);
            }
        }
        /// <summary>
        /// Lookups are case-sensitive by default, so a key whose letter case differs from the
        /// resource entry returns null.
        /// </summary>
        internal static string LogProcessingServiceComponentFault
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceComponentFault", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStarted
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStarted", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStartError
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStartError", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStarting
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStarting", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStartingDueToFault
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStartingDueToFault", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStopError
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStopError", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStopped
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStopped", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStopping
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStopping", resourceCulture);
            }
        }
        internal static string LogProcessingServiceStoppingDueToFault
        {
            get
            {
                return ResourceManager.GetString("LogProcessingServiceStoppingDueToFault", resourceCulture);
            }
        }
        internal static string LogProcessorServiceStartFailed
        {
            get
            {
                return ResourceManager.GetString("LogProcessorServiceStartFailed", resourceCulture);
            }
        }
        internal static string LogProcessorServiceStarting
        {
            get
            {
                return ResourceManager.GetString("LogProcessorServiceStarting", resourceCulture);
            }
        }
        internal static string LogProcessorServiceStartSucceeded
        {
            get
            {
                return ResourceManager.GetString("LogProcessorServiceStartSucceeded", resourceCulture);
            }
        }
        /// <summary>
        /// The LogServer keys below are read one at a time. A caller that formats several of them
        /// gets each in the culture current at the moment of its own read.
        /// </summary>
        internal static string LogServerCache
        {
            get
            {
                return ResourceManager.GetString("LogServerCache", resourceCulture);
            }
        }
        internal static string LogServerCertificate
        {
            get
            {
                return ResourceManager.GetString("LogServerCertificate", resourceCulture);
            }
        }
        internal static string LogServerCertificateStore
        {
            get
            {
                return ResourceManager.GetString("LogServerCertificateStore", resourceCulture);
            }
        }
        internal static string LogServerConfigLogServer
        {
            get
            {
                return ResourceManager.GetString("LogServerConfigLogServer", resourceCulture);
            }
        }
        internal static string LogServerConfiguratingInfo
        {
            get
            {
                return ResourceManager.GetString("LogServerConfiguratingInfo", resourceCulture);
            }
        }
        internal static string LogServerConfigurationIsMissing
        {
            get
            {
                return ResourceManager.GetString("LogServerConfigurationIsMissing", resourceCulture);
            }
        }
        internal static string LogServerEventLogSourceName
        {
            get
            {
                return ResourceManager.GetString("LogServerEventLogSourceName", resourceCulture);
            }
        }
        internal static string LogServerFreeSpace
        {
            get
            {
                return ResourceManager.GetString("LogServerFreeSpace", resourceCulture);
            }
        }
        internal static string LogServerHttpConfigPort
        {
            get
            {
                return ResourceManager.GetString("LogServerHttpConfigPort", resourceCulture);
            }
        }
        internal static string LogServerHttpsConfigPort
        {
            get
            {
                return ResourceManager.GetString("LogServerHttpsConfigPort", resourceCulture);
            }
        }
        internal static string LogServerMinimumDisk
        {
            get
            {
                return ResourceManager.GetString("LogServerMinimumDisk", resourceCulture);
            }
        }
        internal static string LogServerProtocol
        {
            get
            {
                return ResourceManager.GetString("LogServerProtocol", resourceCulture);
            }
        }
        internal static string LogServerSQLAuthentication
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLAuthentication", resourceCulture);
            }
        }
        internal static string LogServerSQLDatabases
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLDatabases", resourceCulture);
            }
        }
        internal static string LogServerSQLInformation
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLInformation", resourceCulture);
            }
        }
        internal static string LogServerSQLLog
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLLog", resourceCulture);
            }
        }
        internal static string LogServerSQLServerName
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLServerName", resourceCulture);
            }
        }
        internal static string LogServerSQLServerPort
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLServerPort", resourceCulture);
            }
        }
        internal static string LogServerSQLStage1
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLStage1", resourceCulture);
            }
        }
        internal static string LogServerSQLStage2
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLStage2", resourceCulture);
            }
        }
        internal static string LogServerSQLStatus
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLStatus", resourceCulture);
            }
        }
        internal static string LogServerSQLUsername
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLUsername", resourceCulture);
            }
        }
        internal static string LogServerSQLWindowsAuthentication
        {
            get
            {
                return ResourceManager.GetString("LogServerSQLWindowsAuthentication", resourceCulture);
            }
        }
        /// <summary>
        /// Keys starting New and Retry are separate entries, so each pair must be kept in step in
        /// the resource file.
        /// </summary>
        internal static string NewLogDatabaseUploaderStage1DbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("NewLogDatabaseUploaderStage1DbConnectionFailed", resourceCulture);
            }
        }
        internal static string NewLogDatabaseUploaderStage1DbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("NewLogDatabaseUploaderStage1DbConnectionSucceeded", resourceCulture);
            }
        }
        internal static string NewLogDatabaseUploaderStatusDbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("NewLogDatabaseUploaderStatusDbConnectionFailed", resourceCulture);
            }
        }
        internal static string NewLogDatabaseUploaderStatusDbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("NewLogDatabaseUploaderStatusDbConnectionSucceeded", resourceCulture);
            }
        }
        internal static string RetryLogDatabaseUploaderStage1DbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("RetryLogDatabaseUploaderStage1DbConnectionFailed", resourceCulture);
            }
        }
        internal static string RetryLogDatabaseUploaderStage1DbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("RetryLogDatabaseUploaderStage1DbConnectionSucceeded", resourceCulture);
            }
        }
        internal static string RetryLogDatabaseUploaderStatusDbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("RetryLogDatabaseUploaderStatusDbConnectionFailed", resourceCulture);
            }
        }
        internal static string RetryLogDatabaseUploaderStatusDbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("RetryLogDatabaseUploaderStatusDbConnectionSucceeded", resourceCulture);
            }
        }
        internal static string Separator
        {
            get
            {
                return ResourceManager.GetString("Separator", resourceCulture);
            }
        }
        internal static string ServiceRegistryFailed
        {
            get
            {
                return ResourceManager.GetString("ServiceRegistryFailed", resourceCulture);
            }
        }
        /// <summary>
        /// The Startup keys are ordinary lookups with no ordering between them; the order in which
        /// they are used is decided by their callers.
        /// </summary>
        internal static string StartupBegin
        {
            get
            {
                return ResourceManager.GetString("StartupBegin", resourceCulture);
            }
        }
        internal static string StartupComplete
        {
            get
            {
                return ResourceManager.GetString("StartupComplete", resourceCulture);
            }
        }
        internal static string StartupConfigEmpty
        {
            get
            {
                return ResourceManager.GetString("StartupConfigEmpty", resourceCulture);
            }
        }
        internal static string StartupDatabaseCheck
        {
            get
            {
                return ResourceManager.GetString("StartupDatabaseCheck", resourceCulture);
            }
        }
        internal static string StartupDirectoryFailed
        {
            get
            {
                return ResourceManager.GetString("StartupDirectoryFailed", resourceCulture);
            }
        }
        internal static string StartupGetConfig
        {
            get
            {
                return ResourceManager.GetString("StartupGetConfig", resourceCulture);
            }
        }
        internal static string StartupLogServerServiceFailed
        {
            get
            {
                return ResourceManager.GetString("StartupLogServerServiceFailed", resourceCulture);
            }
        }
        internal static string StartupNoAssignedConfiguration
        {
            get
            {
                return ResourceManager.GetString("StartupNoAssignedConfiguration", resourceCulture);
            }
        }
        internal static string StartupProcessConfiguration
        {
            get
            {
                return ResourceManager.GetString("StartupProcessConfiguration", resourceCulture);
            }
        }
        /// <summary>
        /// The lookup uses exactly this spelling, StatupReconcileFileSystem, so the resource entry
        /// must be spelled the same way.
        /// </summary>
        internal static string StatupReconcileFileSystem
        {
            get
            {
                return ResourceManager.GetString("StatupReconcileFileSystem", resourceCulture);
            }
        }
        /// <summary>
        /// The StatusDatabaseReconciliation keys follow the same pattern, one entry each; a missing
        /// entry yields null rather than an exception.
        /// </summary>
        internal static string StatusDatabaseReconciliationBatchFailed
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationBatchFailed", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationBatchStarted
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationBatchStarted", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationBatchSuccessful
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationBatchSuccessful", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationCompleted
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationCompleted", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationError
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationError", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationFailedCreateStatusRepositoryError
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationFailedCreateStatusRepositoryError", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationFailedDirectoryNotFound
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationFailedDirectoryNotFound", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationFailedNoConfiguration
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationFailedNoConfiguration", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationFilesThatShouldHaveBeenDeleted
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationFilesThatShouldHaveBeenDeleted", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationInitializeStatusRepositoryFailed
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationInitializeStatusRepositoryFailed", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationMissingFiles
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationMissingFiles", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationStarting
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationStarting", resourceCulture);
            }
        }
        internal static string StatusDatabaseReconciliationStartup
        {
            get
            {
                return ResourceManager.GetString("StatusDatabaseReconciliationStartup", resourceCulture);
            }
        }
        internal static string StatusFileWriterStatusDbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("StatusFileWriterStatusDbConnectionFailed", resourceCulture);
            }
        }
        internal static string StatusFileWriterStatusDbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("StatusFileWriterStatusDbConnectionSucceeded", resourceCulture);
            }
        }
        internal static string StatusRequestFileReaderStatusDbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("StatusRequestFileReaderStatusDbConnectionFailed", resourceCulture);
            }
        }
        internal static string StatusRequestFileReaderStatusDbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("StatusRequestFileReaderStatusDbConnectionSucceeded", resourceCulture);
            }
        }
        /// <summary>
        /// The last pair of keys. Adding a new string means adding both a resource entry and a
        /// property whose literal matches that entry.
        /// </summary>
        internal static string ZipContainerUnpackagerStatusDbConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("ZipContainerUnpackagerStatusDbConnectionFailed", resourceCulture);
            }
        }
        internal static string ZipContainerUnpackagerStatusDbConnectionSucceeded
        {
            get
            {
                return ResourceManager.GetString("ZipContainerUnpackagerStatusDbConnectionSucceeded", resourceCulture);
            }
        }
    }
}
