namespace Daltemex.PlayerView.Common {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PlayerViewResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PlayerViewResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.PlayerView.Common.PlayerViewResources", typeof(PlayerViewResources).Assembly);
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
        
        public static string AccessDenied {
            get {
                return ResourceManager.GetString("AccessDenied", resourceCulture);
            }
        }
        
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        public static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_ClientIdentifier {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_ClientIdentifier", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_ColumnOffset {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_ColumnOffset", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Computer {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Computer", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Connected {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Connected", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_CurrentAssignment {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_CurrentAssignment", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_CurrentProgress {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_CurrentProgress", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_CurrentStatus {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_CurrentStatus", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_DedicatedDatapipeConnection {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_DedicatedDatapipeConnection", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_DisconnectedIndicator {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_DisconnectedIndicator", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Domain {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Domain", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Forest {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Forest", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_HardDriveFreeSpace {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_HardDriveFreeSpace", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_HardDriveTotalSize {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_HardDriveTotalSize", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Height {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Height", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Left {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Left", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_LocalDataConnectedStatus {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_LocalDataConnectedStatus", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_LocalDataServerId {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_LocalDataServerId", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Location {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Location", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Logging {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Logging", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_LogServer {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_LogServer", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Monitor {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Monitor", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Name {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Name", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_PendingAssignment {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_PendingAssignment", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_PendingTransmission {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_PendingTransmission", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_PlayerMouseCursor {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_PlayerMouseCursor", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_PlayerWindowLock {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_PlayerWindowLock", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_PrimaryDataPipePort {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_PrimaryDataPipePort", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_PrimaryDataPipeServerIp {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_PrimaryDataPipeServerIp", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_RowOffset {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_RowOffset", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_ScriptTaskExecutionEnabled {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_ScriptTaskExecutionEnabled", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SecondaryDataPipePort {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SecondaryDataPipePort", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SecondaryDataPipeServerIp {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SecondaryDataPipeServerIp", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SheetOffset {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SheetOffset", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SpotContentInterrupt {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SpotContentInterrupt", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SpotContentSchedulePath {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SpotContentSchedulePath", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SyncParent {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SyncParent", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SyncPort {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SyncPort", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_SyncState {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_SyncState", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Top {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Top", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_TransmissionSchedulePath {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_TransmissionSchedulePath", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_UseDataPipeLocalDataInfo {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_UseDataPipeLocalDataInfo", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_UseSecondaryDataPipeServer {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_UseSecondaryDataPipeServer", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Version {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Version", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_Width {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_Width", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_WindowState {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_WindowState", resourceCulture);
            }
        }
        
        public static string ApplicationColumnsEnum_WindowStyle {
            get {
                return ResourceManager.GetString("ApplicationColumnsEnum_WindowStyle", resourceCulture);
            }
        }
        
        public static string AreYouSureYouWantToDeleteTheFilterForThisPlayerView {
            get {
                return ResourceManager.GetString("AreYouSureYouWantToDeleteTheFilterForThisPlayerView", resourceCulture);
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisPlayer {
            get {
                return ResourceManager.GetString("AreYouSureYouWantToDeleteThisPlayer", resourceCulture);
            }
        }
        
        public static string AsBoth {
            get {
                return ResourceManager.GetString("AsBoth", resourceCulture);
            }
        }
        
        public static string AsChild {
            get {
                return ResourceManager.GetString("AsChild", resourceCulture);
            }
        }
        
        public static string AsParent {
            get {
                return ResourceManager.GetString("AsParent", resourceCulture);
            }
        }
        
        public static string Assign {
            get {
                return ResourceManager.GetString("Assign", resourceCulture);
            }
        }
        
        public static string AssignGallery {
            get {
                return ResourceManager.GetString("AssignGallery", resourceCulture);
            }
        }
        
        public static string AssignLayout {
            get {
                return ResourceManager.GetString("AssignLayout", resourceCulture);
            }
        }
        
        public static string AssignMediaFile {
            get {
                return ResourceManager.GetString("AssignMediaFile", resourceCulture);
            }
        }
        
        public static string AssignPlaylist {
            get {
                return ResourceManager.GetString("AssignPlaylist", resourceCulture);
            }
        }
        
        public static string AssignSchedule {
            get {
                return ResourceManager.GetString("AssignSchedule", resourceCulture);
            }
        }
        
        public static string AssignSpot {
            get {
                return ResourceManager.GetString("AssignSpot", resourceCulture);
            }
        }
        
        public static string AssignTasks {
            get {
                return ResourceManager.GetString("AssignTasks", resourceCulture);
            }
        }
        
        public static string At {
            get {
                return ResourceManager.GetString("At", resourceCulture);
            }
        }
        
        public static string CancelPendingAssignment {
            get {
                return ResourceManager.GetString("CancelPendingAssignment", resourceCulture);
            }
        }
        
        public static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CopyPath {
            get {
                return ResourceManager.GetString("CopyPath", resourceCulture);
            }
        }
        
        public static string CopyToCSV {
            get {
                return ResourceManager.GetString("CopyToCSV", resourceCulture);
            }
        }
        
        public static string CouldNotLocateThePlayerViewFile0 {
            get {
                return ResourceManager.GetString("CouldNotLocateThePlayerViewFile0", resourceCulture);
            }
        }
        
        public static string CouldNotOpenThePlayerViewFile0 {
            get {
                return ResourceManager.GetString("CouldNotOpenThePlayerViewFile0", resourceCulture);
            }
        }
        
        public static string CurrentStatisticsFor {
            get {
                return ResourceManager.GetString("CurrentStatisticsFor", resourceCulture);
            }
        }
        
        public static string DebugLog {
            get {
                return ResourceManager.GetString("DebugLog", resourceCulture);
            }
        }
        
        public static string DebugLogs {
            get {
                return ResourceManager.GetString("DebugLogs", resourceCulture);
            }
        }
        
        public static string DefaultViewsTitle {
            get {
                return ResourceManager.GetString("DefaultViewsTitle", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteFilter {
            get {
                return ResourceManager.GetString("DeleteFilter", resourceCulture);
            }
        }
        
        public static string DeleteTask {
            get {
                return ResourceManager.GetString("DeleteTask", resourceCulture);
            }
        }
        
        public static string DoesNotContainValidPlayerViewInformation {
            get {
                return ResourceManager.GetString("DoesNotContainValidPlayerViewInformation", resourceCulture);
            }
        }
        
        public static string DoYouWishToSaveYourChanges {
            get {
                return ResourceManager.GetString("DoYouWishToSaveYourChanges", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string FileLoadError {
            get {
                return ResourceManager.GetString("FileLoadError", resourceCulture);
            }
        }
        
        public static string FileLocationError {
            get {
                return ResourceManager.GetString("FileLocationError", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        public static string FilterEnum_All {
            get {
                return ResourceManager.GetString("FilterEnum_All", resourceCulture);
            }
        }
        
        public static string FilterEnum_Global {
            get {
                return ResourceManager.GetString("FilterEnum_Global", resourceCulture);
            }
        }
        
        public static string FilterEnum_Shared {
            get {
                return ResourceManager.GetString("FilterEnum_Shared", resourceCulture);
            }
        }
        
        public static string FilterError {
            get {
                return ResourceManager.GetString("FilterError", resourceCulture);
            }
        }
        
        public static string FilterFailed {
            get {
                return ResourceManager.GetString("FilterFailed", resourceCulture);
            }
        }
        
        public static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GoToBottom {
            get {
                return ResourceManager.GetString("GoToBottom", resourceCulture);
            }
        }
        
        public static string GoToTop {
            get {
                return ResourceManager.GetString("GoToTop", resourceCulture);
            }
        }
        
        public static string HasBeenModified {
            get {
                return ResourceManager.GetString("HasBeenModified", resourceCulture);
            }
        }
        
        public static string InitializeStatistics {
            get {
                return ResourceManager.GetString("InitializeStatistics", resourceCulture);
            }
        }
        
        public static string InvalidFileFormat {
            get {
                return ResourceManager.GetString("InvalidFileFormat", resourceCulture);
            }
        }
        
        public static string InvalidPlayerView {
            get {
                return ResourceManager.GetString("InvalidPlayerView", resourceCulture);
            }
        }
        
        public static string IsNotAValidScheduleFile {
            get {
                return ResourceManager.GetString("IsNotAValidScheduleFile", resourceCulture);
            }
        }
        
        public static string Layouts {
            get {
                return ResourceManager.GetString("Layouts", resourceCulture);
            }
        }
        
        public static string LoadingPleaseWait {
            get {
                return ResourceManager.GetString("LoadingPleaseWait", resourceCulture);
            }
        }
        
        public static string LocalDataConnected {
            get {
                return ResourceManager.GetString("LocalDataConnected", resourceCulture);
            }
        }
        
        public static string LocalDataDisconnected {
            get {
                return ResourceManager.GetString("LocalDataDisconnected", resourceCulture);
            }
        }
        
        public static string LocalDataNotConfigured {
            get {
                return ResourceManager.GetString("LocalDataNotConfigured", resourceCulture);
            }
        }
        
        public static string LocalDataPlayer {
            get {
                return ResourceManager.GetString("LocalDataPlayer", resourceCulture);
            }
        }
        
        public static string LocalDataPrimary {
            get {
                return ResourceManager.GetString("LocalDataPrimary", resourceCulture);
            }
        }
        
        public static string LocalDataSecondary {
            get {
                return ResourceManager.GetString("LocalDataSecondary", resourceCulture);
            }
        }
        
        public static string LocalDataServer {
            get {
                return ResourceManager.GetString("LocalDataServer", resourceCulture);
            }
        }
        
        public static string LocalDataSource {
            get {
                return ResourceManager.GetString("LocalDataSource", resourceCulture);
            }
        }
        
        public static string LocalDataUndefined {
            get {
                return ResourceManager.GetString("LocalDataUndefined", resourceCulture);
            }
        }
        
        public static string LocalDataUnknown {
            get {
                return ResourceManager.GetString("LocalDataUnknown", resourceCulture);
            }
        }
        
        public static string LocalPlayerTime {
            get {
                return ResourceManager.GetString("LocalPlayerTime", resourceCulture);
            }
        }
        
        public static string Logs {
            get {
                return ResourceManager.GetString("Logs", resourceCulture);
            }
        }
        
        public static string Metadata {
            get {
                return ResourceManager.GetString("Metadata", resourceCulture);
            }
        }
        
        public static string MoxiePlayerView {
            get {
                return ResourceManager.GetString("MoxiePlayerView", resourceCulture);
            }
        }
        
        public static string MoxieStudioIsNotConnectedToTheDataServer {
            get {
                return ResourceManager.GetString("MoxieStudioIsNotConnectedToTheDataServer", resourceCulture);
            }
        }
        
        public static string MSI {
            get {
                return ResourceManager.GetString("MSI", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoMissingContentForPlayer {
            get {
                return ResourceManager.GetString("NoMissingContentForPlayer", resourceCulture);
            }
        }
        
        public static string NoPendingTransmission {
            get {
                return ResourceManager.GetString("NoPendingTransmission", resourceCulture);
            }
        }
        
        public static string NoSchedule {
            get {
                return ResourceManager.GetString("NoSchedule", resourceCulture);
            }
        }
        
        public static string NoScheduleIsAvailable {
            get {
                return ResourceManager.GetString("NoScheduleIsAvailable", resourceCulture);
            }
        }
        
        public static string NoScriptDebugMessagesAvailable {
            get {
                return ResourceManager.GetString("NoScriptDebugMessagesAvailable", resourceCulture);
            }
        }
        
        public static string NoScriptLogsAvailable {
            get {
                return ResourceManager.GetString("NoScriptLogsAvailable", resourceCulture);
            }
        }
        
        public static string NothingCurrently {
            get {
                return ResourceManager.GetString("NothingCurrently", resourceCulture);
            }
        }
        
        public static string NothingCurrentlyScheduled {
            get {
                return ResourceManager.GetString("NothingCurrentlyScheduled", resourceCulture);
            }
        }
        
        public static string NotRunning {
            get {
                return ResourceManager.GetString("NotRunning", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string OffsetsString {
            get {
                return ResourceManager.GetString("OffsetsString", resourceCulture);
            }
        }
        
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string OpenAPlayerView {
            get {
                return ResourceManager.GetString("OpenAPlayerView", resourceCulture);
            }
        }
        
        public static string OpenInModule {
            get {
                return ResourceManager.GetString("OpenInModule", resourceCulture);
            }
        }
        
        public static string OpenInModuleDraft {
            get {
                return ResourceManager.GetString("OpenInModuleDraft", resourceCulture);
            }
        }
        
        public static string OpenInModuleRelease {
            get {
                return ResourceManager.GetString("OpenInModuleRelease", resourceCulture);
            }
        }
        
        public static string OpenScript {
            get {
                return ResourceManager.GetString("OpenScript", resourceCulture);
            }
        }
        
        public static string PendingAssignmentPlayer {
            get {
                return ResourceManager.GetString("PendingAssignmentPlayer", resourceCulture);
            }
        }
        
        public static string PendingAssignmentPlayers {
            get {
                return ResourceManager.GetString("PendingAssignmentPlayers", resourceCulture);
            }
        }
        
        public static string PermissionedPropertiesInformation {
            get {
                return ResourceManager.GetString("PermissionedPropertiesInformation", resourceCulture);
            }
        }
        
        public static string Player {
            get {
                return ResourceManager.GetString("Player", resourceCulture);
            }
        }
        
        public static string PlayerCpuUsage {
            get {
                return ResourceManager.GetString("PlayerCpuUsage", resourceCulture);
            }
        }
        
        public static string PlayerHardDiskSizeColon {
            get {
                return ResourceManager.GetString("PlayerHardDiskSizeColon", resourceCulture);
            }
        }
        
        public static string PlayerHardDriveFreeColon {
            get {
                return ResourceManager.GetString("PlayerHardDriveFreeColon", resourceCulture);
            }
        }
        
        public static string PlayerInitializing {
            get {
                return ResourceManager.GetString("PlayerInitializing", resourceCulture);
            }
        }
        
        public static string PlayerManager {
            get {
                return ResourceManager.GetString("PlayerManager", resourceCulture);
            }
        }
        
        public static string PlayerManagerTasks {
            get {
                return ResourceManager.GetString("PlayerManagerTasks", resourceCulture);
            }
        }
        
        public static string PlayerManagerTasksMarker {
            get {
                return ResourceManager.GetString("PlayerManagerTasksMarker", resourceCulture);
            }
        }
        
        public static string PlayerMouseCursor_AlwaysOff {
            get {
                return ResourceManager.GetString("PlayerMouseCursor_AlwaysOff", resourceCulture);
            }
        }
        
        public static string PlayerMouseCursor_AlwaysOn {
            get {
                return ResourceManager.GetString("PlayerMouseCursor_AlwaysOn", resourceCulture);
            }
        }
        
        public static string PlayerMouseCursor_HideWhenIdle {
            get {
                return ResourceManager.GetString("PlayerMouseCursor_HideWhenIdle", resourceCulture);
            }
        }
        
        public static string PlayerPosition {
            get {
                return ResourceManager.GetString("PlayerPosition", resourceCulture);
            }
        }
        
        public static string PlayerProgress {
            get {
                return ResourceManager.GetString("PlayerProgress", resourceCulture);
            }
        }
        
        public static string PlayerSchedule {
            get {
                return ResourceManager.GetString("PlayerSchedule", resourceCulture);
            }
        }
        
        public static string PlayersConnected {
            get {
                return ResourceManager.GetString("PlayersConnected", resourceCulture);
            }
        }
        
        public static string PlayerSize {
            get {
                return ResourceManager.GetString("PlayerSize", resourceCulture);
            }
        }
        
        public static string PlayersManagerDescription {
            get {
                return ResourceManager.GetString("PlayersManagerDescription", resourceCulture);
            }
        }
        
        public static string PlayerStatistics {
            get {
                return ResourceManager.GetString("PlayerStatistics", resourceCulture);
            }
        }
        
        public static string PlayerStats {
            get {
                return ResourceManager.GetString("PlayerStats", resourceCulture);
            }
        }
        
        public static string PlayerStatus {
            get {
                return ResourceManager.GetString("PlayerStatus", resourceCulture);
            }
        }
        
        public static string PlayersTotal {
            get {
                return ResourceManager.GetString("PlayersTotal", resourceCulture);
            }
        }
        
        public static string PlayersView {
            get {
                return ResourceManager.GetString("PlayersView", resourceCulture);
            }
        }
        
        public static string PlayerWindowLock_LockWindowState {
            get {
                return ResourceManager.GetString("PlayerWindowLock_LockWindowState", resourceCulture);
            }
        }
        
        public static string PlayerWindowLock_None {
            get {
                return ResourceManager.GetString("PlayerWindowLock_None", resourceCulture);
            }
        }
        
        public static string PlayerWindowStyleEnum_Border {
            get {
                return ResourceManager.GetString("PlayerWindowStyleEnum_Border", resourceCulture);
            }
        }
        
        public static string PlayerWindowStyleEnum_None {
            get {
                return ResourceManager.GetString("PlayerWindowStyleEnum_None", resourceCulture);
            }
        }
        
        public static string Playing {
            get {
                return ResourceManager.GetString("Playing", resourceCulture);
            }
        }
        
        public static string Playlist {
            get {
                return ResourceManager.GetString("Playlist", resourceCulture);
            }
        }
        
        public static string PlayPreview {
            get {
                return ResourceManager.GetString("PlayPreview", resourceCulture);
            }
        }
        
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        public static string PrimaryDPServerNo {
            get {
                return ResourceManager.GetString("PrimaryDPServerNo", resourceCulture);
            }
        }
        
        public static string PrimaryDPServerYes {
            get {
                return ResourceManager.GetString("PrimaryDPServerYes", resourceCulture);
            }
        }
        
        public static string PrimaryDPServerYesTable {
            get {
                return ResourceManager.GetString("PrimaryDPServerYesTable", resourceCulture);
            }
        }
        
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        public static string PropertyShortCut {
            get {
                return ResourceManager.GetString("PropertyShortCut", resourceCulture);
            }
        }
        
        public static string PurgeCache {
            get {
                return ResourceManager.GetString("PurgeCache", resourceCulture);
            }
        }
        
        public static string PurgePlayerFiles {
            get {
                return ResourceManager.GetString("PurgePlayerFiles", resourceCulture);
            }
        }
        
        public static string PurgePlayerScriptLogs {
            get {
                return ResourceManager.GetString("PurgePlayerScriptLogs", resourceCulture);
            }
        }
        
        public static string PurgeScriptEngineLogs {
            get {
                return ResourceManager.GetString("PurgeScriptEngineLogs", resourceCulture);
            }
        }
        
        public static string PurgeScriptLogs {
            get {
                return ResourceManager.GetString("PurgeScriptLogs", resourceCulture);
            }
        }
        
        public static string PurgeSelectedPlayersScriptLogs {
            get {
                return ResourceManager.GetString("PurgeSelectedPlayersScriptLogs", resourceCulture);
            }
        }
        
        public static string PurgeSelectedScriptEngineScriptLogs {
            get {
                return ResourceManager.GetString("PurgeSelectedScriptEngineScriptLogs", resourceCulture);
            }
        }
        
        public static string PurgeTheSelectedPlayers {
            get {
                return ResourceManager.GetString("PurgeTheSelectedPlayers", resourceCulture);
            }
        }
        
        public static string RefreshEvery {
            get {
                return ResourceManager.GetString("RefreshEvery", resourceCulture);
            }
        }
        
        public static string Relationships {
            get {
                return ResourceManager.GetString("Relationships", resourceCulture);
            }
        }
        
        public static string Remaining {
            get {
                return ResourceManager.GetString("Remaining", resourceCulture);
            }
        }
        
        public static string RemovePathFromDefaultListConfirmation {
            get {
                return ResourceManager.GetString("RemovePathFromDefaultListConfirmation", resourceCulture);
            }
        }
        
        public static string RemovePathFromDefaultListConfirmationTitle {
            get {
                return ResourceManager.GetString("RemovePathFromDefaultListConfirmationTitle", resourceCulture);
            }
        }
        
        public static string RemoveSpotContent {
            get {
                return ResourceManager.GetString("RemoveSpotContent", resourceCulture);
            }
        }
        
        public static string RemoveSpotWarning {
            get {
                return ResourceManager.GetString("RemoveSpotWarning", resourceCulture);
            }
        }
        
        public static string RestartMultiplePlayers {
            get {
                return ResourceManager.GetString("RestartMultiplePlayers", resourceCulture);
            }
        }
        
        public static string RestartPlayer {
            get {
                return ResourceManager.GetString("RestartPlayer", resourceCulture);
            }
        }
        
        public static string RestartPlayers {
            get {
                return ResourceManager.GetString("RestartPlayers", resourceCulture);
            }
        }
        
        public static string RestartPlayerTitle {
            get {
                return ResourceManager.GetString("RestartPlayerTitle", resourceCulture);
            }
        }
        
        public static string RestartTheSelectedPlayers {
            get {
                return ResourceManager.GetString("RestartTheSelectedPlayers", resourceCulture);
            }
        }
        
        public static string RunOnce {
            get {
                return ResourceManager.GetString("RunOnce", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SavePlayerView {
            get {
                return ResourceManager.GetString("SavePlayerView", resourceCulture);
            }
        }
        
        public static string Schedules {
            get {
                return ResourceManager.GetString("Schedules", resourceCulture);
            }
        }
        
        public static string Screen {
            get {
                return ResourceManager.GetString("Screen", resourceCulture);
            }
        }
        
        public static string ScriptAction {
            get {
                return ResourceManager.GetString("ScriptAction", resourceCulture);
            }
        }
        
        public static string ScriptActionMarker {
            get {
                return ResourceManager.GetString("ScriptActionMarker", resourceCulture);
            }
        }
        
        public static string ScriptRunModeEnum_Manual {
            get {
                return ResourceManager.GetString("ScriptRunModeEnum_Manual", resourceCulture);
            }
        }
        
        public static string ScriptRunModeEnum_PlayerManager {
            get {
                return ResourceManager.GetString("ScriptRunModeEnum_PlayerManager", resourceCulture);
            }
        }
        
        public static string ScriptRunModeEnum_Timed {
            get {
                return ResourceManager.GetString("ScriptRunModeEnum_Timed", resourceCulture);
            }
        }
        
        public static string ScriptRunModeEnum_ValueChanged {
            get {
                return ResourceManager.GetString("ScriptRunModeEnum_ValueChanged", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        public static string SelectColumns {
            get {
                return ResourceManager.GetString("SelectColumns", resourceCulture);
            }
        }
        
        public static string SelectDefaultViewsDialogButtonLabel {
            get {
                return ResourceManager.GetString("SelectDefaultViewsDialogButtonLabel", resourceCulture);
            }
        }
        
        public static string SelectDefaultViewsDialogTitle {
            get {
                return ResourceManager.GetString("SelectDefaultViewsDialogTitle", resourceCulture);
            }
        }
        
        public static string SelectPlayer {
            get {
                return ResourceManager.GetString("SelectPlayer", resourceCulture);
            }
        }
        
        public static string SelectSyncPlayerToolTip {
            get {
                return ResourceManager.GetString("SelectSyncPlayerToolTip", resourceCulture);
            }
        }
        
        public static string SelectTask {
            get {
                return ResourceManager.GetString("SelectTask", resourceCulture);
            }
        }
        
        public static string SelectTasksToAssign {
            get {
                return ResourceManager.GetString("SelectTasksToAssign", resourceCulture);
            }
        }
        
        public static string ShowEntries {
            get {
                return ResourceManager.GetString("ShowEntries", resourceCulture);
            }
        }
        
        public static string SpotContent {
            get {
                return ResourceManager.GetString("SpotContent", resourceCulture);
            }
        }
        
        public static string SpotInterruptMode_Finish {
            get {
                return ResourceManager.GetString("SpotInterruptMode_Finish", resourceCulture);
            }
        }
        
        public static string SpotInterruptMode_Immediate {
            get {
                return ResourceManager.GetString("SpotInterruptMode_Immediate", resourceCulture);
            }
        }
        
        public static string StatisticsNotAvailable {
            get {
                return ResourceManager.GetString("StatisticsNotAvailable", resourceCulture);
            }
        }
        
        public static string StatisticsNotAvailableReasonOldPlayerVersion {
            get {
                return ResourceManager.GetString("StatisticsNotAvailableReasonOldPlayerVersion", resourceCulture);
            }
        }
        
        public static string StopPreview {
            get {
                return ResourceManager.GetString("StopPreview", resourceCulture);
            }
        }
        
        public static string SummaryDebugLog {
            get {
                return ResourceManager.GetString("SummaryDebugLog", resourceCulture);
            }
        }
        
        public static string SummaryExecutionLog {
            get {
                return ResourceManager.GetString("SummaryExecutionLog", resourceCulture);
            }
        }
        
        public static string SummaryExecutionLogsReport {
            get {
                return ResourceManager.GetString("SummaryExecutionLogsReport", resourceCulture);
            }
        }
        
        public static string SummaryFailedLog {
            get {
                return ResourceManager.GetString("SummaryFailedLog", resourceCulture);
            }
        }
        
        public static string SummaryLastRunFail {
            get {
                return ResourceManager.GetString("SummaryLastRunFail", resourceCulture);
            }
        }
        
        public static string SummaryLastRunSucceed {
            get {
                return ResourceManager.GetString("SummaryLastRunSucceed", resourceCulture);
            }
        }
        
        public static string SummaryLogDetails {
            get {
                return ResourceManager.GetString("SummaryLogDetails", resourceCulture);
            }
        }
        
        public static string SummaryReportSeparator {
            get {
                return ResourceManager.GetString("SummaryReportSeparator", resourceCulture);
            }
        }
        
        public static string SummaryReportTitle {
            get {
                return ResourceManager.GetString("SummaryReportTitle", resourceCulture);
            }
        }
        
        public static string SummaryScriptLog {
            get {
                return ResourceManager.GetString("SummaryScriptLog", resourceCulture);
            }
        }
        
        public static string SummarySuccessfulLog {
            get {
                return ResourceManager.GetString("SummarySuccessfulLog", resourceCulture);
            }
        }
        
        public static string Syncing {
            get {
                return ResourceManager.GetString("Syncing", resourceCulture);
            }
        }
        
        public static string System {
            get {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }
        
        public static string TaskActivate {
            get {
                return ResourceManager.GetString("TaskActivate", resourceCulture);
            }
        }
        
        public static string TaskDeactivate {
            get {
                return ResourceManager.GetString("TaskDeactivate", resourceCulture);
            }
        }
        
        public static string TaskRemove {
            get {
                return ResourceManager.GetString("TaskRemove", resourceCulture);
            }
        }
        
        public static string TasksAll {
            get {
                return ResourceManager.GetString("TasksAll", resourceCulture);
            }
        }
        
        public static string TasksAssigned {
            get {
                return ResourceManager.GetString("TasksAssigned", resourceCulture);
            }
        }
        
        public static string TasksPlayerManager {
            get {
                return ResourceManager.GetString("TasksPlayerManager", resourceCulture);
            }
        }
        
        public static string TaskView {
            get {
                return ResourceManager.GetString("TaskView", resourceCulture);
            }
        }
        
        public static string TheFile {
            get {
                return ResourceManager.GetString("TheFile", resourceCulture);
            }
        }
        
        public static string ThePlayerView {
            get {
                return ResourceManager.GetString("ThePlayerView", resourceCulture);
            }
        }
        
        public static string TotalPlayers {
            get {
                return ResourceManager.GetString("TotalPlayers", resourceCulture);
            }
        }
        
        public static string TransmissionSchedule {
            get {
                return ResourceManager.GetString("TransmissionSchedule", resourceCulture);
            }
        }
        
        public static string UnableToLocateSchedule {
            get {
                return ResourceManager.GetString("UnableToLocateSchedule", resourceCulture);
            }
        }
        
        public static string UnableToSave {
            get {
                return ResourceManager.GetString("UnableToSave", resourceCulture);
            }
        }
        
        public static string UnableToSaveFileChanges {
            get {
                return ResourceManager.GetString("UnableToSaveFileChanges", resourceCulture);
            }
        }
        
        public static string UnableToSaveToTheDataServer {
            get {
                return ResourceManager.GetString("UnableToSaveToTheDataServer", resourceCulture);
            }
        }
        
        public static string UseDisconnectedWaterMark {
            get {
                return ResourceManager.GetString("UseDisconnectedWaterMark", resourceCulture);
            }
        }
        
        public static string UseDaltemexMonitor {
            get {
                return ResourceManager.GetString("UseDaltemexMonitor", resourceCulture);
            }
        }
        
        public static string ViewScript {
            get {
                return ResourceManager.GetString("ViewScript", resourceCulture);
            }
        }
        
        public static string ViewTasks {
            get {
                return ResourceManager.GetString("ViewTasks", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Window {
            get {
                return ResourceManager.GetString("Window", resourceCulture);
            }
        }
        
        public static string WindowStateEnum_Maximized {
            get {
                return ResourceManager.GetString("WindowStateEnum_Maximized", resourceCulture);
            }
        }
        
        public static string WindowStateEnum_Minimized {
            get {
                return ResourceManager.GetString("WindowStateEnum_Minimized", resourceCulture);
            }
        }
        
        public static string WindowStateEnum_Normal {
            get {
                return ResourceManager.GetString("WindowStateEnum_Normal", resourceCulture);
            }
        }
        
        public static string YourSelection {
            get {
                return ResourceManager.GetString("YourSelection", resourceCulture);
            }
        }
        
        public static string YouWillNotBeAbleToReEstablishCommunicationWithThesePlayers {
            get {
                return ResourceManager.GetString("YouWillNotBeAbleToReEstablishCommunicationWithThesePlayers", resourceCulture);
            }
        }
    }
}
