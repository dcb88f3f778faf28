/*
 * Lazily loads a WPF resource dictionary from a XAML component and caches it, then serves one data
 * template from it, also cached. The template getter reads through Resources, so the first access
 * to either loads the dictionary.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Daltemex.PlayerView.Common
{
    internal static class PermissionedPropertiesResourceHelper
    {
        private const string ResourceLocation = "/Daltemex.PlayerView.Common;Component/Dialogs/Resources.xaml";
        private static ResourceDictionary _resourceDictionary;

        public static DataTemplate DefaultGroupDescriptionTemplate
        {
            get
            {
                if (_defaultGroupDescriptionTemplate == null)
                {
                   // A missing key or a non-DataTemplate value gives null, which is not cached, so
                   // the lookup repeats on the next call.
                   _defaultGroupDescriptionTemplate = Resources["DefaultGroupDescription"] as DataTemplate;
                }                
                return _defaultGroupDescriptionTemplate;
            }
        }
        private static DataTemplate _defaultGroupDescriptionTemplate;

        public static ResourceDictionary Resources
        {
            get 
            {
                if(_resourceDictionary == null)
                {                                                           
                    // If the XAML root is not a ResourceDictionary, `as` gives null and the next
                    // access loads it again.
                    _resourceDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
                }

                return _resourceDictionary;
            }
        }
    }
}
