/*
 * Finds a PNG image for a dependency property among the resources of the calling assembly and
 * caches the result per property with weak references. Convert returns null whatever it is given.
 */
namespace Daltemex.Presentation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    // Maps a DependencyProperty to an image whose location is determined by the property.
    public sealed class PropertyImageConverter : IValueConverter
    {
        // Constants...
        private const string AssemblyPath = "/Daltemex.Presentation.Controls;Component/";
        private const string Path = "Images/Properties/{0}.{1}.png";

        // Fields...
        private static readonly Dictionary<DependencyProperty, WeakReference> _Images;

        // Constructors...
        static PropertyImageConverter()
        {
            _Images = new Dictionary<DependencyProperty, WeakReference>();
        }

        // Methods...
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private ImageSource GetImage(DependencyProperty property)
        {
            WeakReference weakRef = null;
            var hasImage = _Images.ContainsKey(property);
            if (hasImage)
            {
                weakRef = _Images[property];
                if (weakRef == null)
                    return null;

                var alive = weakRef.Target as ImageSource;
                if (alive != null)
                    return alive;
            }

            // For a property named Background owned by Border, the relative path is
            // Images/Properties/Border.Background.png.
            var path = string.Format(Path, property.OwnerType.Name, property.Name);
            BitmapImage image = null;
            var assembly = Assembly.GetCallingAssembly();
            var resourceNames = ResourceHelper.GetAssemblyResourceNames(assembly);
            // Resource names are compared case-insensitively after %20 is turned back into spaces.
            // The pack URI is built only when a match exists.
            if (resourceNames.Any(s => string.Compare(s.Replace("%20", " "), path, true) == 0))
            {
                var uri = new Uri(AssemblyPath + path, UriKind.Relative);
                image = new BitmapImage(uri);
                weakRef = new WeakReference(image);
            }

            // When a first lookup finds nothing, the null entry stored here lets later calls
            // return null without scanning the resources again.
            if (hasImage)
                _Images[property] = weakRef;
            else
                _Images.Add(property, weakRef);

            return image;
        }
    }
}
