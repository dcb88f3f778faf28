/*
 * Keeps name/value pairs in a static list that Load fills through TelvidorRegistry and Save writes
 * back through it. FindValue and Edit work only in memory and match names regardless of case. Load
 * must run before either of them.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public static class DatabaseSettings
    {
        #region Public

        /// <summary>
        /// Null until Load or Save assigns it; Find iterates it with no null check.
        /// </summary>
        public static List<TelvidorRegNameValuePair> DatabaseValues { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            if (item != null)
            {
                return item.Value;
            }

            // An unknown name gives an empty string, not null.
            return string.Empty;
        }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);

            if (edit == null)
            {
                edit = new TelvidorRegNameValuePair(name, value);
                // Only reached when no entry of that name exists, so names stay unique unless the
                // loaded list already repeats one.
                DatabaseValues.Add(edit);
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
            for (var i = 0; i < DatabaseValues.Count; i++)
            {
                // Both names are upper-cased first; a null name or stored Name throws.
                if (DatabaseValues[i].Name.ToUpper() == name.ToUpper())
                {
                    return DatabaseValues[i];
                }
            }

            return null;
        }
        #endregion

        public static void Load()
        {
            // A new list replaces the old one, dropping any unsaved edits.
            DatabaseValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadDatabaseValues(DatabaseValues);
        }

        public static void Save()
        {
            if (DatabaseValues == null)
            {
                DatabaseValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveDatabaseValues(DatabaseValues);
        }
    }
}
