/*
 * Adds insert-or-update and read-with-default helpers to MetaDataDictionary, whose entries are
 * MetaDataField objects keyed by string.
 */
using Daltemex.Data;

namespace Daltemex.Script.Extensions
{
    public static class MetaDataDictionaryExtensionMethods
    {
        /// <summary>
        /// An existing field keeps its object and only its Value changes; a new key gets a new
        /// MetaDataField built from the key and value.
        /// </summary>
        public static void AddUpdate(this MetaDataDictionary dict, string key, object value)
        {
            if (dict.ContainsKey(key))
            {
                var item = dict[key];

                item.Value = value;
            }
            else
            {
                dict.Add(key, new MetaDataField(key, value));
            }
        }

        /// <summary>
        /// A missing key returns defaultValue, which is null unless given. A present field returns
        /// its Value even when that Value is null.
        /// </summary>
        public static object ValueOrDefault(this MetaDataDictionary dict, string key, object defaultValue = null)
        {
            if (dict.ContainsKey(key))
            {
                return dict[key].Value;
            }

            return defaultValue;
        }
    }
}
