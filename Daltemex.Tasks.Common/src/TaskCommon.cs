/*
 * Static helpers that convert between enum values and display text through each type's registered
 * TypeConverter, falling back instead of throwing. Parsing a column name yields TaskPath on null
 * or failure.
 */
namespace Daltemex.Tasks.Common
{
	using System;
	using System.ComponentModel;

	public class TaskCommon
	{
		public static TaskColumnsEnum ColumnsEnumFromString(string text)
		{
			var converter = TypeDescriptor.GetConverter(typeof(TaskColumnsEnum));
			try
			{
				var column = converter.ConvertFromString(text);
				if (column != null)
				{
					return (TaskColumnsEnum)column;
				}
				return TaskColumnsEnum.TaskPath;
			}
			catch (Exception)
			{
				return TaskColumnsEnum.TaskPath;
			}
		}

		public static string GetStringFromEnum<T>(T value) where T : struct
		{
			// The fallback text is the value's own name, e.g. "Days" for TaskColumnsEnum.Days.
			return GetStringFromEnum(value, value.ToString());
		}

		/// <summary>
		/// Returns defaultValue when the converter throws or produces null or empty text.
		/// </summary>
		public static string GetStringFromEnum<T>(T value, string defaultValue) where T : struct
		{
			var converter = TypeDescriptor.GetConverter(typeof(T));
			try
			{
				var text = converter.ConvertToString(value);
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}

	}
}
