/*
 * Loads the shared WPF resource dictionary from this assembly's PropertyResources.xaml on first
 * use and hands out its templates by key. Every template property reads Resources, so the first
 * one accessed triggers the load. A key that is missing, or that holds something other than a
 * DataTemplate, yields null through the as cast rather than throwing.
 */
using System;
using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>
    /// The shared templates of the property windows and grids (PropertyResources.xaml): the value editors by
    /// type, the property rows, the field chooser's rows and headers and the data grid's item style.
    /// </summary>
    public static partial class ResourceManager
    {
        /// <summary>
        /// Cached dictionary; it stays null until Resources is first read, and then all template
        /// lookups share it.
        /// </summary>
        private static ResourceDictionary _resources;

        public static ResourceDictionary Resources
        {
            get
            {
                if (_resources == null)
                {
                    // The URI names the assembly and the file path inside it, so renaming either
                    // one breaks this load.
                    _resources = (ResourceDictionary)Application.LoadComponent(
                        new Uri("/Daltemex.Controls;component/PropertyResources.xaml", UriKind.Relative));
                }
                return _resources;
            }
        }

        public static DataTemplate DefaultHeaderTemplate
        {
            get { return Resources["DefaultHeaderTemplate"] as DataTemplate; }
        }

        public static DataTemplate BooleanEditor
        {
            get { return Resources["BooleanEditor"] as DataTemplate; }
        }

        public static DataTemplate MetadataFieldSelectorHeaderTemplate
        {
            get { return Resources["MetadataFieldSelectorHeaderTemplate"] as DataTemplate; }
        }

        public static DataTemplate MetadataFieldSelectorHeaderSearchTemplate
        {
            get { return Resources["MetadataFieldSelectorHeaderSearchTemplate"] as DataTemplate; }
        }

        public static DataTemplate SelectorFieldWrapperDataTemplate
        {
            get { return Resources["SelectorFieldWrapperDataTemplate"] as DataTemplate; }
        }

        public static DataTemplate SelectorFieldSingleDataTemplate
        {
            get { return Resources["SelectorFieldSingleDataTemplate"] as DataTemplate; }
        }
    }
}
