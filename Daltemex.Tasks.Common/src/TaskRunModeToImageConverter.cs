/*
 * Turns a bound run-mode value into its image for WPF display by matching the value's text against
 * keywords and passing the chosen ScriptRunMode to AppImageHelper.GetImageForKnownType. A null
 * value falls through to the Manual image.
 */
namespace Daltemex.Tasks.Common
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using Script.RunRequests;

	public class TaskRunModeToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				try
				{
					var runMode = value.ToString();
					if (runMode != null)
					{
						// Matching is by lowercase substring and checked in this order. Anything
						// unmatched, or any exception, shows the Manual image.
						if (runMode.ToLower().Contains("value"))
						{
							return AppImageHelper.GetImageForKnownType(ScriptRunMode.Value);
						}
						if (runMode.ToLower().Contains("timed"))
						{
							return AppImageHelper.GetImageForKnownType(ScriptRunMode.Timed);
						}
						if (runMode.ToLower().Contains("player"))
						{
							return AppImageHelper.GetImageForKnownType(ScriptRunMode.Player);
						}
						// "OnStartup" lowercases to "onstartup", which contains none of the
						// earlier keywords, so only this check matches it and it gets the
						// OnStartup image.
						if (runMode.ToLower().Contains("start"))
						{
							return AppImageHelper.GetImageForKnownType(ScriptRunMode.OnStartup);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return AppImageHelper.GetImageForKnownType(ScriptRunMode.Manual);
		}

		/// <summary>
		/// Returning null means a run mode is never recovered from an image.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
