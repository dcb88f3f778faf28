/*
 * Holds name/value pairs that Load fills through TelvidorRegistry and Save writes back through it.
 * FindValue and Edit work only in memory, matching names ordinally and ignoring case. Each member
 * copes with a null Values list: Find returns null, Edit creates the list, and Save writes an
 * empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.BackboneShared
{
    public sealed class DefaultPlayerContentSettings
    {
        #region Public

        public static List<TelvidorRegNameValuePair> Values { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            // Starts as empty so that a missing name never returns null.
            var val = string.Empty;

            if (item != null)
            {
                val = item.Value;
            }

            return val;
        }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);

            if (edit == null)
            {
                edit = new TelvidorRegNameValuePair(name, value);
                // Edit may run before Load; the list created here is replaced by a later Load,
                // dropping this edit.
                if (Values == null)
                {
                    Values = new List<TelvidorRegNameValuePair>();
                }
                Values.Add(edit);
            }
            else
            {
                edit.Value = value;
            }
        }

        public static void Load()
        {
            // Replaces the list, discarding edits that were not saved.
            Values = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadDefaultPlayerContentValues(Values);
        }

        public static void Save()
        {
            if (Values == null)
            {
                Values = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveDefaultPlayerContentValues(Values);
        }
        #endregion
        #region Private
        private static TelvidorRegNameValuePair Find(string name)
        {
            TelvidorRegNameValuePair propResult = null;
            if (Values != null)
            {
                // Null entries are skipped; the earliest entry with a matching name is returned,
                // or null when none matches.
                propResult = Values.Where(item => item != null && string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
            }
            return propResult;
        }
        #endregion
    }
}
