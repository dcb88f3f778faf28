/*
 * Maps a task status string or a running status string to one of the shared SyncManagerImages
 * bitmaps for a WPF binding. The converter parameter picks which enum the value is parsed as. An
 * unrecognized parameter, an unparsed value or an enum value without a case yields null. When the
 * chosen image's URI is not already a pack URI, a new BitmapImage with an application pack URI is
 * returned instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
	/// <summary>
	/// Converts a SyncTaskStatus or a SyncTaskRunningStatus into a image
    /// based on a parameter 'status' or 'runningstatus'
	/// </summary> 
	/// <remarks>
	/// Use "status" or "runningstatus" as parameter
	/// </remarks>
	public class SyncTaskStatusToImageConverter : IValueConverter
	{
		/// <summary>
		/// Parameter strings are compared with ==, so the match is exact and case-sensitive.
		/// </summary>
		public static readonly string StatusParameterValue = "status";
		public static readonly string RunningStatusParameterValue = "runningstatus";
		
		/// <summary>
		/// Converts a SyncTaskStatus or a SyncTaskRunningStatus into a image
		/// based on a parameter 'status' or 'runningstatus'
		/// </summary>
		///	<remarks>
		///	Use "status" or "runningstatus" as parameter
		///	</remarks>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string param = parameter as string;
			// A value that is not a string is passed on as null.
			string valueString = value as string;

			BitmapImage returnedImage = null;

			if (param == StatusParameterValue)
			{
                SyncTaskStatusValue? taskStatus = SyncTaskStatus.GetTaskStatusEnumValue(valueString);

				if (taskStatus != null)
				{
                    switch (taskStatus.Value)
					{
                        case SyncTaskStatusValue.Enabled:
                            returnedImage = SyncManagerImages.TaskRunning;
							break;
                        case SyncTaskStatusValue.Disabled:
                            returnedImage = SyncManagerImages.TaskStopped;
                            break;
					}
				}
			}

			// Only one of the two branches can run, because the parameter cannot equal both
			// strings.
			if(param == RunningStatusParameterValue)
			{
                SyncTaskRunningStatusValue? taskStatus = SyncTaskStatus.GetTaskRunningStatusEnumValue(valueString);

				if (taskStatus != null)
				{
                    switch (taskStatus.Value)
					{
                        case SyncTaskRunningStatusValue.Normal:
                            returnedImage = SyncManagerImages.TaskNormal;
							break;
                        case SyncTaskRunningStatusValue.Errors:
                            returnedImage = SyncManagerImages.TaskErrors;
							break;
                        case SyncTaskRunningStatusValue.Warnings:
                            returnedImage = SyncManagerImages.TaskWarnings;
							break;
					}
				}
			}


            if (returnedImage != null)
            {
                if (!returnedImage.UriSource.ToString().Contains("pack"))
                {
                    string absoluteUri = String.Format("{0}{1}", "pack://application:,,,", returnedImage.UriSource);
                    returnedImage = new BitmapImage(new Uri(absoluteUri, UriKind.RelativeOrAbsolute));
                }
                return returnedImage;
            }

            return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Conversion is one way only, so a binding that writes back throws here.
			throw new NotImplementedException();
		}
	}
}
