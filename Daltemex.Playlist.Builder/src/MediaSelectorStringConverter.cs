using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Converts a media selector to the text of its data reference for display, and converts text
    /// back by resolving it through DataProvider into a StaticMediaSelector.
    /// </summary>
    public sealed class MediaSelectorStringConverter : IValueConverter
    {
        public IDataSourceProvider DataProvider { get; set; }

        /// <summary>
        /// A null value, a value that is not a selector, or a selector with no reference each give
        /// an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IMediaSelector mediaSelector = value as IMediaSelector;
            if (mediaSelector != null && mediaSelector.DataReference != null)
                return mediaSelector.DataReference.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Gives null for empty text, when DataProvider is not set, or when the text does not
        /// resolve to a reference.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = value as string;
            if (!string.IsNullOrEmpty(str) && DataProvider != null)
            {
                IDataReference reference = DataProvider.ResolveReference(str);
                if (reference != null)
                {
                    StaticMediaSelector selector = new StaticMediaSelector(reference);
                    return selector;
                }
            }

            return null;
        }
    }
}
