/*
 * Keeps name/value pairs in a static list that Load fills through TelvidorRegistry and Save writes
 * back through it. FindValue and Edit work only in memory and match names regardless of case. Load
 * must precede Edit and FindValue, because Find iterates the list with no null check.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public static class LdapSettings
    {
        #region Public

        /// <summary>
        /// Null until Load or Save assigns it.
        /// </summary>
        public static List<TelvidorRegNameValuePair> DirectoryServiceValues { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            if (item != null)
            {
                return item.Value;
            }

            // A name not present gives an empty string rather than null.
            return string.Empty;
        }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);

            if (edit == null)
            {
                edit = new TelvidorRegNameValuePair(name, value);
                // Reached only for names not already present, so a new entry goes to the end.
                DirectoryServiceValues.Add(edit);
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
            for (var i = 0; i < DirectoryServiceValues.Count; i++)
            {
                // Both sides are upper-cased, so a null name or stored Name throws; on duplicates
                // the first entry is used.
                if (DirectoryServiceValues[i].Name.ToUpper() == name.ToUpper())
                {
                    return DirectoryServiceValues[i];
                }
            }

            return null;
        }
        #endregion

        public static void Load()
        {
            // A fresh list is loaded, dropping any edits that were not saved.
            DirectoryServiceValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadDirectoryServiceValues(DirectoryServiceValues);
        }

        public static void Save()
        {
            // Saving before any Load writes an empty list.
            if (DirectoryServiceValues == null)
            {
                DirectoryServiceValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveDirectoryServiceValues(DirectoryServiceValues);
        }
    }
}
