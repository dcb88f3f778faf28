/*
 * Numbers the schedule commands with explicit values from 0 to 20, so reordering the members keeps
 * each command's number.
 */
namespace Daltemex.Schedule {
	public enum ScheduleCommandId {
		SelectPlaylist = 0,
		SelectLayout = 1,
		SelectGallery = 2,
		SelectMedia = 3,
		SelectCommand = 4,
		ViewDay = 5,
		ViewWorkWeek = 6,
		ViewWeek = 7,
		ViewMonth = 8,
		NewCalendar = 9,
		SelectCalendarTab = 10,
		GetBackboneServer = 11,
		GetBackboneServerData = 12,
		RefreshData = 13,
		OpenMoxieItem = 14,
		TimeSlot60 = 15,
		TimeSlot30 = 16,
		TimeSlot15 = 17,
		TimeSlot10 = 18,
		TimeSlot5 = 19,
		TimeSlot1 = 20
	}
}
