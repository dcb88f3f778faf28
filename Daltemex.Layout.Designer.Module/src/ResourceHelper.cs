/*
 * Loads a shared resource dictionary from the module's Resources.xaml on first use, and lists the
 * string keys stored in an assembly's compiled .resources streams. Key lists are cached per
 * assembly in a static dictionary: LoadStringSet fills an entry on the first request, and later
 * requests return the cached list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace Daltemex.Presentation.Design
{
    public static class ResourceHelper
    {
        const string ResourceLocation = "/Daltemex.Layout.Designer.Module;Component/Resources.xaml";
        static ResourceDictionary _ResourceDictionary;
        public static ResourceDictionary Resources
        {
            get
            {
                // If the loaded component is not a ResourceDictionary, the as-cast leaves the
                // field null, so the load is tried again on the next access.
                if(_ResourceDictionary == null)
                    _ResourceDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;

                return _ResourceDictionary;
            }
        }

        /// <summary>
        /// Gets all of the string resource identifiers in the supplied assembly.
        /// </summary>
        /// <param name="assembly">Assembly containing the strings.</param>
        public static IEnumerable<string> GetAssemblyResourceNames(Assembly assembly)
        {
            // A miss scans the assembly and caches the result, while a hit returns the same list
            // instance as before.
            if (_StringSets.ContainsKey(assembly) == false)
                return LoadStringSet(assembly);
            else
                return _StringSets[assembly];
        }

    #region PRIVATE HELPER METHODS

        static Dictionary<Assembly, IEnumerable<string>> _StringSets =
            new Dictionary<Assembly, IEnumerable<string>>();

        /// <summary>
        /// Reads every manifest resource named as a .resources stream and collects its string keys;
        /// embedded files of other formats and keys of any other type are skipped.
        /// </summary>
        static IEnumerable<string> LoadStringSet(Assembly assembly)
        {
            List<string> stringSet = new List<string>();
            var resources = assembly.GetManifestResourceNames();
            for(var i=0; i<resources.Length; i++)
            {
                // The name test ignores case, so "App.Strings.RESOURCES" is read, while
                // "App.logo.png" is skipped.
                if (!resources[i].EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                    continue;
                Stream resourceStream = assembly.GetManifestResourceStream(resources[i]);
                ResourceReader reader = null;
                try
                {
                    reader = new ResourceReader(resourceStream);
                    foreach (System.Collections.DictionaryEntry item in reader)
                    {
                        // Keys that are not strings become null here and are dropped.
                        string name = item.Key as string;
                        if (name != null)
                            stringSet.Add(name);
                    }
                }
                finally
                {
                    // Closing in finally releases the reader even when enumeration throws midway.
                    if (reader != null)
                        reader.Close();
                }
            }

            // The list is cached even when it is empty, so an assembly with no .resources streams
            // is scanned only once.
            _StringSets.Add(assembly, stringSet);
            return stringSet;
        }
    #endregion
    }
}
