/*
 * Keeps name/value pairs in a static list that Load fills through TelvidorRegistry and Save writes
 * back through it. FindValue and Edit change only the in-memory list, matching names ordinally and
 * ignoring case. Load must run before either, since Find reads the list without a null check.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public class FailOverSettings
    {
        #region Public

        /// <summary>
        /// Null until Load or Save assigns it.
        /// </summary>
        public static List<TelvidorRegNameValuePair> FailOverValues { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            if (item != null)
            {
                return item.Value;
            }

            // A missing name gives an empty string, not null.
            return string.Empty;
        }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);

            if (edit == null)
            {
                edit = new TelvidorRegNameValuePair(name, value);
                // Only new names are appended; existing ones keep their place and get the new
                // value.
                FailOverValues.Add(edit);
            }
            else
            {
                edit.Value = value;
            }
        }
        #endregion

        #region Private
        private static TelvidorRegNameValuePair Find(string name)
        {
            for (var i = 0; i < FailOverValues.Count; i++)
            {
                // String.Compare tolerates null, so a null name matches only an entry whose Name
                // is null; the earliest match is returned.
                if (String.Compare(FailOverValues[i].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return FailOverValues[i];
                }
            }

            return null;
        }
        #endregion

        public static void Load()
        {
            // Replaces the list, so edits made before loading are lost.
            FailOverValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadFailOverValues(FailOverValues);
        }

        public static void Save()
        {
            if (FailOverValues == null)
            {
                FailOverValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveFailOverValues(FailOverValues);
        }
    }
}
