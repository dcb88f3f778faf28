namespace Daltemex.Schedule.Properties {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Schedule.Properties.Resources", typeof(Resources).Assembly);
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
		
		internal static string AccessDenied {
			get {
				return ResourceManager.GetString("AccessDenied", resourceCulture);
			}
		}
		
		internal static string Calendar {
			get {
				return ResourceManager.GetString("Calendar", resourceCulture);
			}
		}
		
		internal static string ChangeCalendarViewTo {
			get {
				return ResourceManager.GetString("ChangeCalendarViewTo", resourceCulture);
			}
		}
		
		internal static string CommandCopy {
			get {
				return ResourceManager.GetString("CommandCopy", resourceCulture);
			}
		}
		
		internal static string CommandCut {
			get {
				return ResourceManager.GetString("CommandCut", resourceCulture);
			}
		}
		
		internal static string CommandOpen {
			get {
				return ResourceManager.GetString("CommandOpen", resourceCulture);
			}
		}
		
		internal static string CommandPaste {
			get {
				return ResourceManager.GetString("CommandPaste", resourceCulture);
			}
		}
		
		internal static string CommandProperties {
			get {
				return ResourceManager.GetString("CommandProperties", resourceCulture);
			}
		}
		
		internal static string ConfirmDelete {
			get {
				return ResourceManager.GetString("ConfirmDelete", resourceCulture);
			}
		}
		
		internal static string ConflictDate {
			get {
				return ResourceManager.GetString("ConflictDate", resourceCulture);
			}
		}
		
		internal static string CouldNotLocateTheScheduleFile0 {
			get {
				return ResourceManager.GetString("CouldNotLocateTheScheduleFile0", resourceCulture);
			}
		}
		
		internal static string CouldNotSaveTheFile {
			get {
				return ResourceManager.GetString("CouldNotSaveTheFile", resourceCulture);
			}
		}
		
		internal static string CustomizeTimeRuler {
			get {
				return ResourceManager.GetString("CustomizeTimeRuler", resourceCulture);
			}
		}
		
		internal static string CutOccurance {
			get {
				return ResourceManager.GetString("CutOccurance", resourceCulture);
			}
		}
		
		internal static string CutSeries {
			get {
				return ResourceManager.GetString("CutSeries", resourceCulture);
			}
		}
		
		internal static string DataServerConnection {
			get {
				return ResourceManager.GetString("DataServerConnection", resourceCulture);
			}
		}
		
		internal static string DataServerConnectionRequired {
			get {
				return ResourceManager.GetString("DataServerConnectionRequired", resourceCulture);
			}
		}
		
		internal static string DataServerHasNotBeenConnected {
			get {
				return ResourceManager.GetString("DataServerHasNotBeenConnected", resourceCulture);
			}
		}
		
		internal static string Day {
			get {
				return ResourceManager.GetString("Day", resourceCulture);
			}
		}
		
		internal static string DayCalendar {
			get {
				return ResourceManager.GetString("DayCalendar", resourceCulture);
			}
		}
		
		internal static string DefaultSchedulePath {
			get {
				return ResourceManager.GetString("DefaultSchedulePath", resourceCulture);
			}
		}
		
		internal static string DeleteAll {
			get {
				return ResourceManager.GetString("DeleteAll", resourceCulture);
			}
		}
		
		internal static string DeleteOccurance {
			get {
				return ResourceManager.GetString("DeleteOccurance", resourceCulture);
			}
		}
		
		internal static string DeleteQuestion {
			get {
				return ResourceManager.GetString("DeleteQuestion", resourceCulture);
			}
		}
		
		internal static string DeleteSeries {
			get {
				return ResourceManager.GetString("DeleteSeries", resourceCulture);
			}
		}
		
		internal static string EndDateMustBeGreaterThanStartDate {
			get {
				return ResourceManager.GetString("EndDateMustBeGreaterThanStartDate", resourceCulture);
			}
		}
		
		internal static string EndTimeEarlierThanStartTime {
			get {
				return ResourceManager.GetString("EndTimeEarlierThanStartTime", resourceCulture);
			}
		}
		
		internal static string ErrorSaving {
			get {
				return ResourceManager.GetString("ErrorSaving", resourceCulture);
			}
		}
		
		internal static string ExceptionsWithRecurringItemWillBeLost {
			get {
				return ResourceManager.GetString("ExceptionsWithRecurringItemWillBeLost", resourceCulture);
			}
		}
		
		internal static string FailedToCopyToClipBoard {
			get {
				return ResourceManager.GetString("FailedToCopyToClipBoard", resourceCulture);
			}
		}
		
		internal static string File {
			get {
				return ResourceManager.GetString("File", resourceCulture);
			}
		}
		
		internal static string FileLocationError {
			get {
				return ResourceManager.GetString("FileLocationError", resourceCulture);
			}
		}
		
		internal static string FirstDayOfTheWeek {
			get {
				return ResourceManager.GetString("FirstDayOfTheWeek", resourceCulture);
			}
		}
		
		internal static string FirstDayOfWeek {
			get {
				return ResourceManager.GetString("FirstDayOfWeek", resourceCulture);
			}
		}
		
		internal static string GoToDate {
			get {
				return ResourceManager.GetString("GoToDate", resourceCulture);
			}
		}
		
		internal static string GoToToday {
			get {
				return ResourceManager.GetString("GoToToday", resourceCulture);
			}
		}
		
		internal static string HasBeenModified {
			get {
				return ResourceManager.GetString("HasBeenModified", resourceCulture);
			}
		}
		
		internal static string InvalidDate {
			get {
				return ResourceManager.GetString("InvalidDate", resourceCulture);
			}
		}
		
		internal static string InvalidFile {
			get {
				return ResourceManager.GetString("InvalidFile", resourceCulture);
			}
		}
		
		internal static string InvalidFileFormat {
			get {
				return ResourceManager.GetString("InvalidFileFormat", resourceCulture);
			}
		}
		
		internal static string InvalidSchedule {
			get {
				return ResourceManager.GetString("InvalidSchedule", resourceCulture);
			}
		}

		internal static string InvalidScheduleName {
			get {
				return ResourceManager.GetString("InvalidScheduleName", resourceCulture);
			}
		}

		internal static string InvalidScheduleNameInfo {
			get {
				return ResourceManager.GetString("InvalidScheduleNameInfo", resourceCulture);
			}
		}
		
		internal static string IsNotAValidScheduleFile {
			get {
				return ResourceManager.GetString("IsNotAValidScheduleFile", resourceCulture);
			}
		}
		
		internal static string IsThisOK {
			get {
				return ResourceManager.GetString("IsThisOK", resourceCulture);
			}
		}
		
		internal static string Layouts {
			get {
				return ResourceManager.GetString("Layouts", resourceCulture);
			}
		}
		
		internal static string MediaFiles {
			get {
				return ResourceManager.GetString("MediaFiles", resourceCulture);
			}
		}
		
		internal static string Minutes1 {
			get {
				return ResourceManager.GetString("Minutes1", resourceCulture);
			}
		}
		
		internal static string Minutes10 {
			get {
				return ResourceManager.GetString("Minutes10", resourceCulture);
			}
		}
		
		internal static string Minutes10Menu {
			get {
				return ResourceManager.GetString("Minutes10Menu", resourceCulture);
			}
		}
		
		internal static string Minutes15 {
			get {
				return ResourceManager.GetString("Minutes15", resourceCulture);
			}
		}
		
		internal static string Minutes15Menu {
			get {
				return ResourceManager.GetString("Minutes15Menu", resourceCulture);
			}
		}
		
		internal static string Minutes1Menu {
			get {
				return ResourceManager.GetString("Minutes1Menu", resourceCulture);
			}
		}
		
		internal static string Minutes30 {
			get {
				return ResourceManager.GetString("Minutes30", resourceCulture);
			}
		}
		
		internal static string Minutes30Menu {
			get {
				return ResourceManager.GetString("Minutes30Menu", resourceCulture);
			}
		}
		
		internal static string Minutes5 {
			get {
				return ResourceManager.GetString("Minutes5", resourceCulture);
			}
		}
		
		internal static string Minutes5Menu {
			get {
				return ResourceManager.GetString("Minutes5Menu", resourceCulture);
			}
		}
		
		internal static string Minutes60 {
			get {
				return ResourceManager.GetString("Minutes60", resourceCulture);
			}
		}
		
		internal static string Minutes60Menu {
			get {
				return ResourceManager.GetString("Minutes60Menu", resourceCulture);
			}
		}
		
		internal static string Month {
			get {
				return ResourceManager.GetString("Month", resourceCulture);
			}
		}
		
		internal static string MonthCalendar {
			get {
				return ResourceManager.GetString("MonthCalendar", resourceCulture);
			}
		}
		
		internal static string NewItem {
			get {
				return ResourceManager.GetString("NewItem", resourceCulture);
			}
		}
		
		internal static string NoDataServerHasBeenSelected {
			get {
				return ResourceManager.GetString("NoDataServerHasBeenSelected", resourceCulture);
			}
		}
		
		internal static string OK {
			get {
				return ResourceManager.GetString("OK", resourceCulture);
			}
		}
		
		internal static string Open {
			get {
				return ResourceManager.GetString("Open", resourceCulture);
			}
		}
		
		internal static string OpenASchedule {
			get {
				return ResourceManager.GetString("OpenASchedule", resourceCulture);
			}
		}
		
		internal static string OpenInModule {
			get {
				return ResourceManager.GetString("OpenInModule", resourceCulture);
			}
		}
		
		internal static string OpenItem {
			get {
				return ResourceManager.GetString("OpenItem", resourceCulture);
			}
		}
		
		internal static string Playlists {
			get {
				return ResourceManager.GetString("Playlists", resourceCulture);
			}
		}
		
		internal static string PleaseConnectToAValidDataServer {
			get {
				return ResourceManager.GetString("PleaseConnectToAValidDataServer", resourceCulture);
			}
		}
		
		internal static string PleaseWaitForAValidDataServerConnection {
			get {
				return ResourceManager.GetString("PleaseWaitForAValidDataServerConnection", resourceCulture);
			}
		}
		
		internal static string PleaseWaitForDataServerConnection {
			get {
				return ResourceManager.GetString("PleaseWaitForDataServerConnection", resourceCulture);
			}
		}
		
		internal static string RecurrenceInformationError {
			get {
				return ResourceManager.GetString("RecurrenceInformationError", resourceCulture);
			}
		}
		
		internal static string RecurrenceInformationWarning {
			get {
				return ResourceManager.GetString("RecurrenceInformationWarning", resourceCulture);
			}
		}
		
		internal static string RecurrenceWarning {
			get {
				return ResourceManager.GetString("RecurrenceWarning", resourceCulture);
			}
		}
		
		internal static string RemoteServerAlias {
			get {
				return ResourceManager.GetString("RemoteServerAlias", resourceCulture);
			}
		}
		
		internal static string RestoreToSeries {
			get {
				return ResourceManager.GetString("RestoreToSeries", resourceCulture);
			}
		}
		
		internal static string Save {
			get {
				return ResourceManager.GetString("Save", resourceCulture);
			}
		}
		
		internal static string SaveSchedule {
			get {
				return ResourceManager.GetString("SaveSchedule", resourceCulture);
			}
		}
		
		internal static string SaveYourChanges {
			get {
				return ResourceManager.GetString("SaveYourChanges", resourceCulture);
			}
		}
		
		internal static string ScheduleBuilder {
			get {
				return ResourceManager.GetString("ScheduleBuilder", resourceCulture);
			}
		}
		
		internal static string ScheduleConflict {
			get {
				return ResourceManager.GetString("ScheduleConflict", resourceCulture);
			}
		}
		
		internal static string ScheduleDescription {
			get {
				return ResourceManager.GetString("ScheduleDescription", resourceCulture);
			}
		}
		
		internal static string ScheduleItem {
			get {
				return ResourceManager.GetString("ScheduleItem", resourceCulture);
			}
		}
		
		internal static string SelectAGalleryFolder {
			get {
				return ResourceManager.GetString("SelectAGalleryFolder", resourceCulture);
			}
		}
		
		internal static string SelectMedia {
			get {
				return ResourceManager.GetString("SelectMedia", resourceCulture);
			}
		}
		
		internal static string SelectPlaylist {
			get {
				return ResourceManager.GetString("SelectPlaylist", resourceCulture);
			}
		}
		
		internal static string SeletLayout {
			get {
				return ResourceManager.GetString("SeletLayout", resourceCulture);
			}
		}
		
		internal static string SeriesCutQuestion {
			get {
				return ResourceManager.GetString("SeriesCutQuestion", resourceCulture);
			}
		}
		
		internal static string SeriesDeleteQuestion {
			get {
				return ResourceManager.GetString("SeriesDeleteQuestion", resourceCulture);
			}
		}
		
		internal static string ShowWorkHours {
			get {
				return ResourceManager.GetString("ShowWorkHours", resourceCulture);
			}
		}
		
		internal static string StartTimeThatIsGreaterThanTheEndTime {
			get {
				return ResourceManager.GetString("StartTimeThatIsGreaterThanTheEndTime", resourceCulture);
			}
		}
		
		internal static string System {
			get {
				return ResourceManager.GetString("System", resourceCulture);
			}
		}
		
		internal static string TheFileIsNotAnValidItem {
			get {
				return ResourceManager.GetString("TheFileIsNotAnValidItem", resourceCulture);
			}
		}
		
		internal static string TheFileIsNotAValidFile {
			get {
				return ResourceManager.GetString("TheFileIsNotAValidFile", resourceCulture);
			}
		}
		
		internal static string ThisItemConflictsWithAnotherScheduledItem {
			get {
				return ResourceManager.GetString("ThisItemConflictsWithAnotherScheduledItem", resourceCulture);
			}
		}
		
		internal static string TimeError {
			get {
				return ResourceManager.GetString("TimeError", resourceCulture);
			}
		}
		
		internal static string TitleCut {
			get {
				return ResourceManager.GetString("TitleCut", resourceCulture);
			}
		}
		
		internal static string TitleDelete {
			get {
				return ResourceManager.GetString("TitleDelete", resourceCulture);
			}
		}
		
		internal static string UnableToSave {
			get {
				return ResourceManager.GetString("UnableToSave", resourceCulture);
			}
		}
		
		internal static string UnableToSaveFileChanges {
			get {
				return ResourceManager.GetString("UnableToSaveFileChanges", resourceCulture);
			}
		}
		
		internal static string UnableToSaveFileToCurrentSelectedFolder {
			get {
				return ResourceManager.GetString("UnableToSaveFileToCurrentSelectedFolder", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap Warning_32x32 {
			get {
				object obj = ResourceManager.GetObject("Warning_32x32", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string Week {
			get {
				return ResourceManager.GetString("Week", resourceCulture);
			}
		}
		
		internal static string WeekCalendar {
			get {
				return ResourceManager.GetString("WeekCalendar", resourceCulture);
			}
		}
		
		internal static string WorkWeek {
			get {
				return ResourceManager.GetString("WorkWeek", resourceCulture);
			}
		}
		
		internal static string WorkWeekCalendar {
			get {
				return ResourceManager.GetString("WorkWeekCalendar", resourceCulture);
			}
		}
		
		internal static string YourSelection {
			get {
				return ResourceManager.GetString("YourSelection", resourceCulture);
			}
		}
	}
}
