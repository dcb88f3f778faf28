/*
 * Builds a BitmapImage for an image file held as a resource in the executing assembly.
 */
using System;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Daltemex.Script.Editor.Module
{
    public static class ResourceHelper
    {
        public static BitmapImage GetImageFromLocalResource(string imageFileName)
        {
            // The first comma-separated part of the assembly's full name is its simple name.
            var nameParts = Assembly.GetExecutingAssembly().FullName.Split(',');

            if (nameParts.Length == 0)
                return null;

            var assemblyName = nameParts[0];

            // For example, assembly "Sample" and "icon.png" give "/Sample;Component/icon.png".
            return new BitmapImage(new Uri(String.Format(@"/{0};Component/{1}", assemblyName, imageFileName), UriKind.Relative));
        }
    }
}
