/*
 * Converts media zone type values into localized display text for ribbon bindings. It builds a
 * resource key from a prefix and the value's ToString() text, then looks it up in the media zone
 * selector resources using the current UI culture. Conversion is one-way only.
 */
using Infralution.Localization.Wpf;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Zones.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    public class LocalizedMediaZoneTypeNamesConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Three cases are tried in order: a MediaZoneTypeWrapper, a MediaRenderer, then any
            // other value with non-empty text.
            if (value is MediaZoneTypeWrapper)
            {

                MediaZoneTypeWrapper mediaZoneType = value as MediaZoneTypeWrapper;
                var mediaPlayer = mediaZoneType.MediaPlayer;
                // A non-null parameter selects the description key instead of the name key.
                // IsEnabled chooses between the installed and the NotInstalled variants. For
                // example, a disabled wrapper whose player prints as P, with a parameter, looks up
                // "MediaZoneDescrNotInstalled_P".
                if (parameter != null)
                {
                    // if there is a parameter, return description
                    return MediaZoneTypeSelectorRes.ResourceManager.GetString(
                        string.Format(mediaZoneType.IsEnabled ? "MediaZoneDescr_{0}" : "MediaZoneDescrNotInstalled_{0}", mediaPlayer.ToString())
                        , CultureManager.UICulture);
                }
                else
                {
                    return MediaZoneTypeSelectorRes.ResourceManager.GetString(
                        string.Format(mediaZoneType.IsEnabled ? "MediaZone_{0}" : "MediaZoneNotInstalled_{0}", mediaPlayer.ToString())
                        , CultureManager.UICulture);

                }
            }
            else if(value is MediaRenderer)
            {
                // Renderers use the "MediaZoneTypes_" prefix followed by the renderer's name.
                var renderer = (MediaRenderer)value;
                return MediaZoneTypeSelectorRes.ResourceManager.GetString(
                    string.Format("MediaZoneTypes_{0}", renderer.ToString())
                    , CultureManager.UICulture);
            }
            else if (value != null && !String.IsNullOrEmpty(value.ToString()))
            {
                // Any other value reuses the "MediaZoneTypes_" prefix with its string form.
                // ResourceManager.GetString returns null when the key is absent.
                var mediaZoneTypeValue = MediaZoneTypeSelectorRes.ResourceManager.GetString(
                    string.Format("MediaZoneTypes_{0}", value)
                    , CultureManager.UICulture);
                return mediaZoneTypeValue;
            }

            // A null value, or one whose text is empty, is returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
