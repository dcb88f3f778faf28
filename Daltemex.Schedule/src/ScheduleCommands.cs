/*
 * Lazily creates and caches the module's routed commands, one per ScheduleCommandId value. Each
 * public property calls GetCommand, which creates the RoutedCommand on first access and returns
 * the same instance afterwards. As a result, XAML bindings and handlers registered through a
 * property all refer to one object.
 */
using System.Windows.Input;

namespace Daltemex.Schedule
{
    public static class ScheduleCommands
    {
        /// <summary>
        /// Slots are indexed by the numeric value of ScheduleCommandId, so every id used must lie
        /// between 0 and 24; a larger value throws IndexOutOfRangeException.
        /// </summary>
        private static RoutedCommand[] _InternalCommands = new RoutedCommand[25];

        /// <summary>
        /// None of these properties has a backing field of its own; the shared array holds the
        /// instances.
        /// </summary>
        public static RoutedCommand NewCalendar { get { return GetCommand(ScheduleCommandId.NewCalendar); } }
        public static RoutedCommand OpenMoxieItem { get { return GetCommand(ScheduleCommandId.OpenMoxieItem); } }
        public static RoutedCommand RefreshData { get { return GetCommand(ScheduleCommandId.RefreshData); } }

        public static RoutedCommand SelectCalendarTab { get { return GetCommand(ScheduleCommandId.SelectCalendarTab); } }
        public static RoutedCommand SelectCommand { get { return GetCommand(ScheduleCommandId.SelectCommand); } }
        public static RoutedCommand SelectGallery { get { return GetCommand(ScheduleCommandId.SelectGallery); } }
        public static RoutedCommand SelectLayout { get { return GetCommand(ScheduleCommandId.SelectLayout); } }
        public static RoutedCommand SelectMedia { get { return GetCommand(ScheduleCommandId.SelectMedia); } }
        public static RoutedCommand SelectPlaylist { get { return GetCommand(ScheduleCommandId.SelectPlaylist); } }

        public static RoutedCommand TimeSlot1 { get { return GetCommand(ScheduleCommandId.TimeSlot1); } }
        public static RoutedCommand TimeSlot10 { get { return GetCommand(ScheduleCommandId.TimeSlot10); } }
        public static RoutedCommand TimeSlot15 { get { return GetCommand(ScheduleCommandId.TimeSlot15); } }
        public static RoutedCommand TimeSlot30 { get { return GetCommand(ScheduleCommandId.TimeSlot30); } }
        public static RoutedCommand TimeSlot5 { get { return GetCommand(ScheduleCommandId.TimeSlot5); } }
        public static RoutedCommand TimeSlot60 { get { return GetCommand(ScheduleCommandId.TimeSlot60); } }

        public static RoutedCommand ViewDay { get { return GetCommand(ScheduleCommandId.ViewDay); } }
        public static RoutedCommand ViewMonth { get { return GetCommand(ScheduleCommandId.ViewMonth); } }
        public static RoutedCommand ViewWeek { get { return GetCommand(ScheduleCommandId.ViewWeek); } }
        public static RoutedCommand ViewWorkWeek { get { return GetCommand(ScheduleCommandId.ViewWorkWeek); } }
        
        private static RoutedCommand GetCommand(ScheduleCommandId commandId)
        {
            int commandIx = (int)commandId;
            RoutedCommand cmd = _InternalCommands[commandIx];

            if (cmd == null)
            {
                // The command is named after the enum member, so ScheduleCommandId.ViewDay becomes
                // a command named "ViewDay", and ScheduleCommands is its owner. A null slot marks
                // a command not yet requested.
                cmd = new RoutedCommand(commandId.ToString(), typeof(ScheduleCommands));
                _InternalCommands[commandIx] = cmd;
            }
            return cmd;
        }
    }
}
