/*
 * Holds name/value pairs that Load fills through TelvidorRegistry and Save writes back through it,
 * while FindValue reads and Edit changes entries only in memory. Every member here copes with
 * Values being null: Find returns null, Edit creates the list, and Save writes an empty one. Names
 * match ordinally, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.BackboneShared
{
    public sealed class ClientRegistrationAccessSettings
    {
        #region Public

        public static List<TelvidorRegNameValuePair> Values { get; set; }

        public static string FindValue(string name)
        {
            var item = Find(name);

            // A missing name yields an empty string rather than null.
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
                // An Edit before any Load creates the list here, and a later Load replaces it and
                // drops that edit.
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
            // Replaces the list outright, discarding edits not yet saved.
            Values = new List<TelvidorRegNameValuePair>();
            TelvidorRegistry.LoadClientRegistrationAccessValues(Values);
        }

        public static void Save()
        {
            if (Values == null)
            {
                Values = new List<TelvidorRegNameValuePair>();
            }

            TelvidorRegistry.SaveClientRegistrationAccessValues(Values);
        }
        #endregion
        #region Private
        private static TelvidorRegNameValuePair Find(string name)
        {
            TelvidorRegNameValuePair propResult = null;
            if (Values != null)
            {
                // Null entries are skipped; FirstOrDefault returns the earliest matching entry, or
                // null when none matches.
                propResult = Values.Where(item => item != null && string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
            }
            return propResult;
        }
        #endregion
    }
}
