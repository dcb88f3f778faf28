namespace Daltemex.Moxie.LogServer.Status.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Moxie.LogServer.Status.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        internal static string ContainersComputerFound {
            get {
                return ResourceManager.GetString("ContainersComputerFound", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationAddContentLogToStatusRepositoryError {
            get {
                return ResourceManager.GetString("LogFileReconciliationAddContentLogToStatusRepositoryError", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationAddingToStatusRepository {
            get {
                return ResourceManager.GetString("LogFileReconciliationAddingToStatusRepository", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationFileInStatusRepository {
            get {
                return ResourceManager.GetString("LogFileReconciliationFileInStatusRepository", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationFileNameNotGuid {
            get {
                return ResourceManager.GetString("LogFileReconciliationFileNameNotGuid", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationFileNameNotRelative {
            get {
                return ResourceManager.GetString("LogFileReconciliationFileNameNotRelative", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationFileNotInStatusRepository {
            get {
                return ResourceManager.GetString("LogFileReconciliationFileNotInStatusRepository", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationReconcilingFile {
            get {
                return ResourceManager.GetString("LogFileReconciliationReconcilingFile", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationReconcilingFolderError {
            get {
                return ResourceManager.GetString("LogFileReconciliationReconcilingFolderError", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationReconcilingFolderStarted {
            get {
                return ResourceManager.GetString("LogFileReconciliationReconcilingFolderStarted", resourceCulture);
            }
        }
        
        internal static string LogFileReconciliationStarting {
            get {
                return ResourceManager.GetString("LogFileReconciliationStarting", resourceCulture);
            }
        }
        
        internal static string SafeActiveDirectoryFolderNamesError {
            get {
                return ResourceManager.GetString("SafeActiveDirectoryFolderNamesError", resourceCulture);
            }
        }
        
        internal static string StatusArchievPurgeFailed {
            get {
                return ResourceManager.GetString("StatusArchievPurgeFailed", resourceCulture);
            }
        }
        
        internal static string StatusArchivePurgeFailed {
            get {
                return ResourceManager.GetString("StatusArchivePurgeFailed", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationBatchFailed {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationBatchFailed", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationBatchStarted {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationBatchStarted", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationBatchSuccessful {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationBatchSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationCompleted {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationCompleted", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationContainerStatusError {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationContainerStatusError", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationContainerStatusSuccessful {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationContainerStatusSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationError {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationError", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationFailedCreateStatusRepositoryError {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationFailedCreateStatusRepositoryError", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationFailedDirectoryNotFound {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationFailedDirectoryNotFound", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationFailedNoConfiguration {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationFailedNoConfiguration", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationFilesThatShouldHaveBeenDeleted {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationFilesThatShouldHaveBeenDeleted", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationInitializeStatusRepositoryFailed {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationInitializeStatusRepositoryFailed", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationLogFileCorruptStatusError {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationLogFileCorruptStatusError", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationLogFileCorruptStatusSuccessful {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationLogFileCorruptStatusSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationMissingFiles {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationMissingFiles", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationRequestedContentLogStatusError {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationRequestedContentLogStatusError", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationRequestedContentLogStatusSuccessful {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationRequestedContentLogStatusSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationStarting {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationStarting", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationStartup {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationStartup", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationWrittenToPermanentStorageStatusError {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationWrittenToPermanentStorageStatusError", resourceCulture);
            }
        }
        
        internal static string StatusDatabaseReconciliationWrittenToPermanentStorageStatusSuccessful {
            get {
                return ResourceManager.GetString("StatusDatabaseReconciliationWrittenToPermanentStorageStatusSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterCompressedCompletedStatusFile {
            get {
                return ResourceManager.GetString("StatusFileWriterCompressedCompletedStatusFile", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterDeletedTempCompressedStatusFile {
            get {
                return ResourceManager.GetString("StatusFileWriterDeletedTempCompressedStatusFile", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterDeletedTempNonCompressedStatusFile {
            get {
                return ResourceManager.GetString("StatusFileWriterDeletedTempNonCompressedStatusFile", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterErrorDeletingContainerStatuses {
            get {
                return ResourceManager.GetString("StatusFileWriterErrorDeletingContainerStatuses", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterErrorDeletingContentLogStatuses {
            get {
                return ResourceManager.GetString("StatusFileWriterErrorDeletingContentLogStatuses", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterErrorDeletingNonCompressedStatusFile {
            get {
                return ResourceManager.GetString("StatusFileWriterErrorDeletingNonCompressedStatusFile", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterErrorDeletingRequestedContentLogStatuses {
            get {
                return ResourceManager.GetString("StatusFileWriterErrorDeletingRequestedContentLogStatuses", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterErrorRenamingTempCompressedStatusFile {
            get {
                return ResourceManager.GetString("StatusFileWriterErrorRenamingTempCompressedStatusFile", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterErrorWritingStatusFile {
            get {
                return ResourceManager.GetString("StatusFileWriterErrorWritingStatusFile", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceCompressionError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceCompressionError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceCriticalErrorEventLog {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceCriticalErrorEventLog", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceCriticalErrorMonitor {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceCriticalErrorMonitor", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceDeleteCorruptContainerStatusError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceDeleteCorruptContainerStatusError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceDeleteFinishedContentLogStatusError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceDeleteFinishedContentLogStatusError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceDeleteRequestedContentLogStatusError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceDeleteRequestedContentLogStatusError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceRetrievedClaComputers {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceRetrievedClaComputers", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStarted {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStarted", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStartError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStartError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStarting {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStarting", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStatusFileAlreadyExists {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStatusFileAlreadyExists", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStatusFileWritten {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStatusFileWritten", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStopError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStopError", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStopped {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStopped", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStopping {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStopping", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceStopTaskWaitTimeout {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceStopTaskWaitTimeout", resourceCulture);
            }
        }
        
        internal static string StatusFileWriterServiceWriteStatusFileError {
            get {
                return ResourceManager.GetString("StatusFileWriterServiceWriteStatusFileError", resourceCulture);
            }
        }
        
        internal static string StatusRequestComputersFound {
            get {
                return ResourceManager.GetString("StatusRequestComputersFound", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderFileDeleteError {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderFileDeleteError", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderFileProcessingError {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderFileProcessingError", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderFileProcessingStarting {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderFileProcessingStarting", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderProcessingError {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderProcessingError", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderServiceCriticalErrorEventLog {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderServiceCriticalErrorEventLog", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderServiceCriticalErrorMonitor {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderServiceCriticalErrorMonitor", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderStartFailed {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderStartFailed", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderStarting {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderStarting", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderStartSuccessful {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderStartSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderStopFailed {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderStopFailed", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderStopping {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderStopping", resourceCulture);
            }
        }
        
        internal static string StatusRequestFileReaderStopSuccessful {
            get {
                return ResourceManager.GetString("StatusRequestFileReaderStopSuccessful", resourceCulture);
            }
        }
        
        internal static string StatusRequestProcessingCycleStarting {
            get {
                return ResourceManager.GetString("StatusRequestProcessingCycleStarting", resourceCulture);
            }
        }
        
        internal static string StatusRequestReconcileForFile {
            get {
                return ResourceManager.GetString("StatusRequestReconcileForFile", resourceCulture);
            }
        }
        
        internal static string StatusRequestReconcileForFileComplete {
            get {
                return ResourceManager.GetString("StatusRequestReconcileForFileComplete", resourceCulture);
            }
        }
        
        internal static string StatusRequestReconcileForFileError {
            get {
                return ResourceManager.GetString("StatusRequestReconcileForFileError", resourceCulture);
            }
        }
    }
}
