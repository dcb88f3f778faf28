/*
 * Loads the map thumb template dictionary on the first read of Resources and keeps it in a static
 * field.
 */
using System;
using System.Windows;

namespace Daltemex.MapBuilder
{
    public static class ResourceHelper
    {
        private const string ResourceLocation = "/Daltemex.Map.Builder.Module;Component/Templates/MapThumbTemplate.xaml";

        private static ResourceDictionary _ResourceDictionary;
        public static ResourceDictionary Resources
        {
            get
            {
                // A failed cast leaves null, so the next read loads again.
                if (_ResourceDictionary == null)
                    _ResourceDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;

                return _ResourceDictionary;
            }
        }
    }
}
