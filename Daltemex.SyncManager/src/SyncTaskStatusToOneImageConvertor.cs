/*
 * Combines a task status and a running status from a WPF multi-binding into a single image. A
 * disabled or unparsed task status gives null. An enabled task shows the error image only when its
 * running status parses as Errors; otherwise it shows the running image, including for warnings
 * and unparsed running states. The chosen image gets an application pack URI, as in the
 * single-value converters.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Takes a SyncTaskStatus and a SyncTaskRunningStatus and provides only one image
    ///	as a return value.
    /// </summary>
    public class SyncTaskStatusToOneImageConvertor : IMultiValueConverter
    {
        #region Convert Method

        #region Multi Binding
        /// <summary>
        /// Takes a SyncTaskStatus and a SyncTaskRunningStatus and provides only one image
        ///	as a return value.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding must supply at least two values, or this line throws an index exception.
			string taskStatus = values[0] as string;
			string taskRunningStatus = values[1] as string;

            BitmapImage returnedImage = null;

            // A running status that arrives as a non-string object, such as an enum value, is
            // converted through ToString so it can still be parsed.
            if( taskRunningStatus == null && values[1] != null )
            {
                taskRunningStatus = values[1].ToString();
            }

			SyncTaskStatusValue? taskStatusEnum = SyncTaskStatus.GetTaskStatusEnumValue(taskStatus);
			SyncTaskRunningStatusValue? taskRunningStatusEnum = SyncTaskStatus.GetTaskRunningStatusEnumValue(taskRunningStatus);

			if (taskStatusEnum != null && taskStatusEnum == SyncTaskStatusValue.Disabled)
			{
				return null;
			}
			if (taskStatusEnum != null && taskStatusEnum == SyncTaskStatusValue.Enabled
				&& (taskRunningStatusEnum == null 
				|| (taskRunningStatusEnum != null && taskRunningStatusEnum != SyncTaskRunningStatusValue.Errors)))
			{
                returnedImage = SyncManagerImages.TaskRunning;
			}
            if (taskStatusEnum != null && taskStatusEnum == SyncTaskStatusValue.Enabled
				&& (taskRunningStatusEnum != null && taskRunningStatusEnum == SyncTaskRunningStatusValue.Errors))
            {
                returnedImage = SyncManagerImages.TaskErrors;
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
        #endregion

        #region ConvertBack

        /// <summary>
        /// This throws, so the multi-binding can only be used one way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		#endregion
	}
}
