/*
 * Keeps an in-memory list of name/value pairs that Load fills through TelvidorRegistry and Save
 * writes back through it. Edit and FindValue work only on that list in between, so changes reach
 * storage only when Save runs. Names match without regard to case, so "Foo" and "FOO" refer to one
 * entry.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public class CacheSettings
    {
        /// <summary>
        /// Null until Load or Save assigns it; Edit and FindValue reach Find, which reads Count
        /// without a null check, so Load must run first.
        /// </summary>
        public static List<TelvidorRegNameValuePair> CacheValues { get; set; }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);
            // An unknown name is appended at the end; a known one keeps its place and only its
            // value changes.
            if (edit == null)
            {
                CacheValues.Add(new TelvidorRegNameValuePair(name, value));
            }
            else
            {
                edit.Value = value;
            }
        }

        public static string FindValue(string name)
        {
            var item = Find(name);
            if (item != null)
            {
                return item.Value;
            }

            return string.Empty;
        }

        public static void Load()
        {
            CacheValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadCacheValues(CacheValues);
        }

        public static void Save()
        {
            if (CacheValues == null)
            {
                CacheValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveCacheValues(CacheValues);
        }

        private static TelvidorRegNameValuePair Find(string name)
        {
            for (int i = 0; i < CacheValues.Count; i++)
            {
                // Both sides are upper-cased before comparing, so a null name or stored Name
                // throws; on duplicates the earliest entry wins.
                if (CacheValues[i].Name.ToUpper() == name.ToUpper())
                {
                    return CacheValues[i];
                }
            }

            return null;
        }
    }
}
