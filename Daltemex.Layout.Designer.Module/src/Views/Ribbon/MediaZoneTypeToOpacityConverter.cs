/*
 * Turns a MediaZoneTypeWrapper into an opacity for binding: 0.3 when the wrapper is disabled and 1
 * otherwise.
 */
using Daltemex.Presentation.Zones.Resources;
using System;
using System.Windows.Data;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    public class MediaZoneTypeToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var mediaTypeWrapper = value as MediaZoneTypeWrapper;
            // Null and non-wrapper values fall through to full opacity, so only a wrapper whose
            // IsEnabled is false is dimmed.
            if (mediaTypeWrapper != null && !mediaTypeWrapper.IsEnabled)
            {
                return 0.3;
            }

            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
