/*
 * Gives static access to the controls library's Resources.xaml dictionary and to the names of
 * string resources embedded in an assembly. The dictionary and the default group description
 * template are loaded on first access and cached in static fields. Resource names are read once
 * per assembly and kept in a dictionary keyed by the Assembly, so later calls return the same
 * list. The shown code never clears any of these caches.
 */
using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Windows.Controls;
using Daltemex.Data;
using Daltemex.Presentation.Controls.Properties;
namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Loads and gives access to the resources defined in Resources.xaml.
    /// </summary>
    public static class ResourceHelper
    {
        private const string ResourceLocation = "/Daltemex.Presentation.Controls;Component/Resources.xaml";
        // To avoid creating lots of these ;)
        private static ResourceDictionary _ResourceDictionary;

        private static readonly Dictionary<Assembly, IEnumerable<string>> _StringSets = new Dictionary<Assembly, IEnumerable<string>>();

        /// <summary>
        /// Retrieves the ResourceDictionary defined in Resources.xaml,
        /// loading it if necessary.
        /// </summary>
        public static ResourceDictionary Resources
        {
            get
            {
                if (_ResourceDictionary == null)
                {
                    // The relative component URI points into this assembly's compiled XAML; if the
                    // loaded root is not a ResourceDictionary, the field stays null and the load
                    // is tried again on the next access.
                    _ResourceDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
                }
                return _ResourceDictionary;
            }
        }

        private static DataTemplate _defaultGroupDescriptionTemplate;


        public static DataTemplate DefaultGroupDescriptionTemplate
        {
            get
            {
                if (_defaultGroupDescriptionTemplate == null)
                {
                    // Read through Resources, so asking for this template also loads the
                    // dictionary if needed.
                    _defaultGroupDescriptionTemplate = Resources["DefaultGroupDescription"] as DataTemplate;
                }
                return _defaultGroupDescriptionTemplate;
            }
        }

        public static IEnumerable<string> GetAssemblyResourceNames(Assembly assembly)
        {
            // The first call for an assembly scans its manifest resources; later calls return the
            // stored list.
            if (!_StringSets.ContainsKey(assembly))
            {
                return LoadStringSet(assembly);
            }
            return _StringSets[assembly];
        }

        private static IEnumerable<string> LoadStringSet(Assembly assembly)
        {
            List<string> strings = new List<string>();
            // Only manifest resources named as compiled .resources streams are read; embedded files
            // of other formats are skipped.
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                if (!resourceName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Stream resourceStream = assembly.GetManifestResourceStream(resourceName);
                ResourceReader input = null;
                try
                {
                    input = new ResourceReader(resourceStream);
                    // Each entry of a .resources stream is a key/value pair; only string keys are
                    // collected and values are ignored. Names from all the streams go into one
                    // list, so a key present in two streams appears twice.
                    foreach (DictionaryEntry resource in input)
                    {
                        string resourceString = resource.Key as string;
                        if (resourceString != null)
                        {
                            strings.Add(resourceString);
                        }
                    }
                }
                finally
                {
                    // Closing in finally releases the reader even if enumeration throws; if the
                    // ResourceReader constructor throws, input is still null and nothing is closed
                    // here.
                    if (input != null)
                    {
                        input.Close();
                    }
                }
            }
            _StringSets.Add(assembly, strings);
            return strings;
        }
    }
}
