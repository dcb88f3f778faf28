/*
 * Keeps name/value pairs in a static list that Load fills through TelvidorRegistry and Save writes
 * back through it. FindValue and Edit touch only that list, matching names without regard to case.
 * Changes stay in memory until Save runs.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public class DataServerPortSettings
    {
        #region Public

        /// <summary>
        /// Null until Load or Save runs; Edit and FindValue use it through Find without a null
        /// check.
        /// </summary>
        public static List<TelvidorRegNameValuePair> DataServerPortValues { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            if (item != null)
            {
                return item.Value;
            }

            // A name not present yields an empty string.
            return string.Empty;
        }

        public static void Edit(string name, string value)
        {
            var edit = Find(name);

            if (edit == null)
            {
                edit = new TelvidorRegNameValuePair(name, value);
                // A new name goes to the end of the list; existing entries are updated in place
                // instead.
                DataServerPortValues.Add(edit);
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
            for (var i = 0; i < DataServerPortValues.Count; i++)
            {
                // Upper-cases both names, so a null name or stored Name throws; the first match is
                // returned.
                if (DataServerPortValues[i].Name.ToUpper() == name.ToUpper())
                {
                    return DataServerPortValues[i];
                }
            }

            return null;
        }
        #endregion

        public static void Load()
        {
            // Starts from an empty list, so unsaved edits disappear.
            DataServerPortValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadDataServerPortValues(DataServerPortValues);
        }

        public static void Save()
        {
            if (DataServerPortValues == null)
            {
                DataServerPortValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveDataServerPortValues(DataServerPortValues);
        }
    }
}
