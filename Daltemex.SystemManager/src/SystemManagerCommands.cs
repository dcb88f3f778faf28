/*
 * Hands out one shared RoutedCommand per member of a private enum, creating each on first request
 * and caching it. Each public property passes its matching enum member to GetCommand, which
 * indexes a static array by the member's integer value. As a result, every access to a property
 * returns the same instance, so command bindings and handlers registered against it match by
 * reference. Adding a command means adding an enum member and a property that returns it.
 */
using System.Windows.Input;

namespace Daltemex.SystemManager
{
	public static class SystemManagerCommands
	{
		/// <summary>
		/// Sized from the enum's member count (42 entries) and filled lazily, so a slot stays null
		/// until its command is first requested. The index is the member's integer value, so
		/// members must keep their default values from 0 upward, with no gaps or explicit numbers,
		/// or a cast could fall outside the array.
		/// </summary>
		private static RoutedCommand[] _InternalCommands = new RoutedCommand[typeof(PlayerCommandId).GetEnumValues().Length];

		/// <summary>
		/// Member order sets each command's slot: for example, AddRemoveColumns is 0 and
		/// GetSettings is 41. Reordering only moves slots, because properties look up by member and
		/// not by position. Each member's name also becomes its command's Name.
		/// </summary>
		private enum PlayerCommandId
		{
			AddRemoveColumns,
			Filter,
			EditFilter,
			DeleteFilter,
			Properties,
			Copy,
			CopyPlayerId,
			Delete,
			Restart,
			SelectPlayerLocator,
			PurgeCache,
			PurgeStudio,
			Upgrade,
			AddCurrentViewToDefaults,
			AddPassPhrase,
			ChangePassPhrase,
			BrowseToSelectDefaultViews,
			InsertNewPlayerID,
			AssignSchedule,
			AssignLayout,
			AssignPlaylist,
			AssignMediaFile,
			AssignMediaFolder,
			NewPlayerView,
			NewSystemView,
			ChangeDefaultPlayerContent,
			CopyAlternative,
			TransmissionScheduleAdd,
			TransmissionScheduleEdit,
			TransmissionScheduleSelect,
			TransmissionScheduleClear,
			TransmissionScheduleTransmitNow,
			SpotAssignment,
			SpotRemoval,
			ScreenOn,
			ScreenOff,
			RestartPlayerComputer,
			ManageCustomMetadata,
			CustomMetadataEdit,
			CustomMetadataView,
			AssignTasks,
			GetSettings,            
		}

