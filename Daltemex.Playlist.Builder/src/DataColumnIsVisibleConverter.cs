using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Daltemex.Presentation.Playlists;

namespace Daltemex.Playlists.Builder
{
	/// <summary>
	/// Implements the IMultiValueConverter interface for DataColumnIsVisibleConverter class
	/// Data columns are only visible for either:
	/// 1. Data playlists
	/// 2. Gallery or time based children of data playlists
	/// </summary>
	[ValueConversion(typeof(PlayItem), typeof(Visibility))]
	public class DataColumnIsVisibleConverter : IMultiValueConverter
	{
		#region Methods

		/// <summary>
		/// Converts a binding source value to the binding target value.
		/// </summary>
		/// <param name="values">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>Visible or collapsed</returns>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A null array or a null first binding collapses the column; an empty array would
			// throw here instead.
			if (values == null || values [0] == null)
				return Visibility.Collapsed;

			// If the first value is not a PlayItem, the cast yields null and the column collapses.
			PlayItem item = values[0] as PlayItem;
			if (item == null)
				return Visibility.Collapsed;

			if (item.PlayType == PlaylistType.Data)
			{
				return Visibility.Visible;
			}
			// Gallery and time-based entries show data columns only when their direct parent is a
			// data playlist; a null parent means they stay collapsed.
			if (item.PlayType == PlaylistType.Gallery && (item.ParentPlaylist != null) && (item.ParentPlaylist.PlayType == PlaylistType.Data))
			{
				return Visibility.Visible;
			}
			if (item.PlayType == PlaylistType.Time && (item.ParentPlaylist != null) && (item.ParentPlaylist.PlayType == PlaylistType.Data))
			{
				return Visibility.Visible;
			}
			
			// Every other type, including dead air and out of range, hides data columns whatever
			// the parent is.
			return Visibility.Collapsed;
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
