/*
 * Resolves a short image name into a WPF BitmapImage from this assembly's Images folder, choosing
 * the variant that matches the screen DPI bucket. GetImageResourse is the entry point. On first
 * use it asks ImageDpiHelper for the bucket, stores it in CurrentDpi and loads the placeholder
 * image. It then turns a name into a DPI-suffixed file name, checks it against the names in the
 * assembly's resource set, and caches each loaded image by that file name. A name that is empty,
 * absent from the resources or not loadable yields the cached placeholder, and the binding
 * converter and ImageDpiHelper both go through this same static cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Media;

namespace Daltemex.Moxie.ImageResources
{
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Binding converter that ignores the bound value and uses the converter parameter as the image
    /// name.
    /// </summary>
    [ValueConversion(typeof(BitmapImage), typeof(string), ParameterType = typeof(string))]
    public class ImageDpiConverter : IValueConverter
    {
        /// <summary>
        ///     save dpi 
        /// </summary>
        public static int CurrentDpi;
        /// <summary>
        /// Only the simple assembly name, for example "Daltemex.Moxie.ImageResources" from its full
        /// display name.
        /// </summary>
        private static string _assemblyName;

        /// <summary>
        /// Loaded images keyed by resolved file name with the default case-sensitive comparer, so
        /// "Save_144.png" and "save_144.png" would be separate entries; the placeholder is stored
        /// here under _missingImagePath.
        /// </summary>
        private static Dictionary<string, BitmapImage> _cachedImages;

        /// <summary>
        /// Key of the placeholder image in _cachedImages, set by InitializeMissingImage.
        /// </summary>
        private static string _missingImagePath;

        /// <summary>
        /// Image file names found in the assembly's resource set with their "images/" prefix
        /// removed; null until ResourceExists first runs.
        /// </summary>
        private static List<string> _resourceNames;

        static ImageDpiConverter()
        {
            // Computed once; GetImageFromLocalResource puts it into every relative component URI.
            _assemblyName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];

            _cachedImages = new Dictionary<string, BitmapImage>(500);
        }

        public static BitmapImage GetImageResourse(string resourceName)
        {
            // Zero means the DPI bucket has not been read yet; the placeholder is loaded in the
            // same step so the fallback at the end of the method can find it in the cache.
            if (CurrentDpi==0)
            {
                CurrentDpi = ImageDpiHelper.DetermineDpiFactor();
                InitializeMissingImage();
            }

            if (!string.IsNullOrEmpty(resourceName))
            {
                // For example "Save" with CurrentDpi 144 becomes "Save_144.png", while
                // "Icons/Open.png" is used unchanged.
                string fileName = GetImageResourceFullName(resourceName);
                if (_cachedImages.ContainsKey(fileName))
                    return _cachedImages[fileName];

                // The existence check uses the lower-cased name, while the cache key and the URI
                // keep the caller's casing.
                if (ResourceExists(fileName.ToLowerInvariant()))
                {
                    var image = GetImageFromLocalResource(fileName);
                    if (image != null)
                    {
                        _cachedImages.Add(fileName, image);
                        return image;
                    }
                }
            }
            // Reached for an empty name, a name not in the resource list, or a null image.
            return _cachedImages[_missingImagePath];
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-string parameter gives null, which GetImageResourse answers with
            // the placeholder.
            var name = parameter as string;
            if (!string.IsNullOrEmpty(name))
            {
                return GetImageResourse(name);
            }
            // GetImageResourse sets the placeholder key on first use and returns the placeholder
            // for an empty name.
            return GetImageResourse(name);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Binding back from target to source yields null for any input.
            return null;
        }

        private static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            // Builds a relative component URI such as
            // "/Daltemex.Moxie.ImageResources;Component/Images/Save_144.png" and creates the
            // BitmapImage from it.
            return new BitmapImage(new Uri(string.Format("/{0};Component/Images/{1}", _assemblyName, imageFileName), UriKind.Relative));
        }

        private static string GetImageResourceFullName(string resourcename)
        {
            // The extension test is case-insensitive, so "Logo.PNG" is also kept as is; any other
            // name gets the "_<dpi>.png" suffix.
            if (resourcename.ToLower().EndsWith(".png"))
            {
                return resourcename;
            }

            return string.Format("{0}_{1}.png", resourcename, CurrentDpi);
        }

        /// <summary>
        /// Maps the DPI bucket to a small icon width, for example 144 gives 24; values other than
        /// 120, 144 and 192 give 16.
        /// </summary>
        private static int GetSmallImageWidth()
        {
            switch (CurrentDpi)
            {
                case 120:
                    return 20;
                case 144:
                    return 24;
                case 192:
                    return 32;
                default:
                    return 16;
            }
        }

        /// <summary>
        /// Medium width keyed on 125, 150 and 200, for example 150 gives 48; any other value gives
        /// 32.
        /// </summary>
        private static int GetMediumImageWidth()
        {
            switch (CurrentDpi)
            {
                case 125:
                    return 40;
                case 150:
                    return 48;
                case 200:
                    return 64;
                default:
                    return 32;
            }
        }

        /// <summary>
        /// Keyed on the same values as the medium width at twice its sizes; any other value gives
        /// 64.
        /// </summary>
        private static int GetLargeImageWidth()
        {

            switch (CurrentDpi)
            {
                case 125:
                    return 80;
                case 150:
                    return 96;
                case 200:
                    return 128;
                default:
                    return 64;
            }
        }

        private static void InitializeMissingImage()
        {
            // Runs only while the cache is empty, so the placeholder becomes its first entry; the
            // name already ends in .png and gets no DPI suffix.
            if (_cachedImages.Count == 0)
            {
                _missingImagePath = GetImageResourceFullName("Common/Colors/EmptyImage.png");
                var image = GetImageFromLocalResource(_missingImagePath);
                if (image != null)
                {
                    _cachedImages.Add(_missingImagePath, image);
                }
            }
        }

        private static bool ResourceExists(string resourceName)
        {
            // The name list is built once on the first lookup and reused for every later call.
            if (_resourceNames == null)
            {
                _resourceNames = new List<string>();
                // Only the first manifest resource of the assembly is scanned.
                string assemblyName = Assembly.GetExecutingAssembly().GetManifestResourceNames()[0];
                // An exception while opening or reading the set ends the scan and keeps the names
                // gathered so far, and later lookups use that list.
                try
                {
                    // If the resources aren't there, we're done
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName);
                    if (stream != null)
                    {
                        // Load the ResourceSet so we can enumerate the entries
                        ResourceSet set = new ResourceSet(stream);
                        if (set != null)
                        {
                            foreach (DictionaryEntry entry in set)
                            {
                                // Cache the name of every item in the result set
                                string name = entry.Key.ToString();
                                // Keys are matched against a lower-case "images/" prefix of seven
                                // characters; for example "images/save_144.png" is stored as
                                // "save_144.png".
                                if (name.StartsWith("images/"))
                                {
                                    _resourceNames.Add(name.Substring(7));
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Exact, case-sensitive match against the stored names.
            return _resourceNames.Contains(resourceName);
        }
    }
}
