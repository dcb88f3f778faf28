/*
 * Holds two lazily filled static caches: the property editor ResourceDictionary loaded from the
 * module's XAML, and per-assembly lists of the string keys found in its compiled .resources
 * manifest resources. Each is computed on first request and served from the cache afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace Daltemex.MapBuilder {
    public static class PropertyResourceHelper {
        private const string ResourceLocation = "/Daltemex.Map.Builder.Module;Component/Property/Resources.xaml";
        private static ResourceDictionary _ResourceDictionary;
        public static ResourceDictionary Resources {
            get {
                if(_ResourceDictionary == null) {
                    // If the loaded component is not a ResourceDictionary, the field stays null
                    // and the load is tried again on the next access.
                    _ResourceDictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
                }
                return _ResourceDictionary;
            }
        }

        private static Dictionary<Assembly, IEnumerable<string>> _StringSets = new Dictionary<Assembly, IEnumerable<string>>();
        public static IEnumerable<string> GetAssemblyResourceNames(Assembly assembly) {
            // The first call for an assembly scans it. LoadStringSet adds the cache entry itself,
            // so it must only run while the key is absent, or Dictionary.Add would throw.
            if(!_StringSets.ContainsKey(assembly)) {
                return LoadStringSet(assembly);
            } else {
                return _StringSets[assembly];
            }
        }

        private static IEnumerable<string> LoadStringSet(Assembly assembly) {
            List<string> result = new List<string>();
            string[] resources = assembly.GetManifestResourceNames();
            foreach(string resourcesName in resources) {
                // Only manifest resources named as compiled .resources files are read; embedded
                // files of other formats are skipped.
                if(!resourcesName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                Stream stream = assembly.GetManifestResourceStream(resourcesName);
                ResourceReader reader = null;
                try {
                    reader = new ResourceReader(stream);
                    // Keys are gathered in order across all .resources files. A key present in two
                    // files appears twice, and non-string keys are dropped.
                    foreach(DictionaryEntry entry in reader) {
                        string stringSetEntry = entry.Key as string;
                        if(stringSetEntry != null) {
                            result.Add(stringSetEntry);
                        }
                    }
                } finally {
                    // Closing the reader in finally also releases the resource stream when
                    // enumeration throws.
                    if(reader != null)
                        reader.Close();
                }
            }
            // An assembly with no matching resources is cached with an empty list, so it is not
            // scanned again.
            _StringSets.Add(assembly, result);
            return result;
        }
    }
}
