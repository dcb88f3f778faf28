using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Playlists;

namespace Daltemex.Playlists.Builder
{
	/// <summary>
	/// Converts a PlayItem into an Image indicating its type
	/// </summary>
	public class ImageTypeConverter : IMultiValueConverter
	{
		#region Methods

		/// <summary>
		/// Converts a binding source to the translated binding target value.
		/// </summary>
		/// <param name="values">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>An image indicating the source type.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2249:ConsiderUsingStringCompareToCheckEquality", Justification = "Standard practice")]
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Only the first bound value is read; a null array or an empty array throws here.
			if (values[0] != null)
			{
				PlayItem item = values[0] as PlayItem;

				// A non-playlist item that names a data server path but has no backbone pointer is
				// flagged as missing before its thumbnail or type icon is considered.
				if ((item != null) && !item.IsPlaylist && !String.IsNullOrEmpty(item.DataServerItemPath) && !item.BackboneDataPointerExists)
				{
					return Images.Missing;
				}

				// If values[0] was not a PlayItem, item is null and the time-based icon below is used.
				if ((item != null) && !item.IsPlaylist)
				{
					// A thumbnail overrides the type icon for non-playlist items.
					if (item.Thumbnail != null)
					{
						return item.Thumbnail;
					}
					switch (item.ItemType)
					{
						case PlaylistItemType.Gallery:
							return Images.GalleryPlaylist;
						case PlaylistItemType.Layout:
							return Images.Layout;
						case PlaylistItemType.PortableMediaFile:
							return Images.MediaFile;
						case PlaylistItemType.PortableImageFile:
							return Images.ImageFile;
						default:
							return Images.Playlist;
					}
				}
				// Playlists are chosen by PlayType rather than ItemType; a PlayType not listed
				// falls through to the time-based icon below.
				if ((item != null) && item.IsPlaylist)
				{
					switch (item.PlayType)
					{
						case PlaylistType.Data:
							return Images.DataDrivenPlaylist;
						case PlaylistType.DeadAir:
							return Images.DeadAirPlaylist;
						case PlaylistType.OutOfRange:
							return Images.OutOfRangePlaylist;
						case PlaylistType.Time:
							return Images.TimeBasedPlaylist;
						case PlaylistType.Gallery:
							return Images.GalleryPlaylist;
					}
				}
			}
			// A null first value and unlisted playlist types both end up with the time-based
			// playlist icon.
			return Images.TimeBasedPlaylist;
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
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return null;
		}

		#endregion	// Methods
	}
}
