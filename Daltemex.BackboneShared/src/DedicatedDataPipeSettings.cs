/*
 * Keeps a list of name/value pairs that Load fills through TelvidorRegistry and Save writes back
 * through it. FindValue and Edit read and change only that list, and names match ordinally,
 * ignoring case. Load must run before Edit or FindValue because Find does not check the list for
 * null.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public class DedicatedDataPipeSettings
    {
        #region Public

        /// <summary>
        /// Null until Load or Save assigns it.
        /// </summary>
        public static List<TelvidorRegNameValuePair> DedicatedDataPipeValues { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            if (item != null)
            {
                return item.Value;
            }

            // An unknown name yields an empty string, not null.
            return string.Empty;
        }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);

            if (edit == null)
            {
                edit = new TelvidorRegNameValuePair(name, value);
                // A new name is appended; an existing one has its value replaced in place.
                DedicatedDataPipeValues.Add(edit);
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
            for (var i = 0; i < DedicatedDataPipeValues.Count; i++)
            {
                // String.Compare accepts null on either side, so a null name matches only an entry
                // whose Name is also null; the first match wins.
                if (String.Compare(DedicatedDataPipeValues[i].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return DedicatedDataPipeValues[i];
                }
            }

            return null;
        }
        #endregion

        public static void Load()
        {
            // Edits made before this call are lost, since the list is replaced.
            DedicatedDataPipeValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadDedicatedDataPipeValues(DedicatedDataPipeValues);
        }

        public static void Save()
        {
            // Saving before any Load writes an empty list.
            if (DedicatedDataPipeValues == null)
            {
                DedicatedDataPipeValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveDedicatedDataPipeValues(DedicatedDataPipeValues);
        }
    }
}
