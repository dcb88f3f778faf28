namespace Daltemex.Common {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PlayerResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PlayerResources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Common.PlayerResources", typeof(PlayerResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AssignedItemChanged {
            get {
                return ResourceManager.GetString("AssignedItemChanged", resourceCulture);
            }
        }
        public static string AssignedItemMissing {
            get {
                return ResourceManager.GetString("AssignedItemMissing", resourceCulture);
            }
        }
        public static string AssignedItemMissingLog {
            get {
                return ResourceManager.GetString("AssignedItemMissingLog", resourceCulture);
            }
        }
        public static string AutoLogonDomain {
            get {
                return ResourceManager.GetString("AutoLogonDomain", resourceCulture);
            }
        }
        public static string AutoLogonPassword {
            get {
                return ResourceManager.GetString("AutoLogonPassword", resourceCulture);
            }
        }
        public static string AutoLogonUser {
            get {
                return ResourceManager.GetString("AutoLogonUser", resourceCulture);
            }
        }
        public static string Bitness_32 {
            get {
                return ResourceManager.GetString("Bitness_32", resourceCulture);
            }
        }
        public static string Bitness_64 {
            get {
                return ResourceManager.GetString("Bitness_64", resourceCulture);
            }
        }
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        public static string ConnectingToAgent {
            get {
                return ResourceManager.GetString("ConnectingToAgent", resourceCulture);
            }
        }
        public static string ConnectingToDataServer {
            get {
                return ResourceManager.GetString("ConnectingToDataServer", resourceCulture);
            }
        }
        public static string ContentStopped {
            get {
                return ResourceManager.GetString("ContentStopped", resourceCulture);
            }
        }
        public static string DataServer {
            get {
                return ResourceManager.GetString("DataServer", resourceCulture);
            }
        }
        public static string DataServerConnectionSetup {
            get {
                return ResourceManager.GetString("DataServerConnectionSetup", resourceCulture);
            }
        }
        public static string DataServerUnavailableRunningFromLocalCache {
            get {
                return ResourceManager.GetString("DataServerUnavailableRunningFromLocalCache", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment failed..
        /// </summary>
        public static string DeploymentFailed {
            get {
                return ResourceManager.GetString("DeploymentFailed", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment file arrived..
        /// </summary>
        public static string DeploymentFileArrived {
            get {
                return ResourceManager.GetString("DeploymentFileArrived", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment file is missing..
        /// </summary>
        public static string DeploymentFileMissing {
            get {
                return ResourceManager.GetString("DeploymentFileMissing", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment install in progress..
        /// </summary>
        public static string DeploymentInstallInProgress {
            get {
                return ResourceManager.GetString("DeploymentInstallInProgress", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment invalid..
        /// </summary>
        public static string DeploymentInvalid {
            get {
                return ResourceManager.GetString("DeploymentInvalid", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment not installed..
        /// </summary>
        public static string DeploymentNotInstalled {
            get {
                return ResourceManager.GetString("DeploymentNotInstalled", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment retrieval..
        /// </summary>
        public static string DeploymentRetrieval {
            get {
                return ResourceManager.GetString("DeploymentRetrieval", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment running..
        /// </summary>
        public static string DeploymentRunning {
            get {
                return ResourceManager.GetString("DeploymentRunning", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment started..
        /// </summary>
        public static string DeploymentStarted {
            get {
                return ResourceManager.GetString("DeploymentStarted", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment successful..
        /// </summary>
        public static string DeploymentSuccess {
            get {
                return ResourceManager.GetString("DeploymentSuccess", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment is not allowed and UAC permission not granted..
        /// </summary>
        public static string DeploymentUACError {
            get {
                return ResourceManager.GetString("DeploymentUACError", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Deployment is not allowed due to UAC being activated..
        /// </summary>
        public static string DeploymentUACOn {
            get {
                return ResourceManager.GetString("DeploymentUACOn", resourceCulture);
            }
        }
        public static string DeployNeedsComputerRestart {
            get {
                return ResourceManager.GetString("DeployNeedsComputerRestart", resourceCulture);
            }
        }
        public static string FileReportedMissing {
            get {
                return ResourceManager.GetString("FileReportedMissing", resourceCulture);
            }
        }
        public static string Incoming {
            get {
                return ResourceManager.GetString("Incoming", resourceCulture);
            }
        }
        public static string InitializingDataServerConnection {
            get {
                return ResourceManager.GetString("InitializingDataServerConnection", resourceCulture);
            }
        }
        public static string InitializingMoxiePlayer {
            get {
                return ResourceManager.GetString("InitializingMoxiePlayer", resourceCulture);
            }
        }
        public static string Item {
            get {
                return ResourceManager.GetString("Item", resourceCulture);
            }
        }
        public static string ItemFailedToResolve {
            get {
                return ResourceManager.GetString("ItemFailedToResolve", resourceCulture);
            }
        }
        public static string ItemMissing {
            get {
                return ResourceManager.GetString("ItemMissing", resourceCulture);
            }
        }
        public static string LogFileAlreadyExists {
            get {
                return ResourceManager.GetString("LogFileAlreadyExists", resourceCulture);
            }
        }
        public static string LogFileAssigned {
            get {
                return ResourceManager.GetString("LogFileAssigned", resourceCulture);
            }
        }
        public static string LogFileComplete {
            get {
                return ResourceManager.GetString("LogFileComplete", resourceCulture);
            }
        }
        public static string LogFileRequests {
            get {
                return ResourceManager.GetString("LogFileRequests", resourceCulture);
            }
        }
        public static string LogFilesFiltered {
            get {
                return ResourceManager.GetString("LogFilesFiltered", resourceCulture);
            }
        }
        public static string LogFilesInCache {
            get {
                return ResourceManager.GetString("LogFilesInCache", resourceCulture);
            }
        }
        public static string LogFilesMissing {
            get {
                return ResourceManager.GetString("LogFilesMissing", resourceCulture);
            }
        }
        public static string LogLayoutAssigned {
            get {
                return ResourceManager.GetString("LogLayoutAssigned", resourceCulture);
            }
        }
        public static string LogLayoutChanged {
            get {
                return ResourceManager.GetString("LogLayoutChanged", resourceCulture);
            }
        }
        public static string LogNewContent {
            get {
                return ResourceManager.GetString("LogNewContent", resourceCulture);
            }
        }
        public static string LogNoContent {
            get {
                return ResourceManager.GetString("LogNoContent", resourceCulture);
            }
        }
        public static string LogonTitle {
            get {
                return ResourceManager.GetString("LogonTitle", resourceCulture);
            }
        }
        public static string LogPlayerPurged {
            get {
                return ResourceManager.GetString("LogPlayerPurged", resourceCulture);
            }
        }
        public static string LogPlaylistAssigned {
            get {
                return ResourceManager.GetString("LogPlaylistAssigned", resourceCulture);
            }
        }
        public static string LogPlaylistChanged {
            get {
                return ResourceManager.GetString("LogPlaylistChanged", resourceCulture);
            }
        }
        public static string LogProcessing {
            get {
                return ResourceManager.GetString("LogProcessing", resourceCulture);
            }
        }
        public static string LogProcessingDataSheet {
            get {
                return ResourceManager.GetString("LogProcessingDataSheet", resourceCulture);
            }
        }
        public static string LogProcessingFolder {
            get {
                return ResourceManager.GetString("LogProcessingFolder", resourceCulture);
            }
        }
        public static string LogProcessingLayout {
            get {
                return ResourceManager.GetString("LogProcessingLayout", resourceCulture);
            }
        }
        public static string LogProcessingMap {
            get {
                return ResourceManager.GetString("LogProcessingMap", resourceCulture);
            }
        }
        public static string LogProcessingPlaylist {
            get {
                return ResourceManager.GetString("LogProcessingPlaylist", resourceCulture);
            }
        }
        public static string LogProcessingScript {
            get {
                return ResourceManager.GetString("LogProcessingScript", resourceCulture);
            }
        }
        public static string LogRemotePurge {
            get {
                return ResourceManager.GetString("LogRemotePurge", resourceCulture);
            }
        }
        public static string LogRequestFromDataServer {
            get {
                return ResourceManager.GetString("LogRequestFromDataServer", resourceCulture);
            }
        }
        public static string LogRequiredFiles {
            get {
                return ResourceManager.GetString("LogRequiredFiles", resourceCulture);
            }
        }
        public static string LogScheduleAssigned {
            get {
                return ResourceManager.GetString("LogScheduleAssigned", resourceCulture);
            }
        }
        public static string LogScheduleChanged {
            get {
                return ResourceManager.GetString("LogScheduleChanged", resourceCulture);
            }
        }
        public static string LogTotalTransferred {
            get {
                return ResourceManager.GetString("LogTotalTransferred", resourceCulture);
            }
        }
        public static string LogTransferSize {
            get {
                return ResourceManager.GetString("LogTransferSize", resourceCulture);
            }
        }
        public static string LogTransmissionComplete {
            get {
                return ResourceManager.GetString("LogTransmissionComplete", resourceCulture);
            }
        }
        public static string MissingContent {
            get {
                return ResourceManager.GetString("MissingContent", resourceCulture);
            }
        }
        public static string MissingContentTotal {
            get {
                return ResourceManager.GetString("MissingContentTotal", resourceCulture);
            }
        }
        public static string MissingFile {
            get {
                return ResourceManager.GetString("MissingFile", resourceCulture);
            }
        }
        public static string MissingSpotContent {
            get {
                return ResourceManager.GetString("MissingSpotContent", resourceCulture);
            }
        }
        public static string MissingSpotContentTotal {
            get {
                return ResourceManager.GetString("MissingSpotContentTotal", resourceCulture);
            }
        }
        public static string NoContactToLogServer {
            get {
                return ResourceManager.GetString("NoContactToLogServer", resourceCulture);
            }
        }
        public static string NoScheduleAvailable {
            get {
                return ResourceManager.GetString("NoScheduleAvailable", resourceCulture);
            }
        }
        public static string NoStatisticsAvailable {
            get {
                return ResourceManager.GetString("NoStatisticsAvailable", resourceCulture);
            }
        }
        public static string NothingCurrentlyScheduled {
            get {
                return ResourceManager.GetString("NothingCurrentlyScheduled", resourceCulture);
            }
        }
        public static string PlayerIsInitialized {
            get {
                return ResourceManager.GetString("PlayerIsInitialized", resourceCulture);
            }
        }
        public static string PlayerNotRunning {
            get {
                return ResourceManager.GetString("PlayerNotRunning", resourceCulture);
            }
        }
        public static string PlayerWaitingOnDataServer {
            get {
                return ResourceManager.GetString("PlayerWaitingOnDataServer", resourceCulture);
            }
        }
        public static string Playing {
            get {
                return ResourceManager.GetString("Playing", resourceCulture);
            }
        }
        public static string PurgingStarted {
            get {
                return ResourceManager.GetString("PurgingStarted", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Restarting player..
        /// </summary>
        public static string RestartingPlayer {
            get {
                return ResourceManager.GetString("RestartingPlayer", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Retrieving data server address..
        /// </summary>
        public static string RetrievingDataServerAddress {
            get {
                return ResourceManager.GetString("RetrievingDataServerAddress", resourceCulture);
            }
        }
        public static string ScheduleReloadEvent {
            get {
                return ResourceManager.GetString("ScheduleReloadEvent", resourceCulture);
            }
        }
        public static string ScreenSaverStartUp {
            get {
                return ResourceManager.GetString("ScreenSaverStartUp", resourceCulture);
            }
        }
        public static string StartingDataConnection {
            get {
                return ResourceManager.GetString("StartingDataConnection", resourceCulture);
            }
        }
        public static string StartingPlayer {
            get {
                return ResourceManager.GetString("StartingPlayer", resourceCulture);
            }
        }
        public static string TransferInProgress {
            get {
                return ResourceManager.GetString("TransferInProgress", resourceCulture);
            }
        }
        public static string TransferWasNotCompleted {
            get {
                return ResourceManager.GetString("TransferWasNotCompleted", resourceCulture);
            }
        }
        public static string TransferWasSuccessful {
            get {
                return ResourceManager.GetString("TransferWasSuccessful", resourceCulture);
            }
        }
        public static string TransferWasSuccessfulMissingItems {
            get {
                return ResourceManager.GetString("TransferWasSuccessfulMissingItems", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Upgrade is not compatible..
        /// </summary>
        public static string UpgradeIncompatible {
            get {
                return ResourceManager.GetString("UpgradeIncompatible", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Upgrade version is older than existing player..
        /// </summary>
        public static string UpgradeOlderVersion {
            get {
                return ResourceManager.GetString("UpgradeOlderVersion", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Upgrade is same version as existing player..
        /// </summary>
        public static string UpgradeSameVersion {
            get {
                return ResourceManager.GetString("UpgradeSameVersion", resourceCulture);
            }
        }
        public static string VersionUpdate {
            get {
                return ResourceManager.GetString("VersionUpdate", resourceCulture);
            }
        }
    }
}
