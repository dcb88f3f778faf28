/*
 * Maps a TaskType value, given as the enum or its name, to the image assigned to it in
 * SyncManagerImages. A non-pack URI is rewritten into an application pack URI before the image is
 * returned.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
   /// <summary>
	/// Takes a SyncTaskType and creates the appropriate image		
	/// </summary>
	public class SyncTaskTypeImageConvertor : IValueConverter
	{
		#region Convert

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BitmapImage image = null;

			TaskType taskType = TaskType.FSToDS;

			try
			{
				// Enum.Parse is case-sensitive here. A null value throws inside the try and, like
				// a name that does not parse, returns the boolean false rather than an image.
				taskType = (TaskType)Enum.Parse(typeof(TaskType), value.ToString());
			}
			catch (Exception ex)
			{
                // Critical exceptions are rethrown instead of being turned into a false result.
                if (ExceptionUtils.IsCriticalException(ex))
                {
                    throw;
                }

				return false;
			}

			// A parsed value without a case, such as an undefined numeric string, leaves image
			// null, so the method returns null.
			switch (taskType)
			{
				case TaskType.DSToFS :
					image = SyncManagerImages.DSToFSImage;
					break;
				case TaskType.FSToDS :
					image = SyncManagerImages.FSToDSImage;
					break;
				case TaskType.TwoWay :
					image = SyncManagerImages.TwoWayImage;
					break;
                case TaskType.INKToDS:
                    image = SyncManagerImages.INKToDSImage;
                    break;
                case TaskType.INKFolderToDS:
                    image = SyncManagerImages.INKFolderToDSImage;
                    break;
			}


            if (image != null )
			{
                if ( !image.UriSource.ToString().Contains("pack") )
                {
                    string absoluteUri = String.Format("{0}{1}", "pack://application:,,,", image.UriSource);
                    image = new BitmapImage(new Uri(absoluteUri, UriKind.RelativeOrAbsolute));
                }
				return image;
			}

            return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
