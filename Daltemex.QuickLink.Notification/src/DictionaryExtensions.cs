/*
 * Adds a typed lookup to string-keyed object dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.QuickLink.Notification
{
    public static class DictionaryExtensions
    {
        public static T Get<T>(this Dictionary<string, object> instance, string key)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");

            // A missing key throws KeyNotFoundException, and a value of another type throws
            // InvalidCastException.
            return (T)instance[key];
        }
    }
}
