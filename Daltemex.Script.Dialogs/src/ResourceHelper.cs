/*
 * Builds a relative WPF component resource URI for an image stored in this assembly, keyed by the
 * assembly's short name, which is the part of FullName before the first comma.
 */
using System;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Daltemex.Script.Dialogs
{
   public static class ResourceHelper
    {
        public static BitmapImage GetImageFromLocalResource(string  imageFileName)
        {
            string[] executing = Assembly.GetExecutingAssembly().FullName.Split(new char[]{','});
            // Example: assembly Daltemex.Script.Dialogs and image "ok.png" give
            // "/Daltemex.Script.Dialogs;Component/ok.png".
            return (executing.Length == 0) ? null : (new BitmapImage(new Uri(string.Format("/{0};Component/{1}", executing[0], imageFileName), UriKind.Relative)));
        }
    }
}
