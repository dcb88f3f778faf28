using System;
using System.Collections.Generic;
using System.Reflection;

namespace Daltemex.Script.PropertyWindowHelper
{
    /// <summary>
    /// Creates reflection-based property items based on the properties of an object utilizing reflection.
    /// </summary>
    public static class ReflectedPropertyItemFactory
    {
        /// <summary>
        /// Retrieves an array of property items using reflection.
        /// </summary>
        /// <param name="obj">an object whose <see cref="PropertyInfo"/>s will be used to create these items.</param>
        public static ReflectedPropertyItem[] GetPropertyItems(object obj)
        {
            return GetPropertyItems(obj, string.Empty);
        }

        /// <summary>
        /// Retrieves an array of property items using reflection.
        /// </summary>
        /// <param name="obj">an object whose <see cref="PropertyInfo"/>s will be used to create these items.</param>
        /// <param name="groupName">the name of a group name for this set of items.</param>
        public static ReflectedPropertyItem[] GetPropertyItems(object obj, string groupName)
        {
            if (obj == null) { throw new ArgumentNullException("obj"); }

            List<ReflectedPropertyItem> items = new List<ReflectedPropertyItem>();
            // Indexers are included in this list; reading one without arguments fails, and that
            // failure is dropped by the catch below.
            foreach (PropertyInfo pi in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A property whose entry cannot be built is left out silently instead of failing
                // the whole list.
                try
                {
                    ReflectedPropertyItem item = GetPropertyItem(obj, groupName, pi);
                    if (item != null) items.Add(item);
                }
                catch (Exception)
                {
                }
            }

            return items.ToArray();
        }

        private static ReflectedPropertyItem GetPropertyItem(object obj, string groupName, PropertyInfo pi)
        {
            ReflectedPropertyItem propertyItem = null;

            // Only an exact bool type matches, so nullable bool is skipped.
            if (pi.PropertyType == typeof(bool))
            {
                propertyItem = new ReflectedBooleanPropertyItem(obj, pi, groupName);
            }
            return propertyItem;
        }
    }
}
