/*
 * Multi-binding converter that turns a ScriptTask, the first bound value, into the content of one
 * grid column. The column is named by the string ConverterParameter and matched to TaskColumnsEnum
 * names while ignoring case. Timing columns pass the property text through, path and name columns
 * are split at the last '|', and Selected returns the nullable bool itself. Any other column, a
 * first value that is not a ScriptTask, or a missing parameter yields empty text, and ConvertBack
 * returns null.
 */
namespace Daltemex.Tasks.Common
{
	using Daltemex.Script.RunRequests;
	using System;
	using System.Globalization;
	using System.Windows.Data;

	public class TaskColumnValueConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// values must contain at least one element, because reading index 0 of an empty array
			// throws.
			ScriptTask task = values[0] as ScriptTask;
			if (task != null)
			{
				if (string.Compare(TaskColumnsEnum.Days.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.IsTimedTask(task.RunMode == ScriptRunMode.Timed, task.Days);
				}
				if (string.Compare(TaskColumnsEnum.EndTime.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.IsTimedTask(task.RunMode == ScriptRunMode.Timed, task.EndTime);
				}
				if (string.Compare(TaskColumnsEnum.Interval.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.IsTimedTask(task.RunMode == ScriptRunMode.Timed, task.Interval);
				}
				if (string.Compare(TaskColumnsEnum.StartTime.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.IsTimedTask(task.RunMode == ScriptRunMode.Timed, task.StartTime);
				}
				if (string.Compare(TaskColumnsEnum.AllDay.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.IsTimedTask(task.RunMode == ScriptRunMode.Timed, task.AllDay);
				}
				if (string.Compare(TaskColumnsEnum.TaskPath.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return ValueToString(TaskColumnsEnum.TaskPath, task.TaskPath);
				}
				if (string.Compare(TaskColumnsEnum.TaskName.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					// TaskName is cut from TaskPath here rather than read from task.TaskName; both
					// take the text after the last '|', so they agree.
					return ValueToString(TaskColumnsEnum.TaskName, task.TaskPath);
				}
				if (string.Compare(TaskColumnsEnum.ScriptName.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return ValueToString(TaskColumnsEnum.ScriptName, task.ScriptName);
				}
				if (string.Compare(TaskColumnsEnum.TaskCurrentStatus.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return ValueToString(TaskColumnsEnum.TaskCurrentStatus, task.TaskCurrentStatus);
				}
				if (string.Compare(TaskColumnsEnum.Selected.ToString(), parameter as string, StringComparison.OrdinalIgnoreCase) == 0)
				{
					// Returns the boxed bool? rather than text, which is null when Selected is
					// null.
					return task.Selected;
				}
			}
			return string.Empty;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return null;
		}

		/// <summary>
		/// With "Plant|Line|Pump", TaskPath gives "Plant|Line" and TaskName gives "Pump". Other
		/// columns, and values without '|', come back as unchanged text, and null gives empty text.
		/// </summary>
		public static string ValueToString(TaskColumnsEnum column, object value)
		{
			if (value != null)
			{
				if ((column == TaskColumnsEnum.TaskPath) && value.ToString().Contains("|"))
				{
					return value.ToString().Substring(0, value.ToString().LastIndexOf("|", StringComparison.Ordinal));
				}
				if ((column == TaskColumnsEnum.TaskName) && value.ToString().Contains("|"))
				{
					return value.ToString().Substring(value.ToString().LastIndexOf("|", StringComparison.Ordinal) + 1);
				}
				return value.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Null becomes empty text; any other value passes through ToString.
		/// </summary>
		private object IsTimedTask(bool enabled, object value)
		{
			if (value != null)
			{
				return value.ToString();
			}
			return string.Empty;
		}
	}
}
