/*
 * Picks a status icon for a task's active state in a WPF binding, matching the value's text to
 * True, TrueFalse, False or Missing while ignoring case. Each icon is loaded through
 * ImageDpiHelper on first use and cached in a field, so one converter instance reuses its bitmaps
 * across rows. The static GetImageFromLocalResource is a separate loader that AppImageHelper
 * calls, and ConvertBack returns null.
 */
namespace Daltemex.Tasks.Common
{
	using Daltemex.Moxie.ImageResources;
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.Windows.Data;
	using System.Windows.Media.Imaging;

	public class TaskGroupModeImageConverter : IValueConverter
	{
		private BitmapImage _falseBmp;
		private BitmapImage _missingBmp;
		private BitmapImage _trueAndFalseBmp;
		private BitmapImage _trueBmp;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				var stateName = value.ToString();
				if (string.Compare(stateName, "true", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.GetTrueImage();
				}
				if (string.Compare(stateName, "truefalse", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.GetTrueFalseImage();
				}
				if (string.Compare(stateName, "false", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.GetFalseImage();
				}
				if (string.Compare(stateName, "missing", StringComparison.OrdinalIgnoreCase) == 0)
				{
					return this.GetMissingImage();
				}
			}
			// Null, and any other text such as LastRunFailed, falls back to the False icon.
			return this.GetFalseImage();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}

		/// <summary>
		/// Builds a relative URI from this assembly's simple name, which is the text before the
		/// first comma of its full name, e.g. "/Name;Component/Images/icon.png" for
		/// "Images/icon.png".
		/// </summary>
		public static BitmapImage GetImageFromLocalResource(string imageFileName)
		{
			var assemblyNameParts = Assembly.GetExecutingAssembly().FullName.Split(new[] {','});
			if (assemblyNameParts.Length != 0)
			{
				var uri = new Uri(string.Format("/{0};Component/{1}", assemblyNameParts[0], imageFileName), UriKind.Relative);
				return new BitmapImage(uri);
			}
			return null;
		}

		private object GetFalseImage()
		{
			// Loads the image once per converter instance; later calls return the cached bitmap.
			if (this._falseBmp == null)
			{
				this._falseBmp = ImageDpiHelper.GetImageResourse("Common/Connection/False_Small");
			}
			return this._falseBmp;
		}

		private object GetMissingImage()
		{
			if (this._missingBmp == null)
			{
				this._missingBmp = ImageDpiHelper.GetImageResourse("Common/Misc/Missing_Small");
			}
			return this._missingBmp;
		}

		private object GetTrueFalseImage()
		{
			if (this._trueAndFalseBmp == null)
			{
				this._trueAndFalseBmp = ImageDpiHelper.GetImageResourse("Common/Connection/TrueFalse_Small");
			}
			return this._trueAndFalseBmp;
		}

		private object GetTrueImage()
		{
			if (this._trueBmp == null)
			{
				this._trueBmp = ImageDpiHelper.GetImageResourse("Common/Connection/True_Small");
			}
			return this._trueBmp;
		}
	}
}
