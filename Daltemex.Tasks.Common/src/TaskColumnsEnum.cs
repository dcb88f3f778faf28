/*
 * Task-grid columns; the attribute makes TypeDescriptor conversions of these values use localized
 * names.
 */
namespace Daltemex.Tasks.Common
{
	using System.ComponentModel;

	[TypeConverter(typeof(LocalizedTaskColumnEnumConverter))]
	public enum TaskColumnsEnum
	{
		Selected,
		ActiveState,
		TaskCurrentStatus,
		TaskName,
		TaskPath,
		ScriptName,
		RunMode,
		Interval,
		AllDay,
		StartTime,
		EndTime,
		Days
	}
}
