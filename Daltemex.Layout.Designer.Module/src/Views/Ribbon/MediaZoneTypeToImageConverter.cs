/*
 * Maps a MediaZoneTypeWrapper to the ribbon image for its media player and feature category, for
 * use by WPF bindings. For each player, Convert picks between two images: the plain image when
 * FeatureCategory is Default, and the native one otherwise. ConvertBack hands the value back
 * unchanged.
 */
using Daltemex.Presentation.Zones.Resources;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    /// <summary>
    /// Controller to associate to the image for a given selection
    /// </summary>
    public class MediaZoneTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert the image.
        /// </summary>
        /// <param name="value">Data value produced by the binding source</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This stays null, so the bound image is empty, when the value is not a
            // MediaZoneTypeWrapper (null included) or when MediaPlayer is none of the four players
            // checked below.
            BitmapImage image = null;

            if (value is MediaZoneTypeWrapper)
            {
                var wmpsel = value as MediaZoneTypeWrapper;
                if (wmpsel.MediaPlayer == MediaPlayerTypes.Windows)
                {
                    // Default selects the plain image and every other category falls to the native
                    // image. For example, Windows with Default gives WMPlayerImage, and Windows
                    // with any other category gives WMNativePlayerImage. The same split holds for
                    // VLC, WebStream and Mpv.
                    if (wmpsel.FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default)
                    {
                        image = MediaZoneImages.WMPlayerImage;
                    }
                    else
                    {
                        image = MediaZoneImages.WMNativePlayerImage;
                    }
                }
                else if (wmpsel.MediaPlayer == MediaPlayerTypes.VLC)
                {
                    if (wmpsel.FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default)
                    {
                        image = MediaZoneImages.VLCPlayerImage;
                    }
                    else
                    {
                        image = MediaZoneImages.VLCNativePlayerImage;
                    }
                }
                else if (wmpsel.MediaPlayer == MediaPlayerTypes.WebStream)
                {
                    if (wmpsel.FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default)
                    {
                        image = MediaZoneImages.StreamPlayerImage;
                    }
                    else
                    {
                        image = MediaZoneImages.StreamNativePlayerImage;
                    }
                }
                else if (wmpsel.MediaPlayer == MediaPlayerTypes.Mpv)
                {
                    if (wmpsel.FeatureCategory == MediaZoneFeaturesAndRenderingCategory.Default)
                    {
                        image = MediaZoneImages.MpvPlayerImage;
                    }
                    else
                    {
                        image = MediaZoneImages.MpvNativePlayerImage;
                    }
                }
            }

            // The return is either one of the eight MediaZoneImages bitmaps or null. It is never
            // the input value.
            return image;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value"> Data value that is produced by the binding target.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the target value as it is, without mapping an image back to a wrapper.
            return value;
        }        
    }
}
