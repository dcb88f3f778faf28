/*
 * Converts a CellBorders value into a 32x32 WPF Image that shows the matching border icon, and
 * supports one-way conversion only. Convert builds a single Image the first time it runs and
 * returns that same object on every later call, changing only its Source. Every binding that
 * shares one converter instance therefore shares one Image. GetImageSource maps each enum value to
 * an icon file name, formats it into a relative resource path and caches the resulting BitmapImage
 * for that value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Annotations;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design
{
    class CellBorderImageSourceValueConverter : IValueConverter
    {
        private const string ImagePath = "/Daltemex.Layout.Designer.Module;Component/Images/Table Zone/32 x 32 Images/Borders/{0}.png";

        /// <summary>
        /// Holds one BitmapImage per CellBorders value, so each icon file is loaded at most once
        /// per converter instance.
        /// </summary>
        [NotNull] private Dictionary<CellBorders, ImageSource> _ImageCache = new Dictionary<CellBorders, ImageSource>();
        /// <summary>
        /// Created on the first Convert call and returned by every later call; only its Source
        /// changes between conversions.
        /// </summary>
        private Image _CurrentImage;

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (_CurrentImage == null)
            {
                _CurrentImage = new Image()
                {
                    Width = 32,
                    Height = 32,
                };
            }

            // A null or non-CellBorders input blanks the image instead of throwing.
            if (value == null || !(value is CellBorders))
            {
                _CurrentImage.Source = null;
            }
            else
            {
                _CurrentImage.Source = GetImageSource((CellBorders)value);
            }

            return _CurrentImage;
        }

        private ImageSource GetImageSource(CellBorders value)
        {
            // A cached value skips the switch and the bitmap load entirely.
            if (_ImageCache.ContainsKey(value))
            {
                return _ImageCache[value];
            }

            string path;
            switch (value)
            {
                case CellBorders.None:
                    path = "No Border";
                    break;
                case CellBorders.Top:
                    path = "Top Border";
                    break;
                case CellBorders.Bottom:
                    path = "Bottom Border";
                    break;
                case CellBorders.Left:
                    path = "Left Border";
                    break;
                case CellBorders.Right:
                    path = "Right Border";
                    break;
                case CellBorders.Outer:
                    path = "Outside Borders";
                    break;
                case CellBorders.Inner:
                    path = "Inside Borders";
                    break;
                case CellBorders.All:
                    path = "All Borders";
                    break;
                case CellBorders.VerticalCenter:
                    path = "Inside Vertical Border";
                    break;
                case CellBorders.HorizontalCenter:
                    path = "Inside Horizontal Border";
                    break;
                // Any value not listed above falls back to the no-border icon, so every input gets
                // an image.
                default:
                    path = "No Border";
                    break;
            }

            // For example, CellBorders.Top becomes ".../32 x 32 Images/Borders/Top Border.png",
            // which is then wrapped in a relative Uri.
            path = string.Format(ImagePath, path);
            Uri uri = new Uri(path, UriKind.Relative);
            var imageSource = new System.Windows.Media.Imaging.BitmapImage(uri);
            _ImageCache.Add(value, imageSource);

            return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion is not supported; the method always returns null.
            return null;
        }

        #endregion
    }
}
