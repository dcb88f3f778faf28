/*
 * Keeps a list of name/value pairs that Load fills through TelvidorRegistry and Save writes back
 * through it. FindValue and Edit work only on the in-memory list, matching names without regard to
 * case. Edit adds a pair when the name is new and otherwise overwrites its value.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public class DataServerMessageEncryption
    {
        #region Public

        /// <summary>
        /// Null until Load or Save assigns it; Find reads Count without a null check, so Load must
        /// come before Edit or FindValue.
        /// </summary>
        public static List<TelvidorRegNameValuePair> DataServerMessageEncryptionValues { get; set; }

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
                DataServerMessageEncryptionValues.Add(edit);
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
            for (var i = 0; i < DataServerMessageEncryptionValues.Count; i++)
            {
                // Both names are upper-cased before comparing, so a null name or stored Name
                // throws; on duplicate names the first one found is used.
                if (DataServerMessageEncryptionValues[i].Name.ToUpper() == name.ToUpper())
                {
                    return DataServerMessageEncryptionValues[i];
                }
            }

            return null;
        }
        #endregion

        public static void Load()
        {
            // A fresh list is handed to the registry loader, so edits made before this call are
            // lost.
            DataServerMessageEncryptionValues = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadDataServerMessageEncryptionValues(DataServerMessageEncryptionValues);
        }

        public static void Save()
        {
            // Saving before any Load writes an empty list instead of failing.
            if (DataServerMessageEncryptionValues == null)
            {
                DataServerMessageEncryptionValues = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveDataServerMessageEncryptionValues(DataServerMessageEncryptionValues);
        }
    }
}