		/// <summary>
		/// The properties are alphabetical while the enum is not; the two orders are independent
		/// because each property names its member explicitly.
		/// </summary>
		public static RoutedCommand AddCurrentViewToDefaults
		{
			get { return GetCommand(PlayerCommandId.AddCurrentViewToDefaults); }
		}
		public static RoutedCommand AddPassPhrase
		{
			get { return GetCommand(PlayerCommandId.AddPassPhrase); }
		}
		public static RoutedCommand AddRemoveColumns
		{
			get { return GetCommand(PlayerCommandId.AddRemoveColumns); }
		}
		public static RoutedCommand AssignLayout
		{
			get { return GetCommand(PlayerCommandId.AssignLayout); }
		}
		public static RoutedCommand AssignMediaFile
		{
			get { return GetCommand(PlayerCommandId.AssignMediaFile); }
		}
		public static RoutedCommand AssignMediaFolder
		{
			get { return GetCommand(PlayerCommandId.AssignMediaFolder); }
		}
		public static RoutedCommand AssignPlaylist
		{
			get { return GetCommand(PlayerCommandId.AssignPlaylist); }
		}
		public static RoutedCommand AssignSchedule
		{
			get { return GetCommand(PlayerCommandId.AssignSchedule); }
		}
		public static RoutedCommand AssignTasks
		{
			get { return GetCommand(PlayerCommandId.AssignTasks); }
		}
		public static RoutedCommand BrowseToSelectDefaultViews
		{
			get { return GetCommand(PlayerCommandId.BrowseToSelectDefaultViews); }
		}
		public static RoutedCommand ChangeDefaultPlayerContent
		{
			get { return GetCommand(PlayerCommandId.ChangeDefaultPlayerContent); }
		}
		public static RoutedCommand ChangePassPhrase
		{
			get { return GetCommand(PlayerCommandId.ChangePassPhrase); }
		}
		public static RoutedCommand Copy
		{
			get { return GetCommand(PlayerCommandId.Copy); }
		}
		public static RoutedCommand CopyPlayerId
		{
			get { return GetCommand(PlayerCommandId.CopyPlayerId); }
		}
		public static RoutedCommand CopyAlternative
		{
			get { return GetCommand(PlayerCommandId.CopyAlternative); }
		}
		public static RoutedCommand CustomMetadataEdit
		{
			get { return GetCommand(PlayerCommandId.CustomMetadataEdit); }
		}
		public static RoutedCommand CustomMetadataView
		{
			get { return GetCommand(PlayerCommandId.CustomMetadataView); }
		}
		public static RoutedCommand Delete
		{
			get { return GetCommand(PlayerCommandId.Delete); }
		}
		public static RoutedCommand DeleteFilter
		{
			get { return GetCommand(PlayerCommandId.DeleteFilter); }
		}
		public static RoutedCommand EditFilter
		{
			get { return GetCommand(PlayerCommandId.EditFilter); }
		}
		public static RoutedCommand Filter
		{
			get { return GetCommand(PlayerCommandId.Filter); }
		}
		public static RoutedCommand GetSettings
		{
			get { return GetCommand(PlayerCommandId.GetSettings); }
		}
		public static RoutedCommand InsertNewPlayerID
		{
			get { return GetCommand(PlayerCommandId.InsertNewPlayerID); }
		}
		public static RoutedCommand ManageCustomMetadata
		{
			get { return GetCommand(PlayerCommandId.ManageCustomMetadata); }
		}
		public static RoutedCommand NewPlayerView
		{
			get { return GetCommand(PlayerCommandId.NewPlayerView); }
		}
		public static RoutedCommand NewSystemView
		{
			get { return GetCommand(PlayerCommandId.NewSystemView); }
		}
		public static RoutedCommand Properties
		{
			get { return GetCommand(PlayerCommandId.Properties); }
		}
		public static RoutedCommand PurgeCache
		{
			get { return GetCommand(PlayerCommandId.PurgeCache); }
		}
		public static RoutedCommand PurgeStudio
		{
			get { return GetCommand(PlayerCommandId.PurgeStudio); }
		}
		public static RoutedCommand Restart
		{
			get { return GetCommand(PlayerCommandId.Restart); }
		}
		public static RoutedCommand RestartPlayerComputer
		{
			get { return GetCommand(PlayerCommandId.RestartPlayerComputer); }
		}
		public static RoutedCommand ScreenOff
		{
			get { return GetCommand(PlayerCommandId.ScreenOff); }
		}
		public static RoutedCommand ScreenOn
		{
			get { return GetCommand(PlayerCommandId.ScreenOn); }
		}
		public static RoutedCommand SelectPlayerLocator
		{
			get { return GetCommand(PlayerCommandId.SelectPlayerLocator); }
		}
		public static RoutedCommand SpotAssignment
		{
			get { return GetCommand(PlayerCommandId.SpotAssignment); }
		}
		public static RoutedCommand SpotRemoval
		{
			get { return GetCommand(PlayerCommandId.SpotRemoval); }
		}
		public static RoutedCommand TransmissionScheduleAdd
		{
			get { return GetCommand(PlayerCommandId.TransmissionScheduleAdd); }
		}
		public static RoutedCommand TransmissionScheduleClear
		{
			get { return GetCommand(PlayerCommandId.TransmissionScheduleClear); }
		}
		public static RoutedCommand TransmissionScheduleEdit
		{
			get { return GetCommand(PlayerCommandId.TransmissionScheduleEdit); }
		}
		public static RoutedCommand TransmissionScheduleSelect
		{
			get { return GetCommand(PlayerCommandId.TransmissionScheduleSelect); }
		}
		public static RoutedCommand TransmissionScheduleTransmitNow
		{
			get { return GetCommand(PlayerCommandId.TransmissionScheduleTransmitNow); }
		}
		public static RoutedCommand Upgrade
		{
			get { return GetCommand(PlayerCommandId.Upgrade); }
		}

		/// <summary>
		/// Reads the cached command at the member's index. When that slot is empty, it builds a new
		/// command and stores it, so later calls return the same object. Example: the first
		/// GetSettings access casts to 41, finds null, creates a command named "GetSettings" and
		/// saves it at index 41; the second access returns that stored command.
		/// </summary>
		private static RoutedCommand GetCommand(PlayerCommandId commandId)
		{
			var id = (int)commandId;
			var cmd = _InternalCommands[id];
			if (cmd == null)
			{
				// ToString on the enum yields the member name, which becomes the command's Name;
				// this class is recorded as the owner type.
				cmd = new RoutedCommand(commandId.ToString(), typeof(SystemManagerCommands));
				_InternalCommands[id] = cmd;
			}
			return cmd;
		}
	}
}
