/*
 * Tests an ObservableCollection for an element matching a predicate, stopping at the first match;
 * an empty collection gives false.
 */
using System;
using System.Collections.ObjectModel;

namespace Daltemex.Script.Extensions
{
    public static class ObservableCollectionExtensionMethods
    {
        public static bool Exists<T>(this ObservableCollection<T> collection, Predicate<T> match)
        {
            foreach (var item in collection)
            {
                if (match(item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
