/*
 * Lazily loads the XAML resource dictionary holding the editor templates and hands the same cached
 * instance to every property item.
 */
using System;
using System.Windows;

namespace Daltemex.Script.PropertyWindowHelper
{
    public static class PropertyItemResources
    {
        static ResourceDictionary _Resources;

        public static ResourceDictionary Resources
        {
            get
            {
                // Built on the first read only; later reads reuse it.
                if (_Resources == null)
                {
                    _Resources = new ResourceDictionary();
                    _Resources.Source = new Uri("/Daltemex.Script.PropertyWindowHelper;component/PropertyItemResourceDictionary.xaml", UriKind.RelativeOrAbsolute);
                }
                return _Resources;
            }
        }
    }
}
