using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Playlists;

namespace Daltemex.Playlists.Builder
{
	/// <summary>
	/// Converts the Playlists.PlaylistItemType enumeration back into an Image
	/// </summary>
	[ValueConversion(typeof(string), typeof(Image))]
	public class ImageConverter : IValueConverter
	{
		#region Methods

		/// <summary>
		/// Converts a binding source along with the symbol for the display to the binding target value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>An image that corresponds to the PlaylistItemType.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2249:ConsiderUsingStringCompareToCheckEquality", Justification = "Standard practice")]
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				// This direct cast assumes the binding supplies a PlaylistItemType; any other
				// non-null value throws instead of falling back.
				PlaylistItemType item = (PlaylistItemType)value;

				switch (item)
				{
					case PlaylistItemType.Gallery:
						return Images.GalleryPlaylist;
					case PlaylistItemType.Layout:
						return Images.Layout;
					case PlaylistItemType.PortableMediaFile:
						return Images.MediaFile;
					case PlaylistItemType.PortableImageFile:
						return Images.ImageFile;
					// Item types without their own icon share the generic playlist icon.
					default:
						return Images.Playlist;
				}
			}
			// A null value gets the same generic playlist icon as an unrecognised type.
			return Images.Playlist;
		}

		/// <summary>
		/// Converts a binding target value to the binding source value
		/// - Not used
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The array of types to convert to. 
		/// The array length indicates the number and types of values that are suggested for the method to return.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		[SuppressMessage("Microsoft.Usage", "CA2249:ConsiderUsingStringCompareToCheckEquality", Justification = "Standard practice")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding is one-way, so this placeholder string is never turned back into an item
			// type.
			return "NoImage";
		}
		#endregion	// Methods
	}
}
